/*
 * Constant string keys for the sent-token and registration-complete flags.
 */
namespace JalsaLin.Class.Droid.GCM
{
    public static class QuickstartPreferences
    {
        public const string SENT_TOKEN_TO_SERVER = "sentTokenToServer";
        public const string REGISTRATION_COMPLETE = "registrationComplete";
    }
}
