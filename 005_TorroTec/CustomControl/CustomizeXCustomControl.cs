/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace TorroTec.CustomControl
{
    public class CustomizeXCustomControl
    {
        public CustomizeXCustomControl()
        {

        }
    }
}
