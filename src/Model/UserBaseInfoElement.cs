/*
 * Holds the eleven string fields of a user profile with no validation, so unset fields stay null.
 * GetUserBaseInfo fills it from the first row of VIEW_UserBaseInfo, and GetUserBaseInfoTable
 * copies it into a one-row table. InsertUserBaseInfoString fills ten of the fields from a
 * pipe-separated string and leaves UserAccount null.
 */
namespace velsavio.UserCenter.Model
{
	public class UserBaseInfoElement
	{
		private string UserID_ ;
		private string UserAccount_ ;
		private string NickName_ ;
		private string UserName_ ;
		private string Sex_ ;
		private string UserPhone_ ;
		private string UserMail_;
		private string QQ_ ;
		private string HomePage_ ;
		private string Address_;
		private string PostCode_;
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
		public string NickName
		{
			get{return NickName_;}
			set{NickName_=value;}
		}
		public string UserName
		{
			get{return UserName_;}
			set{UserName_=value;}
		}
		public string Sex
		{
			get{return Sex_;}
			set{Sex_=value;}
		}
		public string UserPhone
		{
			get{return UserPhone_;}
			set{UserPhone_=value;}
		}
		public string UserMail
		{
			get{return UserMail_;}
			set{UserMail_=value;}
		}
		/// <summary>
		/// GetUserBaseInfo selects this column as lowercase qq and reads it as "QQ"; DataRow lookup
		/// by column name falls back to a case-insensitive match.
		/// </summary>
		public string QQ
		{
			get{return QQ_;}
			set{QQ_=value;}
		}
		public string HomePage
		{
			get{return HomePage_;}
			set{HomePage_=value;}
		}
		public string Address
		{
			get{return Address_;}
			set{Address_=value;}
		}
		public string PostCode
		{
			get{return PostCode_;}
			set{PostCode_=value;}
		}

	}
}
