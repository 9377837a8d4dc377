/*
 * Holds one saved problem and posts it as JSON to the data service's saveProblem endpoint. On a
 * success reply, save takes the ID the service assigned. The constructor sets every field to
 * DataHelper's null markers or Subjects.NotSet, so a new object reads as unset until the caller
 * fills it and awaits save.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;

namespace ZalleTo
{
    /// <summary>
    /// A problem the user saved, sent to the data service
    /// </summary>
    public class SyvilinProblem
    {
        #region Properties

        public int ID { get; set; }
        public int MWuserID { get; set; }
        public Subjects SubjectID { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string InputText { get; set; }
        public string LatexText { get; set; }

        #endregion

        public SyvilinProblem()
        {
            // Fields the caller never sets go out in the JSON as these null markers rather than as
            // zero or an empty string.
            ID = DataHelper.Int32Null;
            MWuserID = DataHelper.Int32Null;
            SubjectID = Subjects.NotSet;
            TopicID = DataHelper.Int32Null;
            TopicText = DataHelper.StringNull;
            InputText = DataHelper.StringNull;
            LatexText = DataHelper.StringNull;
        }

        public async Task save()
        {
            // When there is no connection, save returns at once and ID keeps its old value.
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    var httpClient = DataSvcHelper.createClient();
                    // The whole object is serialized, ID included, so the body carries every
                    // property.
                    var content = new StringContent(JsonConvert.SerializeObject(this), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await httpClient.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "saveProblem", content);
                    var result = JsonConvert.DeserializeObject<problemResponseData>(await response.Content.ReadAsStringAsync());
                    // Only a Success status copies the ID back. Any other status, and any
                    // exception from the request or the parsing, leaves ID unchanged; the
                    // exception is logged and the awaited task still completes normally.
                    if (result.status == ResponseStatuses.Success)
                        ID = result.problem.ID;
                }
                catch (Exception exc)
                {
                    Globals.LogException("ZalleTo.SyvilinProblem.save", exc);
                }
            }
        }
    }
}
