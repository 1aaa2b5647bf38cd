/*
 * Holds the three passport values, in the same order MakePassport joins them with '|' and
 * GetPassport splits them back into UserID, UserAccount and NickName.
 */
namespace velsavio.UserCenter.Model
{
    //用户通行证
    public class PassportElement
    {
        private string UserID_;
        private string UserAccount_;
        private string NickName_;
        //返回或设置用户ID
        public string UserID { get { return UserID_; } set { UserID_ = value; } }
        //返回或设置用户登录帐号
        public string UserAccount { get { return UserAccount_; } set { UserAccount_ = value; } }
        //返回或设置用户昵称
        public string NickName { get { return NickName_; } set { NickName_ = value; } }
    }
}
