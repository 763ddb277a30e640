namespace IxroNix.Interface
{
    /// <summary>
    /// The receipt printer of the device, registered by the platform project through DependencyService.
    /// </summary>
    public interface InterPrinter
    {
        /// <summary>
        /// Prints the text, one receipt line per text line.
        /// </summary>
        void SubPrintText(string varText);
    }
}
