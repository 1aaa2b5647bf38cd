<%@ WebHandler Language="C#" Class="UserCenterHandler" %>

using System.Web;
using velsavio.UserCenter;

//示例页：action=register|signin|passport|password|signout，写出库返回的结果
public class UserCenterHandler : IHttpHandler
{
	public void ProcessRequest ( HttpContext context )
	{
		HttpRequest Request = context.Request ;
		UserAccount Account = new UserAccount () ;
		Passport Passport = new Passport () ;
		string Result = string.Empty ;
		switch ( Request["action"] )
		{
			case "register" :
				Result = Account.InsertUser ( Request["account"] , Request["pwd"] ).ToString () ;
				break ;
			case "signin" :
				Result = Account.SignIn ( Request["account"] , Request["pwd"] ) ;
				if ( Result == "LoginSucceed" )
					Passport.MakePassport ( "0" , Request["account"] , 0 ) ;
				break ;
			case "passport" :
				Result = Passport.GetPassportString () ;
				break ;
			case "password" :
				Result = Account.ChangeUserPassWord ( Request["old"] , Request["new"] ) ;
				break ;
			case "signout" :
				Passport.PassportLoginOut () ;
				break ;
		}
		context.Response.ContentType = "text/plain" ;
		context.Response.Write ( Result ) ;
	}

	public bool IsReusable
	{
		get { return true ; }
	}
}
