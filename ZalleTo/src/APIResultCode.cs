/*
 * Outcome of an API call; CommandParser treats every status but Success as failure.
 */
namespace ZalleTo
{
    public enum APIResultCode
    {
        Success,
        Failure,
        Error
    }
}
