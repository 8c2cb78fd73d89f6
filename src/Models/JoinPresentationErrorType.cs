/*
 * The reasons joining a remote presentation can fail, with None meaning no error.
 */
namespace Lorvino.Desktop.Models
{
    public enum JoinPresentationErrorType
    {
        None,
        InvalidRemotePresentationLink,
        CannotConnect
    }
}
