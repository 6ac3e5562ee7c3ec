/*
 * Reads three CMS switches from appSettings once, when the static class is first used, and exposes
 * them as read-only properties. Absent or empty keys keep the defaults: false, false and "/".
 */
using System.Configuration;

namespace CalneLix.Internals
{
	public static class CMSGlobalSettings
	{
		private static bool s_friendlyURL = false;
		private static bool s_summaryAsDescription = false;
		private static string s_baseFolder = "/";

		static CMSGlobalSettings()
		{
			// A flag becomes true only for the exact value "1". Any other non-empty value, such as
			// "true", sets it to false.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["CMS_FriendlyURL"]))
				s_friendlyURL = ConfigurationManager.AppSettings["CMS_FriendlyURL"] == "1";
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["CMS_SummaryAsDescription"]))
				s_summaryAsDescription = ConfigurationManager.AppSettings["CMS_SummaryAsDescription"] == "1";
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["CMS_BaseFolder"]))
				s_baseFolder = ConfigurationManager.AppSettings["CMS_BaseFolder"];
		}
		
		public static bool FriendlyURL
		{
			get { return s_friendlyURL; }
		}

		public static bool SummaryAsDescription
		{
			get { return s_summaryAsDescription; }
		}

		public static string BaseFolder
		{
			get { return s_baseFolder; }
		}
	}
}
