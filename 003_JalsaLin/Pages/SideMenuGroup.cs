/*
 * A titled group of side-menu items; as an ObservableCollection it notifies a bound ListView of
 * added items, and Title feeds the group header.
 */
using System.Collections.ObjectModel;

namespace JalsaLin.Pages
{
    public class SideMenuGroup : ObservableCollection<SideMenuItem>
    {
        #region Properties
        public string Title { get; set; }
        #endregion

        #region Contructor
        public SideMenuGroup (string varTitle)
        {
            Title = varTitle;
        }
        #endregion
    }
}
