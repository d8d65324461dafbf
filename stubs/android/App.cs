// Stand-in for Android's activities (Mono.Android: Android.App, Android.Content.PM, Android.Manifest).
// The host's part: PerformCreate starts the activity, PermissionAnswer is the user's answer to a
// permission request, DispatchActivityResult answers a pending StartActivityForResult.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        /// <summary>The user's answer to every permission request (the host sets it).</summary>
        public static Permission PermissionAnswer = Permission.Granted;

        private readonly HashSet<string> granted = new HashSet<string>();
        private int pendingRequestCode = -1;

        /// <summary>The inflated layout; the host walks it to show the screen.</summary>
        public View ContentView { get; private set; }

        public bool IsFinishing { get; private set; }

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.From(this).Inflate(layoutResID, null);
            // The first frame is drawn once the work that set the content is done.
            new Handler(Looper.MainLooper).Post(() => ContentView.DrawShown());
        }

        public View FindViewById(int id)
        {
            return ContentView?.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public Permission CheckSelfPermission(string permission)
        {
            return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>The answer arrives later on the main looper, as the system's dialog returns.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Permission answer = PermissionAnswer;
            if (answer == Permission.Granted)
            {
                granted.UnionWith(permissions);
            }
            new Handler(Looper.MainLooper).Post(() =>
                OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => answer).ToArray()));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            pendingRequestCode = requestCode;
        }

        /// <summary>Answers the pending StartActivityForResult; false when none is pending.</summary>
        public bool DispatchActivityResult(Result resultCode, Intent data)
        {
            int requestCode = pendingRequestCode;
            if (requestCode < 0)
            {
                return false;
            }
            pendingRequestCode = -1;
            OnActivityResult(requestCode, resultCode, data);
            return true;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>The host runs this one activity, so its main looper stops with it.</summary>
        public void Finish()
        {
            IsFinishing = true;
            Looper.MainLooper.Quit();
        }
    }
}
