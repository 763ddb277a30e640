namespace JalsaLin.Class.Droid
{
    /// <summary>
    /// Resource ids (the Android build generates this class from Resources/)
    /// </summary>
    public partial class Resource
    {
        public partial class Layout
        {
            public const int tabs = 0x7f030000;
            public const int toolbar = 0x7f030001;
        }
    }
}
