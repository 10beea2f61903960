/*
 * Reports whether Android's active network is connected, storing the answer in IsConnected as well
 * as returning it.
 */
using Android.App;
using Android.Content;
using Android.Net;

namespace Prolink.Shell.Droid
{
    public class NetworkConnection
    {
        public NetworkConnection()
        {
        }
        public bool IsConnected { get; set; }
        public bool CheckNetworkConnection()
        {
            // With no active network the value is null, which fails the pattern and yields false.
            if (((ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo is NetworkInfo networkInfo && networkInfo.IsConnected)
                IsConnected = true;
            else
                IsConnected = false;
            return IsConnected;
        }
    }
}
