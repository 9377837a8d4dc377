/*
 * Response outcomes: Success is positive, the failures are negative, and zero means not set.
 */
namespace ZalleTo
{
    public enum ResponseStatuses
	{
		NotSet = 0,

		Unauthorized = -2,
		Failure = -1,
		Success = 1
	}
}
