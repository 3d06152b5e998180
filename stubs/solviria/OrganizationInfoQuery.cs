// Stand-in for the interop platform's client library (transfer.com.solviria): organization query.
namespace transfer.com.solviria.transfer.request.organizationinfo.param
{
    public class OrganizationInfoQueryParam
    {
        public string OrganizationID { get; set; }

        public string RequestId { get; set; }

        public string Version { get; set; }

        public string Protocol { get; set; }

        public string ReceiverCode { get; set; }

        public string SenderCode { get; set; }

        public string Url { get; set; }
    }
}

namespace transfer.com.solviria.transfer.request.organizationinfo.service
{
    public class OrganizationInfoQueryService
    {
        public string Request(param.OrganizationInfoQueryParam param)
        {
            return RequestSender.Post("OrganizationInfoQuery", param, param.Url);
        }
    }
}
