using System.Threading;

namespace PeldaVia.Class
{
    /// <summary>
    /// Subclassed so the run flag travels with the cancellation source itself.
    /// </summary>
    public class clsCustomizeCTS : CancellationTokenSource
    {
        /// <summary>True while a FntGeneralRetrieveData call runs with this token.</summary>
        public bool IsRunning { get; internal set; }
    }
}
