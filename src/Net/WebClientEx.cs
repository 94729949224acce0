/*
 * Extends WebClient with an optional per-request timeout and a cookie store that lasts for the
 * client's lifetime. It also adds a helper that posts name/value pairs given as one flat list.
 */
using System;
using System.Net;
using System.Collections.Specialized;

namespace NORDEREN.Net
{
    public class WebClientEx : WebClient
    {
        public int TimeOut { get; set; }
        public bool UseTimeOut { get; set; }
        public bool UseCookies { get; set; }

        /// <summary>
        /// There is one container per instance, so cookies set by one response are sent with later
        /// requests from the same client.
        /// </summary>
        private readonly CookieContainer m_container = new CookieContainer();

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // The timeout is in milliseconds and is applied only when UseTimeOut is set.
            if (UseTimeOut) request.Timeout = TimeOut;
            if (UseCookies)
            {
                if (request is HttpWebRequest)
                    (request as HttpWebRequest).CookieContainer = m_container;
                else
                    throw new InvalidOperationException("Cookies can only be used with HTTP web requests!");
            }
            return request;
        }
    }


    public static class WebClientEx2
    {
        public static byte[] UploadValues(this WebClient wc, string strUri, params string[] Values)
        {
            NameValueCollection nvc = new NameValueCollection();
            // Values alternate name and value, so ("a","1","b","2") posts a=1 and b=2; an odd
            // count is rejected before any request is made.
            if (Values.Length % 2 != 0)
                throw new ArgumentException("Values muss eine gerade Anzahl an Elementen haben!");
            for (int i = 0; i < Values.Length; i += 2)
                nvc.Add(Values[i], Values[i + 1]);
            return wc.UploadValues(strUri, nvc);
        }
    }
}
