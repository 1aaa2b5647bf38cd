/*
 * Keeps a signed-in user's identity in an encrypted cookie named Passport. MakePassport looks the
 * user up in VIEW_UserBaseInfo, joins ID, account and nickname with '|', encrypts the string with
 * Encrypt and stores it through CookiesBase. The GetPassport overloads reverse this, from the
 * request cookie or from a string handed in, and GetPassportTable wraps the result in a one-row
 * table. Encryption and decryption both read their settings from SystemParameter, so a passport
 * made under one key setting reads back only under the same one.
 */
using System;
using System.Data;
using System.Web;
using velsavio.UserCenter.Data;
using velsavio.UserCenter.Tools;
using velsavio.UserCenter.Model;

namespace velsavio.UserCenter
{
    /// <summary>
    /// 通行证类,用户通行证用于保存用户身份在客户端的信息！
    /// 键值包括：用户ID序列,用户名称,用户昵称.
    /// </summary>
    public class Passport
    {
        private DataHelper DataHelper = new DataHelper();

        /// <summary>
        /// 用户登录后,制作身份通行证
        /// </summary>
        /// <param name="UserID">用户ID</param>
        /// <param name="UserAccount">用户登录名</param>
        /// <param name="ExpireDays">过期天数,如果为0，则cookie有效期为2小时，如果大于等于1，则是cookie天数！</param>
        public void MakePassport(string UserID, string UserAccount, int ExpireDays)
        {
            string PassportString = "";
            string Pass_UserID = "";
            string Pass_UserAccount = "";
            string Pass_NickName = "";

            DataTable Records;
            // A UserID of "0" or empty means only the login name is known, so the row is found by
            // UserAccount; otherwise UserID decides and UserAccount plays no part in the lookup.
            // Either value has its quotes doubled before going into the condition.
            if (UserID == "0" || UserID == string.Empty)
                Records = DataHelper.GetRecord("UserID,UserAccount,NickName", "1", "VIEW_UserBaseInfo", "UserAccount='" + (UserAccount == null ? null : UserAccount.Replace("'", "''")) + "'", "");
            else
                Records = DataHelper.GetRecord("UserID,UserAccount,NickName", "1", "VIEW_UserBaseInfo", "UserID='" + UserID.Replace("'", "''") + "'", "");

            // Only the first returned row is used; no row throws, and the message names
            // UserAccount even when the lookup was by UserID.
            if (Records.Rows.Count > 0)
            {
                Pass_UserID = Records.Rows[0]["UserID"].ToString();
                Pass_UserAccount = Records.Rows[0]["UserAccount"].ToString();
                Pass_NickName = Records.Rows[0]["NickName"].ToString();
            }
            else
                throw new Exception("错误：用户账号“" + UserAccount + "”不存在,无法生成通行证！");

            PassportString = Pass_UserID+"|"+ Pass_UserAccount+"|"+ Pass_NickName;//这个必须与PasportElement类型的顺序以及值保存一致
            Encrypt EncDec = new Encrypt();
            string EncryptPassport = EncDec.EncryptString(PassportString);
            CookiesBase Cookie = new CookiesBase();
            Cookie.MultiDomainName = SystemParameter.MultiDomainName;
            // Any nonzero ExpireDays adds that many days, e.g. 7 gives now plus 7 days; zero gives
            // a cookie that lasts two hours.
            if (ExpireDays != 0)
                Cookie.CookieExpires = DateTime.Now.AddDays(ExpireDays);
            else
                Cookie.CookieExpires = DateTime.Now.AddHours(2);
            Cookie.Add("Passport", EncryptPassport);//将通行证保存在Cookies中  
        }

        /// <summary>
        /// 在客户端获取加密过的通行证字符串
        /// </summary>
        /// <returns>字符串</returns>
        public string GetPassportString()
        {
            CookiesBase Cookie = new CookiesBase();
            string EncryptPassport = Cookie["Passport"];
            // When no usable cookie value exists, an empty string is returned instead of
            // attempting decryption.
            if (Function.CheckValiable(EncryptPassport))
            {
                Encrypt EncDec = new Encrypt();
                return EncDec.DecryptString(EncryptPassport);
            }
            else
                return "";
        }

        /// <summary>
        /// 在客户端获取一个通行证各级明细Table
        /// </summary>
        /// <returns>Table格式数据</returns>
        public DataTable GetPassportTable()
        {
            // A missing cookie still yields one row, built from the fields of an empty
            // PassportElement; a malformed cookie lets GetPassport's exception through.
            PassportElement Pass = GetPassport();
            DataTable PassTable = new DataTable();
            PassTable.Columns.Add("UserID", System.Type.GetType("System.String"));
            PassTable.Columns.Add("UserAccount", System.Type.GetType("System.String"));
            PassTable.Columns.Add("NickName", System.Type.GetType("System.String"));
            DataRow PassRow = PassTable.NewRow();
            PassRow["UserID"] = Pass.UserID;
            PassRow["UserAccount"] = Pass.UserAccount;
            PassRow["NickName"] = Pass.NickName;
            PassTable.Rows.Add(PassRow);
            return PassTable;
        }

        /// <summary>
        /// 在客户端获取一个通行证并返回一个自定义结构类型的结果
        /// </summary>
        /// <returns>自定义结构类型，参见类PassportTable</returns>
        public PassportElement GetPassport()
        {
            PassportElement Pass = new PassportElement();

            CookiesBase Cookie = new CookiesBase();
            string EncryptPassport = Cookie["Passport"];
            // Without a cookie the element comes back with all three fields null, so callers test
            // UserID rather than catching an exception.
            if (Function.CheckValiable(EncryptPassport))
            {
                Encrypt EncDec = new Encrypt();
                string PassportString = EncDec.DecryptString(EncryptPassport);
                // Fewer than three pieces makes an index fail and turns into the exception below,
                // e.g. "12|bob" has only two; pieces beyond the third are ignored. Errors from
                // DecryptString itself sit outside the try and propagate as they are.
                string[] PassportArray = PassportString.Split('|');
                try
                {
                    Pass.UserID = PassportArray[0];
                    Pass.UserAccount = PassportArray[1];
                    Pass.NickName = PassportArray[2];
                }
                catch
                {
                    throw new Exception("用户通行证格式错误或用户尚未登录！");
                }
            }
            return Pass;
        }

        /// <summary>
        /// 在服务器端获取一个通行证并返回一个自定义结构类型的结果
        /// </summary>
        /// <param name="PassportKey">传入的客户端加密过的通行证</param>
        /// <returns>自定义结构类型，参见类PassportTable</returns>
        public PassportElement GetPassport(string PassportKey)
        {
            PassportElement Pass = new PassportElement();

            // Same parsing as the cookie overload, but the encrypted text comes from the caller,
            // so a passport can be read without touching the current request.
            if (Function.CheckValiable(PassportKey))
            {
                Encrypt EncDec = new Encrypt();
                string PassportString = EncDec.DecryptString(PassportKey);
                string[] PassportArray = PassportString.Split('|');
                try
                {
                    Pass.UserID = PassportArray[0];
                    Pass.UserAccount = PassportArray[1];
                    Pass.NickName = PassportArray[2];
                }
                catch
                {
                    throw new Exception("用户通行证格式错误或用户尚未登录！");
                }
            }
            return Pass;
        }

        /// <summary>
        /// 用户退出通行证，同时清空所有Cookies信息
        /// </summary>
        public void PassportLoginOut()
        {
            CookiesBase Cookie = new CookiesBase();
            Cookie.RemoveAll();
            // RemoveAll goes through CookiesBase; clearing the request collection as well keeps
            // code later in the same request from reading the old Passport through
            // HttpContext.Current.Request.Cookies.
            HttpContext.Current.Request.Cookies.Clear();
        }

    }
}
