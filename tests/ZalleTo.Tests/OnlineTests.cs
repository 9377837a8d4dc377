using System;
using Xunit;

namespace ZalleTo.Tests
{
    [Collection("ZalleTo")]
    public class OnlineTests
    {
        static string NewEmail() => Guid.NewGuid().ToString("N") + "@example.com";

        [Fact]
        public void SignUpThenSignInAndRenameTwice()
        {
            string email = NewEmail();
            // The local user is read before sign-out, so it shows the signed-in state. Its token
            // comes from sign-in, not sign-up, and repeating the same rename still succeeds.
            userResponseData signedUp = API.signUp(new signInUpData(email, "secret1", "test")).Result;
            API.signOut();
            userResponseData signedIn = API.signIn(new signInUpData(email, "secret1", "test")).Result;
            APIResult renamed = API.updateGeneralSettings(new updateGeneralSettingsData { firstname = "Ann", lastname = "Lee" }).Result;
            APIResult renamedAgain = API.updateGeneralSettings(new updateGeneralSettingsData { firstname = "Ann", lastname = "Lee" }).Result;
            SyvilinUserDTO local = SyvilinUserDTO.getLocal();
            API.signOut();

            Assert.Equal(ResponseStatuses.Success, signedUp.status);
            Assert.Equal(ResponseStatuses.Success, signedIn.status);
            Assert.Equal(signedUp.user.MWuserID, local.MWuserID);
            Assert.Equal(APIResultCode.Success, renamed.status);
            Assert.Equal(APIResultCode.Success, renamedAgain.status);
            Assert.Equal("Lee", local.MWlastName);
            Assert.Equal(signedIn.token, local.Token);
        }

        [Fact]
        public void AWrongPasswordGetsTheFailureMessage()
        {
            string email = NewEmail();
            API.signUp(new signInUpData(email, "secret1", "test")).Wait();
            API.signOut();

            // The failure reply carries the generic message plus the specific message id, and the
            // local user stays signed out.
            userResponseData reply = API.signIn(new signInUpData(email, "wrong", "test")).Result;

            Assert.Equal(ResponseStatuses.Failure, reply.status);
            Assert.Equal(ResponseMessages.Failure, reply.message);
            Assert.Equal((int)MessageId.ErrorPasswordIncorrect, reply.messageId);
            Assert.False(SyvilinUserDTO.getLocal().isSignedIn());
        }

        [Fact]
        public void ASolvedProblemSyncsAndGetsItsServerId()
        {
            string page;
            // The line is typed with topic choice "1". The sync runs in the background, so Until
            // polls until the local solution gets a nonzero server ID.
            CommandParser parser = LauncherStart.Type("2x+3=7", "1", out page);

            LauncherStart.Until(() => SolutionDTO.GetLocalSolutionByLocalID((int)parser.SolutionId).ID != 0);
            Assert.Equal("2x+3=7", SolutionDTO.GetLocalSolutionByLocalID((int)parser.SolutionId).ProblemText);
        }

        [Fact]
        public void AReceiptCheckLeavesTheUserUnsubscribed()
        {
            // Validation returns false, and the local user keeps no subscription and a NotSet
            // source.
            bool paid = IAP.validateGoogleReceipt("app", "monthly", "token-1", "order-1", 4.99m).Result;

            SyvilinUserDTO user = SyvilinUserDTO.getLocal();
            Assert.False(paid);
            Assert.False(user.hasSubscription());
            Assert.Equal(SubscriptionSources.NotSet, user.MWSubscriptionSource);
        }
    }
}
