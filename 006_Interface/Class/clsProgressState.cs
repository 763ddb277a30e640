/*
 * Immutable loading state: ModLibPublic sends "Loading..." with InProgress true while requests
 * run, and an empty text with false when they end.
 */
namespace PeldaVia.Class
{
    public class clsProgressState
    {
        public clsProgressState(string varText, bool blnInProgress)
        {
            Text = varText;
            InProgress = blnInProgress;
        }

        public string Text { get; }
        public bool InProgress { get; }
    }
}
