// Stand-in of the phone's screen: prints the current page as text and finds the view a target names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace PhoneDevice
{
    public class DeviceScreen
    {
        #region Attributes
        private readonly Dictionary<char, string> dicIcons = new Dictionary<char, string>();
        #endregion

        #region Properties
        public List<DeviceRow> Rows { get; } = new List<DeviceRow>();
        public Page CurrentPage { get; private set; }
        #endregion

        public DeviceScreen()
        {
            foreach (Type typIcons in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => FntTypes(a)).Where(t => t.Name == "FontAwesome" || t.Name == "Glyphicons"))
            {
                foreach (FieldInfo fld in typIcons.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string)))
                {
                    string varIcon = fld.GetValue(null) as string;
                    if (varIcon != null && varIcon.Length == 1 && varIcon[0] >= '\uE000' && varIcon[0] <= '\uF8FF' && !dicIcons.ContainsKey(varIcon[0]))
                    {
                        dicIcons[varIcon[0]] = "[" + fld.Name + "]";
                    }
                }
            }
        }

        #region Functions
        public static IEnumerable<Type> FntTypes(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        public static bool FntIs(object obj, string varTypeName)
        {
            for (Type typ = obj?.GetType(); typ != null; typ = typ.BaseType)
            {
                if (typ.FullName != null && (typ.FullName == varTypeName || typ.FullName.StartsWith(varTypeName + "`")))
                {
                    return true;
                }
            }
            return false;
        }

        public static object FntGet(object obj, string varName)
        {
            for (Type typ = obj?.GetType(); typ != null; typ = typ.BaseType)
            {
                PropertyInfo prp = typ.GetProperty(varName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (prp != null && prp.GetIndexParameters().Length == 0)
                {
                    try
                    {
                        return prp.GetValue(obj);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public static void SubCall(object obj, string varName, params object[] arrArgs)
        {
            obj?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == varName && m.GetParameters().Length == arrArgs.Length)?.Invoke(obj, arrArgs);
        }

        public static IEnumerable<Element> FntChildren(Element el)
        {
            return el.LogicalChildren.ToList();
        }

        public string FntShow(object objText)
        {
            string varText = Convert.ToString(objText) ?? "";
            var sbText = new StringBuilder();
            foreach (char c in varText)
            {
                string varIcon;
                sbText.Append(dicIcons.TryGetValue(c, out varIcon) ? varIcon : c == '\n' || c == '\r' ? " " : c.ToString());
            }
            return sbText.ToString().Trim();
        }

        /// <summary>The page the user sees: inside navigation, master-detail (the menu when presented) and tabbed pages.</summary>
        public static Page FntVisiblePage(Page pg, List<Page> lstChain)
        {
            while (pg != null)
            {
                lstChain.Add(pg);
                if (pg is MasterDetailPage)
                {
                    pg = ((MasterDetailPage)pg).IsPresented ? ((MasterDetailPage)pg).Master : ((MasterDetailPage)pg).Detail;
                }
                else if (FntGet(pg, "CurrentPage") is Page)
                {
                    pg = (Page)FntGet(pg, "CurrentPage");
                }
                else
                {
                    return pg;
                }
            }
            return null;
        }

        private static string FntKind(Element el)
        {
            string varName = el.GetType().Name;
            varName = varName.StartsWith("CustomizeX") ? varName.Substring(10) : varName.StartsWith("Customize") ? varName.Substring(9) : varName;
            return varName.Split('`')[0];
        }

        public static bool FntIsInput(Element el)
        {
            return FntIs(el, "Xamarin.Forms.Entry") || FntIs(el, "Xamarin.Forms.SearchBar");
        }

        /// <summary>A layout of the project that shows one value through an input inside it (e.g. the text box) prints as one view.</summary>
        private static bool FntIsComposite(Element el)
        {
            return el is Layout && el.GetType().Assembly != typeof(Element).Assembly && el.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Any(p => p.Name == "Text") && FntDescendant(el, FntIsInput) != null;
        }

        public static Element FntDescendant(Element el, Func<Element, bool> match)
        {
            foreach (Element elChild in FntChildren(el))
            {
                Element elFound = match(elChild) ? elChild : FntDescendant(elChild, match);
                if (elFound != null)
                {
                    return elFound;
                }
            }
            return null;
        }

        public static bool FntIsTappable(Element el)
        {
            var vw = el as View;
            return (vw != null && vw.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) || Equals(FntGet(el, "HaveClickEvent"), true);
        }

        private string FntValue(Element el)
        {
            if (FntIs(el, "Xamarin.Forms.Picker"))
            {
                var lstItems = (FntGet(el, "Items") as IEnumerable)?.Cast<object>().Select(i => FntShow(i)).ToList() ?? new List<string>();
                int intIndex = Convert.ToInt32(FntGet(el, "SelectedIndex"));
                return "\"" + (intIndex >= 0 && intIndex < lstItems.Count ? lstItems[intIndex] : "") + "\" {" + string.Join("|", lstItems.Take(12)) + (lstItems.Count > 12 ? "|+" + (lstItems.Count - 12) : "") + "}";
            }
            if (FntIs(el, "Xamarin.Forms.DatePicker"))
            {
                return ((DateTime)FntGet(el, "Date")).ToString("yyyy-MM-dd");
            }
            if (FntIs(el, "Xamarin.Forms.TimePicker"))
            {
                return Convert.ToString(FntGet(el, "Time"));
            }
            if (FntIs(el, "Xamarin.Forms.Switch"))
            {
                return Equals(FntGet(el, "IsToggled"), true) ? "on" : "off";
            }
            if (FntIs(el, "Xamarin.Forms.Slider"))
            {
                return Convert.ToString(FntGet(el, "Value"));
            }
            if (FntIs(el, "Xamarin.Forms.ProgressBar"))
            {
                return Convert.ToString(FntGet(el, "Progress"));
            }
            if (FntIs(el, "Xamarin.Forms.ActivityIndicator"))
            {
                return Equals(FntGet(el, "IsRunning"), true) ? "running" : null;
            }
            if (FntIs(el, "Xamarin.Forms.Image"))
            {
                object objSource = FntGet(el, "Source");
                object objShown = FntGet(objSource, "File") ?? FntGet(objSource, "Uri");
                return objShown == null ? null : "<" + objShown + ">";
            }
            if (FntIs(el, "Xamarin.Forms.WebView"))
            {
                object objSource = FntGet(el, "Source");
                string varHtml = Convert.ToString(FntGet(objSource, "Html") ?? FntGet(objSource, "Url"));
                varHtml = System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(varHtml ?? "", "<style[^>]*>.*?</style>|<[^>]*>", " ", System.Text.RegularExpressions.RegexOptions.Singleline), "\\s+", " ").Trim();
                return "\"" + (varHtml.Length > 80 ? varHtml.Substring(0, 80) + "..." : varHtml) + "\"";
            }
            string varText = FntShow(FntGet(el, "Text"));
            if (FntIsInput(el) && Equals(FntGet(el, "IsPassword"), true))
            {
                varText = new string('*', varText.Length);
            }
            if (FntIsInput(el) || FntIsComposite(el))
            {
                string varPlaceholder = FntShow(FntGet(el, "Placeholder"));
                return "\"" + varText + "\"" + (varPlaceholder == "" ? "" : " (" + varPlaceholder + ")");
            }
            return varText == "" ? null : "\"" + varText + "\"";
        }

        /// <summary>What a target can name: the shown text (also without its icons), placeholder and title; with blnIds the BaseID and DatabaseFieldName.</summary>
        private List<string> FntKeys(Element el, bool blnIds = false)
        {
            var lstKeys = new List<string>();
            foreach (object objKey in blnIds ? new[] { FntGet(el, "BaseID"), FntGet(el, "DatabaseFieldName") } : new[] { FntGet(el, "Text"), FntGet(el, "Placeholder"), FntGet(el, "Title") })
            {
                string varKey = FntShow(objKey is string ? objKey : null);
                string varPlain = System.Text.RegularExpressions.Regex.Replace(varKey, "\\[[A-Za-z0-9]+\\]", "").Trim();
                lstKeys.AddRange(new[] { varKey, varPlain }.Where(k => k != "").Distinct());
            }
            return lstKeys;
        }
        #endregion

        #region Subroutines
        /// <summary>Rebuilds the rows of the screen from Application.Current.MainPage.</summary>
        public void SubRefresh()
        {
            SubRefresh(Application.Current?.MainPage);
        }

        /// <summary>The same from a given page (tests in-process: the login page, which the licence refusal keeps off the screen).</summary>
        public void SubRefresh(Page pgMain)
        {
            Rows.Clear();
            var lstChain = new List<Page>();
            CurrentPage = FntVisiblePage(pgMain, lstChain);
            if (CurrentPage == null)
            {
                SubAdd(null, 0, "(no page)", null);
                return;
            }
            bool blnMenu = lstChain.Any(p => p is MasterDetailPage && ((MasterDetailPage)p).IsPresented);
            SubAdd(CurrentPage, 0, "== " + CurrentPage.GetType().Name + (FntShow(CurrentPage.Title) == "" ? "" : ": " + FntShow(CurrentPage.Title)) + (blnMenu ? " (menu open)" : "") + " ==", null);
            foreach (Page pg in lstChain)
            {
                if (FntIs(pg, "Xamarin.Forms.MultiPage") && FntGet(pg, "Children") is IEnumerable)
                {
                    foreach (Page pgTab in ((IEnumerable)FntGet(pg, "Children")).OfType<Page>())
                    {
                        SubAdd(pgTab, 0, "tab \"" + FntShow(pgTab.Title) + "\"" + (pgTab == FntGet(pg, "CurrentPage") ? " (current)" : ""), new List<string> { FntShow(pgTab.Title) });
                    }
                }
            }
            foreach (ToolbarItem tbi in lstChain.SelectMany(p => p.ToolbarItems).Distinct())
            {
                SubAdd(tbi, 0, "toolbar [" + FntShow(tbi.Text) + "]" + (Equals(FntGet(tbi, "IsEnabled"), false) ? " (disabled)" : ""), new List<string> { FntShow(tbi.Text) });
            }
            foreach (Element el in FntChildren(CurrentPage))
            {
                SubWalk(el, 0, false);
            }
        }

        private void SubAdd(object obj, int intDepth, string varLine, List<string> lstKeys)
        {
            Rows.Add(new DeviceRow { Target = obj, Line = varLine == null ? null : new string(' ', intDepth * 2) + varLine, Keys = lstKeys ?? new List<string>(), Ids = obj is Element ? FntKeys((Element)obj, true) : new List<string>(), Kind = obj is Element ? FntKind((Element)obj) : null });
        }

        /// <summary>Adds the rows of a view and its children; returns false when nothing was added (invisible view, empty layout).</summary>
        private bool SubWalk(Element el, int intDepth, bool blnHidden)
        {
            var vw = el as VisualElement;
            if (vw != null && !vw.IsVisible)
            {
                return false;
            }
            string varId = Convert.ToString(FntGet(el, "BaseID"));
            string varField = Convert.ToString(FntGet(el, "DatabaseFieldName"));
            string varMarks = (string.IsNullOrEmpty(varId) ? "" : " #" + varId) + (string.IsNullOrEmpty(varField) || varField == varId ? "" : " @" + varField);
            string varState = (vw != null && !vw.IsEnabled ? " (disabled)" : "") + (vw != null && (vw.IsFocused || (FntIsComposite(el) && FntDescendant(el, c => c is VisualElement && ((VisualElement)c).IsFocused) != null)) ? " (focused)" : "");
            if (el is Cell || (FntIsTableOrList(el.Parent) && !(el is View)))
            {
                return SubWalkRow(el, intDepth, varMarks + varState, blnHidden);
            }
            if (FntIsDisplayRow(el))
            {
                return SubWalkRow(el, intDepth, varState, blnHidden);
            }
            bool blnContainer = FntChildren(el).Any() && !FntIsComposite(el);
            if (!blnContainer)
            {
                string varValue = FntValue(el);
                bool blnInput = FntIsInput(el) || FntIsComposite(el) || el is Button || FntIs(el, "Xamarin.Forms.Picker") || FntIs(el, "Xamarin.Forms.DatePicker") || FntIs(el, "Xamarin.Forms.TimePicker") || FntIs(el, "Xamarin.Forms.Switch");
                if (varValue == null && varMarks == "" && !blnInput && !FntIsTappable(el))
                {
                    return false;
                }
                SubAdd(el, intDepth, blnHidden ? null : FntKind(el) + varMarks + (varValue == null ? "" : " " + varValue) + varState + (FntIsTappable(el) ? " (tap)" : ""), FntKeys(el));
                Rows[Rows.Count - 1].Value = varValue;
                return true;
            }
            bool blnHeader = FntIsTableOrList(el) || varMarks != "" || FntIsTappable(el);
            int intAt = Rows.Count;
            int intChildDepth = blnHeader ? intDepth + 1 : intDepth;
            bool blnAny = el is ListView && FntGet(el, "Header") is View && SubWalk((View)FntGet(el, "Header"), intChildDepth, blnHidden);
            IEnumerable<Element> lstChildren = FntChildren(el);
            if (el is AbsoluteLayout || el is RelativeLayout)
            {
                lstChildren = lstChildren.OrderBy(c => (c as VisualElement)?.Y ?? 0).ThenBy(c => (c as VisualElement)?.X ?? 0);
            }
            foreach (Element elChild in lstChildren)
            {
                int intChildAt = Rows.Count;
                blnAny |= SubWalk(elChild, intChildDepth, blnHidden);
                if (FntIsCovered(elChild))
                {
                    Rows.Skip(intChildAt).ToList().ForEach(r => r.Covered = true);
                }
            }
            if (!blnAny && !FntIsTappable(el))
            {
                return false;
            }
            if (blnHeader)
            {
                Rows.Insert(intAt, new DeviceRow { Target = el, Line = blnHidden ? null : new string(' ', intDepth * 2) + FntKind(el) + varMarks + varState + (FntIsTappable(el) ? " (tap)" : ""), Keys = FntKeys(el), Ids = FntKeys(el, true), Kind = FntKind(el) });
            }
            return true;
        }

        /// <summary>A child of an absolute or relative layout under a later sibling that takes touches over all of it (a dialog's backdrop): a finger cannot reach it.</summary>
        private static bool FntIsCovered(Element el)
        {
            var vw = el as VisualElement;
            var lstSiblings = (el.Parent is AbsoluteLayout || el.Parent is RelativeLayout) && vw != null ? FntChildren(el.Parent).ToList() : new List<Element>();
            return lstSiblings.Skip(lstSiblings.IndexOf(el) + 1).OfType<VisualElement>().Any(c => c.IsVisible && !c.InputTransparent && c.Width > 0 && c.Height > 0
                && c.X <= vw.X && c.Y <= vw.Y && c.X + c.Width >= vw.X + vw.Width && c.Y + c.Height >= vw.Y + vw.Height);
        }

        private static bool FntIsTableOrList(Element el)
        {
            return el is ListView || FntIs(el, "Xamarin.Forms.TableView");
        }

        /// <summary>Repeated display rows (e.g. the rows of a grid view): layouts with the BaseID of a sibling of the same type and no input inside.</summary>
        private static bool FntIsDisplayRow(Element el)
        {
            string varId = Convert.ToString(FntGet(el, "BaseID"));
            return el is Layout && varId != "" && el.Parent != null
                && FntChildren(el.Parent).Count(c => c.GetType() == el.GetType() && Convert.ToString(FntGet(c, "BaseID")) == varId) > 1
                && FntDescendant(el, c => FntIsInput(c) || c is Picker || c is Switch || c is DatePicker) == null;
        }

        /// <summary>A cell of a list or table, or a display row, prints as one row: the texts of its views; the views stay findable.</summary>
        private bool SubWalkRow(Element el, int intDepth, string varMarks, bool blnHidden)
        {
            int intAt = Rows.Count;
            if (el is Cell && !(el is ViewCell))
            {
                SubAdd(el, intDepth, null, FntKeys(el).Concat(new[] { FntShow(FntGet(el, "Detail")) }).Where(k => k != "").ToList());
            }
            foreach (Element elChild in FntChildren(el))
            {
                SubWalk(elChild, intDepth + 1, true);
            }
            var lstTexts = Rows.Skip(intAt).Select(r => r.Value ?? (r.Target is Cell ? string.Join(" ", r.Keys) : null)).Where(v => !string.IsNullOrEmpty(v)).Select(v => v.Length > 1 && v[0] == '"' && v.IndexOf('"', 1) == v.Length - 1 ? v.Substring(1, v.Length - 2) : v).ToList();
            if (lstTexts.Count == 0 && varMarks == "")
            {
                Rows.RemoveRange(intAt, Rows.Count - intAt);
                return false;
            }
            var sbLine = new StringBuilder("- ");
            for (int i = 0; i < lstTexts.Count; i++)
            {
                sbLine.Append(i == 0 ? "" : lstTexts[i - 1].StartsWith("[") && lstTexts[i - 1].EndsWith("]") ? " " : " | ").Append(lstTexts[i]);
            }
            bool blnTap = FntIsTappable(el) || Rows.Skip(intAt).Any(r => r.Target is Element && FntIsTappable((Element)r.Target));
            Rows.Insert(intAt, new DeviceRow { Target = el, Line = blnHidden ? null : new string(' ', intDepth * 2) + sbLine + varMarks + (blnTap && !(el is Cell) ? " (tap)" : ""), Keys = new List<string>(), Ids = new List<string>() });
            return true;
        }

        /// <summary>The first row with a key or id that is the target, else a key that starts with it, else a key or else an id that contains it, else whose kind it is; fits (if given) must accept the row's view or a view inside it.</summary>
        public DeviceRow FntFind(string varTarget, Func<Element, bool> fits = null)
        {
            varTarget = varTarget.Trim();
            var lstTiers = new Func<DeviceRow, bool>[]
            {
                r => r.FntNames(varTarget),
                r => r.Keys.Any(k => k.StartsWith(varTarget, StringComparison.OrdinalIgnoreCase)),
                r => r.Keys.Any(k => k.IndexOf(varTarget, StringComparison.OrdinalIgnoreCase) >= 0),
                r => r.Ids.Any(k => k.IndexOf(varTarget, StringComparison.OrdinalIgnoreCase) >= 0),
                r => string.Equals(r.Kind, varTarget, StringComparison.OrdinalIgnoreCase)
            };
            foreach (Func<DeviceRow, bool> tier in lstTiers)
            {
                DeviceRow row = Rows.OrderBy(r => r.Covered).FirstOrDefault(r => tier(r) && (fits == null || (r.Target is Element && (fits((Element)r.Target) || FntDescendant((Element)r.Target, fits) != null))));
                if (row != null)
                {
                    return row;
                }
            }
            return null;
        }
        #endregion
    }

    public class DeviceRow
    {
        public object Target;
        public string Line;
        public List<string> Keys;
        public List<string> Ids;
        public string Value;
        public string Kind;
        public bool Covered;

        public bool FntNames(string varTarget)
        {
            return Keys.Concat(Ids).Any(k => string.Equals(k, varTarget, StringComparison.OrdinalIgnoreCase));
        }
    }
}
