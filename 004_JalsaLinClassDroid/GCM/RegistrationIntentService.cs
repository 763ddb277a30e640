/*
 * Runs on the IntentService worker thread. It fetches the token and hands it to
 * ModGenPub.SubOnGCMRegistered on the UI thread, then broadcasts REGISTRATION_COMPLETE locally
 * whether or not that worked.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Gcm.Iid;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Util;

namespace JalsaLin.Class.Droid.GCM
{
    /// <summary>
    /// Gets the GCM registration token, marks it in the preferences and tells the app (registrationComplete)
    /// </summary>
    [Service(Exported = false)]
    public class RegistrationIntentService : IntentService
    {
        const string TAG = "RegIntentService";
        /// <summary>
        /// Passed to GetToken as the sender the token is issued for.
        /// </summary>
        const string varGCMSenderID = "garmenix";

        protected override void OnHandleIntent(Intent intent)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(this);
            try
            {
                // GetToken blocks, so it must run off the main thread, which IntentService
                // provides.
                string varToken = InstanceID.GetInstance(this).GetToken(varGCMSenderID, "GCM", null);
                Log.Info(TAG, "GCM Registration Token: " + varToken);
                // Posted to the main thread because the shared Forms code handles the token; it
                // runs later, after the preference below is already written.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => TorroTec.Public.ModGenPub.SubOnGCMRegistered(varToken));
                sharedPreferences.Edit().PutBoolean(QuickstartPreferences.SENT_TOKEN_TO_SERVER, true).Apply();
            }
            catch (Exception e)
            {
                Log.Info(TAG, "Failed to complete token refresh: " + e.Message);
                // On failure the flag is set to false, so an earlier success is not left in the
                // preference.
                sharedPreferences.Edit().PutBoolean(QuickstartPreferences.SENT_TOKEN_TO_SERVER, false).Apply();
            }

            // Sent on success and on failure alike, so listeners read SENT_TOKEN_TO_SERVER to
            // learn which happened.
            LocalBroadcastManager.GetInstance(this).SendBroadcast(new Intent(QuickstartPreferences.REGISTRATION_COMPLETE));
        }
    }
}
