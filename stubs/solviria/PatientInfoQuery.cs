// Stand-in for the interop platform's client library (transfer.com.solviria): patient query.
namespace transfer.com.solviria.transfer.request.patientinfo.param
{
    public class PatientInfoQueryParam
    {
        public string OutPatId { get; set; }

        public string RequestId { get; set; }

        public string SearchId { get; set; }

        public string Version { get; set; }

        public string Protocol { get; set; }

        public string ReceiverCode { get; set; }

        public string SenderCode { get; set; }

        public string Url { get; set; }
    }
}

namespace transfer.com.solviria.transfer.request.patientinfo.service
{
    public class PatientInfoQueryService
    {
        public string Request(param.PatientInfoQueryParam param)
        {
            return RequestSender.Post("PatientInfoQuery", param, param.Url);
        }
    }
}
