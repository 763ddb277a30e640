/*
 * Data for one side-menu entry: the item template binds Title, IconSource and IconColor, and
 * FrmRoot creates TargetType with Argument as constructor arguments when the entry is selected.
 */
using System;
using Xamarin.Forms;
using TorroTec.Public;

namespace JalsaLin.Pages
{
    public class SideMenuItem
    {
        #region Properties
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

        public object[] Argument { get; set; }

        public Color IconColor { get; set; } = ModGenPub.MeteorColor.GrayDark;
        #endregion

        #region Construktor
        public SideMenuItem ()
        {
        }
        #endregion
    }
}
