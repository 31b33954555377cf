/*
 * Outcome codes an update step reports, with None as the zero default.
 */
namespace Milaren.Desktop.UpdateService
{
    public enum UpdateResult
    {
        None = 0,
        Success = 1,
        Failure = 2,
        Retry = 3,
        Cancel = 4,
    }
}
