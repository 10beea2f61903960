using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// A small window that follows a background worker: its title line above an
    /// OperationInProgressControl, whose progress bar and status line (the worker's progress text)
    /// it drives. It closes itself when the worker completes; AutoClose is true from then on.
    /// </summary>
    public class OperationInProgressWindow : ProLinkWindow
    {
        private readonly ProgressBar _Progress;

        public OperationInProgressWindow()
        {
            TitleTxt = new TextBlock { Margin = new Thickness(5), FontWeight = FontWeights.Bold };
            OperationInProgressControl progressControl = new OperationInProgressControl();
            Status = progressControl.Status;
            _Progress = progressControl.Progress;
            _Progress.Minimum = 0;
            _Progress.Maximum = 100;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(TitleTxt);
            panel.Children.Add(progressControl);
            Content = panel;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public TextBlock TitleTxt { get; private set; }

        public TextBlock Status { get; private set; }

        public bool AutoClose { get; set; }

        public void AttachWorker(BackgroundWorker worker)
        {
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += (sender, e) =>
            {
                _Progress.Value = e.ProgressPercentage;
                if (e.UserState is string)
                    Status.Text = (string)e.UserState;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                AutoClose = true;
                Close();
            };
        }
    }
}
