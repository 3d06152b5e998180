/*
 * SOAP proxy for the payment service that always takes the first service in the WSDL.
 */
namespace IXRANOR.WebService
{
    /// <summary>
    /// 支付（HIS诊间缴费）服务的SOAP调用：取WSDL中的第一个服务
    /// </summary>
    public class WebServiceProxyByPay : TPSVService.WebServiceProxy
    {
        public WebServiceProxyByPay(string url)
            : base(url, null)
        { }
    }
}
