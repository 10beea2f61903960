/*
 * Landscape splash screen that, on resume, waits three seconds on a background task, then starts
 * MainActivity and finishes itself.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;

namespace Prolink.Shell.Droid
{
    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so pressing Back from MainActivity does
    /// not return to it.
    /// </summary>
    [Activity(Label = "ProLink III", Icon = "@mipmap/icon", RoundIcon = "@mipmap/icon_round", Theme = "@style/MyTheme.Splash", NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class SplashActivity : Activity
    {
        static readonly string TAG = "ProLink III : " + typeof(SplashActivity).Name;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Started from OnResume, so the delay begins each time the activity resumes; the Task
            // keeps the wait off the UI thread.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        async void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
            await Task.Delay(3000); // Simulate a bit of startup work.
            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
            Finish();

        }
    }
}
