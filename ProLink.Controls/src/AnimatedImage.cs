/*
 * Displays a bitmap in a WPF Image and steps through its frames when ImageAnimator can animate it.
 * LoadImage stops any animation on the old bitmap, shows the new one's current frame and starts
 * animating it. ImageAnimator reports frame changes through OnFrameChanged, which queues ShowFrame
 * on the dispatcher. ShowFrame copies the current frame into Source.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace ProLink.Controls
{
    /// <summary>
    /// Shows a (GIF) bitmap and, while animating, steps through its frames with ImageAnimator.
    /// </summary>
    public class AnimatedImage : Image
    {
        private Bitmap _Bitmap;
        /// <summary>
        /// Stops the handler being registered or removed twice. LoadImage calls StopAnimate before
        /// swapping, so the old bitmap's handler is removed while _Bitmap still refers to it.
        /// </summary>
        private bool _Animating;

        public void LoadImage(Bitmap bitmap)
        {
            StopAnimate();
            _Bitmap = bitmap;
            ShowFrame();
            StartAnimate();
        }

        public void StartAnimate()
        {
            if (_Bitmap == null || _Animating || !ImageAnimator.CanAnimate(_Bitmap))
                return;
            _Animating = true;
            ImageAnimator.Animate(_Bitmap, OnFrameChanged);
        }

        public void StopAnimate()
        {
            if (_Bitmap == null || !_Animating)
                return;
            _Animating = false;
            ImageAnimator.StopAnimate(_Bitmap, OnFrameChanged);
        }

        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ShowFrame));
        }

        private void ShowFrame()
        {
            if (_Bitmap == null)
            {
                Source = null;
                return;
            }
            lock (_Bitmap)
            {
                ImageAnimator.UpdateFrames(_Bitmap);
                IntPtr handle = _Bitmap.GetHbitmap();
                Source = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
