/*
 * Works with user profile data. Reads go through DataHelper.GetRecord against VIEW_UserBaseInfo,
 * and the first row is mapped into a UserBaseInfoElement, which can also be repackaged as a
 * one-row DataTable. Inserts, edits, existence checks and paging pass through to DA.
 * InsertUserBaseInfoString parses a pipe-separated string into the model before inserting it.
 */
using System;
using System.Data;
using velsavio.UserCenter.Data.DataAccess;

namespace velsavio.UserCenter
{
	public class UserBaseInfo
	{
		/// <summary>
		/// This field has the same name as its type, so DataHelper.GetRecord below calls the
		/// instance method on this field.
		/// </summary>
		private velsavio.UserCenter.Data.DataHelper DataHelper = new velsavio.UserCenter.Data.DataHelper();
		private velsavio.UserCenter.Data.DataAccess.UserBaseInfo DA = new velsavio.UserCenter.Data.DataAccess.UserBaseInfo();

		/// <summary>
		/// UserID is used when it is neither "" nor "0", otherwise a non-empty UserAccount,
		/// otherwise it throws. Example: UserID "0" and UserAccount "bob" give the where clause
		/// UserAccount='bob'. A null UserID passes both tests and queries UserID=''.
		/// </summary>
		public Model.UserBaseInfoElement GetUserBaseInfo(string UserID,string UserAccount)
		{
			Model.UserBaseInfoElement infoObject = new velsavio.UserCenter.Model.UserBaseInfoElement();
			DataTable dtRecord ;
			if	(	( UserID != string.Empty ) && ( UserID != "0" )	)
				dtRecord = DataHelper.GetRecord ( "UserID,UserAccount,NickName,UserName,Sex,UserPhone,UserMail,qq,HomePage,Address,PostCode" , "1" , "VIEW_UserBaseInfo" , "UserID='" + QuoteSqlValue ( UserID ) +"'" , "" ) ;
			else
				if	( velsavio.UserCenter.Tools.Function.CheckValiable ( UserAccount ) )
					dtRecord = DataHelper.GetRecord ( "UserID,UserAccount,NickName,UserName,Sex,UserPhone,UserMail,qq,HomePage,Address,PostCode" , "1" , "VIEW_UserBaseInfo" , "UserAccount='" + QuoteSqlValue ( UserAccount ) +"'" , "" ) ;
				else
					throw new Exception ( "获取用户基本信息时出错,方法：GetUserBaseInfo( String UserID,string UserAccount )" ) ;

			// With no matching row, the returned object keeps every field null.
			if ( dtRecord.Rows.Count > 0 )
			{
				infoObject.UserID = dtRecord.Rows[0]["UserID"].ToString() ;
				infoObject.UserAccount = dtRecord.Rows[0]["UserAccount"].ToString() ;
				infoObject.NickName = dtRecord.Rows[0]["NickName"].ToString() ;
				infoObject.UserName = dtRecord.Rows[0]["UserName"].ToString() ;
				infoObject.Sex = dtRecord.Rows[0]["Sex"].ToString() ;
				infoObject.UserPhone = dtRecord.Rows[0]["UserPhone"].ToString() ;
				infoObject.UserMail = dtRecord.Rows[0]["UserMail"].ToString() ;
				infoObject.QQ = dtRecord.Rows[0]["QQ"].ToString() ;
				infoObject.HomePage = dtRecord.Rows[0]["HomePage"].ToString() ;
				infoObject.Address = dtRecord.Rows[0]["Address"].ToString() ;
				infoObject.PostCode = dtRecord.Rows[0]["PostCode"].ToString() ;
			}

			dtRecord.Clear ()	;
			dtRecord.Dispose ()	;

			return infoObject ;
		}
		/// <summary>
		/// Doubles single quotes so the value stays inside the quoted literal: a'b becomes a''b. A
		/// null value is returned as null.
		/// </summary>
		private static string QuoteSqlValue ( string value )
		{
			return value == null ? value : value.Replace ( "'" , "''" ) ;
		}
		/// <summary>
		/// Always returns exactly one row, even when no user matched.
		/// </summary>
		public DataTable GetUserBaseInfoTable(string UserID,string UserAccount)
		{
			Model.UserBaseInfoElement obj = GetUserBaseInfo ( UserID , UserAccount ) ;
			DataTable table = new DataTable();
			table.Columns.Add("UserID",Type.GetType("System.String"));
			table.Columns.Add("UserAccount",Type.GetType("System.String"));
			table.Columns.Add("NickName",Type.GetType("System.String"));
			table.Columns.Add("UserName",Type.GetType("System.String"));
			table.Columns.Add("Sex",Type.GetType("System.String"));
			table.Columns.Add("UserPhone",Type.GetType("System.String"));
			table.Columns.Add("UserMail",Type.GetType("System.String"));
			table.Columns.Add("QQ",Type.GetType("System.String"));
			table.Columns.Add("HomePage",Type.GetType("System.String"));
			table.Columns.Add("Address",Type.GetType("System.String"));
			table.Columns.Add("PostCode",Type.GetType("System.String"));

			DataRow newRow = table.NewRow() ;
			newRow["UserID"] = obj.UserID ;
			newRow["UserAccount"] = obj.UserAccount ;
			newRow["NickName"] = obj.NickName ;
			newRow["UserName"] = obj.UserName ;
			newRow["Sex"] = obj.Sex ;
			newRow["UserPhone"] = obj.UserPhone ;
			newRow["UserMail"] = obj.UserMail ;
			newRow["QQ"] = obj.QQ ;
			newRow["HomePage"] = obj.HomePage ;
			newRow["Address"] = obj.Address ;
			newRow["PostCode"] = obj.PostCode ;
			table.Rows.Add(newRow);
			return table ;
		}
		/// <summary>
		/// Expects exactly ten fields split by '|', in the order UserID, NickName, UserName, Sex,
		/// UserPhone, UserMail, QQ, HomePage, Address, PostCode, each trimmed. A '|' inside a value
		/// changes the count and causes the exception.
		/// </summary>
		public void InsertUserBaseInfoString(string UserBaseInfoString)
		{
			Model.UserBaseInfoElement obj = new Model.UserBaseInfoElement() ;

			string[] arrayInfo = UserBaseInfoString.Split ( '|' ) ;
			if	( arrayInfo.Length == 10 )
			{
				obj.UserID = arrayInfo[0].Trim () ;
				obj.NickName = arrayInfo[1].Trim () ;
				obj.UserName = arrayInfo[2].Trim () ;
				obj.Sex = arrayInfo[3].Trim () ;
				obj.UserPhone = arrayInfo[4].Trim () ;
				obj.UserMail = arrayInfo[5].Trim() ;
				obj.QQ = arrayInfo[6].Trim() ;
				obj.HomePage = arrayInfo[7].Trim() ;
				obj.Address = arrayInfo[8].Trim() ;
				obj.PostCode = arrayInfo[9].Trim() ;
			}
			else
				throw new Exception ( "用户基本资料不完整或格式不正确！" ) ;
			
			InsertUserBaseInfo(obj) ;
		}
		public void InsertUserBaseInfo(Model.UserBaseInfoElement Info)
		{
			DA.Insert(Info);
		}
		public void EditUserBaseInfo(Model.UserBaseInfoElement Info)
		{
			DA.Edit(Info);
		}

		public bool IsExists(string email)
		{
			return DA.IsExists(email);
		}

		/// <summary>
		/// RecordCount comes back unchanged from DA.XPage through the out argument.
		/// </summary>
		public DataTable XPage(string Where,int PageSize,int PageNumber,out int RecordCount)
		{
			return DA.XPage ( Where , PageSize , PageNumber , out RecordCount ) ;
		}
	}
}
