// Stand-in of the phone: starts an activity, runs its UI thread, prints the screen as text and takes the user's input from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneDevice
{
    public static class Program
    {
        #region Attributes
        private static DeviceUiThread uiThread;
        private static DeviceScreen scrScreen;
        private static Android.App.Activity actActivity;
        private static readonly List<AlertArguments> lstDialogs = new List<AlertArguments>();
        private static readonly Queue<string> lstScanCodes = new Queue<string>();
        private static TaskCompletionSource<string> tcsScan;
        private static bool blnLandscape;
        private static int intTimeoutMs;
        #endregion

        public static int Main(string[] arrArgs)
        {
            string varActivity = arrArgs.Length > 0 ? arrArgs[0] : "IxroNix.Droid.MainActivity";
            intTimeoutMs = int.TryParse(Environment.GetEnvironmentVariable("DEVICE_TIMEOUT_MS"), out int intMs) && intMs > 0 ? intMs : 30000;
            SubLoadAssemblies();
            uiThread = new DeviceUiThread();
            SynchronizationContext.SetSynchronizationContext(uiThread);
            Xamarin.Forms.Device.PlatformServices = uiThread;
            Page.AlertRequested += (sender, e) =>
            {
                // No native dialog appears: the alert stays in lstDialogs until tap or back
                // answers it, and it is counted in WaitingForUser, which FntRunUntilIdle subtracts
                // from the work it waits on.
                lstDialogs.Add(e);
                uiThread.WaitingForUser++;
            };
            Android.App.DeviceRecord.ScanHandler = FntScanRequested;
            Android.App.DeviceRecord.FilesFolder = Environment.GetEnvironmentVariable("DEVICE_FILES") ?? Android.App.DeviceRecord.FilesFolder;
            scrScreen = new DeviceScreen();
            Type typActivity = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => DeviceScreen.FntTypes(a)).FirstOrDefault(t => t.FullName == varActivity)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => DeviceScreen.FntTypes(a)).FirstOrDefault(t => t.Name == varActivity);
            if (typActivity == null)
            {
                Console.WriteLine("no activity class " + varActivity);
                return 1;
            }
            uiThread.SubRun(() =>
            {
                actActivity = (Android.App.Activity)Activator.CreateInstance(typActivity);
                actActivity.PerformCreate(null);
                actActivity.PerformStart();
                actActivity.PerformResume();
            });
            SubSettleAndPrint();
            string varLine;
            while ((varLine = Console.ReadLine()) != null)
            {
                varLine = varLine.Trim();
                if (varLine == "" || varLine.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + varLine);
                if (varLine == "quit")
                {
                    break;
                }
                uiThread.SubRun(() => SubCommand(varLine));
                SubSettleAndPrint();
            }
            return 0;
        }

        #region Start
        private static void SubLoadAssemblies()
        {
            var lstLoaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (string varFile in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string varName = Path.GetFileNameWithoutExtension(varFile);
                if (!lstLoaded.Contains(varName) && !varName.StartsWith("System.") && !varName.StartsWith("Microsoft."))
                {
                    try
                    {
                        AssemblyLoadContext.Default.LoadFromAssemblyName(new System.Reflection.AssemblyName(varName));
                    }
                    catch (Exception)
                    {
                        // not a managed assembly of the app
                    }
                }
            }
        }
        #endregion

        #region Loop
        private static void SubSettleAndPrint()
        {
            if (!uiThread.FntRunUntilIdle(intTimeoutMs, SubLayout))
            {
                Console.WriteLine("(still busy after " + intTimeoutMs / 1000 + " s)");
            }
            uiThread.SubRun(scrScreen.SubRefresh);
            foreach (DeviceRow row in scrScreen.Rows.Where(r => r.Line != null))
            {
                Console.WriteLine(row.Line);
            }
            foreach (AlertArguments arg in lstDialogs)
            {
                Console.WriteLine("dialog \"" + scrScreen.FntShow(arg.Title) + "\": " + scrScreen.FntShow(arg.Message) + (arg.Accept == null ? "" : " [" + arg.Accept + "]") + (arg.Cancel == null ? "" : " [" + arg.Cancel + "]"));
            }
            if (tcsScan != null)
            {
                Console.WriteLine("camera scanner open");
            }
            var lstRecord = new List<string>(uiThread.Record);
            uiThread.Record.Clear();
            lstRecord.AddRange(Android.App.DeviceRecord.Lines);
            Android.App.DeviceRecord.Lines.Clear();
            foreach (string varRecord in lstRecord)
            {
                Console.WriteLine("* " + varRecord);
            }
            Console.WriteLine();
        }

        /// <summary>The device gives the page its size whenever the UI thread is idle.</summary>
        private static void SubLayout()
        {
            Page pgMain = Application.Current?.MainPage;
            if (pgMain != null)
            {
                // The screen is fixed at 360 by 640 units, swapped in landscape, whatever size a
                // real device would report.
                pgMain.Layout(new Rectangle(0, 0, blnLandscape ? 640 : 360, blnLandscape ? 360 : 640));
            }
        }

        private static void SubCommand(string varLine)
        {
            int intSpace = varLine.IndexOf(' ');
            string varCommand = intSpace < 0 ? varLine : varLine.Substring(0, intSpace);
            string varRest = intSpace < 0 ? "" : varLine.Substring(intSpace + 1).Trim();
            scrScreen.SubRefresh();
            if (tcsScan != null && varCommand != "scan" && varCommand != "back" && varCommand != "wait" && varCommand != "screen")
            {
                SubSay("the camera scanner is open: scan <code> or back");
                return;
            }
            if (lstDialogs.Count > 0 && varCommand != "tap" && varCommand != "back" && varCommand != "wait" && varCommand != "screen")
            {
                SubSay("a dialog is open: tap one of its buttons or back");
                return;
            }
            switch (varCommand)
            {
                case "screen":
                    break;
                case "tap":
                    SubTap(varRest);
                    break;
                case "type":
                case "pick":
                case "date":
                    SubWithValue(varCommand, varRest);
                    break;
                case "toggle":
                    SubToggle(varRest);
                    break;
                case "key":
                    SubKey(varRest);
                    break;
                case "scan":
                    SubScan(varRest);
                    break;
                case "back":
                    SubBack();
                    break;
                case "menu":
                    SubMenu();
                    break;
                case "rotate":
                    SubRotate(varRest);
                    break;
                case "wait":
                    uiThread.SubAdvanceClock(long.Parse(varRest), intTimeoutMs, SubLayout);
                    break;
                default:
                    SubSay("unknown command: " + varCommand);
                    break;
            }
        }

        public static void SubRecord(string varText)
        {
            uiThread.Record.Add(varText);
        }

        private static void SubSay(string varText)
        {
            Console.WriteLine("(" + varText + ")");
        }
        #endregion

        #region Targets
        private static Element FntTarget(string varTarget, Func<Element, bool> match, string varWhat)
        {
            DeviceRow row = scrScreen.FntFind(FntUnquote(varTarget), match) ?? scrScreen.FntFind(FntUnquote(varTarget));
            Element el = row?.Target as Element;
            if (el == null)
            {
                SubSay("no " + varWhat + " \"" + varTarget + "\" on the screen");
                return null;
            }
            Element elFound = match(el) ? el : DeviceScreen.FntDescendant(el, match);
            if (elFound == null)
            {
                SubSay("\"" + varTarget + "\" is not a " + varWhat);
                return null;
            }
            if (elFound is VisualElement && !((VisualElement)elFound).IsEnabled)
            {
                SubSay("\"" + varTarget + "\" is disabled");
                return null;
            }
            return elFound;
        }

        private static string FntUnquote(string varText)
        {
            varText = varText.Trim();
            return varText.Length > 1 && varText[0] == '"' && varText[varText.Length - 1] == '"' ? varText.Substring(1, varText.Length - 2) : varText;
        }

        /// <summary>Splits "target value": a quoted target, else the longest run of leading words that names a view.</summary>
        private static void SubWithValue(string varCommand, string varRest)
        {
            string varTarget = null;
            string varValue = "";
            if (varRest.StartsWith("\"") && varRest.IndexOf('"', 1) > 0)
            {
                varTarget = varRest.Substring(1, varRest.IndexOf('"', 1) - 1);
                varValue = varRest.Substring(varRest.IndexOf('"', 1) + 1);
            }
            else
            {
                string[] arrWords = varRest.Split(' ');
                for (int intWords = arrWords.Length; intWords >= 1 && varTarget == null; intWords--)
                {
                    string varTry = string.Join(" ", arrWords.Take(intWords));
                    DeviceRow row = scrScreen.FntFind(varTry);
                    if (row != null && row.FntNames(varTry))
                    {
                        varTarget = varTry;
                        varValue = string.Join(" ", arrWords.Skip(intWords));
                    }
                }
                if (varTarget == null)
                {
                    varTarget = arrWords[0];
                    varValue = string.Join(" ", arrWords.Skip(1));
                }
            }
            varValue = FntUnquote(varValue);
            if (varCommand == "type")
            {
                SubType(varTarget, varValue);
            }
            else if (varCommand == "pick")
            {
                SubPick(varTarget, varValue);
            }
            else
            {
                SubDate(varTarget, varValue);
            }
        }

        private static IEnumerable<Element> FntAllElements(Element el)
        {
            yield return el;
            foreach (Element elChild in DeviceScreen.FntChildren(el))
            {
                foreach (Element elDescendant in FntAllElements(elChild))
                {
                    yield return elDescendant;
                }
            }
        }

        private static void SubFocus(VisualElement vw)
        {
            if (!vw.IsFocused)
            {
                vw.Focus();
            }
        }

        private static bool FntIsShown(Element el)
        {
            for (; el != null && !(el is Page); el = el.Parent)
            {
                if (el is VisualElement && !((VisualElement)el).IsVisible)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Commands
        private static void SubTap(string varTarget)
        {
            varTarget = FntUnquote(varTarget);
            if (lstDialogs.Count > 0)
            {
                AlertArguments arg = lstDialogs[lstDialogs.Count - 1];
                if (string.Equals(varTarget, arg.Accept, StringComparison.OrdinalIgnoreCase) || string.Equals(varTarget, arg.Cancel, StringComparison.OrdinalIgnoreCase))
                {
                    SubAnswer(arg, string.Equals(varTarget, arg.Accept, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    SubSay("a dialog is open: tap one of its buttons");
                }
                return;
            }
            DeviceRow row = scrScreen.FntFind(varTarget);
            if (row == null)
            {
                SubSay("no \"" + varTarget + "\" on the screen");
                return;
            }
            if (row.Target is ToolbarItem)
            {
                ((ToolbarItem)row.Target).Activate();
                return;
            }
            if (row.Target is Page && ((Page)row.Target).Parent is Page)
            {
                DeviceScreen.SubCall(((Page)row.Target).Parent, "set_CurrentPage", row.Target);
                return;
            }
            // A tap raises Clicked or Tapped directly on the first element up to the page that
            // reacts, so a button's Pressed and Released never fire and no native touch is sent.
            for (Element el = row.Target as Element; el != null && !(el is Page); el = el.Parent)
            {
                var vw = el as VisualElement;
                var lstTaps = (el as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                bool blnReacts = el is Button || lstTaps?.Count > 0 || Equals(DeviceScreen.FntGet(el, "HaveClickEvent"), true) || DeviceScreen.FntIsInput(el) || el is Picker || el is DatePicker || el is TimePicker || el is Switch;
                if (blnReacts && !vw.IsEnabled)
                {
                    SubSay("\"" + varTarget + "\" is disabled");
                    return;
                }
                if (el is Button)
                {
                    ((Button)el).SendClicked();
                    return;
                }
                if (lstTaps?.Count > 0)
                {
                    lstTaps.ForEach(t => t.SendTapped((View)el));
                    return;
                }
                if (Equals(DeviceScreen.FntGet(el, "HaveClickEvent"), true))
                {
                    DeviceScreen.SubCall(el, "OnClicked", 1);
                    return;
                }
                if (DeviceScreen.FntIsInput(el) || el is Picker || el is DatePicker || el is TimePicker)
                {
                    SubFocus(vw);
                    return;
                }
                if (el is Switch)
                {
                    ((Switch)el).IsToggled = !((Switch)el).IsToggled;
                    return;
                }
                if (el is Cell)
                {
                    SubTapCell((Cell)el);
                    return;
                }
            }
            SubSay("nothing reacts to a tap on \"" + varTarget + "\"");
        }

        private static void SubTapCell(Cell cel)
        {
            var lvList = cel.Parent as ListView;
            if (lvList == null)
            {
                cel.OnTapped();
                return;
            }
            lvList.NotifyRowTapped(lvList.LogicalChildren.ToList().IndexOf(cel));
        }

        private static void SubAnswer(AlertArguments arg, bool blnAccept)
        {
            lstDialogs.Remove(arg);
            uiThread.WaitingForUser--;
            arg.SetResult(blnAccept);
        }

        private static void SubType(string varTarget, string varText)
        {
            var vw = FntTarget(varTarget, DeviceScreen.FntIsInput, "text field") as VisualElement;
            if (vw != null)
            {
                SubFocus(vw);
                // The whole text replaces the old in one step, so TextChanged fires once rather
                // than once per keystroke as typing on a phone does.
                DeviceScreen.SubCall(vw, "set_Text", varText);
            }
        }

        private static void SubPick(string varTarget, string varItem)
        {
            var pkr = FntTarget(varTarget, el => el is Picker, "list to pick from") as Picker;
            if (pkr == null)
            {
                return;
            }
            var lstItems = pkr.Items.Select(i => scrScreen.FntShow(i)).ToList();
            int intIndex = lstItems.FindIndex(i => string.Equals(i, varItem, StringComparison.OrdinalIgnoreCase));
            intIndex = intIndex >= 0 ? intIndex : lstItems.FindIndex(i => i.IndexOf(varItem, StringComparison.OrdinalIgnoreCase) >= 0);
            if (intIndex < 0)
            {
                SubSay("no item \"" + varItem + "\" in " + varTarget);
                return;
            }
            var spnNative = DeviceScreen.FntGet(Xamarin.Forms.Platform.Android.Platform.GetRenderer(pkr), "Control") as Android.Widget.Spinner;
            if (spnNative != null)
            {
                spnNative.PerformClick();
                spnNative.SetSelection(intIndex);
            }
            else
            {
                pkr.SelectedIndex = intIndex;
            }
        }

        private static void SubDate(string varTarget, string varDate)
        {
            DateTime dtDate;
            if (!DateTime.TryParseExact(varDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtDate))
            {
                SubSay("a date is written yyyy-mm-dd");
                return;
            }
            var dtp = FntTarget(varTarget, el => el is DatePicker, "date field") as DatePicker;
            if (dtp == null)
            {
                return;
            }
            (DeviceScreen.FntGet(Xamarin.Forms.Platform.Android.Platform.GetRenderer(dtp), "Control") as Android.Views.View)?.PerformClick();
            var dlgDate = Android.App.DeviceRecord.Dialogs.OfType<Android.App.DatePickerDialog>().LastOrDefault();
            if (dlgDate != null)
            {
                dlgDate.PerformDateSet(dtDate);
            }
            else
            {
                dtp.Date = dtDate;
            }
        }

        private static void SubToggle(string varTarget)
        {
            var swt = FntTarget(varTarget, el => el is Switch, "switch") as Switch;
            if (swt != null)
            {
                swt.IsToggled = !swt.IsToggled;
            }
        }

        /// <summary>A hardware keyboard or scanner wedge: into the focused text field, else each character through the activity's OnKeyUp; then Enter.</summary>
        private static void SubKey(string varText)
        {
            varText = FntUnquote(varText);
            var vwFocused = FntAllElements(scrScreen.CurrentPage).OfType<VisualElement>().FirstOrDefault(v => v.IsFocused && DeviceScreen.FntIsInput(v) && FntIsShown(v));
            if (vwFocused != null)
            {
                // The text is appended to what the field holds in one step, and Enter becomes a
                // single editor action, Done when the native field sets no IME action.
                DeviceScreen.SubCall(vwFocused, "set_Text", Convert.ToString(DeviceScreen.FntGet(vwFocused, "Text")) + varText);
                var txtNative = DeviceScreen.FntGet(Xamarin.Forms.Platform.Android.Platform.GetRenderer(vwFocused), "Control") as Android.Widget.TextView;
                if (txtNative != null)
                {
                    txtNative.OnEditorAction(txtNative.ImeOptions == 0 ? Android.Views.InputMethods.ImeAction.Done : txtNative.ImeOptions);
                }
                else if (vwFocused is Entry)
                {
                    ((Entry)vwFocused).SendCompleted();
                }
                return;
            }
            foreach (char c in varText + "\n")
            {
                // Every character but the closing newline goes up as Keycode.Unknown with only a
                // key-up event; a real keyboard sends each key's own code and a key-down first.
                var keyCode = c == '\n' ? Android.Views.Keycode.Enter : Android.Views.Keycode.Unknown;
                actActivity.PerformKeyUp(keyCode, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Up, keyCode, c));
            }
        }

        private static Task<string> FntScanRequested()
        {
            // A code given by scan before the app asks for one is used at once, so the scanner
            // never shows as open for it.
            if (lstScanCodes.Count > 0)
            {
                return Task.FromResult(lstScanCodes.Dequeue());
            }
            tcsScan = new TaskCompletionSource<string>();
            uiThread.WaitingForUser++;
            return tcsScan.Task;
        }

        private static void SubScan(string varCode)
        {
            varCode = FntUnquote(varCode);
            if (tcsScan == null)
            {
                lstScanCodes.Enqueue(varCode);
                return;
            }
            SubAnswerScan(varCode);
        }

        /// <summary>The camera scanner closes with the code read (null: cancelled).</summary>
        private static void SubAnswerScan(string varCode)
        {
            TaskCompletionSource<string> tcsAnswer = tcsScan;
            tcsScan = null;
            uiThread.WaitingForUser--;
            tcsAnswer.SetResult(varCode);
        }

        private static void SubBack()
        {
            if (lstDialogs.Count > 0)
            {
                SubAnswer(lstDialogs[lstDialogs.Count - 1], false);
                return;
            }
            if (tcsScan != null)
            {
                SubAnswerScan(null);
                return;
            }
            actActivity.PerformBackPressed();
        }

        private static void SubMenu()
        {
            var lstChain = new List<Page>();
            DeviceScreen.FntVisiblePage(Application.Current?.MainPage, lstChain);
            var mdpRoot = lstChain.OfType<MasterDetailPage>().LastOrDefault();
            if (mdpRoot == null)
            {
                SubSay("this page has no side menu");
                return;
            }
            mdpRoot.IsPresented = !mdpRoot.IsPresented;
        }

        private static void SubRotate(string varOrientation)
        {
            if (varOrientation != "portrait" && varOrientation != "landscape")
            {
                SubSay("rotate portrait|landscape");
                return;
            }
            blnLandscape = varOrientation == "landscape";
            var cfgNew = new Android.Content.Res.Configuration { Orientation = blnLandscape ? Android.Content.Res.Orientation.Landscape : Android.Content.Res.Orientation.Portrait };
            SubLayout();
            // The activity is kept and only told of the new configuration; Android recreates it on
            // rotation unless the activity declares that it handles orientation changes itself.
            actActivity.PerformConfigurationChanged(cfgNew);
        }
        #endregion
    }
}
