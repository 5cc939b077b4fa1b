// STAND-IN: this file replaces the maker's licence library Torvavo.License, which cannot be
// had here. It holds only what CustomPDF calls. No licence ever passes: every state is
// Unlicensed, and the licence server always refuses a download.
using System;
using System.IO;

namespace Torvavo.License
{
	/// <summary>
	/// Stand-in for the licence library: licence state, licence paths and machine identity.
	/// </summary>
	public static class License
	{
		public enum LicenseState
		{
			Unlicensed,
			Deployment
		}

		/// <summary>
		/// Always Unlicensed: the stand-in knows no valid licence.
		/// </summary>
		public static LicenseState GetLicenseState(string auth, string productName, string productVersion, bool deployment, string deploymentKey, string licensePath)
		{
			return LicenseState.Unlicensed;
		}

		/// <summary>
		/// Asks the licence server for a licence. The stand-in server always refuses.
		/// </summary>
		public static string GetLicense(string username, string password, string company, string licenseNumber, string machineName, string machineID)
		{
			throw new UnauthorizedAccessException("The licence server refused the request for licence " + licenseNumber + ".");
		}

		/// <summary>
		/// Writes the licence text to the local licence path of the product.
		/// </summary>
		public static void StoreLicense(string productName, string productVersion, string licenseText)
		{
			string path = GetLocalLicensePath(productName, productVersion);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, licenseText);
		}

		/// <summary>
		/// The licence file in the user's application data folder, by product and version.
		/// </summary>
		public static string GetLocalLicensePath(string productName, string productVersion)
		{
			return GetLicensePath(Environment.SpecialFolder.ApplicationData, productName, productVersion);
		}

		/// <summary>
		/// The licence file in the machine-wide application data folder, by product and version.
		/// </summary>
		public static string GetSystemLicensePath(string productName, string productVersion)
		{
			return GetLicensePath(Environment.SpecialFolder.CommonApplicationData, productName, productVersion);
		}

		/// <summary>
		/// The machine's own identifier where the system keeps one, else its name.
		/// </summary>
		public static string GetMachineID()
		{
			if (File.Exists("/etc/machine-id"))
				return File.ReadAllText("/etc/machine-id").Trim();
			return Environment.MachineName;
		}

		public static string GetMachineName()
		{
			return Environment.MachineName;
		}

		private static string GetLicensePath(Environment.SpecialFolder folder, string productName, string productVersion)
		{
			return Path.Combine(Environment.GetFolderPath(folder), productName, productVersion, "license.lic");
		}
	}
}
