/*
 * Sends one account-and-profile record to the stored procedure St_GlobalUser_CreateUpdateDelete,
 * with Action passed through for the procedure to choose between creating, updating and deleting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using velsavio.UserCenter;
using velsavio.UserCenter.Tools;
using velsavio.UserCenter.Model;

namespace velsavio.UserCenter.Data.DataAccess
{
    public class GlobalUser
    {
        /// <summary>
        /// Both AccountInfo and BaseInfo are read field by field, so neither may be null; the
        /// UserID sent comes from AccountInfo only, and BaseInfo.UserID is never read.
        /// </summary>
        public int UserRegisterUpdateDelete(int Action,UserAccountElement AccountInfo,UserBaseInfoElement BaseInfo,out string outUserID)
		{
			DataBase DB = new DataBase();
			SqlParameter[] parameters = 
            {
					DB.MakeInParameter("@Action",SqlDbType.Int,4,Action),
					DB.MakeInParameter("@UserID",SqlDbType.VarChar,30,AccountInfo.UserID),
					DB.MakeInParameter("@UserAccount",SqlDbType.NVarChar,50,AccountInfo.UserAccount),
					DB.MakeInParameter("@UserPwd",SqlDbType.NVarChar,50,AccountInfo.UserPwd),
					DB.MakeInParameter("@NickName",SqlDbType.NVarChar,50,BaseInfo.NickName),
					DB.MakeInParameter("@UserName",SqlDbType.NVarChar,20,BaseInfo.UserName),
					DB.MakeInParameter("@UserMail",SqlDbType.NVarChar,100,BaseInfo.UserMail),
					DB.MakeInParameter("@Sex",SqlDbType.NVarChar,2,BaseInfo.Sex),
					DB.MakeInParameter("@UserPhone",SqlDbType.NVarChar,50,BaseInfo.UserPhone),
					DB.MakeInParameter("@qq",SqlDbType.NVarChar,100,BaseInfo.QQ),
					DB.MakeInParameter("@HomePage",SqlDbType.NVarChar,100,BaseInfo.HomePage),
					DB.MakeInParameter("@Address",SqlDbType.NVarChar,100,BaseInfo.Address),
					DB.MakeInParameter("@PostCode",SqlDbType.NVarChar,10,BaseInfo.PostCode),
					DB.MakeOutParameter("@ReturnID",SqlDbType.VarChar,30)
			};
			// The procedure's @ReturnID output, up to 30 characters, comes back through outUserID,
			// and the int that RunProc returns is passed on unchanged.
			return DB.RunProc("St_GlobalUser_CreateUpdateDelete", parameters,out outUserID);
		}
    }
}
