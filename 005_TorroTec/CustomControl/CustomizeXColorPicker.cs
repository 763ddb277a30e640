/*
 * Builds an RGB color editor from three sliders, a hex text box and a preview swatch, and exposes
 * the color as a "#RRGGBB" fill value. The sliders hold the color: R, G, B, Color and the hex text
 * are all derived from their current values. Edits are mirrored both ways. A complete hex code
 * moves the sliders, and a slider change rewrites the hex code, with blnIsTrigger stopping each
 * update from echoing back into the other. SubBuildContent needs the sliders, text box and swatch
 * already created before it wires events and lays them out.
 */
namespace TorroTec.CustomControl
{
    using System;
    using PeldaVia.Public;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using PeldaVia.Interface;

    public class CustomizeXColorPicker : StackLayout, InterBaseControl, InterFillControl
    {
        private int intFillControlSeat;
        private int intTabIndex = 0;
        /// <summary>
        /// True while one handler is pushing values into the other inputs, so the matching handler
        /// skips its own update.
        /// </summary>
        private bool blnIsTrigger;
        private CustomizeXSlider sldRed;
        private CustomizeXSlider sldGreen;
        private CustomizeXSlider sldBlue;
        private BoxView boxColor;
        private CustomizeXTextBox txtHex;

        public string BaseID { set; get; }

        public string BaseClass { set; get; }

        public string DatabaseFieldName { set; get; }

        public string OffLineDatabaseFieldName { set; get; }

        public int FillControlSeat
        {
            set
            {
                intFillControlSeat = value;
            }
            get
            {
                return intFillControlSeat;
            }
        }

        /// <summary>
        /// The getter always gives the slider color as "#RRGGBB". The setter takes a hex string
        /// through Color.FromHex or a Color directly; any other type, null included, leaves the
        /// color unchanged.
        /// </summary>
        public object FillControlValue
        {
            get
            {
                return FntColorToHex(this.Color);
            }
            set
            {
                if (value is string)
                {
                    this.Color = Xamarin.Forms.Color.FromHex((string)value);
                }
                else
                {
                    if (value is Xamarin.Forms.Color)
                    {
                        this.Color = (Xamarin.Forms.Color)value;
                    }
                }
            }
        }

        public bool IsSQLiteField { set; get; }

        public int TabIndex
        {
            set
            {
                intTabIndex = value;
            }

            get
            {
                return intTabIndex;
            }
        }

        public bool TabSkip { set; get; }

        public bool TabStop { set; get; }
        public ModLibVariable.EnmOnCompletedAction InvokeCompletedAction { set; get; }

        bool InterFillControl.IsEnabled
        {
            get
            {
                return this.IsEnabled;
            }

            set
            {
                this.IsEnabled = value;
            }
        }

        public ModLibVariable.EnmOffLineCondition OffLineCondition { set; get; }

        /// <summary>
        /// Unlike the button and the check box, setting Theme here only stores the value and does
        /// not call ModGenPub.SubSetTheme.
        /// </summary>
        public ModLibVariable.EnmThemeOption Theme { set; get; }

        /// <summary>
        /// 紅色分量
        /// </summary>
        public int R
        {
            // Values outside 0–255 are dropped without error, leaving the slider as it was. The
            // getter rounds the slider value, so 127.6 reads as 128.
            set
            {
                if (FntIsValidRGB(value))
                {
                    sldRed.FillControlValue = value;
                }
            }
            get
            {
                return (int)System.Math.Round(sldRed.Value);
            }
        }

        /// <summary>
        /// 綠色分量
        /// </summary>
        public int G
        {
            set
            {
                if (FntIsValidRGB(value))
                {
                    sldGreen.FillControlValue = value;
                }
            }
            get
            {
                return (int)System.Math.Round(sldGreen.Value);
            }
        }

        /// <summary>
        /// 藍色分量
        /// </summary>
        public int B
        {
            set
            {
                if (FntIsValidRGB(value))
                {
                    sldBlue.FillControlValue = value;
                }
            }
            get
            {
                return (int)System.Math.Round(sldBlue.Value);
            }
        }

        /// <summary>
        /// 取得或設定顏色
        /// </summary>
        public Xamarin.Forms.Color Color
        {
            // Each channel is scaled from 0–1 to 0–255 and rounded, so R = 0.5 becomes 128
            // (Math.Round rounds 127.5 to the even 128). Alpha is not kept, because the getter
            // rebuilds the color with FromRgb, which is always opaque.
            set
            {
                txtHex.FillControlValue = FntColorToHex(value);
                sldRed.FillControlValue = System.Math.Round(value.R * 255);
                sldGreen.FillControlValue = System.Math.Round(value.G * 255);
                sldBlue.FillControlValue = System.Math.Round(value.B * 255);
                boxColor.Color = value;
            }
            get
            {
                return Xamarin.Forms.Color.FromRgb(R, G, B);
            }
        }

        /// <summary>
        /// Raw text box content, which can differ from the sliders while a partial code is being
        /// typed.
        /// </summary>
        public string Hex
        {
            get
            {
                return txtHex.Text;
            }
        }

        public string RGB
        {
            get
            {
                // Uses the unrounded slider values, so a slider at 127.6 appears as 127.6 here
                // while its R, G or B property reads 128.
                return "RGB(" + sldRed.Value.ToString() + ", " + sldGreen.Value.ToString() + ", " + sldBlue.Value.ToString() + ")";
            }
        }

        protected void SubInitProperties()
        {
            this.Spacing = 0;
        }

        /// <summary>
        /// Seeds the text box and swatch from the sliders before subscribing, so this first write
        /// does not go through TxtHex_TextChanged.
        /// </summary>
        protected void SubBuildContent()
        {
            txtHex.Text = FntColorToHex(this.Color);
            boxColor.Color = this.Color;

            //加入事件
            txtHex.TextChanged += TxtHex_TextChanged;
            sldRed.ValueChanged += ColorSlider_ValueChanged;
            sldGreen.ValueChanged += ColorSlider_ValueChanged;
            sldBlue.ValueChanged += ColorSlider_ValueChanged;

            // Four horizontal rows follow: one labelled slider per channel, then the hex box with
            // the swatch beside it.
            this.Children.Add(new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                    new CustomizeXLabel(){VerticalOptions = LayoutOptions.Center, WidthRequest = 50, Text = "Red", Theme = ModLibVariable.EnmThemeOption.Default},
                    sldRed,
                }
            });
            this.Children.Add(new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                    new CustomizeXLabel(){VerticalOptions = LayoutOptions.Center, WidthRequest = 50, Text = "Green", Theme = ModLibVariable.EnmThemeOption.Default},
                    sldGreen,
                }
            });
            this.Children.Add(new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                    new CustomizeXLabel(){VerticalOptions = LayoutOptions.Center, WidthRequest = 50, Text = "Blue", Theme = ModLibVariable.EnmThemeOption.Default},
                    sldBlue,
                }
            });
            this.Children.Add(new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                    {
                    new CustomizeXLabel(){VerticalOptions = LayoutOptions.Center, Text = "Color Code:", WidthRequest = 100, Theme = ModLibVariable.EnmThemeOption.Default},
                    txtHex,
                    boxColor
                }
            });
        }

        protected void TxtHex_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only a full seven-character code such as "#FF8000" is applied. Partial input
                // like "#FF80" is ignored, so the sliders do not jump while the user types. A null
                // Text throws on Length and lands in the catch.
                if (txtHex.Text.Length == 7 && txtHex.Text.StartsWith("#") && !blnIsTrigger)
                {
                    // Set before moving the sliders, so ColorSlider_ValueChanged does not rewrite
                    // the text box being edited.
                    blnIsTrigger = true;
                    Xamarin.Forms.Color color = Xamarin.Forms.Color.FromHex(txtHex.Text);
                    sldRed.FillControlValue = System.Math.Round(color.R * 255);
                    sldGreen.FillControlValue = System.Math.Round(color.G * 255);
                    sldBlue.FillControlValue = System.Math.Round(color.B * 255);
                    boxColor.Color = color;
                    blnIsTrigger = false;
                }
            }
            catch (Exception)
            {
                // Clears the flag if FromHex or a slider update throws midway, so later edits are
                // still handled.
                blnIsTrigger = false;
            }
        }

        protected void ColorSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Skipped while the hex handler is moving the sliders; otherwise it recomputes the hex
            // text and swatch from all three sliders.
            if (!blnIsTrigger)
            {
                blnIsTrigger = true;
                txtHex.FillControlValue = FntColorToHex(this.Color);
                boxColor.Color = this.Color;
                blnIsTrigger = false;
            }
        }

        public void SubClearControl()
        {
            // Clearing resets the color to white, which sets every slider to 255.
            this.FillControlValue = "#FFFFFF";
        }

        public void SubSelectNextControl() { }

        private bool FntIsValidRGB(int intVal)
        {
            return intVal >= 0 && intVal <= 255;
        }

        /// <summary>
        /// Formats the current R, G and B properties as two-digit uppercase hex; for example,
        /// sliders at 255, 128 and 0 give "#FF8000".
        /// </summary>
        private string FntColorToHex(Xamarin.Forms.Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", this.R, this.G, this.B);
        }

        bool InterFillControl.Focus()
        {
            return base.Focus();
        }
    }
}
