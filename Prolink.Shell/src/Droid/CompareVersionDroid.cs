/*
 * Decides whether an app update is needed by fetching a version string over HTTP and comparing it
 * with the installed package's version name. CompareVersion sends the request through
 * CommunicateMessageCollection and reads the reply from the shared HttpMessage.ReturnMessage.
 * CompareStrings then compares the two strings as versions. Failures retry through
 * CompareVersionRedo, whose counter belongs to the instance and is never reset.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using ProLink.MessageBox;
using Prolink.Shell.Connection.DataStorage;
using Prolink.Shell.Connection.Messages;
using System;
using System.Threading.Tasks;

namespace Prolink.Shell.Droid
{
    public class CompareVersionDroid : ICompareVersion
    {
        private string _VersionName = string.Empty;
        private string _VersionCode = string.Empty;
        public string VersionName
        {
            get
            {
                if (string.IsNullOrEmpty(_VersionName))
                {
                    _VersionName = MainActivity.Context.PackageManager.GetPackageInfo(MainActivity.Context.PackageName, 0).VersionName;
                }
                return _VersionName;
            }
        }
        public string VersionCode
        {
            get
            {
                if (string.IsNullOrEmpty(_VersionCode))
                {
                    Context context = MainActivity.Context;
                    _VersionCode = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode.ToString();
                }
                return _VersionCode;
            }
        }

        private const string ANDROIDPLAYSTOREURL = "https://play.google.com/store/apps/details?id=";
        private int CompareVersionRanTimes = 0;
        private bool IsUpdateRequired;
        NetworkConnection networkService;
        public CompareVersionDroid()
        {
            networkService = new NetworkConnection();
        }
        public async Task<bool> CompareVersionRedo()
        {
            // The check passes while the counter is 0 to 3, so at most four calls per instance
            // reach CompareVersion and later calls return false. Interface calls and retries from
            // the catch block share this count.
            if (CompareVersionRanTimes <= 3)
            {
                CompareVersionRanTimes++;
                return await CompareVersion();
            }
            else
                return false;
        }
        public async Task<bool> CompareVersion()
        {
            // Reset first so that no network, or an empty reply, yields false rather than a
            // previous result.
            IsUpdateRequired = false;
            if (networkService.CheckNetworkConnection())
            {
                try
                {
                    CommunicateMessage cm = new CommunicateMessage(CommunicateMessageTypes.HTTP_TO_CS);
                    cm.IDs.Add("Enterprise");
                    cm.IDs.Add("Request");
                    cm.IDs.Add(string.Format(CommunicateMessage.ENTERPRISEREQUEST, "Android"));
                    cm.IDs.Add("Methods");
                    cm.IDs.Add("GET");
                    // The reply is not returned by this call; it is read from
                    // HttpMessage.ReturnMessage afterwards.
                    await CommunicateMessageCollection.Communicate(cm, true);
                    if (!string.IsNullOrEmpty(HttpMessage.ReturnMessage))
                    {
                        string versionName = HttpMessage.ReturnMessage;
                        if (CompareStrings(versionName, VersionName))
                        {
                            IsUpdateRequired = true;
                        }
                        else
                        {
                            IsUpdateRequired = false;
                        }
                        return IsUpdateRequired;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a version string that Version cannot parse, leads to
                    // another attempt through CompareVersionRedo.
                    var check = CompareVersionRedo();
                    if (check != null) { return await check; }
                    else { return false; }
                }
            }
            return IsUpdateRequired;
        }

        /// <summary>
        /// Returns true only when the fetched version is strictly newer, compared component by
        /// component as numbers: "3.10" beats "3.9" because 10 &gt; 9, and equal versions give
        /// false. A string with fewer than two components, such as "3", throws and is caught by the
        /// caller's retry.
        /// </summary>
        private bool CompareStrings(string playStore, string currentVersionString)
        {
            Version playStoreVer = new Version(playStore);
            Version localVer = new Version(currentVersionString);
            return playStoreVer > localVer ? true : false;
        }
    }
}
