/*
 * Exception type that only passes its message on to Exception.
 */
using System;

namespace Lorvino.Desktop.Utils.Update
{
    public class DownloadUpdateFailedException : Exception
    {
        public DownloadUpdateFailedException(string message) : base(message)
        {

        }
    }
}
