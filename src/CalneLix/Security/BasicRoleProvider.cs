/*
 * ASP.NET role provider in which role membership is decided by username alone in GetRolesForUser.
 * The user named "admin" belongs to the single role "administrator", and every other user belongs
 * to none.
 */
using System;
using System.Web.Security;

namespace CalneLix.Security
{
    /// <summary>
    /// This is the ASP.NET RoleProvider class
    /// </summary>
    public class BasicRoleProvider : RoleProvider
    {
        #region Basic RoleProvider methods

        public BasicRoleProvider()
        {
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new Exception("The method or operation is not implemented.");
        }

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

        public override void CreateRole(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string[] GetAllRoles()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string[] GetRolesForUser(string username)
        {
            // == on strings is ordinal and case-sensitive, so "Admin" or "ADMIN" gets no roles.
            // The empty array, rather than null, is what signals no roles here.
            if (username == "admin")
                return new string[] { "administrator" };
            else
                return new string[] { };
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool RoleExists(string roleName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
