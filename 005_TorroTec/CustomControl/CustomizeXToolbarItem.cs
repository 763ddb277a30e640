/*
 * Declares a toolbar item type that adds nothing to the ToolbarItem it derives from.
 */
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXToolbarItem : ToolbarItem
    {

    }

}
