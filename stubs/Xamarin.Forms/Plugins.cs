// Stand-in of the two Forms plug-ins that are not served: Xam.Plugin.Share (CrossShare) and ImageCircle (CircleImage).
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public interface IShare
    {
        Task<bool> ShareLink(string url, string message = null, string title = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        public static IShare Current { get; set; } = new ShareImplementation();
    }

    /// <summary>Records what was shared (the device prints it).</summary>
    public class ShareImplementation : IShare
    {
        public static event EventHandler<string> Shared;

        public Task<bool> ShareLink(string url, string message = null, string title = null)
        {
            Shared?.Invoke(this, string.Join(" | ", title, message, url));
            return Task.FromResult(true);
        }
    }
}

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Xamarin.Forms.Image { }
}
