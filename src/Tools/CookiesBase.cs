/*
 * Reads and writes name/value pairs inside one HTTP cookie, and needs HttpContext.Current to be
 * set. The constructor captures the request cookie by name. Add, Remove and RemoveAll change that
 * cookie, apply the optional domain and expiry through ConvertCookie, and put it into the
 * response. MultiDomainName and CookieExpires are read only by ConvertCookie, so they must be set
 * before the Add, Remove or RemoveAll that should use them.
 */
using System;
using System.Web;

namespace velsavio.UserCenter.Tools
{
	public class CookiesBase
	{
		/// <summary>
		/// While this is MinValue, ConvertCookie leaves the cookie's Expires untouched.
		/// </summary>
		private System.DateTime _CookieExpires ;
		private string _MultiDomainName ;
		private string _CookieName ;
		private HttpCookie cookie ;
		public CookiesBase ()
		{
			_MultiDomainName = string.Empty ;
			_CookieExpires = System.DateTime.MinValue ;
			_CookieName = SystemParameter.CookieName ;
			cookie = HttpContext.Current.Request.Cookies[ _CookieName ] ;
		}
		public CookiesBase ( string cookieName )
		{
			_MultiDomainName = string.Empty ;
			_CookieExpires = System.DateTime.MinValue ;
			_CookieName = cookieName ;
			cookie = HttpContext.Current.Request.Cookies[ _CookieName ] ;
		}
		/// <summary>
		/// With an existing cookie it sets or adds the key and calls Response.Cookies.Set.
		/// Otherwise it creates the cookie and stores it in the field, so a second Add in the same
		/// request takes the first branch.
		/// </summary>
		public void Add ( string Name , string Value )
		{
			if  ( Function.CheckValiable ( cookie ) )
			{
				if ( Contains ( Name ) )
					cookie.Values.Set ( Name , Value ) ;
				else
					cookie.Values.Add( Name , Value ) ;
				cookie = ConvertCookie () ;
				HttpContext.Current.Response.Cookies.Set( cookie ) ;
			}
			else
			{
				cookie = new HttpCookie ( _CookieName ) ;
				cookie.Values.Add( Name , Value ) ;
				cookie = ConvertCookie () ;
				HttpContext.Current.Response.Cookies.Add( cookie ) ;
			}
		}
		public void Remove( string Name )
		{
			if ( Function.CheckValiable ( cookie ) )
			{
				cookie.Values.Remove( Name ) ;
				cookie = ConvertCookie () ;
				HttpContext.Current.Response.Cookies.Set( cookie ) ;
			}
		}
		/// <summary>
		/// Setting the expiry 30 days back makes the browser drop the cookie; nothing happens when
		/// the request carried no such cookie.
		/// </summary>
		public void RemoveAll()
		{
			if ( Function.CheckValiable ( cookie ) )
			{
				_CookieExpires = System.DateTime.Now.AddDays(-30) ;
				cookie = ConvertCookie () ;
				HttpContext.Current.Response.Cookies.Set( cookie ) ;
			}
		}
		/// <summary>
		/// Compares keys with ==, so the match is case-sensitive.
		/// </summary>
		private bool Contains( string Name )
		{
			bool isExist = false ;
			string[] theKeys = cookie.Values.AllKeys ;
			for ( int i=0 ; i < theKeys.Length ; i++ )
			{
				if ( theKeys[i] == Name )
				{
					isExist = true ;
					break;
				}
			}
			return isExist ;
		}
		private HttpCookie ConvertCookie()
		{
			if ( Function.CheckValiable ( _MultiDomainName ) )
				cookie.Domain = _MultiDomainName ;
			if ( _CookieExpires != System.DateTime.MinValue )
				cookie.Expires = _CookieExpires ;
			return cookie;
		}
		public System.DateTime CookieExpires
		{
			set { _CookieExpires = value ; }
		}
		/// <summary>
		/// Reads a key from any request cookie; it returns an empty string when the cookie is
		/// absent and null when the key is missing.
		/// </summary>
		public string this[ string cookieName,string Name ]
		{
			get
			{
				string Value = string.Empty ;
				HttpCookie theCookie = HttpContext.Current.Request.Cookies[ cookieName ] ;
				if  ( Function.CheckValiable ( theCookie ) )
				{
					Value = theCookie.Values[Name] ;
				}
				return Value ;
			}
		}
		public string this[string Name]
		{
			get
			{
				string Value = string.Empty ;
				if ( Function.CheckValiable ( cookie ) )
				{
					Value = cookie.Values[Name] ;
				}
				return Value ;
			}
			// Writing through the indexer goes through Add, so the value goes to the response
			// cookie.
			set
			{
				Add(Name,value);
			}
		}
		public string MultiDomainName
		{
			set { _MultiDomainName = value ; }
		}
	}
}
