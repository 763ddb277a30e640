/*
 * Shared helpers for Xamarin.Forms screens: access-right and reference lookups over JSON arrays
 * held in ModLibVariable, moving values between JSON objects and fill controls, walking the
 * element tree up to pages, listings, scroll views and containers and down to fill controls,
 * applying theme overrides by reflection, and forwarding to platform delegates. SubFillControl and
 * SubUpdateJson are the two directions of one mapping keyed by DatabaseFieldName: the first pushes
 * a JSON object into controls found by recursive descent, the second reads control values back
 * from a flat list. The platform wrappers read delegates from ModLibPlatform and return neutral
 * defaults while those are unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using PeldaVia.Common;
using PeldaVia.Interface;

namespace PeldaVia.Public
{
    public static partial class ModLibPublic
    {
        #region Access Right And Reference
        /// <summary>True when the logged-in user has the access right key (UserAccessRight rows blnHaveAR, varKeys).</summary>
        public static bool FntCanAccessRight(string varAccessKey)
        {
            // Any matching row grants the right, so duplicates with one true flag still pass; a
            // missing, JSON-null or false blnHaveAR counts as no right, and a null UserAccessRight
            // denies everything.
            return ModLibVariable.UserAccessRight != null && ModLibVariable.UserAccessRight
                .Any(j => (string)j["varKeys"] == varAccessKey && j["blnHaveAR"] != null && j["blnHaveAR"].Type != JTokenType.Null && (bool)j["blnHaveAR"]);
        }

        /// <summary>varValue of the RefControl row whose varKeys is the key.</summary>
        public static string FntRetrieveRefControlValue(string varKey)
        {
            // Only the first row with the key is used; no RefControl array, no such row, or a row
            // without varValue all give null.
            JToken jRow = ModLibVariable.RefControl?.FirstOrDefault(j => (string)j["varKeys"] == varKey);
            return jRow == null ? null : (string)jRow["varValue"];
        }
        #endregion

        #region Fill Control
        /// <summary>Sets FillControlValue (the JToken, null for a JSON null) of every fill control under the views whose DatabaseFieldName is a key of jData.</summary>
        public static void SubFillControl(JObject jData, Action acBeforeFill = null, Action acAfterFill = null, params View[] fillControl)
        {
            // acBeforeFill runs before the control search and acAfterFill after all values are
            // set, so both can prepare or react to the whole batch.
            acBeforeFill?.Invoke();
            foreach (InterFillControl ctrl in FntFindFillControl(fillControl))
            {
                // The lookup ignores case, so a field "Qty" fills a control whose
                // DatabaseFieldName is "qty"; controls without a field name are never filled.
                JToken jValue = string.IsNullOrEmpty(ctrl.DatabaseFieldName) ? null : jData.GetValue(ctrl.DatabaseFieldName, StringComparison.OrdinalIgnoreCase);
                // A key absent from jData leaves the control as it was, while a key present with
                // JSON null clears it: {"Qty": null} sets FillControlValue to null.
                if (jValue != null)
                {
                    ctrl.FillControlValue = jValue.Type == JTokenType.Null ? null : jValue;
                }
            }
            acAfterFill?.Invoke();
        }

        /// <summary>Writes FillControlValue of the fill controls among the views into jData by DatabaseFieldName.</summary>
        public static void SubUpdateJson(JObject jData, IList<View> arrControl)
        {
            // Unlike SubFillControl this does not descend into layouts: only fill controls that
            // are direct members of arrControl are written.
            foreach (InterFillControl ctrl in arrControl.OfType<InterFillControl>().Where(c => !string.IsNullOrEmpty(c.DatabaseFieldName)))
            {
                // The key is written as DatabaseFieldName is spelled, so an existing key differing
                // only in case stays and a second key is added; a null value becomes an explicit
                // JSON null rather than removing the key.
                jData[ctrl.DatabaseFieldName] = ctrl.FillControlValue == null ? JValue.CreateNull() : JToken.FromObject(ctrl.FillControlValue);
            }
        }

        /// <summary>A fill control in a listing row changed: write its value back into the row's data.</summary>
        public static void SubUpdateRepeaterJsonData(View ctrl)
        {
            // Starts at the parent and stops at the nearest InterListing ancestor; a control
            // outside any listing changes nothing.
            for (Element el = ctrl.Parent; el != null; el = el.Parent)
            {
                if (el is InterListing)
                {
                    ((InterListing)el).SubUpdateItem(0, false, ctrl);
                    return;
                }
            }
        }

        /// <summary>
        /// Depth-first search: a view that is a fill control is taken as is and its own children
        /// are not searched; null entries are skipped.
        /// </summary>
        private static List<InterFillControl> FntFindFillControl(IEnumerable<View> arrView)
        {
            List<InterFillControl> lstResult = new List<InterFillControl>();
            foreach (View v in arrView.Where(v => v != null))
            {
                if (v is InterFillControl)
                {
                    lstResult.Add((InterFillControl)v);
                }
                else
                {
                    lstResult.AddRange(FntFindFillControl(FntRetrieveChildViews(v)));
                }
            }
            return lstResult;
        }

        /// <summary>
        /// Xamarin.Forms ScrollView and ContentView are not Layout&lt;View&gt;, so their single
        /// Content is returned separately; any other view counts as a leaf with no children.
        /// </summary>
        private static IEnumerable<View> FntRetrieveChildViews(View v)
        {
            if (v is Layout<View>)
            {
                return ((Layout<View>)v).Children;
            }
            View vContent = v is ContentView ? ((ContentView)v).Content : (v is ScrollView ? ((ScrollView)v).Content : null);
            return vContent == null ? new View[0] : new View[] { vContent };
        }
        #endregion

        #region Control Search And Focus
        /// <summary>
        /// The element itself is tested first; null when neither it nor any ancestor is an
        /// InterPage.
        /// </summary>
        public static InterPage ParentContentPage(this Element v)
        {
            Element el = v;
            while (el != null && !(el is InterPage))
            {
                el = el.Parent;
            }
            return (InterPage)el;
        }

        /// <summary>The row view of the listing (InterListing) that contains v.</summary>
        public static View ParentTemplateCell(this Element v)
        {
            // Returns the element (possibly v itself) whose direct parent is the listing, i.e. the
            // row view holding v; null when v is not inside a listing.
            for (Element el = v; el != null; el = el.Parent)
            {
                if (el.Parent is InterListing)
                {
                    return el as View;
                }
            }
            return null;
        }

        /// <summary>
        /// v itself is included, so a hidden v counts as hidden; only IsVisible is checked, not
        /// size or opacity.
        /// </summary>
        public static bool FntHaveParentHide(View v)
        {
            for (Element el = v; el != null; el = el.Parent)
            {
                if (el is VisualElement && !((VisualElement)el).IsVisible)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends in pre-order (each child before its descendants) to the caller's list,
        /// descending only into children that are themselves InterContainerControl.
        /// </summary>
        public static void SubRetrieveAllViewInner(InterContainerControl ctrl, ref List<View> vAll)
        {
            foreach (View v in ctrl.Children)
            {
                vAll.Add(v);
                if (v is InterContainerControl)
                {
                    SubRetrieveAllViewInner((InterContainerControl)v, ref vAll);
                }
            }
        }

        /// <summary>
        /// Nothing happens for a null container or when the first focusable control is not an
        /// InterFillControl.
        /// </summary>
        public static void SubFocusFirstControl(InterContainerControl ctrl)
        {
            (ctrl?.FntFindNextFocusableControl() as InterFillControl)?.Focus();
        }

        /// <summary>Focuses the focusable control that follows v in its outermost container.</summary>
        public static void SubSelectNextControlInvoke(View v)
        {
            // The loop keeps overwriting ctrlTop, so it ends with the outermost container
            // ancestor, letting the search cross nested containers.
            InterContainerControl ctrlTop = null;
            for (Element el = v.Parent; el != null; el = el.Parent)
            {
                if (el is InterContainerControl)
                {
                    ctrlTop = (InterContainerControl)el;
                }
            }
            View vNext = ctrlTop?.FntFindNextFocusableControl(v);
            // Focus moves only to a different fill control, so a search that returns v itself or
            // nothing leaves focus as it is.
            if (vNext is InterFillControl && vNext != v)
            {
                ((InterFillControl)vNext).Focus();
            }
        }

        /// <summary>Before a control takes the focus: scroll it into view.</summary>
        public static void SubFocusExtraAction(View v)
        {
            // Only the nearest ScrollView ancestor scrolls; the scroll is started without
            // animation and not awaited, so focusing goes on without waiting for it.
            for (Element el = v.Parent; el != null; el = el.Parent)
            {
                if (el is ScrollView)
                {
                    ((ScrollView)el).ScrollToAsync(v, ScrollToPosition.MakeVisible, false);
                    return;
                }
            }
        }
        #endregion

        #region Collection And Misc
        /// <summary>Adds the views to the container and returns it; an empty scroll view takes the first view as its content.</summary>
        public static T FntAddControl<T>(this T container, params View[] views) where T : InterContainerControl
        {
            // Example: an empty ScrollView container with views [a, b] gets a as Content and only
            // b added to Children; a scroll view that already has content gets all views as
            // children.
            IEnumerable<View> lstView = views;
            if (container is ScrollView svContainer && svContainer.Content == null && views.Length > 0)
            {
                svContainer.Content = views[0];
                lstView = views.Skip(1);
            }
            AddRange(container.Children, lstView);
            return container;
        }

        /// <summary>
        /// The items are copied into a list first, so a lazy sequence built on target itself does
        /// not change while target grows.
        /// </summary>
        public static void AddRange<T>(IList<T> target, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                target.Add(item);
            }
        }

        /// <summary>
        /// The snapshot lets action add to or remove from the source collection without breaking
        /// the enumeration.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// Xamarin.Forms Color.Default has all components at -1, so it also counts as transparent,
        /// not just a zero alpha.
        /// </summary>
        public static bool FntIsTransparentColor(this Color c)
        {
            return c.A <= 0;
        }

        /// <summary>
        /// The field must be an instance field declared on t; GetField returns null for any other
        /// name and GetValue cannot then be called.
        /// </summary>
        public static object FntRetrievePrivateField(object obj, Type t, string varFieldName)
        {
            return t.GetField(varFieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }
        #endregion

        #region Theme
        /// <summary>
        /// Applies theme detail rows (intTCompTypeID, varTCompNm, varOverridedValue) to the theme variables: the static property
        /// varTCompNm of the static class Meteor + EnmThemeComponentsType name (MeteorColor, MeteorFontSize, MeteorPadding, MeteorSpacing).
        /// </summary>
        public static void SubSetThemeVariable(JArray jThemeDetails)
        {
            // Theme holders are static classes (abstract and sealed) whose names begin with
            // "Meteor", searched in every loaded non-dynamic assembly.
            List<Type> lstThemeClass = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(FntRetrieveExportedTypes)
                .Where(t => t.IsAbstract && t.IsSealed && t.Name.StartsWith("Meteor")).ToList();
            foreach (JObject jRow in jThemeDetails.OfType<JObject>())
            {
                string varValue = (string)jRow["varOverridedValue"];
                // Rows without a type id or with an empty override are skipped, so the property
                // keeps its current value.
                if (jRow["intTCompTypeID"] == null || string.IsNullOrEmpty(varValue))
                {
                    continue;
                }
                // Example: intTCompTypeID 3 gives "MeteorPadding"; an id outside the enum turns
                // into its digits, such as "Meteor7", which matches no class, so the row changes
                // nothing.
                string varClassNm = "Meteor" + ((ModLibVariable.EnmThemeComponentsType)(int)jRow["intTCompTypeID"]).ToString();
                // A missing varTCompNm is looked up as an empty name and finds nothing; only
                // public static writable properties are set, in each class of that name.
                foreach (PropertyInfo pi in lstThemeClass.Where(t => t.Name == varClassNm).Select(t => t.GetProperty((string)jRow["varTCompNm"] ?? "", BindingFlags.Public | BindingFlags.Static)).Where(pi => pi != null && pi.CanWrite))
                {
                    // Non-colour values are comma-separated numbers parsed with the invariant
                    // culture, so "8.5" works whatever the device locale.
                    double[] arrNumber = pi.PropertyType == typeof(Color) ? null : varValue.Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    // Colours come from hex text; a Thickness takes four numbers as left, top,
                    // right, bottom ("8,4,8,4") or else the first number on all sides ("12"); any
                    // other property gets the first number as a double.
                    pi.SetValue(null, pi.PropertyType == typeof(Color) ? Color.FromHex(varValue)
                        : pi.PropertyType == typeof(Thickness) ? (arrNumber.Length == 4 ? new Thickness(arrNumber[0], arrNumber[1], arrNumber[2], arrNumber[3]) : new Thickness(arrNumber[0]))
                        : (object)arrNumber[0]);
                }
            }
        }
        /// <summary>
        /// Assemblies whose exported types cannot be listed contribute none, so one failing
        /// assembly does not stop the theme from applying.
        /// </summary>
        private static Type[] FntRetrieveExportedTypes(Assembly a)
        {
            try
            {
                return a.GetExportedTypes();
            }
            catch (Exception)
            {
                return Type.EmptyTypes;
            }
        }
        #endregion

        #region Platform
        public static string FntRetrieveDeviceID()
        {
            // Each wrapper calls the platform delegate when assigned and otherwise returns a
            // neutral value: an empty string here, false, or a completed task with null.
            return ModLibPlatform.RetrieveDeviceID?.Invoke() ?? "";
        }

        public static string FntRetrieveDeviceMode()
        {
            return ModLibPlatform.RetrieveDeviceMode?.Invoke() ?? "";
        }

        public static string FntRetrieveApplicationVersion()
        {
            return ModLibPlatform.RetrieveApplicationVersion?.Invoke() ?? "";
        }

        public static double FntDeviceWidth()
        {
            // Without a platform size delegate the main page's current size is used, which is 0
            // before an application and main page exist.
            return ModLibPlatform.RetrieveDeviceSize != null ? ModLibPlatform.RetrieveDeviceSize().Width : Application.Current?.MainPage?.Width ?? 0;
        }

        public static double FntDeviceHeight()
        {
            return ModLibPlatform.RetrieveDeviceSize != null ? ModLibPlatform.RetrieveDeviceSize().Height : Application.Current?.MainPage?.Height ?? 0;
        }

        public static bool FntFingerInScreen()
        {
            return ModLibPlatform.FingerInScreen?.Invoke() ?? false;
        }

        public static Task<string> FntCallCameraBarCodeScanner()
        {
            return ModLibPlatform.CallCameraBarCodeScanner?.Invoke() ?? Task.FromResult<string>(null);
        }

        public static void SubExitApplication()
        {
            ModLibPlatform.ExitApplication?.Invoke();
        }

        public static void SubForceUnFocus()
        {
            ModLibPlatform.ForceUnFocus?.Invoke();
        }

        public static void SubOnCustomEventAdded(object ctrl)
        {
            ModLibPlatform.CustomEventAdded?.Invoke(ctrl);
        }
        #endregion
    }
}
