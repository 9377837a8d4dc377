/*
 * Runs the data server in process against an SQLite file in the temp folder and drives it over
 * HTTP: the JSON REST endpoints through Post and the SOAP endpoints through Soap. xUnit builds a
 * new instance for each test, so the field initializers start a fresh server for every test and
 * Dispose stops it. The file path is static, so every test in the class uses the same file name,
 * and Dispose deletes that file after each test. The tests cover sign-up and sign-in with token
 * checks, solution storage and paging, and the receipt check.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataService.Tests
{
    public class DataServiceTests : IDisposable
    {
        static readonly string database = Path.Combine(Path.GetTempPath(), "dataservice-test-" + Guid.NewGuid() + ".db");
        readonly WebApplication server = DataServer.Start(0, database);
        readonly HttpClient client = new HttpClient();
        string Url => DataServer.Url(server);

        public void Dispose()
        {
            // The server is stopped before the file is deleted, so no request still has the
            // database open.
            server.StopAsync().GetAwaiter().GetResult();
            // Pooled Microsoft.Data.Sqlite connections in this process are closed here, so no open
            // handle keeps the delete below from succeeding.
            SqliteConnection.ClearAllPools();
            File.Delete(database);
        }

        async Task<JObject> Post(string endpoint, object body)
        {
            StringContent content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            // The body is serialized through JObject, and the reply must be JSON, because
            // JObject.Parse throws on anything else.
            return JObject.Parse(await (await client.PostAsync(Url + "/APIService.svc/rest/" + endpoint, content)).Content.ReadAsStringAsync());
        }

        async Task<string> Soap(string operation, string parameters)
        {
            // The envelope is built by concatenation, so parameters goes in raw and callers must
            // pass XML that is already well formed.
            StringContent content = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation +
                " xmlns=\"http://tempuri.org/\">" + parameters + "</" + operation + "></s:Body></s:Envelope>", Encoding.UTF8, "text/xml");
            // A SOAP 1.1 service dispatches on this header, which is the quoted contract namespace
            // followed by IDataSvc and the operation name.
            content.Headers.Add("SOAPAction", "\"http://tempuri.org/IDataSvc/" + operation + "\"");
            return await (await client.PostAsync(Url + "/DataSvc.svc", content)).Content.ReadAsStringAsync();
        }

        [Fact]
        public async Task SignUpThenSignInChecksPasswordAndToken()
        {
            // A malformed email is rejected on sign-up with status -1 and message 21, and on
            // sign-in with message 40; the test asserts the codes exactly as they are given.
            JObject malformed = await Post("signUp/", new { email = "nope", password = "secret1", device = "test" });
            Assert.Equal(-1, (int)malformed["status"]);
            Assert.Equal(21, (int)malformed["messageId"]);
            Assert.Equal(40, (int)(await Post("signIn/", new { email = "nope", password = "secret1" }))["messageId"]);

            JObject signUp = await Post("signUp/", new { email = "ann@test.example", password = "secret1", device = "test" });
            Assert.Equal(1, (int)signUp["status"]);

            JObject signIn = await Post("signIn/", new { email = "ann@test.example", password = "secret1" });
            Assert.Equal(1, (int)signIn["status"]);
            // Sign-in must find the very user that sign-up created, so the two MWuserID values
            // must match.
            Assert.Equal((int)signUp["user"]["MWuserID"], (int)signIn["user"]["MWuserID"]);

            JObject wrong = await Post("signIn/", new { email = "ann@test.example", password = "secret2" });
            Assert.Equal(-1, (int)wrong["status"]);
            // A known email with the wrong password gives status -1 with message 32, a different
            // message from the malformed email above.
            Assert.Equal(32, (int)wrong["messageId"]);

            client.DefaultRequestHeaders.Add("Authorization", "not-a-token");
            // A bad token is answered with status -2, which is apart from the -1 failures above.
            Assert.Equal(-2, (int)JObject.Parse(await client.GetStringAsync(Url + "/APIService.svc/rest/updateGeneralSettings/Ann/Lee"))["status"]);
            // DefaultRequestHeaders.Add appends rather than replaces, so the bad value is removed
            // first, or the request would carry two Authorization values.
            client.DefaultRequestHeaders.Remove("Authorization");
            client.DefaultRequestHeaders.Add("Authorization", (string)signIn["token"]);
            Assert.Equal("Ann", (string)JObject.Parse(await client.GetStringAsync(Url + "/APIService.svc/rest/updateGeneralSettings/Ann/Lee"))["user"]["MWfirstName"]);
        }

        [Fact]
        public async Task SavedSolutionsAreListedNewestFirstByRowRange()
        {
            // This declaration binds the prefix a to the data-contract namespace in which the
            // solution's fields must be sent.
            const string data = "xmlns:a=\"http://schemas.datacontract.org/2004/07/RefDataSvc\"";
            await Soap("saveSolution", "<solution " + data + "><a:MWuserID>7</a:MWuserID><a:ProblemText>2x+3=7</a:ProblemText></solution>");
            await Soap("saveSolution", "<solution " + data + "><a:MWuserID>7</a:MWuserID><a:ProblemText>x^2=4</a:ProblemText></solution>");

            XNamespace refDataSvc = "http://schemas.datacontract.org/2004/07/RefDataSvc";
            // The call asks for rows 1 to 1 of user 7's two solutions. A single element comes
            // back, and it is the one saved second, so row 1 is the newest.
            XElement[] listed = XDocument.Parse(await Soap("getMobileSolutionsByUserID", "<userid>7</userid><startrow>1</startrow><endrow>1</endrow>")).Descendants(refDataSvc + "SyvilinSolution").ToArray();
            Assert.Equal("x^2=4", Assert.Single(listed).Element(refDataSvc + "ProblemText").Value);
            // The count covers all of the user's solutions, not just the row range listed above.
            Assert.Equal("2", XDocument.Parse(await Soap("getMobileSolutionsCountByUserID", "<userid>7</userid>")).Descendants((XNamespace)"http://tempuri.org/" + "getMobileSolutionsCountByUserIDResult").Single().Value);
        }

        [Fact]
        public async Task ReceiptCheckAnswersUnpaid()
        {
            // A receipt check with a made-up token answers status -1 and gives no end date.
            JObject receipt = await Post("validateGoogleReceipt/", new { productId = "monthly", purchaseToken = "token-1" });
            Assert.Equal(-1, (int)receipt["status"]);
            Assert.Null((string)receipt["enddate"]);
        }
    }
}
