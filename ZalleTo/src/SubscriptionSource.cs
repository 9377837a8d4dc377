/*
 * Where a subscription came from and its billing period, with zero meaning not set in both.
 */
namespace ZalleTo
{
	public enum SubscriptionSources
	{
		NotSet = 0,
		Recurly = 1,
		GooglePlay = 2,
		iTunes = 3,
		Amazon = 4,
		ASecureCart = 5
	}

	public enum SubscriptionTypes
	{
		NotSet = 0,
		Monthly = 1,
		Yearly = 2
	}
}
