/*
 * Sends HTTP GET and form POST requests and returns each reply as UTF-8 text. Every request shares
 * the static cookie container cc, so a sign-in carries over to later calls. The container is
 * filled from the settings before the class is first used, and SaveCookies writes the douban.fm
 * cookies back so the next start begins from them. A failure gives null, or is rethrown when the
 * instance was built with throwException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace AlleTo
{
    /// <summary>
    /// 表示HTTP连接的类型，所有请求共享同一个Cookie容器，使得登录状态得以保持
    /// </summary>
    public class ConnectionBase
    {
        /// <summary>
        /// 所有请求共享的Cookie容器，首次使用时从设置中恢复上次保存的Cookie
        /// </summary>
        public static CookieContainer cc = LoadCookies();

        private bool throwException;

        /// <summary>
        /// 初始化ConnectionBase类型
        /// </summary>
        /// <param name="throwException">请求失败时是否抛出异常，否则返回null</param>
        public ConnectionBase(bool throwException = false)
        {
            this.throwException = throwException;
        }

        /// <summary>
        /// 以GET方式请求，返回UTF-8文本
        /// </summary>
        public string Get(string url)
        {
            return Send(url, null);
        }

        /// <summary>
        /// 以POST方式提交表单数据，返回UTF-8文本
        /// </summary>
        public string Post(string url, byte[] body)
        {
            return Send(url, body);
        }

        /// <summary>
        /// A null body gives a GET. Any non-null body gives a POST, so an empty array is still
        /// posted, with ContentLength 0.
        /// </summary>
        private string Send(string url, byte[] body)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Because cc is shared, a cookie set by any reply, such as a sign-in, goes out
                // with every later request.
                request.CookieContainer = cc;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch
            {
                // The bare catch takes any failure. That includes network errors and the
                // WebException that GetResponse throws for a non-success status. The bare throw
                // keeps the original stack trace.
                if (throwException) throw;
                return null;
            }
        }

        /// <summary>
        /// 把douban.fm的Cookie保存到设置中，下次启动时恢复
        /// </summary>
        public static void SaveCookies()
        {
            Properties.Settings.Default.LoginCookies = cc.GetCookies(new Uri("http://douban.fm/"));
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// 用设置中保存的Cookie建立Cookie容器
        /// </summary>
        internal static CookieContainer LoadCookies()
        {
            // The arguments are the total capacity (1000 cookies), the capacity per domain (1000)
            // and the largest cookie size in bytes (100000).
            CookieContainer container = new CookieContainer(1000, 1000, 100000);
            if (Properties.Settings.Default.LoginCookies != null)
                container.Add(Properties.Settings.Default.LoginCookies);
            return container;
        }

        /// <summary>
        /// 构造带参数的URL，参数为空时返回原URL
        /// </summary>
        public static string ConstructUrlWithParameters(string url, Parameters p)
        {
            string query = p.ToString();
            // For example, a Parameters holding type=n turns url into url?type=n.
            return query.Length == 0 ? url : url + "?" + query;
        }
    }
}
