using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// A small window that follows a background worker: its title line, its status line (the
    /// worker's progress text) and a progress bar. It closes itself when the worker completes;
    /// AutoClose is true from then on.
    /// </summary>
    public class OperationInProgressWindow : ProLinkWindow
    {
        private readonly ProgressBar _Progress = new ProgressBar { Height = 20, Minimum = 0, Maximum = 100 };

        public OperationInProgressWindow()
        {
            TitleTxt = new TextBlock { Margin = new Thickness(5), FontWeight = FontWeights.Bold };
            Status = new TextBlock { Margin = new Thickness(5) };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(TitleTxt);
            panel.Children.Add(Status);
            panel.Children.Add(_Progress);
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
