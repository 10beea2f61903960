/*
 * Keeps the Android Context passed to Init in a static property, from which DisplayAlert builds
 * every dialog; the bundle argument is ignored. ConnectionPair groups a connector, a connection
 * string and an integer MaxTime.
 */
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using PLog;
using ProLink.Core;
using Android.Content;
using Android.OS;


namespace ProLink.Infrastructure
{
    class ConnectionPair
    {
        internal IDataSourceConnector Connector { get; set; }
        internal string ConnectingString { get; set; }
        internal int MaxTime { get; set; }
    }
    public class InitializeInfrastructure
    {
        public static Context AndroidContext { get; private set; }

        public static void Init(Context context, Bundle bundle) => AndroidContext = context;

    }
}
