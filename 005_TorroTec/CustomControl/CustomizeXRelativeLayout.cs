/*
 * A relative layout that takes part in the app's control tree by implementing the container,
 * orientation and base control interfaces. Its search methods walk this.Children in order and
 * recurse into any child that is itself a container. A query made on a page's top layout therefore
 * reaches nested controls depth first, with a parent checked before its descendants. Explicit
 * event accessors wrap private events, so the layout can tell whether anyone listens to
 * orientation changes and can raise ParentSet when it is attached.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TorroTec.Public;
using PeldaVia.Public;
using PeldaVia.Interface;

namespace TorroTec.CustomControl
{
    public class CustomizeXRelativeLayout : RelativeLayout, PeldaVia.Interface.InterContainerControl, PeldaVia.Interface.InterOrientationControl, PeldaVia.Interface.InterBaseControl
    {
        /// <summary>
        /// Stays -1 until a tab position is assigned.
        /// </summary>
        private int intTabIndex = -1;

        private ModLibVariable.EnmThemeOption enmTheme;
        /// <summary>
        /// Storing the value and then calling SubSetTheme reapplies styling on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public ModLibVariable.EnmThemeOption Theme { get { return enmTheme; } set { enmTheme = value; ModGenPub.SubSetTheme(this); } }

        private event ModLibVariable.ScreenOrientationChangedEventHandler ScreenOrientationChangedEvent;
        private event EventHandler ParentSetEvent;

        public event ModLibVariable.ScreenOrientationChangedEventHandler ScreenOrientationChanged
        {
            add
            {
                ScreenOrientationChangedEvent += value;
            }
            remove
            {
                ScreenOrientationChangedEvent -= value;
            }
        }
        /// <summary>
        /// Lets callers skip work when nobody has subscribed to orientation changes.
        /// </summary>
        public bool HaveScreenOrientationChangedEvent { get { return ScreenOrientationChangedEvent != null; } }

        public event EventHandler ParentSet
        {
            add
            {
                ParentSetEvent += value;
            }
            remove
            {
                ParentSetEvent -= value;
            }
        }
        public void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
        {
            if (ScreenOrientationChangedEvent != null)
            {
                ScreenOrientationChangedEvent(this, e);
            }
        }

        public int TabIndex
        { 
            get 
            { 
                return intTabIndex; 
            } 
            set 
            { 
                intTabIndex = value;
            } 
        }

        /// <summary>
        /// Raises ParentSet with null event arguments after the base handling, each time the parent
        /// changes.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if(ParentSetEvent!=null)
            {
                ParentSetEvent(this, null);
            }
        }
        private bool blnTabCutDown;
        public bool TabCutDown { get { return blnTabCutDown; } set { blnTabCutDown = value; } }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        private string varJsonPostDataTableName = "";
        public string JsonPostDataTableName { get { return varJsonPostDataTableName; } set { varJsonPostDataTableName = value; } }
        /// <summary>
        /// Returns the direct child that follows ctrl, or the first child when ctrl is null; with
        /// blnVisibleOnly, hidden children are skipped. For children A, B, C with B hidden, passing
        /// A with blnVisibleOnly gives C. Returns null when ctrl is the last child or is not a
        /// direct child.
        /// </summary>
        public Xamarin.Forms.View FntFindNextControl(Xamarin.Forms.View ctrl, bool blnVisibleOnly = false)
        {
            bool blnBingo = false;
            foreach (Xamarin.Forms.View vw in this.Children)
            {
                if ((blnBingo || ctrl == null) && (!blnVisibleOnly || vw.IsVisible))
                {
                    return vw;
                }

                if (vw == ctrl)
                {
                    blnBingo = true;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every descendant of type T. A container that is itself a T is added, and its
        /// own matches follow it.
        /// </summary>
        public ObservableCollection<Xamarin.Forms.View> FntFindControl<T>()
        {
            ObservableCollection<Xamarin.Forms.View> ovwResult = new ObservableCollection<Xamarin.Forms.View>();
            foreach (Xamarin.Forms.View vw in this.Children)
            {
                if (vw is T)
                {
                    ovwResult.Add(vw);
                }

                if (vw is PeldaVia.Interface.InterContainerControl)
                {
                    foreach (Xamarin.Forms.View cvw in ((PeldaVia.Interface.InterContainerControl)vw).FntFindControl<T>())
                    {
                        ovwResult.Add(cvw);
                    }
                }
            }
            return ovwResult;
        }

        /// <summary>
        /// Returns the first fill control whose DatabaseFieldName equals the given name, searching
        /// depth first. A fill control that does not match but is also a container is searched
        /// inside. Returns null when nothing matches.
        /// </summary>
        public Xamarin.Forms.View FntFindMeteorControl(string varDatabaseFieldName)
        {
            Xamarin.Forms.View vwFound = null;
            foreach (Xamarin.Forms.View vw in this.Children)
            {
                if (vw is PeldaVia.Interface.InterFillControl || vw is PeldaVia.Interface.InterContainerControl)
                {
                    if (vw is PeldaVia.Interface.InterFillControl && ((PeldaVia.Interface.InterFillControl)vw).DatabaseFieldName == varDatabaseFieldName)
                    {
                        vwFound = vw;
                    }
                    else if (vw is PeldaVia.Interface.InterContainerControl)
                    {
                        vwFound = ((PeldaVia.Interface.InterContainerControl)vw).FntFindMeteorControl(varDatabaseFieldName);
                    }
                }
                if (vwFound != null)
                {
                    return vwFound;
                }
            }
            return vwFound;
        }

        /// <summary>
        /// A direct child with the matching BaseID wins before its descendants are searched.
        /// Returns null when no control in the tree matches.
        /// </summary>
        public Xamarin.Forms.View FntFindControlByID(string varBaseID)
        {
            Xamarin.Forms.View vwResult = null;
            foreach (View ctrl in this.Children)
            {
                if (ctrl is InterBaseControl && ((InterBaseControl)ctrl).BaseID == varBaseID)
                {
                    return ctrl;
                }

                    if (ctrl is PeldaVia.Interface.InterContainerControl)
                    {
                        vwResult = ((PeldaVia.Interface.InterContainerControl)ctrl).FntFindControlByID(varBaseID);
                        
                        if (vwResult != null)
                        {
                            return vwResult;
                        }
                    }
            }
            return vwResult;
        }
        
        public ObservableCollection<Xamarin.Forms.View> FntFindControlByClass(string varBaseClass)
        {
            ObservableCollection<View> ovwResult = new ObservableCollection<View>();
            foreach (Xamarin.Forms.View ctrl in this.Children)
            {
                // The class name is inserted into a word-boundary pattern, so a BaseClass of
                // "field required" matches "required" but not "requir". Controls with a null
                // BaseClass are skipped, but their children are still searched.
                if (ctrl is PeldaVia.Interface.InterBaseControl && ((PeldaVia.Interface.InterBaseControl)ctrl).BaseClass != null && (new System.Text.RegularExpressions.Regex(@"(\b" + varBaseClass + @"\b)")).Match(((PeldaVia.Interface.InterBaseControl)ctrl).BaseClass).Success == true)
                {
                        ovwResult.Add(ctrl);
                }
                if (ctrl is PeldaVia.Interface.InterContainerControl)
                {
                    foreach (Xamarin.Forms.View subCtrl in ((PeldaVia.Interface.InterContainerControl)ctrl).FntFindControlByClass(varBaseClass))
                    {
                        ovwResult.Add(subCtrl);
                    }
                }
            }
            return ovwResult;
        }

        /// <summary>
        /// Returns only enabled, visible CustomizeXTextBox controls that have no hidden parent, in
        /// tree order. Containers are searched whatever their own enabled or visible state.
        /// </summary>
        public virtual ObservableCollection<Xamarin.Forms.View> FntFindFocusableControl()
        {
            ObservableCollection<View> ovwResult = new ObservableCollection<View>();
            foreach (Xamarin.Forms.View ctrl in this.Children)
            {
                if (ctrl.IsEnabled && ctrl.IsVisible && !ModLibPublic.FntHaveParentHide(ctrl))
                {
                    if (ctrl is TorroTec.CustomControl.CustomizeXTextBox)
                    {
                        ovwResult.Add(ctrl);
                    }
                }
                
                if (ctrl is PeldaVia.Interface.InterContainerControl)
                {
                    foreach (Xamarin.Forms.View subCtrl in ((PeldaVia.Interface.InterContainerControl)ctrl).FntFindFocusableControl())
                    {
                        ovwResult.Add(subCtrl);
                    }
                }
            }
            return ovwResult;
        }

        /// <summary>
        /// With no target, the first focusable control is returned; otherwise the one after the
        /// target. If the target is last, the index runs past the end and the caught exception
        /// yields null. A target not in the list gives IndexOf -1, so the first control is
        /// returned. An empty list also gives null.
        /// </summary>
        public Xamarin.Forms.View FntFindNextFocusableControl(Xamarin.Forms.View vwTarget = null)
        {
            try
            {
                ObservableCollection<View> ovwObj = FntFindFocusableControl();
                if (ovwObj.Count > 0)
                {
                    if (vwTarget == null)
                    {
                        // Fresh Entry
                        return ovwObj[0];
                    }
                    else
                    {

                        return ovwObj[(ovwObj.IndexOf(vwTarget) + 1)];
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }
            return null;
        }
    }
}
