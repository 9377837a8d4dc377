using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using Android.App;
using Solver;
using Syvilin;
using Xunit;

// The app's state (Globals) and the stand-in server's port are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syvilin.Tests
{
    /// <summary>
    /// The app started as the launcher starts it (SplashActivity, then MainActivity) against the
    /// stand-in server, with what it sends to the page and the device captured.
    /// </summary>
    public sealed class RunningApp : IDisposable
    {
        /// <summary>
        /// The server is created with the fixture, before the constructor starts the app. console
        /// keeps the original writer for Dispose.
        /// </summary>
        readonly StandInServer server = new StandInServer();
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public RunningApp()
        {
            // Synchronized because the app may write from its own threads while the test reads.
            Console.SetOut(TextWriter.Synchronized(output));
            Application.Context.StartActivity(typeof(SplashActivity));
            // Polls every 50 ms until the started activity has registered itself in Globals.
            while (Globals.mainactivity == null)
                Thread.Sleep(50);
            // Lets work MainActivity queued during startup finish before SentAtStart is taken.
            WaitForUiThread();
            SentAtStart = output.ToString();
            Bridge = new MWJavascriptInterface(Globals.mainactivity);
        }

        public MWJavascriptInterface Bridge { get; }

        /// <summary>What the app sent while the call ran.</summary>
        public string Sent(Action call)
        {
            // Clearing the underlying StringBuilder resets the capture, so the result holds only
            // this call's output.
            output.GetStringBuilder().Clear();
            call();
            // The call may post work to the UI thread; waiting makes its output part of the
            // result.
            WaitForUiThread();
            return output.ToString();
        }

        public string SentAtStart { get; }

        static void WaitForUiThread()
        {
            // done.Set is queued behind the work already posted, so Wait returns once that work
            // has run.
            ManualResetEventSlim done = new ManualResetEventSlim();
            Globals.mainactivity.RunOnUiThread(done.Set);
            done.Wait();
        }

        public void Dispose()
        {
            // Console output is restored before the server stops.
            Console.SetOut(console);
            server.Dispose();
        }
    }

    public class BridgeTests : IClassFixture<RunningApp>
    {
        readonly RunningApp app;

        public BridgeTests(RunningApp app)
        {
            this.app = app;
        }

        static string Account()
        {
            // A GUID in "N" form gives each sign-up an address no earlier account uses.
            return Guid.NewGuid().ToString("N") + "@example.com";
        }

        [Fact]
        public void StartCreatesTheStoreAndShowsMain()
        {
            // Startup creates Syvilin.db in the Personal folder and gives the local user an
            // anonymous ID. It then loads main.htm and sets the subject to Algebra.
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Syvilin.db")));
            Assert.False(string.IsNullOrEmpty(SyvilinUser.getLocalUser(true).MWAnonUserID));
            Assert.Contains("[LoadDataWithBaseURL] file:///android_asset/htm/main.htm", app.SentAtStart);
            Assert.Contains("setSubject(\"Algebra\")", app.SentAtStart);
        }

        [Fact]
        public void SolveShowsTheAnswer()
        {
            Collection<WordInfo> words = new Collection<WordInfo>();
            // PopulateSubjects returns the topic text at [0] and its id at [1]; the solve payload
            // sends both.
            string[] topics = Globals.formatting.PopulateSubjects("2x+3=7", "Syvilin: Algebra", "", "", Globals.getProduct("Algebra"), ref words);
            string sent = app.Sent(() => app.Bridge.solve("{\"input\":\"2x+3=7\",\"topicId\":\"" + topics[1] + "\",\"topicText\":\"" + topics[0] + "\"}"));
            Assert.Contains("showSolution(", sent);
            // The solution reaches showSolution as JSON inside a string, so its quotes appear
            // escaped in the capture.
            Assert.Contains("\\\"last\\\":\\\"x=2\\\"", sent);
            // Without a subscription the page gets the answer, none of the steps.
            Assert.Contains("\\\"steps\\\":false", sent);
            Assert.DoesNotContain("MoreSteps", sent);
        }

        [Fact]
        public void SolveReadsPowersFractionsAndRoots()
        {
            // Topic ids are passed directly. Each answer is checked in the app's own notation.
            string power = app.Sent(() => app.Bridge.solve("{\"input\":\"x^3\",\"topicId\":\"14\",\"topicText\":\"Find the Derivative - d/dx\"}"));
            Assert.Contains("\\\"last\\\":\\\"3x^2\\\"", power);
            string fraction = app.Sent(() => app.Bridge.solve("{\"input\":\"1/2+1/3\",\"topicId\":\"2\",\"topicText\":\"Simplify\"}"));
            Assert.Contains("\\\"last\\\":\\\"5/6\\\"", fraction);
            Assert.Contains("\\\"last\\\":\\\"3x*~3:(2x)\\\"", app.Sent(() => app.Bridge.solve("{\"input\":\"√3:(54x^4)\",\"topicId\":\"65\",\"topicText\":\"Simplify\"}")));
        }

        [Fact]
        public void TopicsOfATypedPolynomial()
        {
            // Topics depend on the subject, so Algebra is set first; factoring is offered with id
            // 78.
            app.Sent(() => app.Bridge.setSubject("Algebra"));
            string sent = app.Sent(() => app.Bridge.getTopics("x^2-5x+6"));
            Assert.Contains("\\\"Factor\\\",\\\"78\\\"", sent);
            Assert.Contains("\\\"Find the Roots (Zeros)\\\"", sent);
        }

        [Fact]
        public void SolveReadsFunctions()
        {
            // The subject set here stays for later tests on the shared app.
            app.Sent(() => app.Bridge.setSubject("Calculus"));
            string sent = app.Sent(() => app.Bridge.solve("{\"input\":\"x^2-ln(x)\",\"topicId\":\"14\",\"topicText\":\"Find the Derivative - d/dx\"}"));
            Assert.Contains("\\\"last\\\":\\\"2x-1/x\\\"", sent);
        }

        [Fact]
        public void ExampleOfATopicWithoutOneIsReported()
        {
            string sent = app.Sent(() => app.Bridge.generateExample("{\"subject\":\"Algebra\",\"topicId\":\"1\"}"));
            Assert.Contains("showMessage(\"Topic 1 has no example.\")", sent);
        }

        [Fact]
        public void ExamplesOpenIntoChaptersAndPutAProblemOnMain()
        {
            // Expanding a subject node lists its chapters. An example is sent to loadProblem as
            // subject, problem text and topic id.
            string chapters = app.Sent(() => app.Bridge.expandExampleNode("{\"value\":\"Algebra\",\"text\":\"Algebra\",\"english\":\"Algebra\",\"category\":\"subject\"}"));
            Assert.Contains("\\\"Equations\\\",\\\"chapter\\\"", chapters);
            string example = app.Sent(() => app.Bridge.generateExample("{\"subject\":\"Algebra\",\"topicId\":\"30\"}"));
            Assert.Contains("loadProblem(\"[\\\"Algebra\\\",\\\"x^2-5x+6=0\\\",\\\"30\\\"]\")", example);
        }

        [Fact]
        public void GlossaryDefinitionSetsItsMathInTheAppsMode()
        {
            // Terms are linked as spans and the math is written as LaTeX between $ signs.
            string sent = app.Sent(() => app.Bridge.getGlossaryDefinition("168"));
            Assert.Contains(">complex numbers</span>", sent);
            Assert.Contains("$i^{2}=-1.$", sent);
        }

        [Fact]
        public void SignUpThenSignIn()
        {
            string email = Account();
            // Sign-up gives Globals.user a positive ID. Sign-out leaves the stored local user with
            // none.
            app.Sent(() => app.Bridge.signUp("{\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"email\":\"" + email + "\",\"password\":\"secret1\",\"confirm\":\"secret1\"}"));
            Assert.True(Globals.user.MWuserID > 0);
            app.Sent(() => app.Bridge.signOut());
            Assert.True(SyvilinUser.getLocalUser(true).MWuserID <= 0);

            // A wrong password only shows a message; the right one signs the account back in.
            string wrong = app.Sent(() => app.Bridge.signIn("{\"email\":\"" + email + "\",\"password\":\"other\"}"));
            Assert.Contains("showMessage(\"The email or password is incorrect.\")", wrong);
            app.Sent(() => app.Bridge.signIn("{\"email\":\"" + email + "\",\"password\":\"secret1\"}"));
            Assert.Equal(email, Globals.user.MWemail);
        }

        [Fact]
        public void SignInWithoutEmailAsksForIt()
        {
            string sent = app.Sent(() => app.Bridge.signIn("{\"email\":\"\",\"password\":\"secret1\"}"));
            Assert.Contains("showMessage(\"Please enter your email and password.\")", sent);
        }

        [Fact]
        public void SavedProblemIsListed()
        {
            string email = Account();
            app.Sent(() => app.Bridge.signUp("{\"firstName\":\"Bo\",\"lastName\":\"Ng\",\"email\":\"" + email + "\",\"password\":\"secret1\",\"confirm\":\"secret1\"}"));
            // The account is fresh, so the folder's first page lists exactly this one problem.
            string saved = app.Sent(() => app.Bridge.saveProblem("{\"input\":\"3x-1=8\",\"topicId\":\"1\",\"topicText\":\"Solve for x\"}"));
            Assert.Contains("showMessage(\"The problem was saved.\")", saved);
            string listed = app.Sent(() => app.Bridge.refreshProblems("{\"folderId\":\"0\",\"page\":\"0\"}"));
            Assert.Contains("3x-1=8", listed);
            Assert.Contains("\\\"count\\\":1", listed);
        }

        [Fact]
        public void PurchaseLeavesTheUserUnsubscribed()
        {
            app.Sent(() => app.Bridge.signUp("{\"firstName\":\"Cy\",\"lastName\":\"Oh\",\"email\":\"" + Account() + "\",\"password\":\"secret1\",\"confirm\":\"secret1\"}"));
            // purchase opens the Play Store with a VIEW intent, and the user is still unsubscribed
            // afterwards.
            string sent = app.Sent(() => app.Bridge.purchase("monthly"));
            Assert.Contains("[intent] android.intent.action.VIEW https://play.google.com/", sent);
            Assert.Contains("showSubscription(false)", sent);
            Assert.False(Globals.hasSubscription);
        }
    }
}
