/*
 * Drives the example site's passport actions over HTTP: each test registers a fresh account, signs
 * in with a client whose cookie container keeps the passport cookie, then checks what passport,
 * password and signout return. A fresh HttpClient starts with no cookies and stands for a visitor
 * without a passport. The site and its database must already be running at the fixed address
 * below.
 */
using System;
using System.Net;
using System.Net.Http;
using Xunit;

namespace velsavio.UserCenter.Tests
{
    //通行证作业：经由 example/start 启动的示例站点（nginx + fastcgi-mono-server4），带 Cookie 的 HTTP 请求
    public class ExampleTest
    {
        private const string Page = "http://127.0.0.1:8088/UserCenter.ashx?action=";

        private static string Get(HttpClient Client, string Query)
        {
            HttpResponseMessage Response = Client.GetAsync(Page + Query).Result;
            // The tests expect status 200 for every action, including failed ones such as a wrong
            // password, so outcomes are read from the body text.
            Assert.Equal(HttpStatusCode.OK, Response.StatusCode);
            return Response.Content.ReadAsStringAsync().Result;
        }

        private static HttpClient SignedIn(string Account, string Password)
        {
            HttpClient Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            // Values go into the query string unescaped, so the accounts and passwords used here
            // are plain letters and digits.
            Assert.Equal("LoginSucceed", Get(Client, "signin&account=" + Account + "&pwd=" + Password));
            return Client;
        }

        private static string Register(string Password)
        {
            string Account = "w" + Guid.NewGuid().ToString("N").Substring(0, 16);
            Assert.True(int.Parse(Get(new HttpClient(), "register&account=" + Account + "&pwd=" + Password)) > 0);
            return Account;
        }

        [Fact]
        public void SignInMakesPassport()
        {
            string Account = Register("pass");
            HttpClient Client = SignedIn(Account, "pass");
            string UserID = new UserAccount().SingIn_UserID(Account, "pass");
            // The passport of a freshly registered account reads the UserID, the account and an
            // empty third field, joined by pipes.
            Assert.Equal(UserID + "|" + Account + "|", Get(Client, "passport"));
            Assert.Equal("", Get(new HttpClient(), "passport"));
        }

        [Fact]
        public void ChangePassword()
        {
            string Account = Register("old");
            HttpClient Client = SignedIn(Account, "old");
            Assert.Equal("OldPassWordError", Get(Client, "password&old=wrong&new=new"));
            Assert.Equal("ChangeSucceed", Get(Client, "password&old=old&new=new"));
            SignedIn(Account, "new");
            Assert.Equal("密码不正确！", Get(new HttpClient(), "signin&account=" + Account + "&pwd=old"));
            Assert.Equal("NoPassport", Get(new HttpClient(), "password&old=new&new=other"));
        }

        [Fact]
        public void SignOutLeavesNoPassport()
        {
            HttpClient Client = SignedIn(Register("pass"), "pass");
            Assert.NotEqual("", Get(Client, "passport"));
            Get(Client, "signout");
            Assert.Equal("", Get(Client, "passport"));
        }
    }
}
