/*
 * Sends a path to a local application over a named pipe and returns the process ID it replies
 * with. If the pipe cannot be reached in time, it launches that application and retries once. Send
 * starts the write asynchronously, AsyncSend completes it, and the reply is read on the calling
 * thread.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;

namespace ProLink.Controls
{
   public class PipeClient
   {
      private static readonly Logger log = LogManager.GetCurrentClassLogger();
      /// <summary>
      /// Shared across calls and overwritten by each Send; used for the restriction message.
      /// </summary>
      public static IResourceProvider _stringprovider;
      public static void Send(IResourceProvider res, string path, String PipeName, int TimeOut, out string processID, out Boolean PVRestriction, Boolean ProcessCreated = false)
      {
         _stringprovider = res;
         Boolean CommunicationStatus = true;
         processID = String.Empty;
         // PVRestriction stays true unless the instance limit blocks a launch.
         PVRestriction = true;
         NamedPipeClientStream pipeClient = null;
         string str = String.Empty;
         StringBuilder sb = new StringBuilder();
         try
         {
            pipeClient = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            // Connect throws TimeoutException after TimeOut milliseconds; only that exception
            // leads to the launch below, while other errors are just logged.
            pipeClient.Connect(TimeOut);   // time out param, on time out the visualization application is launched
            pipeClient.ReadMode = PipeTransmissionMode.Message;
            byte[] messageBuffer = new UTF8Encoding().GetBytes(path);
            pipeClient.BeginWrite(messageBuffer, 0, messageBuffer.Length, AsyncSend, pipeClient);
            Thread.Sleep(100);
            byte[] _temp = new byte[5];
            // Reads the reply in five-byte chunks until the message ends. Each chunk uses a fresh
            // zeroed buffer, so short reads leave trailing zero characters, which are trimmed
            // away.
            do
            {
               pipeClient.Read(_temp, 0, _temp.Length);
               str = Encoding.UTF8.GetString(_temp);
               sb.Append(str);
               _temp = new byte[_temp.Length];
            } while (!pipeClient.IsMessageComplete);
            processID = sb.ToString().Trim('\0');
         }
         catch (TimeoutException exception)
         {
            CommunicationStatus = false;
            log.Error("PipeClient::Pipe exited due to time out exception " + exception);
         }
         catch (Exception ex)
         {
            log.Error("Exception caught in PipeClient::Send " + ex.Message);
         }
         finally
         {
            if (pipeClient != null)
               pipeClient.Close();
         }
         // Launches only on timeout, with a configured path, and never from the retry call, so at
         // most one launch happens.
         if (!CommunicationStatus && !String.IsNullOrEmpty(ProLinkPath.ProcessVizPath) && !ProcessCreated)
         {
            if (!ProcessVizRestrictions.InstanceRestriction())
            {
               ProlinkMessageBox.Show(_stringprovider.GetString("InstanceRestrict"), _stringprovider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
               PVRestriction = false;
               return;
            }
            using (Process p = new Process())
            {
               p.StartInfo.FileName = ProLinkPath.ProcessVizPath;
               p.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
               p.Start();
            }
            Thread.Sleep(100);
            // Retries on a fixed pipe name with a 6000 ms timeout; ProcessCreated set to true
            // stops a second launch.
            Send(_stringprovider, path, "LaunchDataVizFromProLinkPipe", 6000, out processID, out PVRestriction, true);
         }
      }

      /// <summary>
      /// Completion callback for BeginWrite; AsyncState carries the pipe stream.
      /// </summary>
      public static void AsyncSend(IAsyncResult iar)
      {
         try
         {
            NamedPipeClientStream pipeStream = (NamedPipeClientStream)iar.AsyncState;
            pipeStream.EndWrite(iar);
            pipeStream.Flush();
         }
         catch (Exception ex)
         {
            log.Error("Exception caught in PipeClient::AsyncSend " + ex.Message);
         }
      }
   }
}
