/*
 * Holds a subscription type and a purchase token as two string properties.
 */
namespace ZalleTo
{
    public class CancelGoogleRequestData
    {
        public string subscriptionType { get; set; }
        public string purchaseToken { get; set; }
    }
}
