/*
 * Reads and writes user profile rows: Insert and Edit send the same ten fields to two different
 * stored procedures, IsExists checks the UserBaseInfo table for a duplicate mail address, and
 * XPage returns one page of the VIEW_UserBaseInfo view. Each call builds its own DataBase or
 * DataHelper, so no state is shared between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using velsavio.UserCenter;
using velsavio.UserCenter.Tools;
using velsavio.UserCenter.Model;

namespace velsavio.UserCenter.Data.DataAccess
{
    /// <summary>
    /// 用户基本信息的数据操作
    /// </summary>
    public class UserBaseInfo
    {
        
        /// <summary>
        /// Field sizes here must match the procedure's parameters, and Edit sends an identical
        /// list, so a new profile field has to be added to both methods.
        /// </summary>
        public void Insert(UserBaseInfoElement Info)
        {
            DataBase DB = new DataBase();
            SqlParameter[] parameters = 
			{
					DB.MakeInParameter("@UserID",SqlDbType.VarChar,30,Info.UserID),
					DB.MakeInParameter("@NickName",SqlDbType.NVarChar,50,Info.NickName),
					DB.MakeInParameter("@UserName",SqlDbType.NVarChar,20,Info.UserName),
					DB.MakeInParameter("@Sex",SqlDbType.NVarChar,2,Info.Sex),
					DB.MakeInParameter("@UserPhone",SqlDbType.NVarChar,50,Info.UserPhone),
					DB.MakeInParameter("@UserMail",SqlDbType.NVarChar,100,Info.UserMail),
					DB.MakeInParameter("@QQ",SqlDbType.NVarChar,100,Info.QQ),
					DB.MakeInParameter("@HomePage",SqlDbType.NVarChar,100,Info.HomePage),
					DB.MakeInParameter("@Address",SqlDbType.NVarChar,100,Info.Address),
					DB.MakeInParameter("@PostCode",SqlDbType.NVarChar,10,Info.PostCode)
			};
            // The table that execTable returns is discarded; Insert reports nothing back to its
            // caller.
            DB.execTable("St_UserBaseInfo_Insert", CommandType.StoredProcedure, parameters);
        }

        public void Edit(UserBaseInfoElement Info)
        {
            DataBase DB = new DataBase();
            SqlParameter[] parameters = 
			{
					DB.MakeInParameter("@UserID",SqlDbType.VarChar,30,Info.UserID),
					DB.MakeInParameter("@NickName",SqlDbType.NVarChar,50,Info.NickName),
					DB.MakeInParameter("@UserName",SqlDbType.NVarChar,20,Info.UserName),
					DB.MakeInParameter("@Sex",SqlDbType.NVarChar,2,Info.Sex),
					DB.MakeInParameter("@UserPhone",SqlDbType.NVarChar,50,Info.UserPhone),
					DB.MakeInParameter("@UserMail",SqlDbType.NVarChar,100,Info.UserMail),
					DB.MakeInParameter("@QQ",SqlDbType.NVarChar,100,Info.QQ),
					DB.MakeInParameter("@HomePage",SqlDbType.NVarChar,100,Info.HomePage),
					DB.MakeInParameter("@Address",SqlDbType.NVarChar,100,Info.Address),
					DB.MakeInParameter("@PostCode",SqlDbType.NVarChar,10,Info.PostCode)
			};
            DB.execTable("St_UserBaseInfo_Edit", CommandType.StoredProcedure, parameters);
        }

        /// <summary>
		/// 返回是否已存在相同邮箱地址的邮件
		/// </summary>
		/// <param name="email">邮箱地址</param>
		/// <returns>是否已存在</returns>
		public bool IsExists(string email)
		{
			DataHelper DataHelper = new DataHelper();
			return DataHelper.IsRecordExists("UserID", "UserBaseInfo", string.Format("UserMail='{0}'",email.Replace("'", "''")));
		}


        public DataTable XPage(string Where, int PageSize, int PageNumber, out int RecordCount)
		{
			string Tables = "VIEW_UserBaseInfo";
			// The filter is appended to the view name and passed whole as @TableValue, e.g. Where
			// "Sex='M'" gives "VIEW_UserBaseInfo WHERE Sex='M'"; the text goes in unescaped, so
			// callers must double quotes themselves.
			if(Where!=string.Empty) Tables=string.Format("{0} WHERE {1}",Tables,Where);
			DataBase DB = new DataBase();
			SqlParameter[] parameters = 
            {
					DB.MakeInParameter("@Fields",SqlDbType.VarChar,500,"*"),
					DB.MakeInParameter("@TableValue",SqlDbType.VarChar,500,Tables),
					DB.MakeInParameter("@OrderKey",SqlDbType.VarChar,50,"UserID DESC"),
					DB.MakeInParameter("@IdentKey",SqlDbType.VarChar,20,"UserID"),
					DB.MakeInParameter("@PageSize",SqlDbType.Int,4,PageSize),
					DB.MakeInParameter("@PageNumber",SqlDbType.Int,4,PageNumber)
			};
			// OrderKey asks for UserID descending with UserID as the key column, and the total row
			// count the procedure reports comes back through RecordCount.
			return DB.RunProc_ReturnTable("XPage", parameters, out RecordCount);
		}

    }
}
