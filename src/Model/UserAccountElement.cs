/*
 * Holds a user's ID, account name and password as strings; each property only reads and writes its
 * backing field.
 */
namespace velsavio.UserCenter.Model
{
	public class UserAccountElement
	{
		private string UserID_ ;
		private string UserAccount_ ;
		private string UserPwd_ ;
		public string UserID
		{
			get{return UserID_;}
			set{UserID_=value;}
		}
		public string UserAccount
		{
			get{return UserAccount_;}
			set{UserAccount_=value;}
		}
		public string UserPwd
		{
			get{return UserPwd_;}
			set{UserPwd_=value;}
		}
	}
}
