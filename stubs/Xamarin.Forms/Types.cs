// Stand-in of the Xamarin.Forms value types and enums (Color, Thickness, Rectangle, LayoutOptions, ...).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    #region Color
    public struct Color
    {
        public Color(double r, double g, double b, double a) : this()
        {
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }

        public Color(double r, double g, double b) : this(r, g, b, 1) { }

        public double R { get; private set; }
        public double G { get; private set; }
        public double B { get; private set; }
        public double A { get; private set; }
        public bool IsDefault { get { return R < 0 && G < 0 && B < 0 && A < 0; } }

        public double Hue { get { double h, s, l; SubToHsl(out h, out s, out l); return h; } }
        public double Saturation { get { double h, s, l; SubToHsl(out h, out s, out l); return s; } }
        public double Luminosity { get { double h, s, l; SubToHsl(out h, out s, out l); return l; } }

        public static Color Default { get { return new Color { R = -1, G = -1, B = -1, A = -1 }; } }
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color Purple = FromRgb(128, 0, 128);

        static double Clamp(double v) { return v < 0 ? 0 : (v > 1 ? 1 : v); }

        public static Color FromRgb(int r, int g, int b) { return FromRgba(r, g, b, 255); }
        public static Color FromRgba(int r, int g, int b, int a) { return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0); }

        public static Color FromHex(string hex)
        {
            hex = (hex ?? "").TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                var varLong = "";
                foreach (var c in hex) varLong += new string(c, 2);
                hex = varLong;
            }
            if (hex.Length == 6) hex = "FF" + hex;
            if (hex.Length != 8) return Default;
            var intValue = uint.Parse(hex, NumberStyles.HexNumber);
            return FromRgba((int)(intValue >> 16 & 255), (int)(intValue >> 8 & 255), (int)(intValue & 255), (int)(intValue >> 24));
        }

        public static Color FromHsla(double h, double s, double l, double a = 1)
        {
            if (s == 0) return new Color(l, l, l, a);
            var q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            var p = 2 * l - q;
            return new Color(HueToRgb(p, q, h + 1.0 / 3), HueToRgb(p, q, h), HueToRgb(p, q, h - 1.0 / 3), a);
        }

        static double HueToRgb(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        void SubToHsl(out double h, out double s, out double l)
        {
            var max = Math.Max(R, Math.Max(G, B));
            var min = Math.Min(R, Math.Min(G, B));
            h = s = 0;
            l = (max + min) / 2;
            if (max == min) return;
            var d = max - min;
            s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
            if (max == R) h = (G - B) / d + (G < B ? 6 : 0);
            else if (max == G) h = (B - R) / d + 2;
            else h = (R - G) / d + 4;
            h /= 6;
        }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return (R, G, B, A).GetHashCode(); }

        /// <summary>
        /// This stub's ToString gives "Default" for the default color and otherwise a "#AARRGGBB"
        /// hex string, with each channel scaled by 255 and rounded. Xamarin.Forms instead gives a
        /// bracketed text that lists A, R, G, B, Hue, Saturation and Luminosity.
        /// </summary>
        public override string ToString()
        {
            if (IsDefault) return "Default";
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(A * 255), (int)Math.Round(R * 255), (int)Math.Round(G * 255), (int)Math.Round(B * 255));
        }
    }

    #endregion

    #region Geometry
    public struct Point
    {
        public Point(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1}}}", X, Y); }
    }

    public struct Size
    {
        public Size(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct SizeRequest
    {
        public SizeRequest(Size request, Size minimum) : this() { Request = request; Minimum = minimum; }
        public SizeRequest(Size request) : this(request, request) { }
        public Size Request { get; set; }
        public Size Minimum { get; set; }
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) : this() { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1} Width={2} Height={3}}}", X, Y, Width, Height); }
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double HorizontalThickness { get { return Left + Right; } }
        public double VerticalThickness { get { return Top + Bottom; } }
        public static implicit operator Thickness(double uniformSize) { return new Thickness(uniformSize); }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) : this() { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        /// <summary>
        /// This stub accepts any value, including a negative number or NaN, unlike Xamarin.Forms,
        /// whose GridLength constructor throws an ArgumentException for either.
        /// </summary>
        public GridLength(double value, GridUnitType type) : this() { Value = value; GridUnitType = type; }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Absolute; } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) { return new GridLength(absoluteValue); }
    }
    #endregion

    #region Enums and small types
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum MasterBehavior { Default, SplitOnLandscape, Split, Popover, SplitOnPortrait }
    public enum TableIntent { Menu, Settings, Form, Data }
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [Flags]
    public enum AbsoluteLayoutFlags
    {
        None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8,
        PositionProportional = 3, SizeProportional = 12, All = ~0
    }

    public class Keyboard
    {
        readonly string varName;

        Keyboard(string name) { varName = name; }

        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");

        public override string ToString() { return varName; }
    }
    #endregion
}
