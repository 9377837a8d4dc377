/*
 * Holds one order's fields and sends them to the data service. The constructor fills every field
 * with DataHelper's null markers. save posts the whole object as JSON to the service's saveOrder
 * endpoint, but only when DataSvcHelper reports a connection. Any exception is logged instead of
 * thrown.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;

namespace ZalleTo
{
    /// <summary>
    /// Syvilin Order sent to the data service
    /// </summary>
    class SyvilinOrderDTO
    {
        #region Properties

        /// <summary>
        /// Order Number
        /// </summary>
        public string OrderNumber { get; set; }

        /// <summary>
        /// Syvilin Email
        /// </summary>
        public string MWemail { get; set; }

        /// <summary>
        /// Order Date
        /// </summary>
        public DateTime OrderDate { get; set; }


        /// <summary>
        /// Order Amount
        /// </summary>
        public decimal OrderAmount { get; set; }

        /// <summary>
        /// Order Details
        /// </summary>
        public string OrderDetail { get; set; }

        #endregion

        /// <summary>
        /// Save Syvilin Order data
        /// </summary>
        /// <returns></returns>
        public async Task save()
        {
            // When offline, save returns at once; the order is neither sent nor kept for later.
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    var httpClient = DataSvcHelper.createClient();

                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header
                    var settings = new JsonSerializerSettings();
                    // Json.NET writes OrderDate in the Microsoft "/Date(...)/" form rather than
                    // ISO 8601.
                    settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
                    // "saveOrder" is appended directly to APISvcEndpoint, so the configured value
                    // must end with its own separator. The response is never checked, and an error
                    // status does not throw.
                    HttpResponseMessage response = await httpClient.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "saveOrder", new StringContent(JsonConvert.SerializeObject(this, settings), Encoding.UTF8, "application/json"));
                }
                catch (Exception exc)
                {
                    // Because failures are swallowed here, callers awaiting save cannot tell
                    // success from failure.
                    Globals.LogException("ZalleTo.SyvilinOrderDTO.save", exc);
                    
                }
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SyvilinOrderDTO()
        {
            // Fields start at DataHelper's marker values, not the C# defaults.
            OrderNumber = DataHelper.StringNull;
            MWemail = DataHelper.StringNull;
            OrderDate = DataHelper.DateTimeNull;
            OrderAmount = DataHelper.DecimalNull;
            OrderDetail = DataHelper.StringNull;
        }
    }
}
