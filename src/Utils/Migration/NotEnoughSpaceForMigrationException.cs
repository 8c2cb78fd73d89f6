/*
 * An exception type with no message or extra data of its own, so callers can tell it apart only by
 * its type.
 */
using System;

namespace Lorvino.Desktop.Utils.Migration
{
    public class NotEnoughSpaceForMigrationException : Exception
    {
        public NotEnoughSpaceForMigrationException()
        {
        }
    }
}
