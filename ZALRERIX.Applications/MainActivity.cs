/*
 * Portrait launcher activity that inflates activity_main, hands its views to the shared MyClass
 * instance, and calls MyClass.Startup only once RecordAudio is granted. Startup is reached either
 * at once, when the permission is already held, or from the permission result, and a refusal
 * closes the activity. A folder picked through a tree request comes back in OnActivityResult,
 * which stores it in the static documentFile and swaps the folder label for the store button. The
 * remaining methods are exported to Java under the given names so views can call them by name, and
 * each forwards to the matching MyClass method.
 */
namespace ZALRERIX.Applications
{
    using System;
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Java.Interop;
    using static Android.App.ActivityManager;
    using AndroidX.DocumentFile.Provider;
    using Android.Provider;
    using Android.Content.PM;
    using Android.Text.Method;
    using Android.Content;
    using Android.Net;

    [Activity(Label = "@string/app_name", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        private MyClass myClass;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);

            // InitViews runs before CheckPermissions, so the views are bound before Startup can
            // run on either path.
            myClass = MyClass.Instance();
            myClass.InitViews(this);

            TextView link = (TextView)FindViewById(Resource.Id.textViewLink); // link is the ID of your TextView
            // LinkMovementMethod makes the links in this TextView respond to taps.
            link.MovementMethod = LinkMovementMethod.Instance;

            CheckPermissions();
        }

        private void CheckPermissions()
        {
            // The request uses code 0, and OnRequestPermissionsResult does not check the code.
            if (CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Permission.Granted)
            {
                // If you do not have permission, request it
                RequestPermissions(new String[] {
                Android.Manifest.Permission.RecordAudio }, 0);
            }
            else
            {
                // Permission is already held, so startup happens now without a request round trip.
                myClass.Startup();
            }
        }

        /// <summary>
        /// Only the first result is checked, since a single permission is requested; refusing it,
        /// or a cancelled request with no result, closes the activity.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResult)
        {
            if (grantResult.Length > 0 && grantResult[0] == Permission.Granted)
            {
                myClass.Startup();
            }
            else
            {
                Finish();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled picks and the other request codes (openCode, saveCode) are ignored here.
            if (resultCode == Result.Ok && requestCode == MyBaseClass.openTreeCode)
            {
                // documentFile is static, so code working through MyBaseClass sees the picked tree
                // without a reference to this activity.
                MyBaseClass.documentFile = DocumentFile.FromTreeUri(this, data.Data);
                myClass.labelFolder.Visibility = ViewStates.Invisible;
                myClass.buttonStore.Visibility = ViewStates.Visible;
            }
        }

        // function for buttons
        [Export("onNewFolder")]
        public void onNewFolder(View view)
        {
            myClass.onNewFolder();
        }

        [Export("onRefresh")]
        public void onRefresh(View view)
        {
            myClass.onRefresh();
        }

        [Export("onHelp")]
        public void onHelp(View view)
        {
            myClass.onHelp();
        }

        [Export("onReset")]
        public void onReset(View view)
        {
            myClass.onReset();
        }

        [Export("onPC")]
        public void onPC(View view)
        {
            myClass.onPC();
        }

        [Export("onSwap")]
        public void onSwap(View view)
        {
            myClass.onSwap();
        }

        [Export("onExit")]
        public void onExit(View view)
        {
            myClass.onExit();
        }

        [Export("onSelectView")]
        public void onSelectView(View view)
        {
            // Unlike most handlers here, this one passes the tapped view on to MyClass.
            myClass.onSelectView(view);
        }

        [Export("onViewClick")]
        public void onViewClick(View view)
        {
            // Also passes the tapped view on to MyClass.
            myClass.onViewClick(view);
        }

        [Export("onStore")]
        public void onStore(View view)
        {
            myClass.OnStore();
        }

        [Export("onExitYes")]
        public void onExitYes(View view)
        {
            myClass.OnExitYes();
        }

        [Export("onExitNo")]
        public void onExitNo(View view)
        {
            myClass.OnExitNo();
        }

        [Export("onCancelBB")]
        public void onCancelBB(View view)
        {
            myClass.OnCancelBB();
        }
    }
}
