/*
 * Signs users in, registers them and changes passwords against the UserAccount table. Every
 * password entering a method is first passed through Function.NoneEncrypt and then compared with
 * or written to the stored UserPwd value, so stored and entered values line up only when both went
 * through that same call. Lookups build SQL conditions by string concatenation, with SqlText
 * doubling quotes; ChangeUserPassWord also reads the current user from the Passport cookie.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using velsavio.UserCenter.Data;
using velsavio.UserCenter.Tools;
using velsavio.UserCenter.Model;
using velsavio.UserCenter.Data.DataAccess;

namespace velsavio.UserCenter
{
    //用户账户信息类
    public class UserAccount
    {
        private DataHelper DataHelper = new DataHelper();

        //将字符串中的单引号转义，用于拼接SQL条件
        private static string SqlText(string Value)
        {
            // Doubling quotes keeps a value inside its quotes, e.g. O'Neil becomes O''Neil; null
            // stays null, and concatenating null gives an empty value, as in UserID=''.
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// 用户登录函数(已经加密的密码)
        /// </summary>
        /// <param name="UserID">用户ID</param>
        /// <param name="PassWord">密码</param>
        /// <returns>布尔类型：成功与否</returns>
        public bool UserSignIn(string UserID, string PassWord)
        {
            PassWord = Function.NoneEncrypt(PassWord);
            // Returns true only when one row matches both the ID and the transformed password.
            return DataHelper.IsRecordExists("UserID","UserAccount", "UserID='" + SqlText(UserID) + "' and UserPwd='" + SqlText(PassWord) + "'");
        }

        /// <summary>
        ///用户登录函数(用户账号名称及PassWord为加密过的字符串)
        /// </summary>
        /// <param name="UserAccount">用户账记名称</param>
        /// <param name="PassWord">加密过的密码字符</param>
        /// <returns>字符串型:成功或错误信息及代号，其中，如果返回"LoginSucceed"即用户登录成功!</returns>
        public string SignIn(string UserAccount, string PassWord)
        {
            PassWord = Function.NoneEncrypt(PassWord);
            string RecordValue = DataHelper.GetFieldValues("UserPwd", "UserAccount", "UserAccount='" + SqlText(UserAccount) + "'");
            // An empty stored password is treated like a missing account. Callers check for the
            // exact text LoginSucceed; every other result is a message meant for display.
            if (RecordValue == string.Empty | RecordValue == null)
                return "系统中找不到账户名为：“" + UserAccount + "”的账号！";
            else
            {
                if (RecordValue != PassWord)
                    return "密码不正确！";
                else
                    return "LoginSucceed";
            }
        }

        /// <summary>
        /// 用户登录函数(用户账号名称及PassWord为加密过的字符串)
        /// </summary>
        /// <param name="UserAccount">用户账号名称</param>
        /// <param name="PassWord">密码</param> 
        /// <returns>成功登录，则返回UserID;如果失败返回相关信息</returns>
        public string SingIn_UserID(string UserAccount, string PassWord)
        {
            PassWord = Function.NoneEncrypt(PassWord);
            DataTable Record = DataHelper.GetRecord("UserID,UserPwd", "0", "UserAccount", "UserAccount='" + SqlText(UserAccount) + "'", "");
            // Callers tell failure from success by the two fixed strings NotRecords and
            // PassWordError; any other value is the UserID of the first matching row.
            if (Record.Rows.Count <= 0)
                return "NotRecords";
            else
            {
                if (Record.Rows[0]["UserPwd"].ToString() != PassWord)
                    return "PassWordError";
                else
                    return Record.Rows[0]["UserID"].ToString();
            }
        }

        /// <summary>
        /// 用户已存在
        /// </summary>
        /// <param name="UserAccount">用户账户</param>
        /// <returns>存在则返回真;不存在则返回假!</returns>
        public bool UserExist(string UserAccount)
        {
            return DataHelper.IsRecordExists("UserID","UserAccount", "UserAccount='" + SqlText(UserAccount) + "'");
        }

        /// <summary>
        /// 获取新注册用户插入返回新用户ID
        /// </summary>
        /// <param name="UserAccount">邮箱地址</param>
        /// <param name="UserPassWord">密码</param>
        /// <returns>存储过程的返回值</returns>
        public int InsertUser(string UserAccount, string UserPassWord)
        {
            velsavio.UserCenter.Data.DataAccess.UserAccount Action = new velsavio.UserCenter.Data.DataAccess.UserAccount();
            velsavio.UserCenter.Model.UserAccountElement Info = new velsavio.UserCenter.Model.UserAccountElement();
            // An empty account or password throws before any database call; both are trimmed
            // before the password is transformed and stored.
            if (Function.CheckValiable(UserAccount))
                Info.UserAccount = UserAccount.Trim();
            else
                throw new Exception("用户账号不能为空！");
            if (Function.CheckValiable(UserPassWord))
                Info.UserPwd = UserPassWord.Trim();
            else
                throw new Exception("密码不能为空！");
            Info.UserPwd = Function.NoneEncrypt(Info.UserPwd);
            // The int is whatever RunProc returns for St_UserAccount_Insert.
            return Action.Insert(Info);
        }

        //根据UserID直接修改用户密码。 其中NewPassWord为经过加密的字符串
        public void EditUserPassWord(string UserID, string NewPassWord)
        {
            NewPassWord = Function.NoneEncrypt(NewPassWord);
            // Every row whose UserID matches gets the new stored value.
            DataHelper.UpdateBatchRecordValue("UserAccount","UserPwd",  NewPassWord,"UserID='" + SqlText(UserID) + "'");
        }

        //修改用户密码。 其中NewPassWord为经过加密的字符串
        //返回值信息
        public string ChangeUserPassWord(string OldPassWord, string NewPassWord)
        {
            Passport Passport = new Passport();
            PassportElement PassportValue = Passport.GetPassport();
            // Without a passport cookie GetPassport leaves UserID null, so that and "0" both give
            // NoPassport; a malformed cookie throws out of this method instead.
            if (!Function.CheckValiable(PassportValue.UserID) || PassportValue.UserID == "0")
                return "NoPassport";
            else
            {
                OldPassWord = Function.NoneEncrypt(OldPassWord);
                // The stored password is found by the passport's account name, while the update
                // below goes by the passport's UserID.
                string DbPassWord = DataHelper.GetFieldValues("UserPwd", "UserAccount", "UserAccount='" + SqlText(PassportValue.UserAccount) + "'");
                if (Function.CheckValiable(DbPassWord))
                {
                    if (DbPassWord != OldPassWord)
                        return "OldPassWordError";
                }
                else
                    return "NotDbPassWord";
                // NewPassWord is passed untransformed because EditUserPassWord applies NoneEncrypt
                // itself; transforming it here as well would apply it twice.
                this.EditUserPassWord(PassportValue.UserID, NewPassWord);
                return "ChangeSucceed";
            }
        }

    }
}
