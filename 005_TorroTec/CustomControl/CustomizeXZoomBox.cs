/*
 * Lets the user pinch-zoom the one content view it wraps, scaling from a top-left anchor and
 * shifting the content so the pinch point stays under the fingers. Scale and translation carry
 * over between gestures through fields. startScale is taken when a pinch begins, currentScale
 * grows with each update, and the final translation is saved when the pinch completes as the
 * starting offset for the next one.
 */
using System;
using Xamarin.Forms;
using PeldaVia.Public;

namespace TorroTec.CustomControl
{
    public class CustomizeXZoomBox:ContentView
    {
        #region Attribute
        double startScale;
        double currentScale;
        double xOffset;
        double yOffset;
        #endregion
        public CustomizeXZoomBox()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e) 
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                // With the anchor at the top-left corner, all translation below is measured from
                // that corner.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // currentScale starts at 0, so this lower bound of 1 also sets its first value,
                // and the content never shrinks below its original size. For example, with
                // startScale 1, an update with e.Scale 1.2 adds 0.2.
                currentScale = Math.Max(1, currentScale);

                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                // Turns the pinch point, given as a fraction of this view, into a fraction of the
                // scaled content, allowing for where the content currently sits.
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = clsPictureDimension.Clamp(targetX, -Content.Width * (currentScale - 1), 0);
                Content.TranslationY = clsPictureDimension.Clamp(targetY, -Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }

            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
