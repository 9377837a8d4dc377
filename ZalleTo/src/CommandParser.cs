/*
 * Turns the math editor's content into chat actions. It asks the API for topics that match the
 * input, classifies the command and echoes the user's input into the chat web view. It also
 * requests solutions and posts them. Parse fills Topics through GetTopics and SetTopics and then
 * picks a CommandType. BeginSolve and Solve/GetSolution drive the solving sequence, which ends
 * with 'solving/done' and Globals.SolvingDone on either API status. Each message to a web view is
 * a JSON object placed inside a jQuery publish call. The history constructor skips classification
 * and requests the solution at once.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solver;
using Xamarin.Forms;

namespace ZalleTo
{
    public class CommandParser
    {
        public getTopicsData EditorData { get; set; }
        public CommandType Type { get; set; }
        public int SelectedTopicId { get; set; }
        public string SelectedTopicText { get; set; }
    
        /// <summary>
        /// Maps topic text to its numeric id; SetTopics rebuilds it from the server's flat list.
        /// </summary>
        public Dictionary<string, int> Topics { get; set; }
        public Boolean Go { get; set; }
        public long SolutionId { get; set; }

        public CommandParser()
        {
            EditorData = new getTopicsData();
            Type = CommandType.NotSet;
            Topics = new Dictionary<string, int>();
            Go = false;
        }
        public CommandParser(getTopicsData _editorData)
        {
            EditorData = _editorData;
            Topics = new Dictionary<string, int>();
            Type = CommandType.NotSet;
        }
        /// <summary>
        /// Rebuilds a parser from a stored chat entry and requests its solution at once, with
        /// noSave set to true in the request. The subject comes from the current config, not from
        /// the entry.
        /// </summary>
        public CommandParser(chatHistoryData _historyData, bool isUpgradeResolve = false)
        {
            EditorData = new getTopicsData() {
                subject = Config.Get("subject"),
                mathML = _historyData.mathML,
                asciiText = _historyData.asciiText
            };
            SelectedTopicId = Convert.ToInt32(_historyData.topicId);
            SelectedTopicText = _historyData.topicText;
            bool noSave = true;
            Solve(noSave);
        }

        /// <summary>
        /// Sets NoTopics when the list is empty or the first id is 0. Sets SingleTopic when there
        /// is exactly one entry, and that entry becomes the selection. Otherwise sets Solve. When
        /// EditorData is null, Type keeps its previous value.
        /// </summary>
        public void Parse()
        {
            if (EditorData != null)
            {
               GetTopics();

                if (NoTopics())
                {
                    Type = CommandType.NoTopics;
                }
                else if (Topics.Count == 1)
                {
                    Type = CommandType.SingleTopic;
                    SelectedTopicId = Topics.First().Value;
                    SelectedTopicText = Topics.First().Key;
                }
                else
                {
                    Type = CommandType.Solve;
                }
            }

            // Only the Solve case skips the echo here, because BeginSolve posts the editor text
            // itself.
            if (Type != CommandType.Solve)
            {
                PassEditorTextToChat();
            }
          
        }

        /// <summary>
        /// Posts the editor content to the chat as the user's message, together with the selected
        /// topic and the topic count. isMathML is true only when mathML is non-empty. Afterwards
        /// the editor is cleared.
        /// </summary>
        public void PassEditorTextToChat()
        {
            var json = JsonConvert.SerializeObject(new chatData()
            {
                content = EditorData.mathML,
                user = true,
                isMathML = !string.IsNullOrEmpty(EditorData.mathML),
                topicId = SelectedTopicId.ToString(),
                topicText = SelectedTopicText,
                asciiText = EditorData.asciiText,
                numTopics = NumTopics()
            });
            // The serialized object is placed inside a JavaScript array literal, so publish
            // receives it as a single argument.
            Globals.InjectJS("$.publish('chat/insertText', [" + json + "])", WebViewType.Chat);
            Globals.InjectJS("$.publish('editor/erase')", WebViewType.Editor);
        }

        /// <summary>
        /// Fetches candidate topics for the editor input. On a non-success status, Topics is left
        /// unchanged and only a log entry is written.
        /// </summary>
        async Task GetTopics()
        {
            APIResult _result = await API.getTopics(EditorData);
            if (_result.status == APIResultCode.Success)
            {
                SetTopics(JsonConvert.DeserializeObject<List<string>>(_result.data));
            }
            else
            {
                Globals.LogMessage("CommandParser.Gettopics","Get topics error");
            }
        }

        /// <summary>
        /// Echoes the input and signals the start of solving both natively and to the chat view. If
        /// the current subject's history cursor is unset, it is seeded with the current UTC time,
        /// so the first history page ends at now. Any exception is logged and swallowed.
        /// </summary>
        public void BeginSolve()
        {
            try
            {
                PassEditorTextToChat();
                Globals.SolvingStart();
                Globals.InjectJS("$.publish('solving/start');", WebViewType.Chat);
                Subjects _sub = Globals.getSubject(Config.Get("subject"));
                if (DataHelper.IsNull(Globals.HistoryDateStatus[_sub]))
                {
                    Globals.HistoryDateStatus[_sub] = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.CommandParser.BeginSolve", ex);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await its completion.
        /// </summary>
        public async void Solve(bool noSave = false)
        {
            await GetSolution(SelectedTopicId, SelectedTopicText, noSave);
        }

        /// <summary>
        /// Requests a solution for the given topic, sending the editor content and the app version
        /// with it.
        /// </summary>
        protected async Task GetSolution(int topicid, string topicText, bool noSave = false)
        {
            APIResult _result = await API.solve(new solveData() {
                subject=EditorData.subject,
                mathML=EditorData.mathML,
                asciiText = EditorData.asciiText,
                topicId = topicid.ToString(),
                topicText = topicText,
                noSave = noSave,
                version = Globals.GetVersion()
            });

            if (_result.status == APIResultCode.Success)
            {
                SyvilinUserDTO _user = SyvilinUserDTO.getLocal();
                var resultdata = JsonConvert.DeserializeObject<solveResultData>(_result.data);
                // Before the solution HTML is serialized for the chat, its single quotes become
                // double quotes and its newlines are dropped.
                var json = JsonConvert.SerializeObject(new chatData()
                {
                    content = resultdata.solutionhtml.Replace('\'', '"').Replace("\n", ""),
                    mathML = EditorData.mathML,
                    user = false,
                    graphInput = resultdata.graphinput,
                    isHistory = false,
                    hasSubscription = _user.hasSubscription(),
                    solutionId = resultdata.solutionid,
                    error = resultdata.error
                });
                this.SolutionId = resultdata.solutionid;

                // The solution is published before 'solving/done', and the native SolvingDone call
                // follows both.
                Globals.InjectJS("$.publish('chat/insertSolution', [" + json + "])", WebViewType.Chat);
                Globals.InjectJS("$.publish('solving/done');", WebViewType.Chat);
                Globals.SolvingDone();
            }
            else
            {
                // On failure the chat shows an error bubble, and solving then ends with the same
                // two calls as on success.
                ShowErrorBubble();
                Globals.InjectJS("$.publish('solving/done');", WebViewType.Chat);
                Globals.SolvingDone();
            }
        }

        /// <summary>
        /// Posts the localized 'chat_error' text as a non-user chat message.
        /// </summary>
        private void ShowErrorBubble()
        {
            var json = JsonConvert.SerializeObject(new chatData()
            {
                content = Globals.GetLocalizedString("chat_error"),
                user = false
            });
            Globals.InjectJS("$.publish('chat/insertText', [" + json + "])", WebViewType.Chat);
        }



        /// <summary>
        /// Turns the server's flat list of alternating text and id into Topics. Each even position
        /// is a key, and the entry after it is that key's id. For ["Factor","4","Expand","9"] this
        /// yields Factor→4 and Expand→9. A trailing text with no id is skipped. A non-numeric id
        /// throws; the error is logged, and the pairs added before it stay.
        /// </summary>
        private void SetTopics(List<string> t)
        {
            // Cleared first, so each call replaces the previous topics rather than merging with
            // them.
            Topics.Clear();
            try
            {
                foreach (string s in t)
                {
                    int ind = t.IndexOf(s);
                    if (ind % 2 == 0 && ind + 1 < t.Count)
                    {
                        Topics.Add(s, Convert.ToInt32(t[ind + 1]));
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("TopicSelector.SetTopics", ex);
            }
        }
        /// <summary>
        /// A first id of 0 is treated the same as an empty list.
        /// </summary>
        private bool NoTopics()
        {
            if (Topics.Count == 0 || Topics.First().Value == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Reports 0 whenever NoTopics holds, even if entries exist.
        /// </summary>
        private int NumTopics()
        {
            if (NoTopics())
                return 0;
            else
                return Topics.Count;
        }
    }
}
