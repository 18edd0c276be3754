/*
 * Receives dialog events from the Android plugin by proxying the named Java interface; its click
 * and cancel handlers only log the button index or the cancellation.
 */
using UnityEngine;

namespace nativecalls.android
{
    public class AndroidDialogCallback : AndroidJavaProxy
    {
        public AndroidDialogCallback() : base("com.zenneto.lib_mobile_app.interfaces.DialogPluginCallback") { }


        public void onClick(int whichButton)
        {
            Debug.Log("ENTER callback onClick: " + whichButton );
        }


        public void onCancel()
        {
            Debug.Log("ENTER callback onCancel: ");
        }
    }
}
