/*
 * Inserts a login name and password pair through St_UserAccount_Insert and returns RunProc's int.
 * The password is sent as given; InsertUser in the service layer passes it already run through
 * Function.NoneEncrypt.
 */
using System.Data;
using System.Data.SqlClient;
using velsavio.UserCenter;
using velsavio.UserCenter.Tools;
using velsavio.UserCenter.Model;

namespace velsavio.UserCenter.Data.DataAccess
{
    public class UserAccount
    {
        public int Insert(velsavio.UserCenter.Model.UserAccountElement Info)
        {
            DataBase DB = new DataBase();
            SqlParameter[] parameters = 
			{
					DB.MakeInParameter("@UserAccount",SqlDbType.VarChar,50,Info.UserAccount),
					DB.MakeInParameter("@UserPwd",SqlDbType.VarChar,50,Info.UserPwd)
			};
            return DB.RunProc("St_UserAccount_Insert",parameters);
        }
    }
}
