using Xamarin.Forms;
using static PeldaVia.Public.ModLibVariable;
using TorroTec.CustomControl;
using Interface = PeldaVia.Interface;
namespace TorroTec.Public
{
    /// <summary>
    /// Pages collection used in CustomizeXTabControl.
    /// </summary>
    public class CustomizeXTabPagesCollection : Interface.InterTabPagesCollection
    {
        View vView;
        string varTitle;
        /// <summary>
        /// The button of header.
        /// </summary>
        CustomizeXButton btnHeader;
        EnmTabControlSwipeBehaviour enmSwipeBehaviour;
        /// <summary>
        /// Gets the type of the swipe behaviour of tab content.
        /// </summary>
        /// <value>The type of the swipe behaviour.</value>
        public EnmTabControlSwipeBehaviour SwipeBehaviour
        {
            get
            {
                return enmSwipeBehaviour;
            }
        }
        public View View
        {
            get
            {
                return vView;
            }
        }
        public string Title
        {
            get
            {
                return varTitle;
            }
        }
        /// <summary>
        /// Returns the one button built in the constructor, exposed through the interface type.
        /// </summary>
        public Interface.InterButton TabHeaderButton
        {
            get
            {
                return btnHeader;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomizeXTabPagesCollection"/> class.
        /// </summary>
        /// <param name="v">Tab content view.</param>
        /// <param name="enm">The type of the swipe behaviour of tab content.</param>
        /// <param name="varTitle">Title.</param>
        /// <param name="blnShowTabArrow">If set to <c>true</c>, show swipe behaviour arrow after title.</param>
        public CustomizeXTabPagesCollection(View v, EnmTabControlSwipeBehaviour enm, string varTitle, bool blnShowTabArrow = true)
        {
            vView = v;
            enmSwipeBehaviour = enm;
            this.varTitle = varTitle;
            // The header uses the FontAwesome font so the arrow glyphs added below render as
            // icons. The title text is drawn in that same font.
            btnHeader = new CustomizeXButton
            {
                HorizontalOptions = LayoutOptions.Fill,
                FontFamily = FontAwesome.FontFamily,
                Opacity = .5
            };
            // The trailing space separates the title from the arrow glyph. It stays even when no
            // arrow is added, so the header text is never just the title.
            btnHeader.Text = Title + " ";
            // Only the three moving behaviours add a glyph. None and any unlisted value leave the
            // text as the title plus a space.
            if (blnShowTabArrow)
            {
                switch (enm)
                {
                    case EnmTabControlSwipeBehaviour.Horizontal:
                        btnHeader.Text += FontAwesome.FAArrowsH;
                        break;
                    case EnmTabControlSwipeBehaviour.Vertical:
                        btnHeader.Text += FontAwesome.FAArrowsV;
                        break;
                    case EnmTabControlSwipeBehaviour.Both:
                        btnHeader.Text += FontAwesome.FAArrows;
                        break;
                    case EnmTabControlSwipeBehaviour.None:
                    default:
                        break;
                }
            }
        }
    }
}
