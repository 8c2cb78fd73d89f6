/*
 * Distinguishes a normal update from a critical one.
 */
namespace Lorvino.Desktop.Models.Update
{
    public enum UpdateType
    {
        Normal,
        Critical
    }
}
