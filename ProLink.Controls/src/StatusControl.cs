using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// The small status icon beside an input: an error mark for Error and OutBound, an edit mark for a
    /// value not yet written (Edit, NEEDS_WRITE, WriteHot), nothing for the other states.
    /// </summary>
    public class StatusControl : UserControl
    {
        public StatusControl()
        {
            StatusImage = new Image { Width = 16, Height = 16 };
            Content = StatusImage;
        }

        public Image StatusImage { get; private set; }

        public IOStatus Status { get; private set; }

        public void SetStatus(IOStatus status)
        {
            Status = status;
            string image = null;
            switch (status)
            {
                case IOStatus.Error:
                case IOStatus.OutBound:
                    image = "Error1.ico";
                    break;
                case IOStatus.Edit:
                case IOStatus.NEEDS_WRITE:
                case IOStatus.WriteHot:
                    image = "Edit.png";
                    break;
            }
            StatusImage.Source = image == null ? null
                : new BitmapImage(new Uri("pack://application:,,,/ConfigFiles;component/Images/" + image));
        }
    }
}
