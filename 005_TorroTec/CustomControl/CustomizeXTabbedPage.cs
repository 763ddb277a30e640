/*
 * Implements a tabbed page that ties a cancellation source to its visibility and drives a loading
 * control from progress reports. On appearing it creates a fresh source if the old one is missing
 * or cancelled. On disappearing it cancels the source and hides the message control. Progress
 * events whose state is a clsProgressState show or hide the loading control.
 */
using PeldaVia.Class;
using PeldaVia.Interface;
using PeldaVia.Public;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorroTec.CustomControl
{
    public class CustomizeXTabbedPage : TabbedPage, InterProgressControl
    {
        public event ModLibVariable.ProgressChangedEvenHandler ProgressChanged;
        /// <summary>
        /// Replaced on Appearing when missing or cancelled and cancelled on Disappearing, so work
        /// started with CancelToken is cancelled when the page leaves view, and the next appearance
        /// starts with a new source.
        /// </summary>
        private clsCustomizeCTS ctsForm = new clsCustomizeCTS();
        private CustomizeXMessage msForm = new CustomizeXMessage()
        {
            IsVisible = false
        };
        private CustomizeXLoading lcForm = new CustomizeXLoading()
        {
            IsVisible = false
        };

        protected CustomizeXMessage MessageControl
        {
            get { return msForm; }
        }
        public clsCustomizeCTS CancelToken
        {
            get { return ctsForm; }
        }
        protected CustomizeXLoading LoadingControl
        {
            get { return lcForm; }
        }
        public CustomizeXTabbedPage()
        {
            Appearing += CustomizeXTabbedPage_Appearing;
            Disappearing += CustomizeXTabbedPage_Disappearing;
            ProgressChanged += CustomizeXTabbedPage_ProgressChanged;
            LayoutChanged += CustomizeXTabbedPage_LayoutChanged;
            ChildrenReordered += CustomizeXTabbedPage_ChildrenReordered;
            // Sets the title of the back button shown on pages navigated to from this one.
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        private void CustomizeXTabbedPage_Appearing(object sender, EventArgs e)
        {
            if(ctsForm == null || ctsForm.IsCancellationRequested)
            {
                ctsForm = new clsCustomizeCTS();
            }
        }

        private void CustomizeXTabbedPage_Disappearing(object sender, EventArgs e)
        {
            if(this.ctsForm.Token.CanBeCanceled)
            {
                if(!this.ctsForm.Token.IsCancellationRequested)
                {
                    this.ctsForm.Cancel(false);
                }
            }
            if (MessageControl != null && MessageControl.IsVisible)
            {
                MessageControl.IsVisible = false;
            }
        }

        /// <summary>
        /// Only reports whose UserState is a clsProgressState are handled. While InProgress is set,
        /// the loading control shows the text and the percentage on two lines: Text "Saving" at 40
        /// gives Saving, a line break, then 40%. Otherwise the control is hidden.
        /// </summary>
        private void CustomizeXTabbedPage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.UserState is clsProgressState)
                {
                    if (((clsProgressState)e.UserState).InProgress)
                    {
                        LoadingControl.IsVisible = true;
                        LoadingControl.LoadingPercent = e.ProgressPercentage;
                        LoadingControl.Text = ((clsProgressState)e.UserState).Text + "\n" + e.ProgressPercentage + "%";
                    }
                    else
                    {
                        LoadingControl.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CustomizeXTabbedPage_LayoutChanged(object sender, EventArgs e)
        {
            
        }
        private void CustomizeXTabbedPage_ChildrenReordered(object sender, EventArgs e)
        {
           
        }
        public void SubRaiseProgressChanged(clsProgressState cls, int i)
        {
        }
    }
}
