/*
 * Plugs into ASP.NET membership so forms login can check a single account: the user name "admin"
 * with the password held in the CMS_Password appSetting. Every other member of the provider
 * throws, so only login works through it; no users are stored and nothing is created, changed or
 * listed. Configuration from the provider element goes to the inherited Initialize, which is not
 * overridden.
 */
using System;
using System.Configuration.Provider;
using System.Security.Cryptography;
using System.Web.Security;
using System.Configuration;

namespace CalneLix.Security
{
	public class BasicMembershipProvider : MembershipProvider
	{
		/// <summary>
		/// Providers are created by the membership system through a parameterless constructor, so
		/// this one must stay public and parameterless.
		/// </summary>
		public BasicMembershipProvider()
		{
		}

		#region Not Implemented
		/// <summary>
		/// Each member in this region throws a plain Exception. That includes property getters, so
		/// any caller that reads settings such as MinRequiredPasswordLength through this provider
		/// fails, not only callers that try to change data.
		/// </summary>
		public override string ApplicationName
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		/// <summary>
		/// Password changes, question updates and resets all throw. The admin password can only be
		/// changed in configuration.
		/// </summary>
		public override bool ChangePassword(string username, string oldPassword, string newPassword)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// The user-management methods throw, so controls that create, find, update or delete users
		/// cannot be backed by this provider.
		/// </summary>
		public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override bool DeleteUser(string username, bool deleteAllRelatedData)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override bool EnablePasswordReset
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override bool EnablePasswordRetrieval
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override int GetNumberOfUsersOnline()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override string GetPassword(string username, string answer)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Both GetUser overloads throw, so code that needs a MembershipUser object for the
		/// logged-in admin gets an exception.
		/// </summary>
		public override MembershipUser GetUser(string username, bool userIsOnline)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override string GetUserNameByEmail(string email)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override int MaxInvalidPasswordAttempts
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override int MinRequiredNonAlphanumericCharacters
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override int MinRequiredPasswordLength
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override int PasswordAttemptWindow
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override MembershipPasswordFormat PasswordFormat
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override string PasswordStrengthRegularExpression
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override bool RequiresQuestionAndAnswer
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override bool RequiresUniqueEmail
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public override string ResetPassword(string username, string answer)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override bool UnlockUser(string userName)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void UpdateUser(MembershipUser user)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion

		/// <summary>
		/// The single working member. It reads the password from configuration on each call, so a
		/// changed appSetting is seen at the next check.
		/// </summary>
		public override bool ValidateUser(string username, string password)
		{
			string adminPassword = ConfigurationManager.AppSettings["CMS_Password"];
			// Both comparisons are exact and case-sensitive. "Admin" fails, and the password must
			// match the setting character for character.
			if (username == "admin" && password == adminPassword)
				return true;
			else
				return false;
		}
	}
}
