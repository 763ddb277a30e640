// Stand-in of Mono.Android's Java.Lang / Java.IO / Java.Util types (only the members 002/004 call).
using System;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        static long intNextHandle;

        public IntPtr Handle { get; private set; } = new IntPtr(Interlocked.Increment(ref intNextHandle));

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                Dispose(true);
                Handle = IntPtr.Zero;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class RuntimeException : System.Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public static class JavaSystem
    {
        // Records the request; the process is never ended.
        public static void Exit(int status)
        {
            Android.App.DeviceRecord.ExitRequests.Add(status);
            Android.App.DeviceRecord.SubRecord("exit", status.ToString());
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = path;
        }

        /// <summary>
        /// The path comes back as given; Java's File resolves a relative path against the working
        /// directory.
        /// </summary>
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
    }
}
