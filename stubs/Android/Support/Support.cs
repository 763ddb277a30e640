// Stand-in of Android Support (v4/v7) and Google Play services (Common, GCM InstanceID): the members 002/004 call.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return DeviceRecord.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    /// <summary>One per process; a sent broadcast reaches the registered receivers whose filter has its action.</summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager mgrInstance;
        readonly Context context;
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> lstReceiver = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        LocalBroadcastManager(Context context)
        {
            this.context = context;
        }

        public static LocalBroadcastManager GetInstance(Context context)
        {
            return mgrInstance ?? (mgrInstance = new LocalBroadcastManager(context.ApplicationContext));
        }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lstReceiver.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lstReceiver.RemoveAll(m => m.Key == receiver);
        }

        /// <summary>
        /// Receivers run at once on the calling thread and only the action is matched; Android's
        /// LocalBroadcastManager delivers later on the main thread and also matches data, type and
        /// categories.
        /// </summary>
        public bool SendBroadcast(Intent intent)
        {
            bool blnSent = false;
            foreach (KeyValuePair<BroadcastReceiver, IntentFilter> kvp in lstReceiver.ToArray())
            {
                if (kvp.Value.HasAction(intent.Action))
                {
                    kvp.Key.OnReceive(context, intent);
                    blnSent = true;
                }
            }
            return blnSent;
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Only recorded: no dialog shows and OnRequestPermissionsResult is never called,
            // unlike Android.
            DeviceRecord.PermissionRequests.AddRange(permissions);
            DeviceRecord.SubRecord("permission request", string.Join(", ", permissions));
        }
    }
}

namespace Android.Support.V4.View
{
    public class GestureDetectorCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context)
        {
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    /// <summary>The phone has Google Play services.</summary>
    public static class GooglePlayServicesUtil
    {
        public static int IsGooglePlayServicesAvailable(Context context)
        {
            return ConnectionResult.Success;
        }

        public static bool IsUserRecoverableError(int errorCode)
        {
            // Any failure counts as recoverable here; Google Play services says so only for some
            // error codes.
            return errorCode != ConnectionResult.Success;
        }

        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            return new Dialog(activity);
        }
    }
}

namespace Android.Gms.Gcm.Iid
{
    /// <summary>Hands out a fixed registration token per sender.</summary>
    public class InstanceID : Java.Lang.Object
    {
        public static InstanceID GetInstance(Context context)
        {
            return new InstanceID();
        }

        public string GetToken(string authorizedEntity, string scope, Android.OS.Bundle extras)
        {
            return "gcm-token-" + authorizedEntity;
        }
    }
}
