/*
 * Static helpers: a null-or-empty test used across the code, resolution of file paths, and
 * password hashing chosen by SystemParameter.EncryptMethod.
 */
using System;

namespace velsavio.UserCenter.Tools
{
	public class Function
	{
		public static bool CheckValiable ( object obj )
		{
			// Only null and strings equal to "" fail; a string holding only spaces passes.
			if	( ! ( object.Equals ( obj , null ) || object.Equals ( obj , string.Empty ) ) )
			{
				return true ;
			}
			return false ;
		}

		public static string GetRealFile ( string filePath )
		{
			// A path with ":\" after its first character is kept as an absolute path; any other
			// path is mapped with Server.MapPath.
			return filePath.IndexOf ( @":\" ) > 0 ? filePath : System.Web.HttpContext.Current.Server.MapPath ( filePath ) ;
		}

		public static string NoneEncrypt ( string Password )
		{
			// 0 gives a SHA1 hex hash, 1 gives an MD5 hex hash, and any other value returns the
			// password unchanged.
			switch ( SystemParameter.EncryptMethod )
			{
				case 0 :
					return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile ( Password , "SHA1" ) ;
				case 1 :
					return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile ( Password , "MD5" ) ;
				default :
					return Password ;
			}
		}
	}
}
