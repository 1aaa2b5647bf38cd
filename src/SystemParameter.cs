/*
 * Reads application settings into static fields once, when the class is first used; later changes
 * to the configuration do not reach them.
 */
using System;
using System.Configuration;

namespace velsavio.UserCenter
{
	public class SystemParameter
	{
		public SystemParameter()
		{
		}
		public static string SQLConnStr = ConfigurationSettings.AppSettings["Conn"];
		public static string EncryptKeyValue = ConfigurationSettings.AppSettings["KeyValue"] ;
		public static string PrivateKeyFilePath = ConfigurationSettings.AppSettings["PrivateKeyFilePath"];
		public static string CookieName = ConfigurationSettings.AppSettings["CookieName"];
		public static string MultiDomainName = ConfigurationSettings.AppSettings["MultiDomainName"];
		/// <summary>
		/// Convert.ToInt32(null) returns 0, so a missing EncryptMethod key yields 0, which
		/// NoneEncrypt maps to SHA1; a non-numeric value makes the type initializer throw.
		/// </summary>
		public static int EncryptMethod = System.Convert.ToInt32 ( ConfigurationSettings.AppSettings["EncryptMethod"] ) ;
	}
}
