// Stand-in of Xamarin.Forms Device, DependencyService and the platform-services hook the device stand-in plugs into.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    #region Device
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>The platform's main-thread dispatcher and clock (set by the device stand-in).</summary>
        public static IPlatformServices PlatformServices { get; set; } = new DefaultPlatformServices();

        /// <summary>
        /// Always Android here, as are RuntimePlatform and both OnPlatform overloads, which run or
        /// return the Android choice; Xamarin.Forms reports the platform the app runs on.
        /// </summary>
        public static TargetPlatform OS { get { return TargetPlatform.Android; } }
        public static string RuntimePlatform { get { return Android; } }

        public static void OnPlatform(Action iOS = null, Action Android = null, Action WinPhone = null, Action Default = null)
        {
            (Android ?? Default)?.Invoke();
        }

        public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
        {
            return Android;
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            PlatformServices.BeginInvokeOnMainThread(action);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            PlatformServices.StartTimer(interval, callback);
        }

        public static void OpenUri(Uri uri)
        {
            PlatformServices.OpenUriAction(uri);
        }
    }

    /// <summary>Inline actions; timers on System.Threading.Timer posted to the caller's SynchronizationContext.</summary>
    internal sealed class DefaultPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Runs the action at once on the calling thread; Xamarin.Forms queues it on the UI thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action)
        {
            action();
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var ctx = SynchronizationContext.Current;
            Timer tmr = null;
            tmr = new Timer(o =>
            {
                SendOrPostCallback tick = s =>
                {
                    if (callback()) tmr.Change(interval, Timeout.InfiniteTimeSpan);
                    else tmr.Dispose();
                };
                if (ctx != null) ctx.Post(tick, null);
                else tick(null);
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Does nothing; Xamarin.Forms opens the URI through the platform.
        /// </summary>
        public void OpenUriAction(Uri uri) { }
    }
    #endregion

    #region DependencyService
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; private set; }
    }

    public static class DependencyService
    {
        static readonly List<Type> lstRegistered = new List<Type>();
        static readonly Dictionary<Type, object> dicGlobal = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            lstRegistered.Add(typeof(T));
        }

        static IEnumerable<Type> FntDependencies(Assembly asm)
        {
            try
            {
                return asm.GetCustomAttributes<DependencyAttribute>().Select(d => d.Implementor).ToList();
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            object objFound;
            if (fetchTarget == DependencyFetchTarget.GlobalInstance && dicGlobal.TryGetValue(typeof(T), out objFound)) return (T)objFound;
            var typImpl = lstRegistered.Concat(AppDomain.CurrentDomain.GetAssemblies().SelectMany(FntDependencies)).FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);
            if (typImpl == null) return null;
            var objNew = (T)Activator.CreateInstance(typImpl, true);
            if (fetchTarget == DependencyFetchTarget.GlobalInstance) dicGlobal[typeof(T)] = objNew;
            return objNew;
        }
    }
    #endregion
}

namespace Xamarin.Forms.Internals
{
    public interface IPlatformServices
    {
        void BeginInvokeOnMainThread(Action action);
        void StartTimer(TimeSpan interval, Func<bool> callback);
        void OpenUriAction(Uri uri);
    }
}
