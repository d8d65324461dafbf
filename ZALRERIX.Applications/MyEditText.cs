/*
 * EditText that hands its current text to a single registered listener when the keyboard's Done
 * action fires. The override does not call the base handler, so no editor action reaches the base
 * EditText handling.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using Android.Preferences;
using Android.Views;
using Android.Content.Res;
using Java.Net;
using Java.IO;



namespace ZALRERIX.Applications
{
    public class MyEditText : EditText
    {
        private MyEditTextListener myListener;

        public MyEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void OnEditorAction(ImeAction actionCode)
        {
            // With no listener set, Done has no effect.
            if ((actionCode == Android.Views.InputMethods.ImeAction.Done) && (myListener != null))
            {
                myListener.onKey(this, Text);
            }
        }

        /// <summary>
        /// Only one listener is kept; a later call replaces the earlier one.
        /// </summary>
        public void setOnMyEditTextListener(MyEditTextListener listener) { myListener = listener; }

        public interface MyEditTextListener
        {
            void onKey(MyEditText ctrl, String text);
        }
    }
}
