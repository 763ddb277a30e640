// Stand-in of the phone's UI thread: a single-thread SynchronizationContext, Xamarin.Forms' platform services and the device clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Internals;

namespace PhoneDevice
{
    public class DeviceUiThread : SynchronizationContext, IPlatformServices, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        #region Attributes
        private const int intQuietMs = 500;
        private int intHttpInFlight;
        private readonly Queue<Action> lstQueue = new Queue<Action>();
        private readonly List<DeviceTimer> lstTimers = new List<DeviceTimer>();
        private readonly Thread thrUi = Thread.CurrentThread;
        private int intOutstanding;
        private long lngClockMs;
        #endregion

        public DeviceUiThread()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
        }

        #region Properties
        public int WaitingForUser { get; set; }
        public List<string> Record { get; } = new List<string>();
        #endregion

        #region SynchronizationContext
        public override void Post(SendOrPostCallback d, object state)
        {
            lock (lstQueue)
            {
                // The action waits until FntRunUntilIdle drains the queue; nothing runs it on its
                // own as a looper would.
                lstQueue.Enqueue(() => d(state));
                Monitor.PulseAll(lstQueue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thrUi)
            {
                d(state);
                return;
            }
            using (var evtDone = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { evtDone.Set(); } }, state);
                evtDone.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref intOutstanding);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref intOutstanding);
            lock (lstQueue)
            {
                Monitor.PulseAll(lstQueue);
            }
        }
        #endregion

        #region IPlatformServices
        public void BeginInvokeOnMainThread(Action action)
        {
            Post(s => action(), null);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (lstTimers)
            {
                // Due times count on the device clock, which moves only in SubAdvanceClock, so no
                // timer fires as real time passes, unlike Xamarin.Forms on Android.
                lstTimers.Add(new DeviceTimer { DueMs = lngClockMs + (long)interval.TotalMilliseconds, IntervalMs = (long)interval.TotalMilliseconds, Callback = callback });
            }
        }

        public void OpenUriAction(Uri uri)
        {
            // The URI is only recorded; Android would hand it to an app that opens it.
            Record.Add("open uri: " + uri);
        }
        #endregion

        #region HTTP requests in flight
        public void OnNext(DiagnosticListener lsnListener)
        {
            if (lsnListener.Name == "HttpHandlerDiagnosticListener")
            {
                lsnListener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> kvpEvent)
        {
            if (kvpEvent.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref intHttpInFlight);
            }
            else if (kvpEvent.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref intHttpInFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        /// <summary>Work off the UI thread that the app waits on: the HTTP requests in flight (what is left otherwise is only waiting on timers such as Task.Delay).</summary>
        private bool FntBusyElsewhere()
        {
            return Volatile.Read(ref intHttpInFlight) > 0;
        }
        #endregion

        #region Subroutines
        /// <summary>Runs an action on the UI thread (the caller is the UI thread); an exception is recorded, as the phone would show a crash.</summary>
        public void SubRun(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                SubRecordError(ex);
            }
        }

        public void SubRecordError(Exception ex)
        {
            while (ex.InnerException != null && (ex is AggregateException || ex is System.Reflection.TargetInvocationException))
            {
                ex = ex.InnerException;
            }
            var lstTrace = (ex.StackTrace ?? "").Split('\n').Select(t => t.Trim()).Where(t => t != "").ToList();
            string varAppFrame = lstTrace.FirstOrDefault(t => !t.Contains("/stubs/") && !t.StartsWith("at System."));
            Record.Add("error: " + ex.GetType().Name + ": " + ex.Message + (lstTrace.Count == 0 ? "" : " " + lstTrace[0]) + (varAppFrame == null || varAppFrame == lstTrace[0] ? "" : " ... " + varAppFrame));
        }

        /// <summary>Runs queued work and due timers until nothing is queued and no async operation is outstanding, or what is outstanding only waits on
        /// timers (nothing busy elsewhere for intQuietMs), or the time limit passes; idle() (the layout) runs whenever the queue has emptied.</summary>
        public bool FntRunUntilIdle(int intTimeoutMs, Action idle)
        {
            var swWatch = Stopwatch.StartNew();
            int intIdleRounds = 0;
            bool blnRanWork = true;
            long lngQuietSince = -1;
            while (true)
            {
                Action actNext = null;
                lock (lstQueue)
                {
                    if (lstQueue.Count > 0)
                    {
                        actNext = lstQueue.Dequeue();
                    }
                }
                if (actNext == null)
                {
                    actNext = FntTakeTimer(lngClockMs);
                }
                if (actNext != null)
                {
                    SubRun(actNext);
                    blnRanWork = true;
                    continue;
                }
                if (blnRanWork && intIdleRounds < 200)
                {
                    intIdleRounds++;
                    blnRanWork = false;
                    SubRun(idle);
                }
                lock (lstQueue)
                {
                    if (lstQueue.Count > 0)
                    {
                        continue;
                    }
                    if (Volatile.Read(ref intOutstanding) - WaitingForUser <= 0)
                    {
                        return true;
                    }
                    if (swWatch.ElapsedMilliseconds > intTimeoutMs)
                    {
                        return false;
                    }
                    lngQuietSince = FntBusyElsewhere() ? -1 : lngQuietSince < 0 ? swWatch.ElapsedMilliseconds : lngQuietSince;
                    if (lngQuietSince >= 0 && swWatch.ElapsedMilliseconds - lngQuietSince >= intQuietMs)
                    {
                        return true;
                    }
                    Monitor.Wait(lstQueue, 50);
                }
            }
        }

        /// <summary>Advances the device clock, firing the timers that fall due on the way; while async work is outstanding, real time passes too (Task.Delay).</summary>
        public void SubAdvanceClock(long lngMs, int intTimeoutMs, Action idle)
        {
            long lngTarget = lngClockMs + lngMs;
            while (true)
            {
                long lngDue = long.MaxValue;
                lock (lstTimers)
                {
                    foreach (DeviceTimer tmr in lstTimers)
                    {
                        lngDue = Math.Min(lngDue, tmr.DueMs);
                    }
                }
                if (lngDue > lngTarget)
                {
                    break;
                }
                lngClockMs = Math.Max(lngClockMs, lngDue);
                FntRunUntilIdle(intTimeoutMs, idle);
            }
            lngClockMs = lngTarget;
            var swWatch = Stopwatch.StartNew();
            // The device clock has jumped, but Task.Delay waits on real time, so real time up to
            // lngMs is let pass while async work is still outstanding.
            while (swWatch.ElapsedMilliseconds < lngMs && Volatile.Read(ref intOutstanding) - WaitingForUser > 0)
            {
                FntRunUntilIdle((int)(lngMs - swWatch.ElapsedMilliseconds), idle);
                lock (lstQueue)
                {
                    if (lstQueue.Count == 0)
                    {
                        Monitor.Wait(lstQueue, 50);
                    }
                }
            }
        }

        private Action FntTakeTimer(long lngNow)
        {
            lock (lstTimers)
            {
                DeviceTimer tmrDue = lstTimers.Find(t => t.DueMs <= lngNow);
                if (tmrDue == null)
                {
                    return null;
                }
                lstTimers.Remove(tmrDue);
                return () =>
                {
                    if (tmrDue.Callback())
                    {
                        tmrDue.DueMs = lngNow + Math.Max(1, tmrDue.IntervalMs);
                        lock (lstTimers)
                        {
                            lstTimers.Add(tmrDue);
                        }
                    }
                };
            }
        }
        #endregion

        private class DeviceTimer
        {
            public long DueMs;
            public long IntervalMs;
            public Func<bool> Callback;
        }
    }
}
