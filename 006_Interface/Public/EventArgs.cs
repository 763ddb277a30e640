/*
 * Immutable event-argument classes: each constructor copies its parameters into get-only
 * properties, so handlers cannot change what they receive. clsPictureDimension adds a Clamp
 * helper.
 */
using System;
using PeldaVia.Interface;

namespace PeldaVia.Public
{
    public class ClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The same integer that InterClickControl.OnClicked receives.
        /// </summary>
        public ClickedEventArgs(int intSameObject)
        {
            SameObject = intSameObject;
        }

        public int SameObject { get; }
    }

    public class ScreenOrientationChangedEventArgs : EventArgs
    {
        public ScreenOrientationChangedEventArgs(ModLibVariable.EnmScreenOrientation enmScreenOrientation)
        {
            ScreenOrientation = enmScreenOrientation;
        }

        public ModLibVariable.EnmScreenOrientation ScreenOrientation { get; }
    }

    public class OverScrollEventArgs : EventArgs
    {
        public OverScrollEventArgs(int intOverScrollTime, ModLibVariable.EnmOverScrollDirection enmDirection)
        {
            OverScrollTime = intOverScrollTime;
            Direction = enmDirection;
        }

        public int OverScrollTime { get; }
        public ModLibVariable.EnmOverScrollDirection Direction { get; }
    }

    public class BeforeSizeChangedEventArgs : EventArgs
    {
        public BeforeSizeChangedEventArgs(double dblNextWidth, double dblNextHeight)
        {
            NextWidth = dblNextWidth;
            NextHeight = dblNextHeight;
        }

        public double NextWidth { get; }
        public double NextHeight { get; }
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(InterTabPagesCollection clsPrevious, InterTabPagesCollection clsCurrent)
        {
            PreviousTabPageCollection = clsPrevious;
            CurrentTabPageCollection = clsCurrent;
        }

        public InterTabPagesCollection PreviousTabPageCollection { get; }
        public InterTabPagesCollection CurrentTabPageCollection { get; }
    }

    public class VisibleChangedEventArgs : EventArgs
    {
        public VisibleChangedEventArgs(bool blnVisible)
        {
            Visible = blnVisible;
        }

        public bool Visible { get; }
    }

    public class ScannerTextEventArgs : EventArgs
    {
        public ScannerTextEventArgs(string varText)
        {
            Text = varText;
        }

        public string Text { get; }
    }

    public static class clsPictureDimension
    {
        /// <summary>
        /// Returns min when value is below min, else max when value is above max, else value:
        /// Clamp(5, 0, 3) gives 3 and Clamp(-1, 0, 3) gives 0. The min test comes first, so with
        /// min above max, Clamp(5, 10, 3) gives 10 while Clamp(20, 10, 3) gives 3. A NaN value
        /// fails both tests and comes back as NaN.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
