/*
 * Administrator roles with explicit values, from NotSet at 0 to Affiliate at 6.
 */
namespace ZalleTo
{
    public enum AdminTypes
    {
        NotSet = 0,
        SysAdmin = 1,
        Tester = 2,
        Teacher = 3,
        BillingAdmin = 4,
		Translator = 5,
		Affiliate = 6
	}
}
