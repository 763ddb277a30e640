/*
 * Shows an HTML fragment in a web view by wrapping it in a full page that has a viewport setting
 * and fixed styles for the body and tables.
 */
using System;
using Xamarin.Forms;
using PeldaVia.Interface;
using PeldaVia.Public;

namespace TorroTec.CustomControl
{
    public class CustomizeXWebView : WebView
    {
        public Object FillControlValue
        {
            get
            {
                return Source;
            }
            set
            {
                // The value is joined into the body as it stands, so null gives an empty body and
                // any markup in it is rendered.
                string strTemp = "<!DOCTYPE html><html lang=\"en-us\"><head>" +
                "<meta name=\"viewport\" content=\"width=device-width, initial-scale=0.25, maximum-scale=3.0 user-scalable=1\">" +
                "<title></title><style>body {margin: 0 20px 0 0;" +
                "font-family: HelveticaNeue-Light, HelveticaNeue-UltraLight, Helvetica, Consolas, \"Courier New\";}" +
                "table {width: 100%;border: 1px outset;border-color: #3c4142;}td {font-size: 8px;}" +
                "</style></head><body>" + value + "</body></html>";

                // The getter returns this HtmlWebViewSource, not the fragment that was set.
                Source = new HtmlWebViewSource() { Html = strTemp };
            }
        }
    }
}
