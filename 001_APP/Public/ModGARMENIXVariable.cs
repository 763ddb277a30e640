/*
 * Holds the GST group data loaded by SubRetrieveGSTGroupData, shared statically.
 */
using Newtonsoft.Json.Linq;

namespace IxroNix.Public
{
    public static class ModGARMENIXVariable
    {
        public static JArray GSTGroup { get; set; }
    }
}
