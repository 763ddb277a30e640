/*
 * Builds a scrollable demo form from three group panels. The first holds personal information
 * lines. The second holds user details: name and address text boxes, a date-of-birth row and a
 * checkbox. The third is a settings section of labelled rows. The constructor calls two protected
 * virtual methods, one for page properties and one for the content, so a subclass can change the
 * title or replace the whole panel by overriding them. Each control comes from a ModGenPub builder
 * method, with sample values passed in as arguments.
 */
using TorroTec.CustomControl;
using Xamarin.Forms;
using System.Collections.Generic;
using Newtonsoft.Json;
using TorroTec.Public;

namespace JalsaLin.Pages
{
    public class frmDemo : CustomizeXContentPage
    {
        public frmDemo()
        {
            // These calls are virtual and made from the constructor, so an override in a subclass
            // runs before that subclass's own constructor body and cannot rely on anything that
            // body sets.
            SubInitProperties();

            CustomizeXScrollView vwMainScroll = new CustomizeXScrollView();
            // The scroll view wraps the generated panel so the three sections can extend past the
            // screen height.
            vwMainScroll.Content = FntGenerateMainPanel();

            Content = vwMainScroll;
        }

        protected virtual void SubInitProperties()
        {
            Title = "Demo";
        }

        protected virtual CustomizeXPanel FntGenerateMainPanel()
        {
            CustomizeXPanel vwPage1 = ModGenPub.FntBuildGroupPanel("Demo Personal Info",
                ModGenPub.FntBuildGroupBodyPanel((new List<View> {
                    ModGenPub.FntBuildInfoLabelsAndFields("Full Name", 80, "varFullNm", "Jane Doe", ""),
                    ModGenPub.FntBuildInfoLabelsAndFields("E-mail", 80, "varEmail", "jane.doe@example.com"),
                    ModGenPub.FntBuildInfoLabelsAndFields("I/C No.", 80, "varIC", "00000000000"),
                })));

            // The two text boxes are placed side by side in a horizontal panel, and that panel
            // becomes the field of the Date of Birth row.
            CustomizeXTextBox txtMonth = ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>("Month");
            CustomizeXTextBox txtYear = ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>("Year");

            CustomizeXPanel vwPanel = new CustomizeXPanel { Orientation = StackOrientation.Horizontal };
            vwPanel.Children.Add(txtMonth);
            vwPanel.Children.Add(txtYear);

            CustomizeXPanel vwPage2 = ModGenPub.FntBuildGroupPanel("Demo User Details",
                ModGenPub.FntBuildGroupBodyPanel((new List<View> {
                    ModGenPub.FntBuildFormGroup("Name", (new List<View> {
                        ModGenPub.FntBuildFormTextBox("First Name", "varFirstNm", "Jane", FontAwesome.FAUser, "", true),
                        ModGenPub.FntBuildFormTextBox("Last Name", "varLastNm", "Doe", FontAwesome.FAUser, "", true)
                    })),
                    ModGenPub.FntBuildFormGroup("Address", (new List<View> {
                        ModGenPub.FntBuildFormTextBox("Address Line 1", "charAddr1", "Some Address information", FontAwesome.FAHome, "", true),
                        ModGenPub.FntBuildFormTextBox("Address Line 2", "charAddr2", null, FontAwesome.FAHome, "", true),
                        ModGenPub.FntBuildFormTextBox("Address Line 3", "charAddr3", null, FontAwesome.FAHome, "", true),
                    })),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px, "Date of Birth", vwPanel),

                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px, "Checkbox", ModGenPub.FntBuildStandardControlField<CustomizeXCheckBox>(null, "blnIsDefault", null, "chkIsDefault")),
                })));

            // Each row in this section passes the same trailing arguments, "", "FontAwesome" and
            // 80, while the rows in the details section omit them.
            CustomizeXPanel vwSectionSetting = ModGenPub.FntBuildGroupPanel("Demo User Setting",
                ModGenPub.FntBuildGroupBodyPanel((new List<View> {
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAUser, "I Dunno", ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>(null, "varNth"), "", "FontAwesome", 80),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAHome, "Nth", ModGenPub.FntBuildStandardControlField<CustomizeXTextBox>(null, "varNth"), "", "FontAwesome", 80),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FAAmazon, "Button", ModGenPub.FntBuildStandardControlField<CustomizeXButton>(null, "varBtn", "Button", "btnBtn"), "", "FontAwesome", 80),
                    ModGenPub.FntBuildGroupRowPanel(FontAwesome.FA500px, "Checkbox", ModGenPub.FntBuildStandardControlField<CustomizeXCheckBox>(null, "blnIsDefault", null, "chkIsDefault"), "", "FontAwesome", 80),
                })));

            // The sections are added in display order: personal info, user details, then settings.
            CustomizeXPanel vwPanels = new CustomizeXPanel();
            vwPanels.Children.Add(vwPage1);
            vwPanels.Children.Add(vwPage2);
            vwPanels.Children.Add(vwSectionSetting);

            return vwPanels;
        }
    }
}
