/*
 * Passes Action and both models straight to the data-access GlobalUser and returns its int result
 * and outUserID.
 */
using System;

namespace velsavio.UserCenter
{
	public class GlobalUser
	{
		public int UserRegisterUpdateDelete(int Action,Model.UserAccountElement AccountInfo,Model.UserBaseInfoElement BaseInfo,out string outUserID)
		{
			velsavio.UserCenter.Data.DataAccess.GlobalUser DA = new velsavio.UserCenter.Data.DataAccess.GlobalUser() ;
			return DA.UserRegisterUpdateDelete ( Action , AccountInfo , BaseInfo , out outUserID ) ;
		}
	}
}
