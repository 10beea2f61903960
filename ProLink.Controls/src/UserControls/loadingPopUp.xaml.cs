/*
 * Shows a draggable loading window whose status text comes from the resource provider and whose
 * progress animation is a GIF loaded from disk into ImgProgress. The constructor runs
 * InitializeComponent before ApplyLables and the animation setup, because both write to named XAML
 * elements. The loaded System.Drawing.Image stays in a field until Dispose releases it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core.Util;

namespace ProLink.Controls.UserControls
{
    using NLog;
    using ProLink.Core;

    /// <summary>
    /// Interaction logic for loadingPopUp.xaml
    /// </summary>
    public partial class loadingPopUp : System.Windows.Window,IDisposable
    {
        private IResourceProvider _stringProvider;
        /// <summary>
        /// Kept for the window's lifetime so Dispose can release the GDI+ image.
        /// </summary>
        private System.Drawing.Image image;
        private readonly Logger _Log = LogManager.GetCurrentClassLogger();
       
        /// <summary>
        /// Initializes a new instance of the <see cref="loadingPopUp" /> class.
        /// </summary>
        public loadingPopUp(IResourceProvider resourceProvider)
        {
            InitializeComponent();
            _stringProvider = resourceProvider;
            ApplyLables();
            InitializeInProgressANimation();
            
        }

       private void ApplyLables()
       {
           TxtStatus.Text = _stringProvider.GetString("ProcessVizLoadingText");
       }

       private void InitializeInProgressANimation()
       {
           try
           {
               // Failures such as a missing file are logged rather than thrown, so the window
               // still opens without animation.
               this.image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\Animated_progress.gif"));
               if (this.image != null)
               {
                   // An image that is not a Bitmap makes this cast throw, which the catch below
                   // logs.
                   ImgProgress.LoadImage((System.Drawing.Bitmap)image);
               }
           }
           catch (Exception ex)
           {
               _Log.Error("Exception Captured",ex);
           }
          
       } 

        /// <summary>
        /// Window_s the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing && this.image != null)
            {
                this.image.Dispose();
                // Clearing the field makes a second Dispose call do nothing.
                this.image = null;  
            }
        }
    }
}
