/*
 * Runs the library's account and profile operations against a shared database and checks their
 * results. Every test makes its own accounts with NewAccount, so no test depends on rows left by
 * another or needs cleanup. Each test then writes through UserAccount, UserBaseInfo or GlobalUser
 * and reads back through a different call to prove the write landed.
 */
using System;
using System.Data;
using velsavio.UserCenter.Model;
using Xunit;

namespace velsavio.UserCenter.Tests
{
    //数据作业：经由库自己的类调用 SQL Server（测试时为 stubs/SqlServer 中的替身）
    public class DataTest
    {
        private static string NewAccount()
        {
            // "u" plus the first 16 hex digits of a new GUID gives a 17-character name that
            // another test or run is very unlikely to reuse.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        [Fact]
        public void RegisterAndSignIn()
        {
            UserAccount Account = new UserAccount();
            string Name = NewAccount();
            int UserID = Account.InsertUser(Name, "pass1");
            Assert.True(UserID > 0);
            // Registering the same name in upper case returns 0 instead of an ID, so the duplicate
            // check ignores case.
            Assert.Equal(0, Account.InsertUser(Name.ToUpper(), "pass2"));
            Assert.Equal("用户账号不能为空！", Assert.Throws<Exception>(() => Account.InsertUser("", "pass1")).Message);
            Assert.True(Account.UserExist(Name));

            // The three sign-in calls report the same outcomes in different forms: SignIn gives
            // messages, SingIn_UserID gives the ID or a code word, and UserSignIn takes the UserID
            // and gives a bool.
            Assert.Equal("LoginSucceed", Account.SignIn(Name, "pass1"));
            Assert.Equal("密码不正确！", Account.SignIn(Name, "pass2"));
            Assert.StartsWith("系统中找不到账户名", Account.SignIn(NewAccount(), "pass1"));

            Assert.Equal(UserID.ToString(), Account.SingIn_UserID(Name, "pass1"));
            Assert.Equal("PassWordError", Account.SingIn_UserID(Name, "pass2"));
            Assert.Equal("NotRecords", Account.SingIn_UserID(NewAccount(), "pass1"));

            Assert.True(Account.UserSignIn(UserID.ToString(), "pass1"));
            Assert.False(Account.UserSignIn(UserID.ToString(), "pass2"));
        }

        [Fact]
        public void EditPasswordByUserID()
        {
            UserAccount Account = new UserAccount();
            string Name = NewAccount();
            int UserID = Account.InsertUser(Name, "old");
            Account.EditUserPassWord(UserID.ToString(), "new");
            Assert.Equal("LoginSucceed", Account.SignIn(Name, "new"));
            Assert.Equal("密码不正确！", Account.SignIn(Name, "old"));
        }

        [Fact]
        public void SaveReadAndEditBaseInfo()
        {
            string Name = NewAccount();
            string UserID = new UserAccount().InsertUser(Name, "pass").ToString();
            UserBaseInfo Info = new UserBaseInfo();
            // The pipe-separated string is the UserID followed by the nine profile fields, in the
            // order in which the assertion below reads them back.
            Info.InsertUserBaseInfoString(UserID + "|小明|王小明|男|010-1234|" + Name + "@mail.cn|10001|http://home|北京|100000");

            UserBaseInfoElement Saved = Info.GetUserBaseInfo(UserID, "");
            Assert.Equal(new[] { UserID, Name, "小明", "王小明", "男", "010-1234", Name + "@mail.cn", "10001", "http://home", "北京", "100000" },
                new[] { Saved.UserID, Saved.UserAccount, Saved.NickName, Saved.UserName, Saved.Sex, Saved.UserPhone, Saved.UserMail, Saved.QQ, Saved.HomePage, Saved.Address, Saved.PostCode });

            Saved.NickName = "大明";
            Saved.Address = "上海";
            Info.EditUserBaseInfo(Saved);
            // With "0" as the first argument the row is found by account name, and UserName, which
            // was left untouched, must survive the edit.
            DataTable Edited = Info.GetUserBaseInfoTable("0", Name);
            Assert.Equal("大明", Edited.Rows[0]["NickName"]);
            Assert.Equal("上海", Edited.Rows[0]["Address"]);
            Assert.Equal("王小明", Edited.Rows[0]["UserName"]);

            // A string with too few fields throws, and a lookup with neither UserID nor account
            // throws too.
            Assert.Equal("用户基本资料不完整或格式不正确！", Assert.Throws<Exception>(() => Info.InsertUserBaseInfoString(UserID + "|小明")).Message);
            Assert.Throws<Exception>(() => Info.GetUserBaseInfo("", ""));
        }

        [Fact]
        public void CheckEmail()
        {
            string Name = NewAccount();
            UserBaseInfoElement Element = new UserBaseInfoElement();
            Element.UserID = new UserAccount().InsertUser(Name, "pass").ToString();
            Element.UserMail = Name + "@mail.cn";
            UserBaseInfo Info = new UserBaseInfo();
            Info.InsertUserBaseInfo(Element);
            // The address is looked up with different letter case and is still found.
            Assert.True(Info.IsExists(Name + "@Mail.cn"));
            Assert.False(Info.IsExists(NewAccount() + "@mail.cn"));
        }

        [Fact]
        public void PageThroughUsers()
        {
            string Prefix = NewAccount();
            UserAccount Account = new UserAccount();
            int[] IDs = { Account.InsertUser(Prefix + "a", "p"), Account.InsertUser(Prefix + "b", "p"), Account.InsertUser(Prefix + "c", "p") };
            UserBaseInfo Info = new UserBaseInfo();
            int Count;
            // The arguments are the WHERE fragment, the page size 2 and the page number, and Count
            // gets all 3 matching rows. Rows come newest UserID first, so page 1 holds c and b,
            // and page 2 holds only a.
            DataTable First = Info.XPage("UserAccount LIKE '" + Prefix + "%'", 2, 1, out Count);
            Assert.Equal(3, Count);
            Assert.Equal(new object[] { IDs[2], IDs[1] }, new[] { First.Rows[0]["UserID"], First.Rows[1]["UserID"] });
            DataTable Second = Info.XPage("UserAccount LIKE '" + Prefix + "%'", 2, 2, out Count);
            Assert.Single(Second.Rows);
            Assert.Equal(IDs[0], Second.Rows[0]["UserID"]);
            Assert.Equal(Prefix + "a", Second.Rows[0]["UserAccount"]);
        }

        [Fact]
        public void RegisterUpdateDeleteInOneCall()
        {
            GlobalUser Global = new GlobalUser();
            UserAccountElement AccountInfo = new UserAccountElement();
            AccountInfo.UserAccount = NewAccount();
            AccountInfo.UserPwd = "pass";
            UserBaseInfoElement BaseInfo = new UserBaseInfoElement();
            BaseInfo.NickName = "小红";
            string UserID;
            // Action 1 registers and returns 1 with the new UserID; a second registration of the
            // same account returns 0 and sets the out value to "0".
            Assert.Equal(1, Global.UserRegisterUpdateDelete(1, AccountInfo, BaseInfo, out UserID));
            Assert.Equal(UserID, new UserBaseInfo().GetUserBaseInfo("", AccountInfo.UserAccount).UserID);
            string Again;
            Assert.Equal(0, Global.UserRegisterUpdateDelete(1, AccountInfo, BaseInfo, out Again));
            Assert.Equal("0", Again);

            // Action 2 finds the user by AccountInfo.UserID, so it must be set; the account name
            // is changed to a new one to show that the rename is stored.
            AccountInfo.UserID = UserID;
            AccountInfo.UserAccount = NewAccount();
            // The mix of Chinese, ASCII and spaces checks that profile text round-trips unchanged.
            BaseInfo.NickName = "小兰的博客 - Little Orchid Blog";
            BaseInfo.UserMail = AccountInfo.UserAccount + "@mail.example.cn";
            string Updated;
            Assert.Equal(1, Global.UserRegisterUpdateDelete(2, AccountInfo, BaseInfo, out Updated));
            Assert.Equal(UserID, Updated);
            UserBaseInfoElement Read = new UserBaseInfo().GetUserBaseInfo(UserID, "");
            Assert.Equal(AccountInfo.UserAccount, Read.UserAccount);
            Assert.Equal(BaseInfo.NickName, Read.NickName);
            Assert.Equal(BaseInfo.UserMail, Read.UserMail);

            string Deleted;
            Assert.Equal(1, Global.UserRegisterUpdateDelete(3, AccountInfo, BaseInfo, out Deleted));
            Assert.False(new UserAccount().UserExist(AccountInfo.UserAccount));
            // Deleting a user that no longer exists returns 0 and "0".
            Assert.Equal(0, Global.UserRegisterUpdateDelete(3, AccountInfo, BaseInfo, out Deleted));
            Assert.Equal("0", Deleted);
        }
    }
}
