/*
 * Links the app's HTML pages to its user, problem and solution stores and to the Solver. Page
 * script sends a JSON string to a public method, which parses it with read and reads or changes
 * the shared state in Globals: the user, the subject, the current problem, the subscription flag
 * and viewStepsPath. The method then answers through callPage, or moves to another page through
 * showPage. OnCreate must run first, because it sets Globals.mainactivity and the web view that
 * callPage and showPage depend on. Every successful sign-in ends in keepUser, and every sign-out
 * ends in signOut. solve, generateExample, loadProblem and loadSolution set Globals.problem before
 * the main page is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Newtonsoft.Json;
using RefDataSvc;
using Solver;
using Xamarin.Auth;
using Uri = Android.Net.Uri;

namespace Syvilin
{
    /// <summary>
    /// Hosts the web view that shows the app's pages. Page script calls the methods below through
    /// MWJavascriptInterface (the page's "Android" object) with its data as a JSON string, and each
    /// answers the page by calling one of its script functions.
    /// </summary>
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Serves as both the base URL for the loaded HTML, so that relative links resolve inside
        /// the htm asset folder, and as the first entry on the page stack.
        /// </summary>
        const string MainPage = "file:///android_asset/htm/main.htm";
        /// <summary>
        /// Number of rows in one page of saved problems or solutions. It is used to turn a
        /// zero-based page number into a one-based row range.
        /// </summary>
        const int PageSize = 10;

        /// <summary>
        /// Created once in OnCreate. callPage and showPage reach it only through RunOnUiThread, so
        /// code running on the thread pool, such as the Facebook lookup, can still drive the page.
        /// </summary>
        WebView webView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set before the web view exists, so initUser can reach this activity. Until then
            // initUser does nothing.
            Globals.mainactivity = this;

            webView = new WebView(this);
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebViewClient(new MWWebViewClient(this));
            webView.SetWebChromeClient(new MWWebChromeClient(this));
            // Page script reaches the public methods below through the object registered here
            // under the name "Android".
            webView.AddJavascriptInterface(new MWJavascriptInterface(this), "Android");
            SetContentView(webView);

            // The page HTML is read from the assets and loaded with MainPage as its base URL,
            // rather than loaded from that URL.
            webView.LoadDataWithBaseURL(MainPage, Globals.ReadAssetFile("htm/main.htm"), "text/html", "utf-8", "");
            Globals.AddToPageStack(MainPage);
        }

        /// <summary>
        /// The signed-in user was refreshed off the UI thread (SplashActivity): the page's header
        /// is brought up to date once the activity is showing.
        /// </summary>
        public static void initUser()
        {
            // If the activity has not been created yet, the refresh is skipped. The page then gets
            // its header when it asks for it.
            if (Globals.mainactivity != null)
            {
                Globals.mainactivity.headerLoaded();
            }
        }

        /// <summary>Calls a script function of the page with one value, sent as a JSON literal.</summary>
        void callPage(string function, object value)
        {
            // The value is serialized to JSON, so a dictionary arrives as an object literal and a
            // string as a quoted literal. When a caller passes text that is already serialized,
            // the script function receives a string that it must parse itself.
            string script = "javascript:(function() {" + function + "(" + JsonConvert.SerializeObject(value) + ");})()";
            RunOnUiThread(() => webView.LoadUrl(script));
        }

        /// <summary>Opens one of the app's pages, as a syvilin:// link does.</summary>
        void showPage(string page)
        {
            RunOnUiThread(() => new MWWebViewClient(this).ShouldOverrideUrlLoading(webView, "syvilin://" + page));
        }

        /// <summary>
        /// Page data is a flat JSON object of string values. Indexing the result with a key it
        /// lacks throws KeyNotFoundException.
        /// </summary>
        static Dictionary<string, string> read(string data)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
        }

        bool signedIn
        {
            // An anonymous user has an ID of zero or less. Only a positive ID counts as signed in.
            get { return Globals.user.MWuserID > 0; }
        }

        /// <summary>Each page asks for its header: who is signed in, the subscription and the subject.</summary>
        public void headerLoaded()
        {
            // For a user who is not signed in, email and firstName are sent as empty strings. The
            // subscription flag and the subject come from Globals either way.
            callPage("setHeader", new Dictionary<string, object> {
                { "signedIn", signedIn },
                { "email", signedIn ? Globals.user.MWemail : "" },
                { "firstName", signedIn ? Globals.user.MWfirstName : "" },
                { "subscription", Globals.hasSubscription },
                { "subject", Globals.subject }
            });
        }

        /// <summary>The user is kept locally and in the account store, and the device registered.</summary>
        void keepUser(SyvilinUser user)
        {
            // The user is saved locally and then read back, so Globals.user holds the stored copy
            // rather than the object passed in. The device is registered under its ID, and the
            // subscription is checked again before the header is drawn so the header shows the
            // current subscription.
            user.saveLocal();
            Globals.user = SyvilinUser.getLocalUser(true);
            Globals.AddToKeychain(this, Globals.user.MWemail);
            Globals.register(Globals.user.MWuserID);
            Globals.hasSubscription = Globals.user.hasSubscription();
            headerLoaded();
            // Signing in on the way to the steps goes back to the problem.
            showPage("main");
        }

        public void signIn(string data)
        {
            Dictionary<string, string> d = read(data);
            // Empty fields are rejected before any lookup takes place.
            if (d["email"] == "" || d["password"] == "")
            {
                callPage("showMessage", "Please enter your email and password.");
                return;
            }
            SyvilinUser user = SyvilinUser.getUserByEmailPassword(d["email"], d["password"]);
            // A failed lookup still returns a user, with an ID of zero or less, rather than null.
            if (user.MWuserID <= 0)
            {
                callPage("showMessage", "The email or password is incorrect.");
                return;
            }
            // The device's anonymous ID is carried over into the signed-in user before it is kept.
            user.MWAnonUserID = Globals.user.MWAnonUserID;
            keepUser(user);
        }

        /// <summary>
        /// Facebook's sign-in page gives an account whose token reads the profile; the user is
        /// the one with that Facebook id, or the one with that email, or a new one.
        /// </summary>
        public void signInFB()
        {
            // The page is handed to the authenticator UI, started at the end of this method.
            // Everything that follows runs in the Completed handler once that UI closes.
            OAuth2Authenticator auth = new OAuth2Authenticator("Syvilin", "email", new System.Uri("https://m.facebook.com/dialog/oauth/"), new System.Uri("https://www.facebook.com/connect/login_success.html"));
            auth.Completed += async (sender, e) => {
                if (!e.IsAuthenticated)
                {
                    callPage("showMessage", "Facebook sign in was cancelled.");
                    return;
                }
                // The token from the completed account signs a Graph request for the profile
                // fields used below.
                OAuth2Request request = new OAuth2Request("GET", new System.Uri("https://graph.facebook.com/me?fields=id,email,first_name,last_name"), null, e.Account);
                Response response = await request.GetResponseAsync();
                Dictionary<string, string> profile = read(response.GetResponseText());
                // The user lookups and the save run on the thread pool. keepUser can be called
                // from there because callPage and showPage switch to the UI thread.
                ThreadPool.QueueUserWorkItem(o => {
                    // Lookup order: the Facebook id first, then the email, then a new user built
                    // from the profile. For example, an existing email account with no Facebook id
                    // is found at the second step and gets the id linked to it.
                    long fbid = Convert.ToInt64(profile["id"]);
                    SyvilinUser user = SyvilinUser.getUserByFBID(fbid);
                    if (user.MWuserID <= 0)
                    {
                        user = SyvilinUser.getUserByEmail(profile["email"]);
                    }
                    if (user.MWuserID <= 0)
                    {
                        user = new SyvilinUser();
                        user.MWemail = profile["email"];
                        user.MWfirstName = profile["first_name"];
                        user.MWlastName = profile["last_name"];
                        user.MWsignupDate = DateTime.Now;
                        user.MWsignupDevice = "Android";
                    }
                    // FBID and the anonymous ID are set, and the user is saved, on every path,
                    // including for users that already exist.
                    user.FBID = fbid;
                    user.MWAnonUserID = Globals.user.MWAnonUserID;
                    user.save();
                    keepUser(user);
                });
            };
            StartActivity(auth.GetUI(this));
        }

        public void signUp(string data)
        {
            Dictionary<string, string> d = read(data);
            // Checks run in this order: email format, then a non-empty password typed the same
            // twice, then no existing account. Only the first failure is reported.
            if (!RegexUtilities.IsValidEmail(d["email"]))
            {
                callPage("showMessage", "Please enter a valid email address.");
                return;
            }
            if (d["password"] == "" || d["password"] != d["confirm"])
            {
                callPage("showMessage", "Please enter the same password twice.");
                return;
            }
            if (SyvilinUser.getUserByEmail(d["email"]).MWuserID > 0)
            {
                callPage("showMessage", "An account with this email already exists.");
                return;
            }
            SyvilinUser user = new SyvilinUser();
            user.MWemail = d["email"];
            // Only the hash is stored. A null hash ends sign-up before anything is saved.
            user.MWpassword = SecurityHelper.createHash(d["password"]);
            if (user.MWpassword == null)
            {
                callPage("showMessage", "The account could not be created. Please try again later.");
                return;
            }
            user.MWfirstName = d["firstName"];
            user.MWlastName = d["lastName"];
            user.MWsignupDate = DateTime.Now;
            user.MWsignupDevice = "Android";
            user.MWAnonUserID = Globals.user.MWAnonUserID;
            user.save();
            // After save, an ID of zero or less means the server did not create the account.
            if (user.MWuserID <= 0)
            {
                callPage("showMessage", "The account could not be created. Please try again later.");
                return;
            }
            keepUser(user);
        }

        /// <summary>The local user is removed; the anonymous id stays with the device.</summary>
        public void signOut()
        {
            // The anonymous ID is read before the local user is deleted, then written into the new
            // empty user, so it survives the sign-out.
            string anonUserID = Globals.user.MWAnonUserID;
            SyvilinUser.deleteLocal();
            Globals.user = new SyvilinUser();
            Globals.user.MWAnonUserID = anonUserID;
            Globals.user.saveLocal();
            Globals.hasSubscription = false;
            // Clears the pending steps detour that viewSteps may have set.
            Globals.viewStepsPath = false;
            headerLoaded();
            showPage("main");
        }

        public void forgotPassword(string data)
        {
            string email = read(data)["email"];
            if (!RegexUtilities.IsValidEmail(email))
            {
                callPage("showMessage", "Please enter a valid email address.");
                return;
            }
            string result = "";
            DataSvcClient svc = DataSvcHelper.CreateClient();
            // Set by the completion handler and polled by WaitForCompletion. This makes the
            // asynchronous service call block this method until it finishes.
            bool completed = false;
            EventHandler<forgotPasswordCompletedEventArgs> handler = delegate (object sender, forgotPasswordCompletedEventArgs e) {
                // The handler closes the client itself. On error it logs the exception and leaves
                // result empty.
                DataSvcHelper.CloseClient(svc);
                if (e.Error == null)
                {
                    result = e.Result;
                }
                else
                {
                    Globals.logException("forgotPassword", e.Error);
                }
                // Volatile.Write makes the flag visible to the thread waiting in
                // WaitForCompletion.
                Volatile.Write(ref completed, true);
            };
            svc.forgotPasswordCompleted += handler;
            svc.forgotPasswordAsync(email);
            DataSvcHelper.WaitForCompletion(svc, ref completed);
            // The handler is removed once the wait ends.
            svc.forgotPasswordCompleted -= handler;
            // Any result other than "Success", including an empty result after an error, produces
            // the not-found message.
            callPage("showMessage", result == "Success" ? "A new password has been sent to " + email + "." : "No account was found for " + email + ".");
        }

        public void setSubject(string data)
        {
            // The data here is the subject name itself, not JSON.
            Globals.subject = data;
        }

        /// <summary>The topics for the typed problem: [topic, id, topic, id, ..., selected index].</summary>
        public void getTopics(string data)
        {
            Collection<WordInfo> words = new Collection<WordInfo>();
            // The ref words collection is required by PopulateSubjects. Only the returned array is
            // sent to the page.
            string[] topics = Globals.formatting.PopulateSubjects(data, "Syvilin: " + Globals.subject, "", "", Globals.getProduct(Globals.subject), ref words);
            callPage("showTopics", JsonConvert.SerializeObject(topics));
        }

        /// <summary>
        /// Solves the problem for the topic; the steps are shown to a subscriber, the answer to
        /// everyone else. The solution is saved.
        /// </summary>
        public void solve(string data)
        {
            Dictionary<string, string> d = read(data);
            int topicID = Convert.ToInt32(d["topicId"]);
            // Globals.problem is replaced with the problem as typed, so the main page can show it
            // again.
            Globals.problem = new SyvilinProblem();
            Globals.problem.SubjectID = Globals.getSubject(Globals.subject);
            Globals.problem.TopicID = topicID;
            Globals.problem.TopicText = d["topicText"];
            Globals.problem.InputText = d["input"];

            Problem problem = new Problem(Globals.formatting.SolverMathML(d["input"], Globals.getProduct(Globals.subject)), Globals.subject, topicID, d["topicText"], CultureInfo.CurrentCulture);
            StepHolder steps = problem.Solve();
            // Only a subscriber gets the steps. Everyone else gets just the answer, built below.
            bool stepByStep = Globals.hasSubscription;
            string html;
            try
            {
                html = problem.success ? steps.ToHTML(CultureInfo.CurrentCulture, stepByStep) : problem._errorMessage;
                if (problem.success && !stepByStep)
                {
                    // The answer alone: the last step's math, without its explanation and its own steps.
                    html = string.Concat(steps[steps.Count - 1].Skip(1).Select(line => "<div class='Explanation'>" + line.ToHTML(CultureInfo.CurrentCulture, false) + "</div>"));
                }
            }
            catch (Exception)
            {
                // Steps that can't be shown end the solution in the Solver's error.
                problem.success = false;
                problem._errorMessage = "The problem could not be solved for this topic.";
                html = problem._errorMessage;
            }

            // A solution record is saved on every path, failures included. Error and Comments
            // carry the outcome and the Solver's error message.
            SyvilinSolution solution = new SyvilinSolution();
            solution.TimeStamp = DateTime.Now;
            solution.MWuserID = Globals.user.MWuserID;
            solution.AnonUserID = Globals.user.MWAnonUserID;
            solution.Subject = Globals.subject;
            solution.TopicID = topicID;
            solution.TopicText = d["topicText"];
            solution.ProblemText = d["input"];
            solution.Device = "Android";
            solution.Culture = CultureInfo.CurrentCulture.Name;
            solution.Error = !problem.success;
            solution.Comments = problem._errorMessage;
            solution.StepByStep = stepByStep;
            solution.save();

            // The solution ID lets solutionFeedback find this record again. The HTML has glossary
            // terms marked, and "last" is the final step in input notation, stripped by
            // removeFrontPlusOrStarStatic, or empty on failure.
            callPage("showSolution", JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "solutionid", solution.ID },
                { "error", !problem.success },
                { "steps", stepByStep },
                { "html", Globals.formatting.FindGlossaryTerms(html, true, false) },
                { "last", problem.success ? Solver.Core.AlgStr.removeFrontPlusOrStarStatic(Solver.Example.changeToInputFormat(steps.last)) : "" }
            }));
        }

        public void saveProblem(string data)
        {
            if (!signedIn)
            {
                showPage("signin");
                return;
            }
            Dictionary<string, string> d = read(data);
            SyvilinProblem problem = new SyvilinProblem();
            problem.TimeStamp = DateTime.Now;
            problem.MWuserID = Globals.user.MWuserID;
            // A folder ID of 0 is the value refreshProblems treats as not filtering by folder.
            problem.FolderID = 0;
            problem.SubjectID = Globals.getSubject(Globals.subject);
            problem.TopicID = Convert.ToInt32(d["topicId"]);
            problem.TopicText = d["topicText"];
            problem.InputText = d["input"];
            problem.save();
            // After save, an ID of zero or less means the problem was not stored.
            callPage("showMessage", problem.ID > 0 ? "The problem was saved." : "The problem could not be saved.");
        }

        /// <summary>The glossary entry with this index (from FindGlossaryTerms), as HTML.</summary>
        public void getGlossaryDefinition(string data)
        {
            // The data is the index as a plain number, not JSON.
            callPage("showGlossary", Globals.formatting.GlossaryDefinition(Convert.ToInt32(data), true, true));
        }

        /// <summary>
        /// The examples tree: a subject opens into its chapters, a chapter into its topics, each
        /// node sent as [value, text, chapter, category].
        /// </summary>
        public void expandExampleNode(string data)
        {
            Dictionary<string, string> d = read(data);
            List<string[]> nodes = new List<string[]>();
            // d["value"] is the subject for both subject and chapter nodes, because chapter nodes
            // carry the subject as their value. It selects the product whose chapter menu is read.
            Solver.Input.ChapterMenu menu = new Solver.Input.ChapterMenu(Globals.getProduct(d["value"]), false);
            menu.ci = CultureInfo.CurrentUICulture;
            if (d["category"] == "subject")
            {
                foreach (KeyValuePair<string, string> chapter in menu.GetChapterListAlternate(false))
                {
                    // For a chapter node, the text is the dictionary value and the chapter slot
                    // holds the key.
                    nodes.Add(new string[] { d["value"], chapter.Value, chapter.Key, "chapter" });
                }
            }
            else if (d["category"] == "chapter")
            {
                // A chapter is expanded by the text it was shown with. Each topic node carries the
                // topic ID as its value and the chapter text in its chapter slot.
                foreach (KeyValuePair<string, int> topic in menu.GetSubjectsForChapterKVP(d["text"]))
                {
                    nodes.Add(new string[] { topic.Value.ToString(), topic.Key, d["text"], "topic" });
                }
            }
            // A category other than subject or chapter sends an empty list.
            callPage("showExampleNodes", JsonConvert.SerializeObject(nodes));
        }

        /// <summary>An example problem of the topic, put on the main page ready to solve.</summary>
        public void generateExample(string data)
        {
            Dictionary<string, string> d = read(data);
            // The topic is built from its ID string, and the example uses the user's difficulty
            // setting as its complexity.
            Solver.Subject topic = new Solver.Subject(d["topicId"]);
            string example;
            try
            {
                // The input notation, which ExampleFormat writes as it is typed.
                example = Globals.ExampleFormat(new Solver.Example(topic) { complexity = Globals.user.MWexampleDifficulty }.ToInputFormat());
            }
            catch (InvalidOperationException e)
            {
                // Only an InvalidOperationException is turned into a message for the page.
                callPage("showMessage", e.Message);
                return;
            }
            // The subject and problem are set only after an example was made, so a failure leaves
            // the main page's current problem unchanged.
            Globals.subject = d["subject"];
            Globals.problem = new SyvilinProblem();
            Globals.problem.SubjectID = Globals.getSubject(d["subject"]);
            Globals.problem.TopicID = topic.id;
            Globals.problem.TopicText = topic.userScreen;
            Globals.problem.InputText = example;
            showPage("main");
        }

        /// <summary>One page of the user's saved problems (all, or one folder's) and the folders.</summary>
        public void refreshProblems(string data)
        {
            if (!signedIn)
            {
                showPage("signin");
                return;
            }
            Dictionary<string, string> d = read(data);
            // A folder ID above zero lists that folder. Zero or less lists all of the user's
            // problems.
            int folderID = Convert.ToInt32(d["folderId"]);
            int page = Convert.ToInt32(d["page"]);
            Collection<SyvilinProblem> problems;
            int count;
            if (folderID > 0)
            {
                // Rows are one-based and the range includes both ends. For example, page 0 is rows
                // 1 to 10, and page 2 is rows 21 to 30.
                problems = SyvilinProblem.getProblemsByFolderID(folderID, page * PageSize + 1, (page + 1) * PageSize);
                count = SyvilinProblem.getProblemsCountByFolderID(folderID);
            }
            else
            {
                problems = SyvilinProblem.getProblemsByUserID(Globals.user.MWuserID, page * PageSize + 1, (page + 1) * PageSize);
                count = SyvilinProblem.getProblemsCountByUserID(Globals.user.MWuserID);
            }
            // count is the total across all pages, for the pager. Folders go as [id, name] and
            // problems as [id, subject, topic, input].
            callPage("showProblems", JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "count", count },
                { "folders", SyvilinFolder.getFoldersByUserID(Globals.user.MWuserID, FolderTypes.Problem).Select(f => new string[] { f.ID.ToString(), f.Name }) },
                { "items", problems.Select(p => new string[] { p.ID.ToString(), Globals.getSubject(p.SubjectID), p.TopicText, p.InputText }) }
            }));
        }

        /// <summary>The saved problem goes to the main page, which shows it (MWWebViewClient.OnPageFinished).</summary>
        public void loadProblem(string data)
        {
            // The data is the problem ID as a plain number.
            SyvilinProblem problem = SyvilinProblem.getProblem(Convert.ToInt32(data));
            Globals.problem = problem;
            Globals.subject = Globals.getSubject(problem.SubjectID);
            showPage("main");
        }

        public void refreshSolutions(string data)
        {
            if (!signedIn)
            {
                showPage("signin");
                return;
            }
            int page = Convert.ToInt32(read(data)["page"]);
            // Uses the same one-based row range as refreshProblems. For example, page 1 is rows 11
            // to 20.
            Collection<SyvilinSolution> solutions = SyvilinSolution.getSolutionsByUserID(Globals.user.MWuserID, page * PageSize + 1, (page + 1) * PageSize);
            callPage("showSolutions", JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "count", SyvilinSolution.getSolutionsCountByUserID(Globals.user.MWuserID) },
                { "items", solutions.Select(s => new string[] { s.ID.ToString(), s.Subject, s.TopicText, s.ProblemText }) }
            }));
        }

        /// <summary>A past solution's problem goes to the main page to be solved again.</summary>
        public void loadSolution(string data)
        {
            SyvilinSolution solution = SyvilinSolution.getSolution(Convert.ToInt32(data));
            Globals.subject = solution.Subject;
            // The problem is rebuilt from the solution's stored fields. No saved problem record is
            // involved.
            Globals.problem = new SyvilinProblem();
            Globals.problem.SubjectID = Globals.getSubject(solution.Subject);
            Globals.problem.TopicID = solution.TopicID;
            Globals.problem.TopicText = solution.TopicText;
            Globals.problem.InputText = solution.ProblemText;
            showPage("main");
        }

        /// <summary>Saves the user and sends the settings page the saved user.</summary>
        void saveSettings(string message)
        {
            // The whole user object is serialized for the settings page. The refresh is sent
            // before the message.
            Globals.user.save();
            callPage("refreshSettings", JsonConvert.SerializeObject(Globals.user));
            callPage("showMessage", message);
        }

        public void updateMathSettings(string data)
        {
            Dictionary<string, string> d = read(data);
            // Each value arrives as a string and is converted to a 16-bit integer.
            Globals.user.MWstepDetail = Convert.ToInt16(d["stepDetail"]);
            Globals.user.MWexampleDifficulty = Convert.ToInt16(d["exampleDifficulty"]);
            Globals.user.MWroundVar = Convert.ToInt16(d["roundVar"]);
            saveSettings("Your math settings were saved.");
        }

        public void updateEmailSettings(string data)
        {
            string email = read(data)["email"];
            if (!RegexUtilities.IsValidEmail(email))
            {
                callPage("showMessage", "Please enter a valid email address.");
                return;
            }
            // The email is refused if any account already has it. The keychain is updated before
            // the save.
            if (SyvilinUser.getUserByEmail(email).MWuserID > 0)
            {
                callPage("showMessage", "An account with this email already exists.");
                return;
            }
            Globals.user.MWemail = email;
            Globals.AddToKeychain(this, email);
            saveSettings("Your email was saved.");
        }

        public void updatePasswordSettings(string data)
        {
            Dictionary<string, string> d = read(data);
            // The current password is checked against the stored hash before the new one is
            // validated.
            if (!SecurityHelper.isMatchingHash(d["oldPassword"], Globals.user.MWpassword))
            {
                callPage("showMessage", "The current password is incorrect.");
                return;
            }
            if (d["newPassword"] == "" || d["newPassword"] != d["confirm"])
            {
                callPage("showMessage", "Please enter the same new password twice.");
                return;
            }
            string hash = SecurityHelper.createHash(d["newPassword"]);
            // A null hash leaves the stored password unchanged.
            if (hash == null)
            {
                callPage("showMessage", "The password could not be saved. Please try again later.");
                return;
            }
            Globals.user.MWpassword = hash;
            saveSettings("Your password was saved.");
        }

        public void updateGeneralSettings(string data)
        {
            Dictionary<string, string> d = read(data);
            Globals.user.MWfirstName = d["firstName"];
            Globals.user.MWlastName = d["lastName"];
            saveSettings("Your settings were saved.");
        }

        /// <summary>The page has confirmed; the account goes on the server and on the device.</summary>
        public void deleteAccount(string data)
        {
            // The account is deleted while Globals.user still holds it. signOut then replaces the
            // local user, keeping the anonymous ID.
            Globals.user.delete();
            signOut();
        }

        public void solutionFeedback(string data)
        {
            Dictionary<string, string> d = read(data);
            SyvilinSolution solution = SyvilinSolution.getSolution(Convert.ToInt32(d["solutionId"]));
            solution.Rating = Convert.ToInt16(d["rating"]);
            // Feedback comments replace whatever solve stored in Comments, including the Solver's
            // error message.
            solution.Comments = d["comments"];
            solution.save();
            callPage("showMessage", "Thank you for your feedback.");
        }

        /// <summary>
        /// The steps are for subscribers: a subscriber gets the problem solved again with steps,
        /// anyone else is sent to sign in (then back to the problem) or to the store.
        /// </summary>
        public void viewSteps()
        {
            // Checks run in order: a subscription first, then sign-in status.
            if (Globals.hasSubscription)
            {
                showPage("main");
            }
            else if (!signedIn)
            {
                // The flag records that sign-up began from the steps. signOut clears it.
                Globals.viewStepsPath = true;
                showPage("signup");
            }
            else
            {
                showPage("store");
            }
        }

        /// <summary>
        /// The plan is bought in the Play store; the subscription is then what the server holds
        /// for the user.
        /// </summary>
        public void purchase(string plan)
        {
            if (!signedIn)
            {
                showPage("signin");
                return;
            }
            // The plan is passed as the sku parameter of the Play store link.
            StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=com.galmevex.syvilin.android&sku=" + plan)));
            // The subscription is read back from the user's server record and sent to the page.
            Globals.hasSubscription = Globals.user.hasSubscription();
            callPage("showSubscription", Globals.hasSubscription);
        }

        public void cancelSubscription()
        {
            // The flag is read again after cancelling. The header is redrawn because it shows the
            // subscription.
            Globals.user.cancelSubscription();
            Globals.hasSubscription = Globals.user.hasSubscription();
            headerLoaded();
            callPage("showSubscription", Globals.hasSubscription);
        }
    }
}
