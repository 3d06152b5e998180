// Stand-in for the interop platform's client library (transfer.com.solviria): medical staff query.
namespace transfer.com.solviria.transfer.request.medicalstaff.param
{
    public class ProviderInfoQueryParam
    {
        public string ProviderCode { get; set; }

        public string ProviderName { get; set; }

        public string RequestId { get; set; }

        public string Version { get; set; }

        public string Protocol { get; set; }

        public string ReceiverCode { get; set; }

        public string SenderCode { get; set; }

        public string Url { get; set; }
    }
}

namespace transfer.com.solviria.transfer.request.medicalstaff.service
{
    public class ProviderInfoQueryService
    {
        public string Request(param.ProviderInfoQueryParam param)
        {
            return RequestSender.Post("ProviderInfoQuery", param, param.Url);
        }
    }
}
