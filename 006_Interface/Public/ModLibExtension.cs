using System.Collections.Generic;
using Xamarin.Forms;

namespace PeldaVia.Public
{
    /// <summary>Extension forms of ModLibPublic members that are also called as simple names through "using static".</summary>
    public static class ModLibExtension
    {
        /// <summary>
        /// Both call forms share one body. The items are copied to a list before adding, so a list
        /// can take items from itself.
        /// </summary>
        public static void AddRange<T>(this IList<T> target, IEnumerable<T> items)
        {
            ModLibPublic.AddRange(target, items);
        }

        public static bool FntHaveParentHide(this View v)
        {
            return ModLibPublic.FntHaveParentHide(v);
        }
    }
}
