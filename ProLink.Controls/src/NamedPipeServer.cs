/*
 * Wraps a single server pipe stream that a background thread waits on. In receive mode the same
 * thread then reads chunks until the client disconnects, the server is stopped, or a read returns
 * nothing. Start must run before SendMessage can reach a client. StopServer disposes the stream,
 * which ends a blocked wait or read with an exception, and that exception is not logged once
 * stopping has begun.
 */
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// One end of the named pipes to the FileTransfer process. Mode 0 receives: each message the
    /// client writes is kept in <see cref="message"/> until the reader clears it. Mode 1 sends:
    /// <see cref="SendMessage"/> writes to the connected client (<see cref="clientse"/>).
    /// </summary>
    public class NamedPipeServer
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly string _PipeName;
        private readonly int _Mode;
        private Thread _Thread;
        private volatile bool _Stopped;

        public string message = string.Empty;
        public NamedPipeServerStream clientse;

        public NamedPipeServer(string pipeName, int mode)
        {
            // "\\.\pipe\Name" is the Win32 form; the stream takes the bare name.
            const string prefix = "\\\\.\\pipe\\";
            // For example "\\.\pipe\Log" becomes "Log"; a name without the prefix is used
            // unchanged.
            _PipeName = pipeName.StartsWith(prefix) ? pipeName.Substring(prefix.Length) : pipeName;
            _Mode = mode;
        }

        public void Start()
        {
            _Stopped = false;
            // At most one instance is allowed, so a second client cannot connect to this stream
            // while the first one holds it.
            clientse = new NamedPipeServerStream(_PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _Thread = new Thread(Listen) { IsBackground = true };
            _Thread.Start();
        }

        private void Listen()
        {
            try
            {
                clientse.WaitForConnection();
                if (_Mode != 0)
                    return;
                byte[] buffer = new byte[4096];
                while (!_Stopped && clientse.IsConnected)
                {
                    int read = clientse.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        break;
                    // Each read replaces message with just that chunk, decoded as UTF-8; a message
                    // longer than 4096 bytes arrives over several reads, and only the last part
                    // remains.
                    message = Encoding.UTF8.GetString(buffer, 0, read);
                }
            }
            catch (Exception ex)
            {
                if (!_Stopped)
                    log.Error("NamedPipeServer " + _PipeName + ": " + ex.Message);
            }
        }

        public void SendMessage(string text, NamedPipeServerStream client)
        {
            try
            {
                // A missing or disconnected client makes the send do nothing rather than raise an
                // error.
                if (client == null || !client.IsConnected)
                    return;
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                client.Write(bytes, 0, bytes.Length);
                client.Flush();
            }
            catch (Exception ex)
            {
                log.Error("NamedPipeServer " + _PipeName + ": " + ex.Message);
            }
        }

        public void StopServer()
        {
            _Stopped = true;
            if (clientse != null)
            {
                clientse.Dispose();
                clientse = null;
            }
        }
    }
}
