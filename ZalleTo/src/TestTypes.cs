/*
 * AllSteps sits at -1, below NotSet, so FreeTopics onward count from 1.
 */
namespace ZalleTo
{
    public enum TestTypes
	{
		AllSteps = -1,
		NotSet = 0,

		FreeTopics,
		NoExplanations,
		PremiumTopics,
		AndroidUpgrade,
		Foreign
	}
}
