/*
 * Envelope types that API replies are deserialized into: ResponseData holds the shared status,
 * message and exception, and each subclass adds one payload. Constructors pre-create their payload
 * object, so a reply without that field yields an empty instance instead of null.
 */
using System;
using System.Collections.ObjectModel;

namespace ZalleTo
{
    public class ResponseData
    {
        public ResponseStatuses status { get; set; }    //Success, Failure
        public String message { get; set; }
        public int messageId { get; set; }
        /// <summary>
        /// Holds the exception the server reports with a Failure status; callers pass it to
        /// Globals.LogException.
        /// </summary>
        public Exception exception { get; set; }
    }

    public class anonymousUserResponseData : ResponseData
    {
        public String AnonUserId { get; set; }
    }

    public class userResponseData : ResponseData
    {
        public SyvilinUserDTO user { get; set; }
        /// <summary>
        /// Read by callers only when they pass generateToken and the value is non-empty.
        /// </summary>
        public String token { get; set; }

        public userResponseData()
        {
            user = new SyvilinUserDTO();
        }
    }

    public class refreshSubscriptionResponseData : ResponseData
    {
        public SubscriptionSources SubscriptionSource {get;set;}
        public SubscriptionTypes SubscriptionType {get;set;}
        public String SubscriptionId { get; set; }
        /// <summary>
        /// refreshSubscription uses only SubscriptionEndDate and SubscriptionType from this type.
        /// </summary>
        public DateTime SubscriptionEndDate {get;set;}
    }

    public class solutionResponseData : ResponseData
    {
        public SolutionDTO solution { get; set; }

        public solutionResponseData()
        {
            solution = new SolutionDTO();
        }
    }

    public class solutionsResponseData : ResponseData
    {
        public Collection<SolutionDTO> solutions { get; set; }
        public solutionsResponseData()
        {
            solutions = new Collection<SolutionDTO>();
        }
    }

    public class problemResponseData : ResponseData
    {
        public SyvilinProblem problem { get; set; }

        public problemResponseData()
        {
            problem = new SyvilinProblem();
        }
    }

    public class problemsResponseData : ResponseData
    {
        public Collection<SyvilinProblem> problems { get; set; }
        public problemsResponseData()
        {
            problems = new Collection<SyvilinProblem>();
        }
    }

    public class countResponseData : ResponseData
    {
        public int count { get; set; }
    }

    public class receiptResponseData : ResponseData
    {
        /// <summary>
        /// The end date arrives here as text, not as a DateTime.
        /// </summary>
        public String enddate { get; set; }
    }
}
