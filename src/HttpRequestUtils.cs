/*
 * Performs a blocking HTTP request and returns the whole response body as text.
 */
using System.IO;
using System.Net;

namespace Legend.Game
{
    public static class HttpRequestUtils
    {
        public static string SendHttpRequest(string url)
        {
            // For HTTP URLs, GetResponse throws a WebException on a failed connection or an error
            // status, so callers get an exception rather than a body. It also blocks the calling
            // thread until the response arrives.
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            {
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        //接受服务器的证书
        public static void MethodToAccessSSL()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
        }
    }
}
