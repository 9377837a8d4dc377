/*
 * Connects the app to its remote service and to the local Solver library for account,
 * subscription, solving, topic and example work. Most network methods serialize a request with
 * Newtonsoft.Json and post it to a path under the APISvcEndpoint resource. On success they save
 * the returned user, with the response token copied onto it, through saveLocal. Failures are
 * mostly logged with Globals.LogException and returned as failure response objects or APIResult
 * values rather than thrown. Solving, topic lookup and example browsing run the Solver library on
 * the device. State is shared through Config (platform, anonUserId), the locally saved user and
 * Globals.problem, and init is the call that stores the platform later read by signOut.
 */
using System;
using System.Text;
using Solver;
using Solver.Input;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace ZalleTo
{
	public static class API
    {

		/// <summary>
		/// Startup sequence. It is async void, so callers cannot await it, and exceptions outside
		/// its own try block are not returned to them. The steps are: reset history pages, record
		/// the platform, start solver setup, then run the network work, but only when a connection
		/// is reported.
		/// </summary>
		public static async void init(string platform)
		{
			// 
			// reset the history pages
			// 
			Globals.ResetHistoryPages();

			//
			// set the platform in config
			//
			Config.Set("platform", platform);

			// 
			// setup the solver
			// 
			Task.Run(() =>
			{
				// Runs on a thread-pool task that init never awaits, so solver setup continues in
				// the background while the rest of init proceeds.
				Solver.SolverSetup.Initialize();
			});

			// 
			// get the local user
			// 
			SyvilinUserDTO user = SyvilinUserDTO.getLocal();

			// Everything below needs the service, so with no connection the anonymous id, solution
			// sync and user refresh are skipped until the next init.
			if(DataSvcHelper.IsConnected())
			{
				// let's register this device, if necessary. the anonUserId will be empty the 
				// first time this is called after install
				if(string.IsNullOrEmpty(Config.Get("anonUserId")))
				{
					// Awaited so that anonymousUser can store anonUserId in Config before
					// SyncSolutions and later calls read it. The device name fills both sourcePath
					// and device.
					await API.anonymousUser(new anonymousUserRequestData { userId = user.MWuserID.ToString(), sourcePath = Globals.GetDeviceName(), device = Globals.GetDeviceName(),
						culture = "en" });
				}

				// A sync failure is only logged, so the user refresh below still runs.
				try
				{
					SolutionDTO.SyncSolutions();
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.init.SyncSolutions", ex);
				}

				// The refresh from the service happens only when the local user has an id by
				// DataHelper.IsNull's rule, so an anonymous local user skips straight to
				// refreshSubscription.
				if(!DataHelper.IsNull(user.MWuserID))
				{
					//
					// first get the updated user from the service
					//
					SyvilinUserDTO user2 = await SyvilinUserDTO.getUserByID(user.MWuserID);

					// The fetched record replaces the local one only if the service returned a
					// user id and the subscription id is unchanged. If the service reports a
					// different subscription, the local record is kept as is.
					if(!DataHelper.IsNull(user2.MWuserID))
					{
						//
						// now if the sub id and user id are the same, update the local user
						//
						if(user.MWSubscriptionID == user2.MWSubscriptionID)
						{
							// The token from the local user is copied onto the fetched record
							// before saving, so the stored copy keeps the token the device already
							// held.
							user2.Token = user.Token;
							user2.saveLocal();
						}
					}
				}

				//get the user again for the latest subscription stuff jic
				user = SyvilinUserDTO.getLocal();

				//
				// step - refreshSubscription
				//
				user.refreshSubscription();
			}
		}

		#region MockSolutions

		/// <summary>
		/// Writes three fixed sample solutions to local storage through SolutionDTO.Save. Each has
		/// user id 0, AnonUserID "999", rating 4 and the "Rating Test" comment, with
		/// MoreStepsClicks set to the DataHelper.Int32Null sentinel.
		/// </summary>
		private static void MockSolutions()
		{
			new SolutionDTO()
			{
				TimeStamp = DateTime.Now,
				MWuserID = 0,
				Subject = "Algebra",
				TopicID = 1095,
				TopicText = "Add",
				ProblemText = "9+9+9",
				LatexText = @"<div id=""elem1""><script type=""math/mml""><math><mrow><mrow><mrow><mn><mn id=""elem3"">9</mn></mn></mrow><mo id=""elem4"">+</mo><mrow><mn><mn id=""elem7"">9</mn></mn></mrow></mrow><mo id=""elem8"">+</mo><mrow><mn><mn id=""elem11"">9</mn></mn></mrow></mrow></math></script></div>",
				Device = "android1",
				Culture = "en-US",
				Error = false,
				Rating = 4,
				Comments = "Rating Test",
				StepByStep = false,
				AnonUserID = "999",
				MoreStepsClicks = DataHelper.Int32Null,
				Version = "3.0"
			}.Save();

			new SolutionDTO()
			{
				TimeStamp = DateTime.Now,
				MWuserID = 0,
				Subject = "Algebra",
				TopicID = 1095,
				TopicText = "Add",
				ProblemText = "8+8+8",
				LatexText = @"<div id=""elem1""><script type=""math/mml""><math><mrow><mrow><mrow><mn><mn id=""elem3"">8</mn></mn></mrow><mo id=""elem4"">+</mo><mrow><mn><mn id=""elem7"">8</mn></mn></mrow></mrow><mo id=""elem8"">+</mo><mrow><mn><mn id=""elem11"">8</mn></mn></mrow></mrow></math></script></div>",
				Device = "android1",
				Culture = "en-US",
				Error = false,
				Rating = 4,
				Comments = "Rating Test",
				StepByStep = false,
				AnonUserID = "999",
				MoreStepsClicks = DataHelper.Int32Null,
				Version = "3.0"
			}.Save();

			new SolutionDTO()
			{
				TimeStamp = DateTime.Now,
				MWuserID = 0,
				Subject = "Algebra",
				TopicID = 395,
				TopicText = "Evaluate",
				ProblemText = "54!",
				LatexText = @"<div id=""elem1""><script type=""math/mml""><math><mrow><mn><mn id=""elem3"">5</mn><mn id=""elem4"">4</mn></mn><mo id=""elem5"">!</mo></mrow></math></script></div>",
				Device = "android1",
				Culture = "en-US",
				Error = false,
				Rating = 4,
				Comments = "Rating Test",
				StepByStep = false,
				AnonUserID = "999",
				MoreStepsClicks = DataHelper.Int32Null,
				Version = "3.0"
			}.Save();

		}

		#endregion

		//isAlive
		public static bool isAlive()
		{
			// Any failure in the probe, including a timeout, a network error or a non-numeric
			// body, ends in the catch and returns false.
			try
			{
				HttpClient client = DataSvcHelper.createClient();
				// A short 2 second timeout for the probe, on this request only: the client is shared.
				// The body is a JSON-quoted integer, so the quotes are stripped before conversion.
				// A non-numeric body throws and falls to the catch.
				int serverYear = Convert.ToInt32((client.GetAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "alive/", new System.Threading.CancellationTokenSource(new TimeSpan(0, 0, 2)).Token).Result.Content.ReadAsStringAsync().Result).ToString().Replace(@"""",""));
				int deviceYear = DateTime.Now.Year;
				// The probe counts as alive only when the server's year is within one of the
				// device clock's year. With device year Y, a server body of Y-1, Y or Y+1 passes,
				// and Y+2 returns false.
				if (serverYear <= deviceYear + 1 && serverYear >= deviceYear - 1)
				{
					return true;
				}
			}
			catch (Exception)
			{
				// nope, nothing to do here
			}
			return false;
		}

		/// <summary>
		/// Request shape whose members are all strings, including flags such as save and isexample,
		/// so values travel as text in the JSON.
		/// </summary>
		public class TestSolveData
		{
			public string userid { get; set; }
			public string subject { get; set; }
			public string topictext { get; set; }
			public string topicid { get; set; }
			public string asciitext { get; set; }
			public string mathml { get; set; }
			public string device { get; set; }
			public string culture { get; set; }
			public string language { get; set; }
			public string save { get; set; }
			public string version { get; set; }
			public string anonuserid { get; set; }
			public string isexample { get; set; }
		}
		/// <summary>
		/// Adds the solver output fields to the common ResponseData status fields.
		/// </summary>
		public class solveResponseData : ResponseData
		{
			public long solutionid { get; set; }
			public string solutionhtml { get; set; }
			public string graphinput { get; set; }
			public bool error { get; set; }
		}

		/// <summary>
		/// Registers the device anonymously and stores the service's AnonUserId in Config, but only
		/// when the response status is Success. init calls this only while anonUserId is empty.
		/// </summary>
		public static async Task<anonymousUserResponseData> anonymousUser(anonymousUserRequestData data)
		{
				anonymousUserResponseData responsedata = new anonymousUserResponseData();
				try
				{
					// The culture is copied into incomingCulture before serialization, so the
					// posted JSON carries the same value under both names.
					data.incomingCulture = data.culture;

					HttpClient client = DataSvcHelper.createClient();
					string JsonData = JsonConvert.SerializeObject(data);
					string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "anonymousUser/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
					responsedata = JsonConvert.DeserializeObject<anonymousUserResponseData>(response);

					if(responsedata.status == ResponseStatuses.Success)
					{
						Config.Set("anonUserId", responsedata.AnonUserId);
					}
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.anonymousUser", ex);
					responsedata.status = ResponseStatuses.Failure;
					responsedata.message = ResponseMessages.Failure;
					responsedata.messageId = (int)MessageId.ErrorGeneric;
				}
				// If the post or parse throws, the caller still gets an object, with Failure
				// status and the generic message id.
				return responsedata;
		}

		/// <summary>
		/// Creates an account. A successful response's user is saved locally with its token and
		/// added to the keychain by email.
		/// </summary>
		public static async Task<userResponseData> signUp(signInUpData data)
		{
				userResponseData responsedata = new userResponseData();

				// The stored anonymous id is attached before the request, so the service can link
				// the new account to the device registration that init made.
				data.anonUserId = Config.Get("anonUserId");

				try
				{
					HttpClient client = DataSvcHelper.createClient();
					string JsonData = JsonConvert.SerializeObject(data);
					string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "signUp/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
					responsedata = JsonConvert.DeserializeObject<userResponseData>(response);
					if (responsedata.status == ResponseStatuses.Success)
					{
						SyvilinUserDTO user = responsedata.user;

						//save the token
						user.Token = responsedata.token;

						//save user data locally
						user.saveLocal();

						//save to keychain
						Globals.AddUserToKeychain(user.MWemail);
					}
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.signUp", ex);
					responsedata.status = ResponseStatuses.Failure;
					responsedata.message = ResponseMessages.Failure;
					responsedata.messageId = (int)MessageId.ErrorGeneric;
				}
				return responsedata;

		}

		/// <summary>
		/// Signs in with credentials plus the current local subscription fields. On success the
		/// returned user and its token replace the local user.
		/// </summary>
		public static async Task<userResponseData> signIn(signInUpData data)
		{
			userResponseData responsedata = new userResponseData();
				data.anonUserId = Config.Get("anonUserId");

				try
				{
					SyvilinUserDTO user = SyvilinUserDTO.getLocal();

					//
					// the service may want these
					//
					data.subId = user.MWSubscriptionID.ToString();
					// Source, type and end date are sent as their ToString forms, so the service
					// receives enum names and a formatted date as plain strings.
					data.subSource = user.MWSubscriptionSource.ToString();
					data.subType = user.MWSubscriptionType.ToString();
					data.subEndDate = user.MWSubscriptionEndDate.ToString();

					// make the service request	
					HttpClient client = DataSvcHelper.createClient();
					string JsonData = JsonConvert.SerializeObject(data);
					// Unlike the other posts, this one has a 20 second cancellation token. A
					// cancelled wait throws and is reported through the catch below.
					string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "signIn/", new StringContent(JsonData, Encoding.UTF8, "application/json"), new System.Threading.CancellationTokenSource(new TimeSpan(0, 0, 20)).Token)).Content.ReadAsStringAsync();
					responsedata = JsonConvert.DeserializeObject<userResponseData>(response);
					if (responsedata.status == ResponseStatuses.Success)
					{
						SyvilinUserDTO returneduser = responsedata.user;

						//save the token
						returneduser.Token = responsedata.token;

						// The token must be set before saveLocal, because the saved user is what
						// later authorized calls read user.Token from.
						returneduser.saveLocal();

						//save to keychain
						Globals.AddUserToKeychain(returneduser.MWemail);
					}
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.signIn", ex);
					responsedata.status = ResponseStatuses.Failure;
					responsedata.message = ResponseMessages.Failure;
					// Sign-in failures use ErrorLoginFailed, where the other calls use ErrorGeneric.
					// signInFB sets no message id at all on failure.
					responsedata.messageId = (int)MessageId.ErrorLoginFailed;
				}
				return responsedata;
		}

		/// <summary>
		/// Same flow as signIn, posting to signInFB/ with no timeout token.
		/// </summary>
		public static async Task<userResponseData> signInFB(signInFBData data)
		{
			userResponseData responsedata = new userResponseData();
				data.anonUserId = Config.Get("anonUserId");

				try
				{
					SyvilinUserDTO user = SyvilinUserDTO.getLocal();

					//
					// the service may want these
					//
					data.subId = user.MWSubscriptionID.ToString();
					data.subSource = user.MWSubscriptionSource.ToString();
					data.subType = user.MWSubscriptionType.ToString();
					data.subEndDate = user.MWSubscriptionEndDate.ToString();

					HttpClient client = DataSvcHelper.createClient();
					string JsonData = JsonConvert.SerializeObject(data);
					string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "signInFB/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
					responsedata = JsonConvert.DeserializeObject<userResponseData>(response);

					if (responsedata.status == ResponseStatuses.Success)
					{
						SyvilinUserDTO returneduser = responsedata.user;

						//save the token
						returneduser.Token = responsedata.token;

						returneduser.saveLocal();

						//save to keychain
						Globals.AddUserToKeychain(returneduser.MWemail);
					}
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.signInFB", ex);
					responsedata.status = ResponseStatuses.Failure;
					responsedata.message = ResponseMessages.Failure;
				}
				return responsedata;
		}

		/// <summary>
		/// Replaces the saved user with a fresh empty SyvilinUserDTO, which drops the id, token and
		/// email.
		/// </summary>
		public static void signOut()
		{
			try
			{
				SyvilinUserDTO user = SyvilinUserDTO.getLocal();

				SyvilinUserDTO returneduser = new SyvilinUserDTO();

				//
				// store android subs on the anon user
				//
				string platform = Config.Get("platform");
				// Subscription fields carry over only when their source matches the store source
				// paired with the platform that init saved in Config. An iOS device keeps only
				// subscriptions from the source paired with iOS, and likewise for Android.
				if((platform == "iOS" && user.MWSubscriptionSource == SubscriptionSources.iTunes) ||
                   (platform == "Android" && user.MWSubscriptionSource == SubscriptionSources.GooglePlay))
				{
					returneduser.MWSubscriptionID = user.MWSubscriptionID;
					returneduser.MWSubscriptionSource = user.MWSubscriptionSource;
					returneduser.MWSubscriptionType = user.MWSubscriptionType;
					returneduser.MWSubscriptionEndDate = user.MWSubscriptionEndDate;
				}
					
				// Saved in every non-throwing case, so sign-out always leaves a user record, with
				// or without subscription data.
				returneduser.saveLocal();

			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.signOut", ex);
			}
		}

		/// <summary>
		/// Posts the request as is and returns the service's status. On an exception it returns a
		/// Failure status with the generic message id.
		/// </summary>
		public static async Task<ResponseData> forgotPassword(forgotPasswordData data)
		{
			ResponseData responsedata = new ResponseData();
				try
				{
					HttpClient client = DataSvcHelper.createClient();
					string JsonData = JsonConvert.SerializeObject(data);
					string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "forgotPassword/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
					responsedata = JsonConvert.DeserializeObject<ResponseData>(response);
				}
				catch (Exception ex)
				{
					Globals.LogException("ZalleTo.API.forgotPassword", ex);
					responsedata.status = ResponseStatuses.Failure;
					responsedata.message = ResponseMessages.Failure;
					responsedata.messageId = (int)MessageId.ErrorGeneric;
				}
				return responsedata;
		}

		/// <summary>
		/// Lists topic names for the entered problem using ChapterMenu.PopulateSubjects on the
		/// device. The result is a JSON array string in the APIResult. There is no await, so the
		/// work finishes before the task is returned.
		/// </summary>
		public static async Task<APIResult> getTopics(getTopicsData _data)
		{
			try
			{
				String[] topics = new String[0];
				// This markup is what an empty input produces. For it, topics stays a zero-length
				// array and the result data is "[]".
				if(_data.mathML != "<div id=\"elem1\"></div>")
				{
					ProductName product = Globals.getProduct(_data.subject);
					Collection<WordInfo> MWWords = new Collection<WordInfo>();
					topics = ChapterMenu.PopulateSubjects(_data.mathML, "", "", "", product, ref MWWords, Globals.GetCulture());
				}
				string JsonString = JsonConvert.SerializeObject(topics);
				return new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonString);
			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.getTopics", ex);
				return new APIResult(APIResultCode.Error, ex.Message, MessageId.NotSet, "");
			}
		}

		/// <summary>
		/// Solves a problem on the device and returns JSON with the solution HTML, the graph input,
		/// the error flag and the local solution id. Unless noSave is set, it also saves a
		/// SolutionDTO record and starts a sync.
		/// </summary>
		public static async Task<APIResult> solve(solveData data)
		{
			try
			{
				SyvilinUserDTO user = SyvilinUserDTO.getLocal();

				// get the data from the request
				string subject = data.subject;
				// Convert.ToInt32 turns a null topicId into 0. Non-numeric text throws, which
				// returns an Error APIResult carrying the exception message.
				int topicid = Convert.ToInt32(data.topicId);
				string topictext = data.topicText;
				string asciitext = data.asciiText;
				string mathMLText = data.mathML;
				bool noSave = data.noSave;
				string version = data.version;

				//
				// set up the problem to hold on to the information
				//
				Globals.problem = new SyvilinProblem
				{
					SubjectID = Globals.getSubject(subject),
					TopicID = topicid,
					TopicText = topictext,
					InputText = asciitext,
					LatexText = mathMLText
				};

				//body - solver
				bool showPrerequisites = user.hasSubscription();

				new Solver.Subject(topicid);
				ProductName product = Globals.getProduct(subject);
				Collection<WordInfo> MWWords = new Collection<WordInfo>();
				var tempexp = Problem.MathMLtoExplanation(mathMLText).ToSolverFormat();

				Problem problemWrapper = new Problem(mathMLText, subject, topicid, topictext, new System.Globalization.CultureInfo(Globals.GetCulture()));
				problemWrapper.TimeOutLength = 10000;

				// Solve does not throw on an unsolved problem in this flow. The outcome is read
				// afterwards from problemWrapper.success and _errorMessage.
				StepHolder stepHolder = problemWrapper.Solve();

				// Created even when noSave is true. In that case it is never saved or filled, and
				// the solutionid returned below is that unsaved object's LocalID.
				SolutionDTO newsol = new SolutionDTO();
				if (!noSave)
				{
					newsol.MWuserID = user.MWuserID;
					newsol.AnonUserID = user.MWAnonUserID;
					newsol.Subject = subject;
					newsol.TopicText = topictext;
					newsol.TopicID = topicid;
					newsol.ProblemText = asciitext;
					newsol.LatexText = mathMLText;
					newsol.Device = Globals.GetDeviceName();  //v2.7 renamed -- use GetDeviceName()
					newsol.Culture = Globals.GetCulture();
					newsol.Error = !problemWrapper.success;
					newsol.Comments = newsol.Error ? problemWrapper._errorMessage : "";
					newsol.StepByStep = showPrerequisites;
					newsol.TimeStamp = DateTime.UtcNow;
					newsol.Version = version;
					// This runs after the MWAnonUserID assignment above, so the stored record gets
					// the Config anonUserId, not the user's own value.
					newsol.AnonUserID = Config.Get("anonUserId");
				}

				// The subscription check picks the visitor. With a subscription, all steps are
				// rendered. Otherwise the answer-only visitor renders the output.
				TestTypes solutionlength = TestTypes.NotSet;
				if (user.hasSubscription())
				{
					solutionlength = TestTypes.AllSteps;
				}

				// Create a visitor
				Solver.Visitors.StepHolderBubbleVisitor sholderVisitor = null;
				// Always built, because it renders the saved Answer below even when the all-steps
				// visitor produces the displayed HTML.
				Solver.Visitors.AnswerOnlyBubbleVisitor answeronlyVisitor = new Solver.Visitors.AnswerOnlyBubbleVisitor(problemWrapper.ci, false);

				if (solutionlength == TestTypes.AllSteps)
				{
					sholderVisitor = new Solver.Visitors.AllStepsBubbleVisitor(problemWrapper.ci, false);
				}
				else
				{
					sholderVisitor = answeronlyVisitor;
				}

				Solver.Visitors.TagBuilder tagSolutionHolder = new Solver.Visitors.TagBuilder("div");

				// Build the output
				if (stepHolder.Count > 0)
				{
					// With zero steps the tag stays empty, so solutionhtml is the empty inner HTML
					// of the div.
					sholderVisitor.Visit(stepHolder, tagSolutionHolder);
				}

				if (!noSave)
				{
					// The answer is rendered only for a successful solve. A failed solve is saved
					// with Error true, the solver message in Comments and no Answer.
					if (!newsol.Error)
					{
						Solver.Visitors.TagBuilder tagAnswer = new Solver.Visitors.TagBuilder("div");
						answeronlyVisitor.Answer(tagAnswer, stepHolder);
						newsol.Answer = tagAnswer.innerHtml;
					}

					// Save comes first so that SyncSolutions, which runs next, finds the new
					// record among the local solutions.
					newsol.Save();
					SolutionDTO.SyncSolutions();
				}

				string JsonString = JsonConvert.SerializeObject(new solveResultData()
				{
					error = !problemWrapper.success,
					graphinput = stepHolder.GraphOutput(),
					solutionid = newsol.LocalID,
					solutionhtml = tagSolutionHolder.innerHtml
				});

				return new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonString);

			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.solve", ex);
				return new APIResult(APIResultCode.Error, ex.Message, MessageId.NotSet, "");
			}
		}

		/// <summary>
		/// Looks up a glossary entry by index, passing null as the second argument. Any exception
		/// is logged and returned as an empty string.
		/// </summary>
		public static async Task<string> getGlossaryDefinition(getGlossaryDefinitionData _data)
		{
			try
			{
				return Solver.Solver2.Explanations.Glossary.GetDefinition(_data.index, null);
			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.getGlossaryDefinition", ex);
				return "";
			}
		}

		/// <summary>
		/// Posts the email settings with the saved token as the Authorization scheme value. The
		/// response's user and token then overwrite the local user without a status check. If the
		/// response has no user, the dereference throws and the catch returns a fresh failure
		/// object.
		/// </summary>
		public static async Task<userResponseData> updateEmailSettings(updateEmailSettingsData data)
		{
            userResponseData returnData = new userResponseData();
            SyvilinUserDTO user = SyvilinUserDTO.getLocal();
			try
			{
				string JsonData = JsonConvert.SerializeObject(data);
				HttpClient client = DataSvcHelper.createClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(user.Token);
				string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "updateEmailSettings/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
				returnData = JsonConvert.DeserializeObject<userResponseData>(response);
				user = returnData.user;
				user.Token = returnData.token;
				user.saveLocal();
			}
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.updateEmailSettings", ex);
                returnData = new userResponseData
                {
                    status = ResponseStatuses.Failure,
                    message = ResponseMessages.Failure,
                    messageId = (int)MessageId.ErrorGeneric
                };
            }

			return returnData;
		}

		/// <summary>
		/// Saves the problem through SyvilinProblem.save under the current user's id. Errors are
		/// only logged, so the caller cannot tell whether the save succeeded.
		/// </summary>
		public static async Task saveProblem(saveProblemData data)
		{
			SyvilinUserDTO currUser = SyvilinUserDTO.getLocal();

			try
			{
				string subject = data.subject;
				int topicid = data.topicid;
				string topictext = data.topictext;
				string inputtext = data.inputtext;
				string presentationMathML = data.presentationmathml;
				await new SyvilinProblem
				{
					MWuserID = currUser.MWuserID,
					SubjectID = Globals.getSubject(subject),
					TopicID = topicid,
					TopicText = topictext,
					InputText = inputtext,
					LatexText = presentationMathML
				}.save();
			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.saveProblem", ex);
			}
		}

		/// <summary>
		/// Uploads one local solution and records the server's ID on it. SyncLock marks the record
		/// while the post is in flight. It is async void, so callers cannot await completion.
		/// </summary>
		public static async void SyncSolution(SolutionDTO solution)
		{
			try
			{
				HttpClient client = DataSvcHelper.createClient();
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				JsonSerializerSettings settings = new JsonSerializerSettings();
				// Dates are written in the "/Date(ticks)/" form instead of ISO 8601.
				settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
                string JsonData = JsonConvert.SerializeObject(solution, settings);
                // The JSON is built before the lock is set, so the posted body carries the earlier
                // SyncLock value. The lock is then saved before the network call, so the stored
                // record shows the sync in progress.
                solution.SyncLock = true;
                solution.Save();
                HttpResponseMessage response = await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "syncSolution", new StringContent(JsonData, Encoding.UTF8, "application/json"));
				if(response.IsSuccessStatusCode)
				{
					string _responseString = await response.Content.ReadAsStringAsync();
					solutionResponseData responsedata = JsonConvert.DeserializeObject<solutionResponseData>(_responseString);
					if(responsedata.status == ResponseStatuses.Success)
					{
						// Only a Success status updates the record with the server ID. A Failure
						// status logs the exception the service sent back.
						solution.ID = responsedata.solution.ID;
                        solution.Save();
					}
					else if (responsedata.status == ResponseStatuses.Failure)
					{
						Globals.LogException("ZalleTo.API.SyncSolution", responsedata.exception);
					}
				} 
				else
				{
					// For a non-success HTTP status, the posted body, reason phrase and response
					// body are logged together.
					string request = await response.RequestMessage.Content.ReadAsStringAsync();
					string _responseString = await response.Content.ReadAsStringAsync();
					Globals.LogMessage("ZalleTo.API.SyncSolution", "Error:" + Environment.NewLine + response.ReasonPhrase + Environment.NewLine + Environment.NewLine + "Request:" + Environment.NewLine + request + Environment.NewLine + Environment.NewLine + "Response:" + Environment.NewLine + _responseString);
				}

                // Reached after any response, including a Failure status or an HTTP error.
                // ForceSync is cleared in all of those cases, so such a record is not forced
                // again.
                solution.SyncLock = false;
                solution.ForceSync = false;
				solution.Save();
			}
			catch (Exception ex)
			{
                // On an exception only the lock is released. ForceSync keeps its value, so the
                // record remains flagged.
                solution.SyncLock = false;
                solution.Save();
				Globals.LogException("ZalleTo.API.SyncSolution", ex);
			}
		}

		/// <summary>
		/// Posts the password change with the saved token as the Authorization scheme value. Unlike
		/// updateEmailSettings, the local user is replaced only when the status is Success.
		/// </summary>
		public static async Task<userResponseData> updatePasswordSettings(updatePasswordSettingsData data)
		{
			userResponseData responsedata = new userResponseData();
			SyvilinUserDTO user = SyvilinUserDTO.getLocal();
			try
			{
				HttpClient client = DataSvcHelper.createClient();
				string JsonData = JsonConvert.SerializeObject(data);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(user.Token);
				string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "updatePasswordSettings/", new StringContent(JsonData, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
				responsedata = JsonConvert.DeserializeObject<userResponseData>(response);
				if (responsedata.status == ResponseStatuses.Success)
				{
					user = responsedata.user;
					user.Token = responsedata.token;
					user.saveLocal();
				}
			}
			catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.updatePasswordSettings", ex);
                responsedata.status = ResponseStatuses.Failure;
				responsedata.messageId = (int)MessageId.ErrorGeneric;
				responsedata.message = ResponseMessages.Failure;
			}
			return responsedata;
		}

		/// <summary>
		/// Sends the first and last names as URL path segments in a GET. On success it refreshes
		/// the local user when the response contains one.
		/// </summary>
		public static async Task<APIResult> updateGeneralSettings(updateGeneralSettingsData data)
		{
			SyvilinUserDTO user = SyvilinUserDTO.getLocal();
			try
			{
				string firstname = data.firstname;
				string lastname = data.lastname;

				HttpClient client = DataSvcHelper.createClient();
				// The existing Authorization header is removed first so that
				// TryAddWithoutValidation does not add a second value. The raw token is sent with
				// no scheme.
				client.DefaultRequestHeaders.Remove("Authorization");
				client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", user.Token);

				// WebUtility.UrlEncode escapes each name for the path. For example, "Ann Marie"
				// becomes "Ann+Marie", and a slash becomes "%2F", so it cannot split the segment.
				string responseString = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "updateGeneralSettings/" + WebUtility.UrlEncode(firstname) + "/" + WebUtility.UrlEncode(lastname));
				userResponseData responsedata = JsonConvert.DeserializeObject<userResponseData>(responseString);
				if(responsedata.status == ResponseStatuses.Success)
				{
					// A successful response with no user, or with a null user id, still returns
					// Success but leaves the local user unchanged.
					if (responsedata.user != null && !DataHelper.IsNull(responsedata.user.MWuserID))
					{
						user = responsedata.user;
						// An empty or null token keeps whatever token the response's user object
						// already holds.
						if (responsedata.token != null && responsedata.token != "")
						{
							//update the token
							user.Token = responsedata.token;
						}
						user.saveLocal();
					}

					return new APIResult(APIResultCode.Success);
				}
				else
				{
					return new APIResult(APIResultCode.Failure);
				}
			}
			catch (Exception ex)
			{
				Globals.LogException("ZalleTo.API.updateGeneralSettings", ex);
				return new APIResult(APIResultCode.Error, ex.Message);
			}
		}

		/// <summary>
		/// Asks the service to cancel the subscription. On Success it stores any returned user,
		/// keeping that user's token when the response token is empty.
		/// </summary>
		public static async Task<APIResult> cancelSubscription()
		{
			SyvilinUserDTO user = SyvilinUserDTO.getLocal();
			try
			{
				// make the service request	
				HttpClient client = DataSvcHelper.createClient();
				client.DefaultRequestHeaders.Remove("Authorization");
				// Anonymous users send no Authorization header at all, only the header removal
				// above.
				if(!DataHelper.IsNull(user.MWuserID))
				{
					client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", user.Token);
				}
				string responseString = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "cancelSubscription/");
				userResponseData responsedata = JsonConvert.DeserializeObject<userResponseData>(responseString);
				if(responsedata.status == ResponseStatuses.Success)
				{
					// The null-id test here compares with DataHelper.Int32Null directly, where
					// updateGeneralSettings calls DataHelper.IsNull.
					if (responsedata.user != null && responsedata.user.MWuserID != DataHelper.Int32Null)
					{
						user = responsedata.user;
						if (responsedata.token != null && responsedata.token.Length > 0)
						{
							//update the token
							user.Token = responsedata.token;
						}
						user.saveLocal();
					}
					return new APIResult(APIResultCode.Success);
				}
				else
				{
					return new APIResult(APIResultCode.Failure);
				}
			}
			catch (Exception ex)
			{
                Globals.LogException("SyvilinMobile.API.cancelSubscription", ex);
                return new APIResult(APIResultCode.Error, ex.Message);
			}
		}
        
		/// <summary>
		/// Posts the subscription type name and the stored subscription id as the purchase token.
		/// On Success it only resets the local subscription type to NotSet, leaving the id, source
		/// and end date.
		/// </summary>
		public static async Task cancelGoogleSubscription()
		{
		    SyvilinUserDTO user = SyvilinUserDTO.getLocal();
			try
			{
				// make the service request
				HttpClient client = DataSvcHelper.createClient();

				string data = JsonConvert.SerializeObject(new CancelGoogleRequestData { subscriptionType = user.MWSubscriptionType.ToString(), purchaseToken = user.MWSubscriptionID });
				string response = await (await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "cancelGoogleSubscription/", new StringContent(data, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

				var responseData = JsonConvert.DeserializeObject<ResponseData>(response);
				if (responseData.status == ResponseStatuses.Success)
				{
					user.MWSubscriptionType = SubscriptionTypes.NotSet;
					user.saveLocal();
				}
			}
			catch (Exception ex)
			{
				Globals.LogException("SyvilinMobile.API.cancelGoogleSubscription", ex);
			}
		}

		/// <summary>
		/// Returns a fixed list of ten subject root nodes, all of category "subject", with no
		/// network or solver call. These are the roots that expandExampleNode expands.
		/// </summary>
		public static async Task<APIResult> getAllExamples()
		{
			getAllExamplesResponseData responseData = new getAllExamplesResponseData();
			try
			{
				responseData.nodes.Add(new ExampleNode("Basic Math", "Basic Math", "Basic Math", "subject"));
				responseData.nodes.Add(new ExampleNode("Pre-Algebra", "Pre-Algebra", "Pre-Algebr", "subject"));
				responseData.nodes.Add(new ExampleNode("Algebra", "Algebra", "Algebra", "subject"));
				responseData.nodes.Add(new ExampleNode("Trigonometry", "Trigonometry", "Trigonometry", "subject"));
				responseData.nodes.Add(new ExampleNode("Precalculus", "Precalculus", "Precalculus", "subject"));
				responseData.nodes.Add(new ExampleNode("Calculus", "Calculus", "Calculus", "subject"));
				responseData.nodes.Add(new ExampleNode("Statistics", "Statistics", "Statistics", "subject"));
				responseData.nodes.Add(new ExampleNode("Finite Math", "Finite Math", "Finite Math", "subject"));
				responseData.nodes.Add(new ExampleNode("Linear Algebra", "Linear Algebra", "Linear Algebra", "subject"));
				responseData.nodes.Add(new ExampleNode("Chemistry", "Chemistry", "Chemistry", "subject"));

				string JsonString = JsonConvert.SerializeObject(responseData);

				return new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonString);
			}
			catch (Exception ex)
			{
				Globals.LogException("SyvilinAPI.SolverService.SolverService.getAllExamples", ex);
				return new APIResult(APIResultCode.Error, ex.Message, MessageId.NotSet, "");
			}
		}

		/// <summary>
		/// Expands one node of the example tree. For a subject it returns its chapters, and for a
		/// chapter it returns that chapter's topics, as string arrays of value, text, third field
		/// and category.
		/// </summary>
		public static async Task<APIResult> expandExampleNode(expandExampleNodeData requestData)
		{
			expandExampleNodeResponseData responseData = new expandExampleNodeResponseData();
			try
			{
				string value = requestData.value;
				string text = requestData.text;
				string category = requestData.category;
				string english = requestData.english;

				List<string[]> languageArray = new List<string[]>();
				var menufactory = new ChapterMenu(Globals.getProduct(value), false);
				// The current UI culture is set on the menu before any list is read, so chapter
				// and topic names come back in that culture.
				menufactory.ci = CultureInfo.CurrentUICulture;
				switch (category)
				{
					case "subject":
						List<KeyValuePair<String, String>> chapters = new List<KeyValuePair<String, String>>(menufactory.GetChapterListAlternate(false));
						foreach (KeyValuePair<string, string> chapItem in chapters)
						{
							// For chapters, the third array element is chapItem.Key, taken
							// directly from the menu rather than from the node.
							ExampleNode newNode = new ExampleNode(value, chapItem.Value, chapItem.Key, "chapter");
							string[] newnodearray = {
								newNode.value.ToString(),
								newNode.text,
								chapItem.Key,
								"chapter"
							};
							languageArray.Add(newnodearray);
						}
						break;
					case "chapter":
						// Topics are looked up by the chapter's text, and each row's first element
						// is the topic's integer id as a string.
						foreach (KeyValuePair<string, int> topicItem in menufactory.GetSubjectsForChapterKVP(text))
						{
							ExampleNode newNode = new ExampleNode(topicItem.Value.ToString(), topicItem.Key, text, "topic");
							string[] newnodearray = {
								newNode.value.ToString(),
								newNode.text,
								newNode.english,
								"topic"
							};
							languageArray.Add(newnodearray);
						}
						break;
				}

				// Any category other than "subject" or "chapter" falls through the switch and
				// returns an empty node list.
				responseData.nodes = languageArray;

				string JsonString = JsonConvert.SerializeObject(responseData);

				return new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonString);
			}
			catch (Exception ex)
			{
				Globals.LogException("SyvilinAPI.SolverService.SolverService.getAllExamples", ex);
				return new APIResult(APIResultCode.Error, ex.Message, MessageId.NotSet, "");
			}
		}

		/// <summary>
		/// Builds a random example for a topic id with the solver's Example class and returns it as
		/// ASCII math in the APIResult data.
		/// </summary>
		public static async Task<APIResult> generateExample(string topicid)
		{
			try
			{
				Subject subj = new Subject(topicid);
				Solver.Example myEx = new Solver.Example(subj);
				// The culture is a static member set after the Example is constructed, so it is in
				// place before ToAsciiMath reads it.
				Solver.Example.ci = System.Globalization.CultureInfo.CurrentUICulture;
				myEx.complexity = 4;
				// NOTE: if the subject is basic math or computational, we need to pass in true as the second
				// param to toasccimath below
				string asciiReturn = myEx.ToAsciiMath();
					return new APIResult(APIResultCode.Success, "", MessageId.NotSet, asciiReturn);
			}
			catch (Exception ex)
			{
					Globals.LogException("generateExamples", ex);
					return new APIResult(APIResultCode.Error, ex.Message, MessageId.NotSet, "");
			}
		}

        /// <summary>
        /// Counts a "more steps" click on the local solution with the given local id. There is no
        /// try block here, so a non-numeric id or a lookup failure propagates to the caller.
        /// </summary>
        public static void ClickMoreSteps(clickMoreStepsData data)
        {
            SyvilinUserDTO user = SyvilinUserDTO.getLocal();

            data.userId = user.MWuserID.ToString();
            SolutionDTO.GetLocalSolutionByLocalID(Convert.ToInt32(data.solutionId)).MoreStepsClick();
        }

    }
}
