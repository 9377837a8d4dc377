/*
 * Holds one solution record and moves it between the local SQLite table SyvilinSolutionsLocal, the
 * sync API and the chat history view. The populate overloads copy every field between SolutionDTO
 * and the SyvilinSolutionsLocal row type. Save inserts or updates that row, keyed by LocalID. Sync
 * and SyncSolutions send records through API.SyncSolution, choosing rows whose ID is 0 or whose
 * ForceSync is set. LoadChatHistory pages stored solutions backwards in time, five at a time, uses
 * Globals.HistoryDateStatus for each subject as its cursor, and publishes each page to the chat
 * web view.
 */
namespace ZalleTo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;

    public class SolutionDTO
    {
        /// <summary>
        /// Every field starts at its DataHelper null marker, so Save can recognize a record that
        /// was never inserted by its LocalID.
        /// </summary>
        public SolutionDTO()
        {
            ID = DataHelper.Int64Null;
            LocalID = DataHelper.Int32Null;
            TimeStamp = DataHelper.DateTimeNull;
            MWuserID = DataHelper.Int32Null;
            Subject = DataHelper.StringNull;
            TopicID = DataHelper.Int32Null;
            TopicText = DataHelper.StringNull;
            ProblemText = DataHelper.StringNull;
            LatexText = DataHelper.StringNull;
            Device = DataHelper.StringNull;
            Culture = DataHelper.StringNull;
            Error = DataHelper.BooleanNull;
            Rating = DataHelper.Int16Null; 
            Comments = DataHelper.StringNull;
            StepByStep = DataHelper.BooleanNull;
            AnonUserID = DataHelper.StringNull;
            MoreStepsClicks = DataHelper.Int32Null;
            Version = DataHelper.StringNull;
            Answer = DataHelper.StringNull;
            SyncLock = DataHelper.BooleanNull;
            ForceSync = DataHelper.BooleanNull;
        }

        /// <summary>
        /// Rows whose ID is 0 are selected by GetUnsyncedLocalSolutions.
        /// </summary>
        public long ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        public string Subject { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string ProblemText { get; set; }
        public string LatexText { get; set; }
        public string Device { get; set; }
        public bool Error { get; set; }
        public Int16 Rating { get; set; }
        public string Comments { get; set; }
        public string Culture { get; set; }
        public bool StepByStep { get; set; }
        public string AnonUserID { get; set; }
        public int MoreStepsClicks { get; set; }
        /// <summary>
        /// Key of the local row: Save inserts while it holds the null marker and updates
        /// afterwards.
        /// </summary>
        public int LocalID { get; set; }
        public string Version { get; set; }
        public string Answer { get; set; }
        /// <summary>
        /// While true, Sync returns without doing anything.
        /// </summary>
        public bool SyncLock { get; set; }
        /// <summary>
        /// Set by Rate and MoreStepsClick, so the row is picked for syncing even when its ID is
        /// nonzero.
        /// </summary>
        public bool ForceSync { get; set; }

        /// <summary>
        /// Writes the row copy built by populate(). After an insert, the LocalID left on that row
        /// is copied back, so the next Save updates instead of inserting again. Errors are logged
        /// and not rethrown.
        /// </summary>
        public void Save()
        {
            try
            {
                var conn = DataLocalHelper.GetConnection();
                var _sol = this.populate();
                if (DataHelper.IsNull(_sol.LocalID))
                {
                    conn.Insert(_sol);
                    this.LocalID = _sol.LocalID;
                }
                else
                {
                    conn.Update(_sol);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.saveLocal", ex);
            }
        }

        /// <summary>
        /// Returns quietly when SyncLock is set or the device is offline.
        /// </summary>
        public void Sync()
        {
            if (SyncLock)
                return;
            if (!DataSvcHelper.IsConnected())
                return;
            if (string.IsNullOrEmpty(AnonUserID))
            {
                AnonUserID = Config.Get("anonUserId");
                Save(); //We have to save, because, sometimes, this is created before the AnonUserId is generated.
            }
            API.SyncSolution(this);
        }

        /// <summary>
        /// Saves the rating locally first and marks the record for forced sync. The sync then runs
        /// on a separate task, so the caller does not wait for it.
        /// </summary>
        public void Rate(Int16 rating, string comments)
        {
            this.Rating = rating;
            this.Comments = comments;
            this.ForceSync = true;
            this.Save();
            new Task(() => { 
                this.Sync();
            }).Start();
        }

        /// <summary>
        /// Follows the same sequence as Rate, local save then background sync, after counting one
        /// more click.
        /// </summary>
        public void MoreStepsClick()
        {
            this.MoreStepsClicks++;
            this.ForceSync = true;
            this.Save();
            new Task(() => {
                this.Sync();
            }).Start();
        }

        /// <summary>
        /// Syncs each unsynced record in the order GetUnsyncedLocalSolutions returns, oldest first.
        /// </summary>
        public static void SyncSolutions()
        {
            foreach (var _solution in GetUnsyncedLocalSolutions())
            {
                _solution.Sync();
            }
        }

        /// <summary>
        /// Page size for GetLocalSolutions.
        /// </summary>
        private static int ProbsPerPage = 5;

        /// <summary>
        /// Returns up to five of the local user's solutions for the subject whose timestamps are
        /// strictly before startDate, oldest first. The query takes the newest rows below the
        /// cursor, and Reverse then flips them. A startDate at the null marker means now. Errors
        /// are logged and rethrown.
        /// </summary>
        public static List<SolutionDTO> GetLocalSolutions(string subject, DateTime startDate)
        {
            SyvilinUserDTO _user = SyvilinUserDTO.getLocal();
            List<SolutionDTO> _solutions = new List<SolutionDTO>();
            if (DataHelper.IsNull(startDate))
            {
                startDate = DateTime.UtcNow;
            }
            
            try
            {
                var conn = DataLocalHelper.GetConnection();
                // The cursor is passed to the query as its tick count, written as a string.
                string tS = startDate.Ticks.ToString();
                string query = 
                    "select * from SyvilinSolutionsLocal where Subject = ? and MWUserID = " + _user.MWuserID + " and TimeStamp < ? order by TimeStamp desc limit " + ProbsPerPage;

                List<SyvilinSolutionsLocal> _lSolutions = conn.Query<SyvilinSolutionsLocal>(query, subject, tS);
                _lSolutions.Reverse();
                foreach (var _solution in _lSolutions)
                {
                    _solutions.Add(populate(_solution));
                }
                return _solutions;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetLocalSolutions", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes every local solution row; the list that the query returns is not used.
        /// </summary>
        public static void Truncate()
        {
            try
            {
                var conn = DataLocalHelper.GetConnection();
                string query = "DELETE FROM SyvilinSolutionsLocal";
                List<SyvilinSolutionsLocal> _solutions = conn.Query<SyvilinSolutionsLocal>(query);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.Truncate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the matching row as a DTO. When no row has that LocalID, returns a new DTO with
        /// every field at its null marker.
        /// </summary>
        public static SolutionDTO GetLocalSolutionByLocalID(int localID)
        {
            SolutionDTO _solution = new SolutionDTO();
            try
            {
                var conn = DataLocalHelper.GetConnection();
                string query = "Select * from SyvilinSolutionsLocal where LocalID = " + localID;
                List<SyvilinSolutionsLocal> _solutions = conn.Query<SyvilinSolutionsLocal>(query);
                if (_solutions.Count > 0)
                {
                    _solution = populate(_solutions.First());
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetLocalSolutions", ex);
                throw ex;
            }
            return _solution;
        }

        /// <summary>
        /// Collects rows whose ID is 0 or whose ForceSync is set, oldest timestamp first, and logs
        /// each problem text. Errors inside the try are logged and rethrown; getting the connection
        /// happens before the try.
        /// </summary>
        public static List<SolutionDTO> GetUnsyncedLocalSolutions()
        {
            var conn = DataLocalHelper.GetConnection();
            List<SolutionDTO> _solutions = new List<SolutionDTO>();
            try
            {
                string query = "Select * from SyvilinSolutionsLocal where ID = 0 or ForceSync=1 order by Timestamp";
                List<SyvilinSolutionsLocal> _mSolutions = conn.Query<SyvilinSolutionsLocal>(query);
                foreach (var _solution in _mSolutions)
                {
                    Globals.LogMessage("GetUnsyncedLocalSolutions", _solution.ProblemText);
                    _solutions.Add(populate(_solution));
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetUnsyncedLocalSolutions", ex);
                throw ex;
            }
            return _solutions;
        }

        /// <summary>
        /// Loads the next older page of history for the configured subject and publishes it to the
        /// chat. Returns true only when something was published.
        /// </summary>
        public static bool LoadChatHistory()
        {
            try
            {
                Subjects _subject = Globals.getSubject(Config.Get("subject"));
                List<SolutionDTO> _solutions = SolutionDTO.GetLocalSolutions(Config.Get("subject"), Globals.HistoryDateStatus[_subject]);
                if (_solutions.Count > 0)
                {
                    // The cursor moves to this page's oldest timestamp, because the list is
                    // ordered oldest first. With twelve stored rows numbered by age and the cursor
                    // at now, successive calls return rows 8–12, then 3–7, then 1–2, and after
                    // that nothing.
                    Globals.HistoryDateStatus[_subject] = _solutions.First().TimeStamp;
                }

                // Each timestamp is sent as a string of milliseconds since
                // DataHelper.DateTimeUnixTimestamp.
                DateTime startTime = DataHelper.DateTimeUnixTimestamp;
                List<chatHistoryDTO> chatHistory = new List<chatHistoryDTO>();
                foreach (SolutionDTO _solution in _solutions)
                {
                    // LatexText is sent as mathML and ProblemText as asciiText.
                    chatHistoryDTO _chat = new chatHistoryDTO()
                    {
                        mathML = _solution.LatexText,
                        asciiText = _solution.ProblemText,
                        topicText = _solution.TopicText,
                        topicId = _solution.TopicID.ToString(),
                        timeStamp = (_solution.TimeStamp.Subtract(startTime).TotalMilliseconds).ToString()
                    };
                    chatHistory.Add(_chat);
                }
                if (chatHistory.Count > 0)
                {
                    string json = JsonConvert.SerializeObject(chatHistory);
                    Globals.InjectJS("$.publish('chat/history', [" + json + "])", WebViewType.Chat);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors, including those rethrown by GetLocalSolutions, are logged and make the
                // method return false.
                Globals.LogException("LoadChatHistory", ex);
            }
            return false;
        }

        /// <summary>
        /// Copies every field of another DTO into this one; any exception is logged and rethrown.
        /// </summary>
        private void populate(SolutionDTO solution)
        {
            try
            {
                this.ID = solution.ID;
                this.LocalID = solution.LocalID;
                this.TimeStamp = solution.TimeStamp;
                this.MWuserID = solution.MWuserID;
                this.Subject = solution.Subject;
                this.TopicID = solution.TopicID;
                this.TopicText = solution.TopicText;
                this.ProblemText = solution.ProblemText;
                this.LatexText = solution.LatexText;
                this.Device = solution.Device;
                this.Culture = solution.Culture;
                this.Error = solution.Error;
                this.Rating = solution.Rating;
                this.Comments = solution.Comments;
                this.StepByStep = solution.StepByStep;
                this.AnonUserID = solution.AnonUserID;
                this.MoreStepsClicks = solution.MoreStepsClicks;
                this.Version = solution.Version;
                this.Answer = solution.Answer;
                this.SyncLock = solution.SyncLock;
                this.ForceSync = solution.ForceSync;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinSolution.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds this DTO's database row field by field; Save writes this copy, not the DTO
        /// itself.
        /// </summary>
        public SyvilinSolutionsLocal populate()
        {
            try
            {
                return new SyvilinSolutionsLocal()
                {
                    ID = ID,
                    LocalID = this.LocalID,
                    TimeStamp = this.TimeStamp,
                    MWuserID = this.MWuserID,
                    Subject = this.Subject,
                    TopicID = this.TopicID,
                    TopicText = this.TopicText,
                    ProblemText = this.ProblemText,
                    LatexText = this.LatexText,
                    Device = this.Device,
                    Error = this.Error,
                    Rating = this.Rating,
                    Comments = this.Comments,
                    Culture = this.Culture,
                    StepByStep = this.StepByStep,
                    AnonUserID = this.AnonUserID,
                    MoreStepsClicks = this.MoreStepsClicks,
                    Version = this.Version,
                    Answer = this.Answer,
                    SyncLock = this.SyncLock,
                    ForceSync = this.ForceSync
                };
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a new DTO from a database row, copying every field of the row.
        /// </summary>
        public static SolutionDTO populate(SyvilinSolutionsLocal solution)
        {
            try
            {
                return new SolutionDTO()
                {
                    ID = solution.ID,
                    LocalID = solution.LocalID,
                    TimeStamp = solution.TimeStamp,
                    MWuserID = solution.MWuserID,
                    Subject = solution.Subject,
                    TopicID = solution.TopicID,
                    TopicText = solution.TopicText,
                    ProblemText = solution.ProblemText,
                    LatexText = solution.LatexText,
                    Device = solution.Device,
                    Error = solution.Error,
                    Rating = solution.Rating,
                    Comments = solution.Comments,
                    Culture = solution.Culture,
                    StepByStep = solution.StepByStep,
                    AnonUserID = solution.AnonUserID,
                    MoreStepsClicks = solution.MoreStepsClicks,
                    Version = solution.Version,
                    Answer = solution.Answer,
                    SyncLock = solution.SyncLock,
                    ForceSync = solution.ForceSync
                };
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.populate", ex);
                throw ex;
            }
        }
    }


    public class countTester
    {
        public string raw { get; set; }
        public int rawInt { get; set; }
        public int unixInt { get; set; }
        public string unixString { get; set; }
        public DateTime dateTime { get; set; }
        public string unixFormatted { get; set; }
    }

    /// <summary>
    /// Shape of each entry in the 'chat/history' message built by LoadChatHistory; the topic id and
    /// the timestamp are strings.
    /// </summary>
    public class chatHistoryDTO
    {
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
        public string timeStamp { get; set; }
    }

}
