/*
 * Checks whether the external application is installed and licensed, and opens or launches it.
 * TestIfEchoInstalled reads a per-user registry License subkey, picks the newest "LicenseKey…"
 * value name, and checks that the executable returned by GetPath exists. If the check fails and a
 * control is given, it shows PurchaseEchoDialog. Open and Launch run that check first and then
 * pass the executable path to UserAssistent.TryOpenRemoteFile, with either a caller URL or an
 * empty Url. GetSkins lists files in a Skins folder beside the executable.
 */
#region Using directives

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

#endregion (Using directives)

namespace TELTATRO.EchoFlareIntegrationKit
	{
    public static class EchoClient
        {
		/// <summary>
		/// Returns false without trying to open when the install check fails, since that check has
		/// already shown any dialog; otherwise returns the result of TryOpenRemoteFile.
		/// </summary>
		public static bool Open(Control refw, IUrl url)
			{
			if (!TestIfEchoInstalled(refw))
                return false;

            var ua = new UserAssistent(refw);
			IUrl path = GetPath();

            // Will show an error to the user if any problems occur
			return ua.TryOpenRemoteFile(
					"b3-is-torbetra-echo",
					path,
		            url);
			}

		/// <summary>
		/// Same path as Open but with an empty Url, and the result is discarded.
		/// </summary>
		public static void Launch(Control refw)
			{
			if (!TestIfEchoInstalled(refw))
			    return;

            var ua = new UserAssistent(refw);
			IUrl path = GetPath();
			ua.TryOpenRemoteFile(
						"b3-is-torbetra-echo",
						path,
                        new Url());  // empty URL
			}

        /// <summary>
        /// Returns true only when the executable exists and either some LicenseKey value is present
        /// or InTrial is true. A null refw suppresses the purchase dialog, which is how
        /// EchoCompilerClient.Compile runs the check without any UI.
        /// </summary>
        public static bool TestIfEchoInstalled(Control refw)
            {
            PropertyPath pp = new PropertyPath();
            pp.Add("CurrentUser");
            pp.Add("Software");
            pp.Add("TorbeTra Software");
            pp.Add("Echo");

            // The nested using blocks dispose both registry handles on every one of the three
            // return paths.
            using (var root = new ReadOnlyRegistry(pp))
                {
                using (var c = new ReadOnlyRegistry(root, "License"))
                    {
                    string licenseProp = GetLatestLicenseKeyName(c);
                    bool inTrial = c.GetBool("InTrial", false);

                    // if the executable doesn't exist, they've uninstalled it
                    // so they haven't purchased it.
                    
                    if (!GetPath().DoesFileExist())
                        {
                        // must not've purchased it.
                        if (refw != null)
                            {
                            using (var d = new PurchaseEchoDialog())
                                d.Run(refw);
                            }

                        return false;
                        }

                    // Only the presence of a license value name is tested, not its contents; a
                    // missing InTrial reads as false.
                    if (string.IsNullOrEmpty(licenseProp) && !inTrial)
                        {
                        // must not've purchased it.
                        if (refw != null)
                            {
                            using (var d = new PurchaseEchoDialog())
                                {
                                // Set before Run because the dialog navigates to MessageUrl when
                                // it initialises.
                                d.MessageUrl = new Url("applanguage:Misc/TorbeTraEchoIntegrationNoLicense.htm");
                                d.Run(refw);
                                }
                            }

                        return false;
                        }

                    return true;
                    }
                }
            }

        /// <summary>
        /// Keeps only names starting with "LicenseKey", walking backwards so RemoveAt does not skip
        /// the next element, sorts them ascending and returns the last one, or null if none remain.
        /// </summary>
        private static string GetLatestLicenseKeyName(Registry registry)
            {
            List<string> sortedProps = new List<string>(registry.GetValueNames());
            for (int i = sortedProps.Count - 1; i >= 0; --i)
                {
                if (!sortedProps[i].StartsWith("LicenseKey"))
                    sortedProps.RemoveAt(i);
                }

            if (sortedProps.Count == 0)
                return null;

            sortedProps.Sort(CompareLicenseKeysByVersionNumber);

            return sortedProps[sortedProps.Count - 1];
            }

        /// <summary>
        /// "LicenseKeyOld" ranks below the other LicenseKey names, so it is returned only when it
        /// is the only LicenseKey name.
        /// </summary>
        private static int CompareLicenseKeysByVersionNumber(string x, string y)
            {
            if (x != null && x.StartsWith("LicenseKey") && y == "LicenseKeyOld")
                return 1;

            if (y != null && y.StartsWith("LicenseKey") && x == "LicenseKeyOld")
                return -1;
                
            // Compares the numeric suffixes, so "LicenseKey10" ranks above "LicenseKey2", the
            // reverse of ordinal string order.
            int keyLength = "LicenseKey".Length;
            int a = Value.GetIntValue(x.Substring(keyLength), 1);
            int b = Value.GetIntValue(y.Substring(keyLength), 1);

            return a.CompareTo(b);
            }

        public static IUrl GetPath()
			{
			return Registry.GetTorbeTraApplicationPath("Echo");
			}

        /// <summary>
		/// Gets a list of all installed skins in Echo.
		/// </summary>
		public static UrlList GetSkins()
			{
            // An empty path returns an empty list instead of searching relative to an empty
            // folder.
            IUrl path = GetPath();

            if (path.IsEmpty)
                return new UrlList();

            return FileSystem.Shared.CollectFiles(new Url(path.ToFolder(), "Skins"), "*", FileTreeOperation.Recursive, 0);
			}
		}
	}
