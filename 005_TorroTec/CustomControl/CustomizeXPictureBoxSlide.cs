/*
 * Shows a horizontally scrolling strip of pictures built from the ImageSources collection and
 * loads their images lazily. Adding a source to ImageSources creates a picture box in the strip,
 * and only the first intLoadWhenInit boxes get their image at once. Scroll callbacks then fill the
 * remaining boxes one at a time, using intLoadItemNo as the index of the next box to fill. picList
 * and the strip's children are kept in the same order as ImageSources, and both the orientation
 * handler and the click handler rely on that. Tapping a picture opens a carousel of every source,
 * starting at the tapped one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Xamarin.Forms;

using PeldaVia.Interface;
using PeldaVia.Public;
using TorroTec.Public;

namespace TorroTec.CustomControl
{
    public class CustomizeXPictureBoxSlide : CustomizeXPanel
    {               
        public string DatabaseFieldName { get { return varDatabaseFieldName; } set { varDatabaseFieldName = value; } }       
        public object FillControlValue { get; set; }
        public int intLoadWhenInit { get; set; }
        public int intLoadItemNo { get; set; }
        public ModLibVariable.EnmMeasurement ResizeMeasurement { get; set; } = ModLibVariable.EnmMeasurement.Actual;
        private List<View> picList = new List<View>();
        private ObservableCollection<ImageSource> imgSourceColl = new ObservableCollection<ImageSource>();
        public ObservableCollection<ImageSource> ImageSources { get { return imgSourceColl; } }
        private ActivityIndicator indicator = new ActivityIndicator() { Color = Color.Black };
        private CustomizeXScrollView svForPictureBoxListSlide = new CustomizeXScrollView();
        private string varDatabaseFieldName = "";
        private CustomizeXPanel pnlPicBoxSlider = new CustomizeXPanel { Spacing = 5, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
        /// <summary>
        /// A wide filler beside the strip gives the scroll view room to scroll before later images
        /// have sizes. It is hidden once the load index reaches the source count.
        /// </summary>
        private CustomizeXPanel pnlPicBoxSliderToForceScrollBar = new CustomizeXPanel { WidthRequest = 5000, Orientation = StackOrientation.Horizontal };

        public CustomizeXScrollView Scroll { get { return svForPictureBoxListSlide; } }
        public bool CacheEnabled { get; set; } = true;

        public CustomizeXPictureBoxSlide()
        {
            // The scroll view's content holds the picture strip followed by the filler, and every
            // scroll is routed to svScrolled_Scrolled.
            svForPictureBoxListSlide = new CustomizeXScrollView { HorizontalOptions = LayoutOptions.Fill, Orientation = ScrollOrientation.Horizontal, Content = new CustomizeXPanel { Children = { pnlPicBoxSlider, pnlPicBoxSliderToForceScrollBar } }, ActionOnScrolled = svScrolled_Scrolled };
            Children.Add(svForPictureBoxListSlide);
            this.ImageSources.CollectionChanged += ImageSources_CollectionChanged;
            ScreenOrientationChanged += CustomizeXPictureBoxSlide_ScreenOrientationChanged;
        }

        /// <summary>
        /// Recomputes each picture box's size from its source URL after a rotation. Index i pairs
        /// ImageSources[i] with picList[i], so both lists must hold the same count in the same
        /// order, and every source must be a UriImageSource.
        /// </summary>
        private void CustomizeXPictureBoxSlide_ScreenOrientationChanged(object sender, ScreenOrientationChangedEventArgs e)
        {
            for (int i = 0; i < ImageSources.Count; i++)
            {
                ModLibPublic.SubReSizePictureBoxByUrl((UriImageSource)ImageSources[i], (InterPictureBox)picList[i], false);
            }
        }

        /// <summary>
        /// Only Add notifications are handled, so removing or replacing sources leaves the existing
        /// picture boxes in place.
        /// </summary>
        private void ImageSources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                CustomizeXPictureBox c = new CustomizeXPictureBox() { BackgroundColor = Color.Transparent, ReSize = true, CacheEnabled = CacheEnabled, ResizeMeasurement = ResizeMeasurement };
                c.Clicked += btnNavigateToCarousel_Clicked;

                picList.Add(c);
                
                pnlPicBoxSlider.Children.Add(c);
                // Boxes whose position is below intLoadWhenInit get their image right away. For
                // example, with intLoadWhenInit 3 the first three added sources load immediately
                // and the rest wait for scrolling.
                if (pnlPicBoxSlider.Children.IndexOf(c) < intLoadWhenInit)
                {
                    // A fresh UriImageSource is built from the added entry's Uri, so the
                    // collection entry must be a UriImageSource.
                    c.Source = new UriImageSource { Uri = (ImageSources[e.NewStartingIndex] as UriImageSource).Uri };
                }
            }
        }

        int intFillControlSeat;
        [System.ComponentModel.DefaultValue(0)]
        public int FillControlSeat { get { return intFillControlSeat; } set { intFillControlSeat = value; } }
        public void SubClearControl()
        {            
            FillControlValue = false;
        }
        /// <summary>
        /// Builds one zoomable page per source in collection order, so the tapped box's position in
        /// the strip is also its page index in the carousel. Any exception while building or
        /// navigating is shown as a warning on the parent page instead of propagating.
        /// </summary>
        private async void btnNavigateToCarousel_Clicked(object sender, EventArgs e)
        {
            try 
            {
                CarouselPage cp = new Xamarin.Forms.CarouselPage();
                foreach (Xamarin.Forms.ImageSource i in this.ImageSources)
                {
                    cp.Children.Add(new ContentPage { Content = new CustomizeXZoomBox { Content = new CustomizeXPictureBox { Source = i } } });
                }
                CustomizeXPictureBox cps = sender as CustomizeXPictureBox;

                 int intImgSeat = pnlPicBoxSlider.Children.IndexOf(cps);
                cp.CurrentPage = cp.Children[intImgSeat];
                await TorroTec.Public.ModGenPub.ParentPage(this).Navigation.PushAsync(cp);
            }
            catch (Exception ex)
            {
                TorroTec.Public.ModGenPub.ParentPage(this)?.MessageControl.SubSetMessage("Warning", ex.Message, ModLibVariable.EnmMessageType.Warning);
            }
        }       
        /// <summary>
        /// Loads at most one more picture per scroll event. The box at intLoadItemNo is filled once
        /// the horizontal offset passes its X divided by 1.7; for example, a box at X 850 loads
        /// when ScrollX exceeds 500. When intLoadItemNo reaches the source count, the filler panel
        /// is hidden instead.
        /// </summary>
        private void svScrolled_Scrolled(object sender, EventArgs e)
        {
            CustomizeXScrollView cps = sender as CustomizeXScrollView;
            // When the sender is the slide itself, the offset check is skipped and the next
            // picture loads unconditionally.
            CustomizeXPictureBoxSlide cpps = sender as CustomizeXPictureBoxSlide;
            double dblNextScreenDblX;
            if (intLoadItemNo < ImageSources.Count)
            {
                dblNextScreenDblX = picList[intLoadItemNo].X / 1.7;
                if (cpps != null)
                {
                    picChange_Changed(sender, e);
                }
                else if (cps.ScrollX > dblNextScreenDblX)
                {
                    picChange_Changed(sender, e);
                }
            }
            else
            {
                if (pnlPicBoxSliderToForceScrollBar.IsVisible)
                {
                    pnlPicBoxSliderToForceScrollBar.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Assigns the image for the box at intLoadItemNo and advances the index, so repeated calls
        /// walk the strip from left to right.
        /// </summary>
        private void picChange_Changed(object sender, EventArgs e)
        {            
            ((pnlPicBoxSlider.Children[intLoadItemNo]) as CustomizeXPictureBox).Source = new UriImageSource { Uri = (ImageSources[intLoadItemNo] as UriImageSource).Uri };
            intLoadItemNo += 1;
        }
    }
}
