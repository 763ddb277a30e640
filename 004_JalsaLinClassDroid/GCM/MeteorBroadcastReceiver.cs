/*
 * Android broadcast receiver that turns each broadcast into a Receive event, wrapping the Intent
 * in BroadcastEventArgs.
 */
using System;
using Android.Content;

namespace JalsaLin.Class.Droid.GCM
{
    /// <summary>
    /// Carries the received Intent, read-only after construction.
    /// </summary>
    public class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }
    }

    /// <summary>
    /// Raises Receive (sender = the context) for each broadcast it gets
    /// </summary>
    public class MeteorBroadcastReceiver : BroadcastReceiver
    {
        public event EventHandler<BroadcastEventArgs> Receive;

        public override void OnReceive(Context context, Intent intent)
        {
            // With no subscriber the null-conditional call does nothing, so the broadcast is
            // dropped without error.
            Receive?.Invoke(context, new BroadcastEventArgs(intent));
        }
    }
}
