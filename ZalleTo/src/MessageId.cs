/*
 * Message codes, grouped by tens: generic, email, password, account, email update, login, then
 * payment errors from 70. Zero means not set.
 */
namespace ZalleTo
{
    public enum MessageId
    {
		NotSet = 0,

		/// <summary>
		/// Each value is set explicitly, so adding a new entry leaves the existing numbers
		/// unchanged.
		/// </summary>
		ErrorGeneric = 10,

		ErrorEmailEmpty = 20,
		ErrorEmailInvalid = 21,
		ErrorEmailTaken = 22,
		ErrorEmailUnchanged = 23,

		ErrorPasswordEmpty = 30,
		ErrorPasswordInvalid = 31,
		ErrorPasswordIncorrect = 32,
		ErrorPasswordShort = 33,
		ErrorPasswordMismatch = 34,

		ErrorUserNotFound = 40,
		ErrorFacebookEmailNotProvided = 41,
		FailureUnauthorizedUser = 42,

		FailureEmailUpdate = 50,

		ErrorLoginFailed = 60,
		ErrorEmailIsFacbookUser = 61,
		ErrorInvalidGoogleAccessToken = 62,

		ErrorRecurlyGeneric = 70,
		ErrorRecurlyCardDeclined = 71,
		ErrorRecurlyFraud = 72,
		ErrorRecurlyInvalidData = 73,
		ErrorRecurlyFraudAttempts = 74,
		ErrorRecurlyInsufficientFunds = 75,
		ErrorRecurlyCardExpired = 76,
		ErrorRecurlyCallIssuer = 77,
		ErrorRecurlyDuplicateTrans = 78,
		ErrorRecurlyBadPaymentMethod = 79,
		ErrorRecurlyGatewayTimeout = 80,
		ErrorRecurlyNotCancelled = 81,
		/// <summary>
		/// Continues the payment block at 82 but has no Recurly prefix.
		/// </summary>
		ErrorSubscriptionUsed = 82
	}
}
