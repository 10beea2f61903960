using System;
using System.IO;
using System.Text;
using System.Threading;
using ProLink.Controls;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// Data logging: the writers the log session creates (CSVFileWriter / TXTFileWriter, as
    /// LogSessionViewModel.CreateFileWriter chooses them) writing a file from the logged variables' values,
    /// and the time triggers of a scheduled start or stop going off through the log session scheduler.
    /// </summary>
    public class LogSessionTests
    {
        private static LogVariableCollection Variables(string flow, string density)
        {
            var variables = new LogVariableCollection
            {
                new LogVariable { Name = "MassFlowRate", Label = "Mass Flow Rate", Unit = "g/sec", Value = flow },
                new LogVariable { Name = "Density", Label = "Density", Unit = "", Modbus = "249", Value = density },
            };
            return variables;
        }

        // Open's error path shows a message box (WPF, which the tests lack), so the file is opened as Open
        // opens it: a Unicode stream, appended to when the writer appends.
        private sealed class CsvWriter : CSVFileWriter
        {
            public CsvWriter(string path) : base(path, ",", false) { _Writer = new StreamWriter(path, false, Encoding.Unicode); }
        }

        private sealed class TxtWriter : TXTFileWriter
        {
            public TxtWriter(string path) : base(path, "\t", false) { _Writer = new StreamWriter(path, false, Encoding.Unicode); }
        }

        private static string[] WriteLog(ILogWriter writer)
        {
            writer.WriteLogHeader(Variables(null, null));
            writer.WriteLogNotes(DateTime.Now, "zero started");
            writer.WriteLogData(Variables("50", "0.9982"), "OK", "1");
            writer.WriteLogData(Variables("52.25", null), "", "2");
            writer.Close();
            return null;
        }

        private static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "ProLinkLog_" + Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void CsvLog_HeaderUnitsRowsAndNotes()
        {
            string path = TempFile(".csv");
            WriteLog(new CsvWriter(path));
            string[] lines = File.ReadAllLines(path, Encoding.Unicode);

            Assert.Equal("\"DateTime\",\"Elapse Time\",\"Mass Flow Rate\",\"Density,249\",\"Status Report\",\"Notes\"", lines[0]);
            Assert.Equal("\tsec\tg/sec\tN/A\t", lines[1]);
            // A row: time, elapsed time, each value, the status, then the notes queued since the last row.
            Assert.EndsWith(",\"1\",\"50\",\"0.9982\",\"OK\",zero started,", lines[2]);
            // A missing value and an empty status keep their columns; the note went with the earlier row.
            Assert.EndsWith(",\"2\",\"52.25\",,,", lines[3]);
            Assert.Equal(4, lines.Length);
        }

        [Fact]
        public void TxtLog_UnitsInTheHeaderAndUnquotedRows()
        {
            string path = TempFile(".txt");
            WriteLog(new TxtWriter(path));
            string[] lines = File.ReadAllLines(path, Encoding.Unicode);

            Assert.Equal("Date\tTime\tElapse Time(sec)\t\"Mass Flow Rate(g/sec)\"\t\"Density,249\"\tStatus Report\tNotes", lines[0]);
            Assert.EndsWith("\t1\t50\t0.9982\tOK\tzero started\t", lines[1]);
            Assert.EndsWith("\t2\t52.25\t\t\t", lines[2]);
            Assert.Equal(3, lines.Length);
        }

        [Fact]
        public void Scheduler_SignalsADueTriggerOnceAndKeepsAFutureOne()
        {
            var scheduler = new LogSessionScheduler();
            var due = new LogSessionTimeTrigger("start", DateTime.Now.AddMilliseconds(200));
            var future = new LogSessionTimeTrigger("stop", DateTime.Now.AddHours(1));
            int dueSignals = 0, futureSignals = 0;
            due.Signaled += t => Interlocked.Increment(ref dueSignals);
            future.Signaled += t => Interlocked.Increment(ref futureSignals);
            scheduler.AddTrigger(due);
            scheduler.AddTrigger(future);
            scheduler.Start();

            Thread.Sleep(3500);

            Assert.Equal(1, dueSignals);
            Assert.Equal(0, futureSignals);
            Assert.False(future.Check());
            Assert.True(due.Check());
        }
    }
}
