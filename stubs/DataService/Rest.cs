// Stand-in for the apps' web service: the APIService REST endpoints the ZalleTo app calls
// (under /APIService.svc/rest/). Replies are JSON with status 1 (success), -1 (failure) or -2
// (unauthorized), message and messageId. Receipt checks are billing: they answer unpaid.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataService
{
    public static class Rest
    {
        const string Root = "/APIService.svc/rest/";
        const int Success = 1, Failure = -1, Unauthorized = -2, ErrorGeneric = 10;

        public static void Map(WebApplication app, Store store, Accounts accounts)
        {
            app.MapGet(Root + "alive", () => Json(DateTime.Now.Year));

            Post(app, "anonymousUser", (body, token) =>
                Reply(Success, new { AnonUserId = store.AddAnonUser((string)body["userId"], (string)body["culture"], (string)body["device"], (string)body["sourcePath"]) }));

            Post(app, "signUp", (body, token) => UserReply(store, accounts.SignUp((string)body["email"], (string)body["password"], (string)body["device"], (string)body["anonUserId"]), null));
            Post(app, "signIn", (body, token) => UserReply(store, accounts.SignIn((string)body["email"], (string)body["password"]), null));
            Post(app, "signInFB", (body, token) => UserReply(store, SignInFB(accounts, body), null));
            Post(app, "forgotPassword", (body, token) =>
                accounts.ForgotPassword((string)body["email"]) ? Reply(Success) : Reply(Failure, null, Accounts.ErrorUserNotFound, "Not Found"));

            Post(app, "updateEmailSettings", (body, token) => Authorized(store, accounts, token, user =>
            {
                string email = (string)body["email"];
                int error = string.IsNullOrEmpty(email) ? Accounts.ErrorEmailEmpty
                    : !Accounts.IsEmail(email) ? Accounts.ErrorEmailInvalid
                    : accounts.SignIn(user.MWemail, (string)body["password"]).Item2 != 0 ? Accounts.ErrorPasswordIncorrect
                    : accounts.ByEmail(email).MWuserID is int other && other != 0 && other != user.MWuserID ? Accounts.ErrorEmailTaken : 0;
                if (error == 0)
                {
                    user.MWemail = email;
                    user = accounts.Save(user, true);
                }
                return UserReply(store, (user, error), token);
            }));
            Post(app, "updatePasswordSettings", (body, token) => Authorized(store, accounts, token, user =>
            {
                string password = (string)body["newpassword"];
                int error = accounts.SignIn(user.MWemail, (string)body["password"]).Item2 != 0 ? Accounts.ErrorPasswordIncorrect
                    : string.IsNullOrEmpty(password) ? Accounts.ErrorPasswordEmpty
                    : password != (string)body["newpasswordcheck"] ? Accounts.ErrorPasswordMismatch : 0;
                if (error == 0) accounts.SetPassword(user, password);
                return UserReply(store, (accounts.ByID(user.MWuserID), error), token);
            }));
            app.MapGet(Root + "updateGeneralSettings/{first}/{last}", (HttpContext context) => Authorized(store, accounts, Token(context), user =>
            {
                string[] segments = context.Features.Get<IHttpRequestFeature>().RawTarget.Split('?')[0].Split('/');
                user.MWfirstName = WebUtility.UrlDecode(segments[^2]);
                user.MWlastName = WebUtility.UrlDecode(segments[^1]);
                return UserReply(store, (accounts.Save(user, true), 0), Token(context));
            }));
            app.MapGet(Root + "cancelSubscription", (HttpContext context) => Authorized(store, accounts, Token(context), user =>
                UserReply(store, (accounts.CancelSubscription(user.MWuserID), 0), Token(context))));
            Post(app, "cancelGoogleSubscription", (body, token) =>
            {
                string where = "MWSubscriptionSource = @google AND MWSubscriptionID = @id AND MWSubscriptionID <> ''";
                (string, object)[] args = { ("@google", SubscriptionSources.GooglePlay), ("@id", (string)body["purchaseToken"] ?? "") };
                if (store.Count("SyvilinUsers", where, args) == 0) return Reply(Failure, null, ErrorGeneric, "Not Found");
                store.Execute("UPDATE SyvilinUsers SET MWSubscriptionType = @none WHERE " + where, args.Append(("@none", SubscriptionTypes.NotSet)).ToArray());
                return Reply(Success);
            });

            Post(app, "saveUser", (body, token) => Authorized(store, accounts, token, user =>
            {
                SyvilinUser sent = body.ToObject<SyvilinUser>();
                if (sent.MWuserID != user.MWuserID) return Reply(Unauthorized, new { user = (object)null }, 0, "Unauthorized");
                return UserReply(store, (accounts.Save(sent, true), 0), token);
            }));
            app.MapDelete(Root + "deleteUser/{id}", (int id) =>
            {
                store.DeleteUser(id);
                return Reply(Success);
            });
            app.MapGet(Root + "getUserByID/{id}", (int id) => Found(accounts.ByID(id)));
            app.MapGet(Root + "getUserByEmail/{email}", (string email) => Found(accounts.ByEmail(email)));
            app.MapGet(Root + "getUserByEmailPassword/{email}/{password}", (string email, string password) => UserReply(store, accounts.SignIn(email, password), null));
            Post(app, "refreshSubscription", (body, token) =>
            {
                SyvilinUser user = accounts.ByID((int)body["userId"]);
                if (user.MWuserID == 0) return Reply(Failure, null, Accounts.ErrorUserNotFound, "Not Found");
                return Reply(Success, new { SubscriptionSource = user.MWSubscriptionSource, SubscriptionType = user.MWSubscriptionType, SubscriptionId = user.MWSubscriptionID, SubscriptionEndDate = user.MWSubscriptionEndDate });
            });

            foreach (string receipt in new[] { "validateGoogleReceipt", "validateIOSReceipt" })
                Post(app, receipt, (body, token) => Unpaid());
            app.MapGet(Root + "validateAmazonReceipt/{userid}/{token}", (string userid, string token) => Unpaid());

            Post(app, "saveOrder", (body, token) =>
            {
                store.Save("SyvilinOrders", null, body.ToObject<SyvilinOrder>());
                return Reply(Success);
            });
            Post(app, "syncSolution", (body, token) =>
                Reply(Success, new { solution = store.Save("SyvilinSolutions", "ID", body.ToObject<SyvilinSolution>()) }));
            Post(app, "saveProblem", (body, token) =>
                Reply(Success, new { problem = store.Save("SyvilinProblems", "ID", body.ToObject<SyvilinProblem>()) }));
        }

        static void Post(WebApplication app, string name, Func<JObject, string, IResult> handler)
        {
            app.MapPost(Root + name, async (HttpRequest request) =>
                handler(JsonConvert.DeserializeObject<JObject>(await new StreamReader(request.Body).ReadToEndAsync(), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }), Token(request.HttpContext)));
        }

        static string Token(HttpContext context) => context.Request.Headers.Authorization.ToString();

        static (SyvilinUser, int) SignInFB(Accounts accounts, JObject body)
        {
            SyvilinUser user = accounts.ByFBID(long.TryParse((string)body["fbid"], out long fbid) ? fbid : 0);
            if (user.MWuserID == 0 && fbid != 0) user = accounts.ByEmail((string)body["email"]);
            if (user.MWuserID == 0 && string.IsNullOrEmpty((string)body["email"])) return (user, Accounts.ErrorFacebookEmailNotProvided);
            if (user.MWuserID == 0)
                user = new SyvilinUser { MWemail = (string)body["email"], MWfirstName = (string)body["firstname"] ?? "", MWlastName = (string)body["lastname"] ?? "",
                    MWsignupDevice = (string)body["device"] ?? "", MWAnonUserID = (string)body["anonUserId"] ?? "" };
            user.FBID = fbid;
            return (accounts.Save(user, true), 0);
        }

        static IResult Authorized(Store store, Accounts accounts, string token, Func<SyvilinUser, IResult> handler)
        {
            SyvilinUser user = accounts.ByID(store.UserOfToken(token));
            if (user.MWuserID == 0) return Reply(Unauthorized, new { user = (object)null }, 0, "Unauthorized");
            return handler(user);
        }

        /// <summary>A user with a token (a new one when none was sent), or the failure with no user.</summary>
        static IResult UserReply(Store store, (SyvilinUser user, int error) result, string token)
        {
            if (result.error != 0) return Reply(Failure, new { user = (object)null }, result.error);
            return Reply(Success, new { user = WithoutPassword(result.user), token = string.IsNullOrEmpty(token) ? store.IssueToken(result.user.MWuserID) : token });
        }

        static IResult Found(SyvilinUser user)
        {
            if (user.MWuserID == 0) return Reply(Failure, new { user = (object)null }, Accounts.ErrorUserNotFound, "Not Found");
            return Reply(Success, new { user = WithoutPassword(user), token = "" });
        }

        static SyvilinUser WithoutPassword(SyvilinUser user)
        {
            user.MWpassword = "";
            return user;
        }

        static IResult Unpaid() => Reply(Failure, new { enddate = (string)null }, ErrorGeneric, "Receipt not paid");

        static IResult Reply(int status, object data = null, int messageId = 0, string message = null)
        {
            JObject reply = new JObject { ["status"] = status, ["message"] = message ?? (status == Success ? "Success" : status == Unauthorized ? "Unauthorized" : "Failure"),
                ["messageId"] = messageId, ["exception"] = null };
            if (data != null) reply.Merge(JObject.FromObject(data), new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
            return Json(reply);
        }

        static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");
    }
}
