/*
 * A WebClient subclass that applies a fixed timeout to every request it creates and turns off
 * caching. It also gives all HTTP requests from one instance a single cookie container, so cookies
 * set by earlier responses are sent on later ones.
 */
using System.Net;
using System.Net.Cache;

namespace Melvimex.Net
{
    public class WebClientEx : WebClient
    {
        private readonly int timeoutMilliseconds;
        private CookieContainer cookieContainer = new CookieContainer();

        public WebClientEx(int timeoutMilliseconds) 
        {
            this.timeoutMilliseconds = timeoutMilliseconds;
            this.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
        }

        protected override WebRequest GetWebRequest(System.Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeoutMilliseconds;
            // Non-HTTP requests, such as file requests, get only the timeout and no cookies.
            if (request is HttpWebRequest)
            {
                (request as HttpWebRequest).CookieContainer = this.cookieContainer;
            }
            return request;
        }
    }
}
