using JalsaLin.Class.Droid.CustomizeRenderer;
using TorroTec.CustomControl;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(CustomizeXAbsoluteLayout), typeof(CustomizeXAbsoluteLayoutRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXButton), typeof(CustomizeXButtonRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXComboBox), typeof(CustomizeXComboBoxRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXContentPage), typeof(CustomizeXContentPageRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXDatePicker), typeof(CustomizeXDatePickerRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXLabel), typeof(CustomizeXLabelRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXPanel), typeof(CustomizeXPanelRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXPictureBox), typeof(CustomizeXPictureBoxRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXRelativeLayout), typeof(CustomizeXRelativeLayoutRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXScrollView), typeof(CustomizeXScrollViewRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXTextBoxBase), typeof(CustomizeXTextBoxBaseRenderer))]
[assembly: ExportRenderer(typeof(CustomizeXWebView), typeof(CustomizeXWebViewRenderer))]
