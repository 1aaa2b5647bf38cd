/*
 * Checks that removing one value from the passport cookie keeps the others: a two-value cookie
 * goes into a hand-built request, CookiesBase.Remove drops one key, and the cookie written to the
 * response must still carry the other key's value.
 */
using System.IO;
using System.Web;
using velsavio.UserCenter.Tools;
using Xunit;

namespace velsavio.UserCenter.Tests
{
    //通行证所在的 Cookie：在测试进程内自建的 HttpContext 上调用 CookiesBase（HttpCookie 须在设置 HttpContext.Current 之前创建）
    public class CookiesTest
    {
        [Fact]
        public void RemoveKeepsTheOtherValues()
        {
            HttpCookie Cookie = new HttpCookie(SystemParameter.CookieName);
            Cookie.Values.Add("Passport", "pass");
            Cookie.Values.Add("Other", "other");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                HttpContext.Current.Request.Cookies.Add(Cookie);
                new CookiesBase().Remove("Other");
                HttpCookie Sent = HttpContext.Current.Response.Cookies[SystemParameter.CookieName];
                Assert.Equal("pass", Sent.Values["Passport"]);
                Assert.Null(Sent.Values["Other"]);
            }
            finally
            {
                // Clearing the static context afterwards keeps this fake request from leaking into
                // later tests.
                HttpContext.Current = null;
            }
        }
    }
}
