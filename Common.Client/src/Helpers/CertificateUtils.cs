using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Common.Client.Helpers
{
    public static class CertificateUtils
    {
        /// <summary>
        /// Accepts the relay's certificate only when it is trusted and matches the host name.
        /// </summary>
        public static bool App_CertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
