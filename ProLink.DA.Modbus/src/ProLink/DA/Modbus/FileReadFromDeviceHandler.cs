/*
 * Moves a file between a local path and a Modbus device on a background thread, started and
 * stopped through writes to this handler. A write carrying a parameter dictionary sends the
 * request registers, stores the size, path and command, checks the device's file exception
 * register, and starts a worker that reads or writes the file in 242-byte chunks. A write named
 * CancelFileTransferOperation sets the shared StopWorkerThread flag, which the worker polls on
 * each chunk. The worker publishes status, speed and byte counts to the data source cache. After
 * each device file step it reads the exception register, then sends Close or Cancel to end the
 * device session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// One instance runs at most one worker at a time, because a new request joins the previous
    /// worker before it resets the fields they share.
    /// </summary>
    public class FileReadFromDeviceHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Codes written to the BlindUnitCommand register; Cancel and Close carry the high bit,
        /// unlike the file operation codes.
        /// </summary>
        public enum BlindUnitCommand
        {
            Undefined = 0x0000,
            DirectoryInformation = 0x0001,
            ReadFile = 0x0002,
            WriteFile = 0x0003,
            DeleteFile = 0x0004,
            RemoveDirectory = 0x0005,
            FormatSDcard = 0x0006,
            Cancel = 0x8001,
            Close = 0x8002
        }

        /// <summary>
        /// Codes the device reports in FileExceptionRegister; GetFileException keeps re-reading
        /// while the value is ERR_ResendRequest (0x0018 = 24).
        /// </summary>
        public enum FileException
        {
            ERR_NoError = 0x0000,
            ERR_FileOpenError = 0x000C,
            ERR_FilenameTooLong = 0x000D,
            ERR_FileWriteError = 0x000E,
            ERR_FileCloseError = 0x000F,
            ERR_EOF = 0x0010,
            ERR_ReadError = 0x0011,
            ERR_DeleteError = 0x0012,
            ERR_PathNotFound = 0x0013,
            ERR_FileError = 0x0014,
            ERR_BlindUIProcessingCmd = 0x0015,
            ERR_NoFreeSpaceOnSD = 0x0016,
            ERR_InvalidDataByteNum = 0x0017,
            ERR_ResendRequest = 0x0018
        }

        /// <summary>
        /// Written by Write and by the worker's open-failure path, and read by the worker's loop
        /// condition, so it is the only channel for stopping a running transfer.
        /// </summary>
        private bool StopWorkerThread;

        /// <summary>
        /// End marker compared with the running byte index. For reads it comes from the request
        /// dictionary; for writes the worker replaces it with the local file length.
        /// </summary>
        private uint FileSize;

        /// <summary>
        /// Selects the worker: ReadFile starts the read loop, and any other value starts the write
        /// loop.
        /// </summary>
        private ushort BlindCommand;

        private string LocalFilePath;

        private FileTransferStatus OperationStatus;

        private readonly ModbusDataItemDefinition FileExceptionRegisterDefinition;

        private Thread workerThread;

        public FileReadFromDeviceHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // Resolved once here so each GetFileException call builds its item from the same
            // definition.
            FileExceptionRegisterDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("FileExceptionRegister");
        }

        /// <summary>
        /// Returns the status of the first read only, after caching each code it reads under
        /// FileTransferExceptionCode. A re-read whose status is not good leaves the value at 0,
        /// which ends the loop, so the caller then sees 0 rather than 24.
        /// </summary>
        private StatusCode GetFileException(ref int exeptionValue)
        {
            exeptionValue = 0;

            ModbusItem modbusItemToRead = new ModbusItem(FileExceptionRegisterDefinition);
            ModbusItemValueResult itemValueResult = null;
            DiagnosticInfo diagnosticInfo = null;
            StatusCode writeResult = base.m_DataSource.Read(new OperationContext(IOPriority.High), modbusItemToRead, out itemValueResult, out diagnosticInfo);
            if (StatusCode.IsGood(itemValueResult.StatusCode))
            {
                exeptionValue = Convert.ToInt32(itemValueResult.Value);
                m_DataSource.SetDatatoCache("FileTransferExceptionCode", exeptionValue);
            }
            // No delay or retry limit: reading continues back-to-back until the device reports a
            // code other than 24 or a read fails.
            while (24 == exeptionValue)
            {
                exeptionValue = 0;
                base.m_DataSource.Read(new OperationContext(IOPriority.High), modbusItemToRead, out itemValueResult, out diagnosticInfo);
                if (StatusCode.IsGood(itemValueResult.StatusCode))
                {
                    exeptionValue = Convert.ToInt32(itemValueResult.Value);
                    m_DataSource.SetDatatoCache("FileTransferExceptionCode", exeptionValue);
                }
            }
            return writeResult;
        }

        /// <summary>
        /// Puts the shared fields back to idle and publishes Ready with zero speed and bytes, so
        /// clients see a clean state before the next transfer starts.
        /// </summary>
        private void ResetProperties()
        {
            StopWorkerThread = false;
            FileSize = 0;
            BlindCommand = 0;
            LocalFilePath = string.Empty;
            OperationStatus = FileTransferStatus.Ready;
            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
            m_DataSource.SetDatatoCache("FileTransferSpeed", 0);
            m_DataSource.SetDatatoCache("FileTransferedBytes", 0);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns as soon as the worker starts, with code 0; the transfer's outcome reaches
        /// clients only through the FileTransferStatus cache entry. Exceptions are logged and
        /// reported in result, while the returned code keeps its last value.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            var writeResult = StatusCode.Good;
            result = new ItemResult();
            diagnosticInfo = new DiagnosticInfo();

            // A new request first stops and waits for any running worker, then resets state. A
            // cancel keeps the state; the running worker checks StopWorkerThread, so setting it
            // here is what stops a transfer in progress.
            if (itemToWrite.Value is Dictionary<string, object> || itemToWrite.Name != "CancelFileTransferOperation")
            {
                if (workerThread != null && workerThread.IsAlive)
                {
                    StopWorkerThread = true;
                    // Join blocks the caller until the old worker has sent its own Cancel or
                    // Close, so two workers never use the fields at once.
                    workerThread.Join();
                }
                ResetProperties();
            }

            try
            {
                var requestedParams = itemToWrite.Value as Dictionary<string, object>;
                if (requestedParams == null)
                {
                    // Cancel does not wait for the worker; the worker itself sends Cancel to the
                    // device when its loop sees the flag.
                    if (itemToWrite.Name == "CancelFileTransferOperation")
                    {
                        StopWorkerThread = true;
                        int fileExceptValue = 0;
                        GetFileException(ref fileExceptValue);
                        result.Name = itemToWrite.Name;
                        result.StatusCode = (StatusCode)0u;
                        return writeResult;
                    }
                }
                else
                {
                    //Execute Transfer preference command
                    var modbusItemToWrite = ContinuesRegistersWriteHandler.BuildRequestModbusItem(requestedParams, m_DataSource);
                    ModbusItemResult itemResult = null;
                    // Sends the transfer parameters as one register block built from the
                    // dictionary.
                    writeResult = m_DataSource.Write(context, modbusItemToWrite, out itemResult, out diagnosticInfo);
                    result.StatusCode = itemResult.StatusCode;
                    if (!StatusCode.IsGood(writeResult))
                    {
                        //Retry up to 4 times
                        var trialCount = 0;
                        // Each pass waits 5 s, sends Close to end any device session left open,
                        // reads the exception register, then resends the request. trialCount runs
                        // 1 to 4, and the condition trialCount <= 3 stops the loop after the
                        // fourth resend, about 20 s in total.
                        do
                        {
                            trialCount++;
                            Thread.Sleep(5000);
                            ExecuteBlindUnitCommand((ushort) BlindUnitCommand.Close);
                            int fileExceptValue = 0;
                            GetFileException(ref fileExceptValue);
                            writeResult = m_DataSource.Write(context, modbusItemToWrite, out itemResult, out diagnosticInfo);
                            result.StatusCode = itemResult.StatusCode;

                        } while (!StatusCode.IsGood(writeResult) && trialCount <= 3);
                    }
                    if (!StatusCode.IsGood(writeResult))
                    {
                        diagnosticInfo.StatusCode = writeResult.Code;
                        return writeResult;
                    }

                    // Read only after the request write succeeded. A missing key throws
                    // KeyNotFoundException, which the general handler turns into a Bad result with
                    // no worker started.
                    FileSize = Convert.ToUInt32(requestedParams["FileSize"]);
                    var fileName = Convert.ToString(requestedParams["FileName"]);
                    var directoryName = Convert.ToString(requestedParams["DirName"]);
                    LocalFilePath = Convert.ToString(requestedParams["LocalFilePath"]);
                    BlindCommand = Convert.ToUInt16(requestedParams["BlindUnitCommand"]);
                }
                // Only the read status is checked here; the exception code placed in index does
                // not stop the transfer.
                int index = 0;
                //Check device file exception before starting operations
                writeResult = GetFileException(ref index);
                if (!StatusCode.IsGood(writeResult))
                {
                    diagnosticInfo.StatusCode = writeResult.Code;
                    return writeResult;
                }

                if (BlindCommand == (ushort)BlindUnitCommand.ReadFile)
                {
                    workerThread = new Thread(ExecuteFileReadOperation);
                }
                else
                {
                    workerThread = new Thread(ExecuteFileWriteOperation);
                }
                // As a background thread, the worker does not keep the process alive on shutdown.
                workerThread.Priority = ThreadPriority.AboveNormal;
                workerThread.IsBackground = true;
                StopWorkerThread = false;
                OperationStatus = FileTransferStatus.Working;
                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                workerThread.Start();
                writeResult.Code = 0u;
                return writeResult;
            }
            catch (ConfigurationException cex)
            {
                log.Error(cex);
                result.StatusCode = cex.StatusCode;
                diagnosticInfo = cex.DiagnosticInfo;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                result.StatusCode = StatusCode.Bad;
            }
            return writeResult;
        }

        /// <summary>
        /// The write result is discarded, so callers follow each command with GetFileException to
        /// learn the device's state.
        /// </summary>
        private void ExecuteBlindUnitCommand(ushort value)
        {
                ModbusItemValue modbusItemToWrite = new ModbusItemValue(m_DataSource.ModbusConfiguration.GetDataItemDefinition("BlindUnitCommand"), value);

                ModbusItemResult itemResult;
                DiagnosticInfo diagnosticInfo;

                base.m_DataSource.Write(new OperationContext(IOPriority.High), modbusItemToWrite, out itemResult, out diagnosticInfo);

        }

        /// <summary>
        /// Polls the File Content Request block of 123 registers (246 bytes). Each response holds a
        /// 4-byte big-endian running byte index and then up to 242 data bytes, which are appended
        /// to the local file until the index reaches FileSize.
        /// </summary>
        private void ExecuteFileReadOperation()
        {
            ModbusFrame inputfame = new ModbusFrame();
            inputfame.SlaveAddress = (byte) m_DataSource.Address;
            inputfame.FunctionCode = (byte)ModbusFunction.ReadHoldingRegisters;
            inputfame.Address = 6859;   // 6859 - 0x1ACB, File Content Request register
            inputfame.Quantity = 123;
            int exceptionValue = 0;

            FileStream fs;
            try
            {
                // Create replaces any existing local file, so a partly received file is never
                // appended to.
                fs = new FileStream(LocalFilePath, FileMode.Create, FileAccess.Write);
            }
            catch (Exception fx)
            {
                log.Error("File open failed for read operation", fx);
                m_DataSource.SetDatatoCache("FileTransferStatus", FileTransferStatus.FileAccessError);
                // The device session was already opened by the request, so an open failure still
                // sends Close before the worker returns.
                GetFileException(ref exceptionValue);
                //Abort operation
                ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                GetFileException(ref exceptionValue);
                StopWorkerThread = true;
                return;
            }

            var speedWatch = new System.Diagnostics.Stopwatch();
            speedWatch.Start();
            var modbusOperationContext = new OperationContext(IOPriority.High);
            try
            {
                // Counts zero-index responses over the whole transfer; it is not reset when data
                // arrives.
                int emptyReadReCheckCount = 0;
                while (!StopWorkerThread)
                {
                    ModbusFrame outputFrame = null;
                    DiagnosticInfo diagnosticInfo = null;
                    var readResult = base.m_DataSource.Read(modbusOperationContext, inputfame, out outputFrame, out diagnosticInfo);
                    if (!StatusCode.IsGood(readResult))
                    {
                        var communicationStatus = m_DataSource.GetCommunicationStatus();
                        if (communicationStatus == ConnectionStatus.NotConnected)
                        {
                            OperationStatus = FileTransferStatus.DeviceDisconnected;
                        }
                        else
                        {
                            OperationStatus = FileTransferStatus.ProtocolError;
                        }
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        break;
                    }

                    // Big-endian assembly; for example, data bytes 00 00 04 BA give 0x04BA = 1210.
                    uint currentIndex = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        currentIndex <<= 8;
                        currentIndex |= outputFrame.Data[i];
                    }

                    // Index 0 means no chunk is ready yet. The loop re-reads at once with no
                    // delay, and the fifth such response ends the transfer with ProtocolError.
                    if (currentIndex == 0)
                    {
                        emptyReadReCheckCount++;
                        if (emptyReadReCheckCount == 5)
                        {
                            fs.Close();
                            OperationStatus = FileTransferStatus.ProtocolError;
                            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                            break;
                        }
                        continue;
                    }

                    // 1210 bytes is five chunks, so speed is 1210 / elapsed seconds; for example,
                    // 0.5 s gives 2420 bytes/s.
                    if (currentIndex % 1210 == 0)
                    {
                        speedWatch.Stop();
                        m_DataSource.SetDatatoCache("FileTransferSpeed", 1210 / speedWatch.Elapsed.TotalSeconds);
                        m_DataSource.SetDatatoCache("FileTransferedBytes", currentIndex);
                        speedWatch.Restart();
                    }

                    //Check exception register in every file command
                    if (currentIndex % 2420 == 0)
                    {
                        // 2420 bytes is ten chunks, so the device's exception code is sampled
                        // every tenth chunk.
                        readResult = GetFileException(ref exceptionValue);
                    }

                    if (currentIndex >= FileSize)
                    {
                        // Bytes in the final chunk: for FileSize 500 the index reaches 484, then
                        // 500; 500 % 242 = 16 bytes are written. An exact multiple such as 484
                        // gives 242.
                        int lastDataByte = (int)((currentIndex % 242) == 0 ? 242 : (currentIndex % 242));
                        fs.Write(outputFrame.Data, 4, lastDataByte);
                        fs.Close();

                        readResult = GetFileException(ref exceptionValue);
                        ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                        readResult = GetFileException(ref exceptionValue);
                        OperationStatus = FileTransferStatus.TransferCompletedSuccessfuly;
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        break;
                    }
                    // Full chunk: skips the 4 index bytes and writes the 242 data bytes.
                    fs.Write(outputFrame.Data, 4, 242);
                }

                // The flag is set only by a cancel or a new request, so error and completion
                // breaks skip this block and do not send Cancel.
                if (StopWorkerThread)
                {
                    OperationStatus = FileTransferStatus.TransferStopped;
                    ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Cancel);
                    GetFileException(ref exceptionValue);
                    m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // IOException from the local file maps to FileAccessError; any other exception
                // maps to ProtocolError.
                OperationStatus = ex is IOException ? FileTransferStatus.FileAccessError : FileTransferStatus.ProtocolError;
                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
            }
            finally
            {
                // Runs after every exit from the loop, including exceptions, so the device
                // receives Close and the register is read before and after it.
                fs.Close();
                GetFileException(ref exceptionValue);
                ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                GetFileException(ref exceptionValue);
                OperationStatus = FileTransferStatus.TransferCompletedSuccessfuly;
            }
        }

        /// <summary>
        /// Sends the local file with PresetMultipleRegisters to the File Content register in
        /// 242-byte chunks. Each chunk is prefixed by the 4-byte big-endian byte count sent so far,
        /// including that chunk; the loop stops when that count reaches the file length.
        /// </summary>
        private void ExecuteFileWriteOperation()
        {
            ModbusFrame outputFrame = new ModbusFrame();
            outputFrame.SlaveAddress = (byte)m_DataSource.Address;
            outputFrame.FunctionCode = (byte)ModbusFunction.PresetMultipleRegisters;
            outputFrame.Address = 6982;  // 6982 - 0x1B46, File Content  register
            outputFrame.Quantity = 123;
            int exceptionValue = 0;

            FileStream fs;
            try
            {
                fs = new FileStream(LocalFilePath, FileMode.Open, FileAccess.Read);
                // For writes, the request's FileSize is replaced by the local file length.
                FileSize = (uint)fs.Length;
            }
            catch (Exception fx)
            {
                log.Error("File open failed for write operation", fx);
                m_DataSource.SetDatatoCache("FileTransferStatus", FileTransferStatus.FileAccessError);
                GetFileException(ref exceptionValue);
                //Abort operation
                ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                GetFileException(ref exceptionValue);
                StopWorkerThread = true;
                return;
            }            

            var speedWatch = new System.Diagnostics.Stopwatch();
            speedWatch.Start();
            var modbusOperationContext = new OperationContext(IOPriority.High);
            // One retry per chunk. A chunk write that still fails ends the transfer.
            modbusOperationContext.NumberOfRetry = 1;
            uint globalPacketIndex = 0;
            // 246 bytes fill the 123 registers: 4 index bytes plus 242 data bytes.
            var tempBuffer = new Byte[246];
            try
            {
                while (!StopWorkerThread)
                {
                    ModbusFrame temFrame = null;
                    DiagnosticInfo diagnosticInfo = null;

                    // Checked before each chunk so a lost connection ends the loop before the next
                    // file read.
                    var communicationStatus = m_DataSource.GetCommunicationStatus();
                    if (communicationStatus == ConnectionStatus.NotConnected)
                    {
                        OperationStatus = FileTransferStatus.DeviceDisconnected;
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        break;
                    }
                    // Clearing zero-pads a short last chunk, because the frame still sends all 123
                    // registers.
                    System.Array.Clear(tempBuffer, 0, tempBuffer.Length);
                    var readByte = fs.Read(tempBuffer, 4, 242);
                    // For a 500-byte file the indices are 242, 484, then 500 (00 00 01 F4) for a
                    // 16-byte chunk. An empty file sends one chunk with index 0, which then counts
                    // as complete.
                    if (readByte < 242)
                    {
                        globalPacketIndex += (uint)readByte;
                        tempBuffer[0] = (byte)((globalPacketIndex >> 24));
                        tempBuffer[1] = (byte)((globalPacketIndex >> 16) & 0xFF);
                        tempBuffer[2] = (byte)((globalPacketIndex >> 8) & 0xFF);
                        tempBuffer[3] = (byte)((globalPacketIndex & 0xFF));
                        
                    }
                    else
                    {
                        globalPacketIndex += 242;
                        tempBuffer[0] = (byte)((globalPacketIndex >> 24));
                        tempBuffer[1] = (byte)((globalPacketIndex >> 16) & 0xFF);
                        tempBuffer[2] = (byte)((globalPacketIndex >> 8) & 0xFF);
                        tempBuffer[3] = (byte)((globalPacketIndex & 0xFF));
                    }

                    // The frame refers to the same buffer on every pass, which is refilled above
                    // before each write.
                    outputFrame.Data = tempBuffer;
                    modbusOperationContext.NumberOfRetry = 1;
                    var chunkResult = base.m_DataSource.Write(modbusOperationContext, outputFrame, out temFrame, out diagnosticInfo);
                    if (!StatusCode.IsGood(chunkResult))
                    {
                        OperationStatus = m_DataSource.GetCommunicationStatus() == ConnectionStatus.NotConnected ? FileTransferStatus.DeviceDisconnected : FileTransferStatus.ProtocolError;
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        break;
                    }
                    // After the last chunk is accepted, the local file is closed and Close is sent
                    // here, before the progress and completion steps below.
                    if (globalPacketIndex >= FileSize)
                    {
                        fs.Close();
                        GetFileException(ref exceptionValue);
                        ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                        GetFileException(ref exceptionValue);
                    }
                    if (globalPacketIndex % 2420 == 0)
                    {
                        speedWatch.Stop();
                        // Every ten chunks (2420 bytes): speed = 2420 / elapsed seconds.
                        m_DataSource.SetDatatoCache("FileTransferSpeed", 2420 / speedWatch.Elapsed.TotalSeconds);
                        m_DataSource.SetDatatoCache("FileTransferedBytes", globalPacketIndex);
                        speedWatch.Restart();
                    }

                    //Check exception register in every file command
                    if (globalPacketIndex % 2420 == 0)
                    {
                        GetFileException(ref exceptionValue);
                    }

                    // Completion is decided by the running index once every chunk write has
                    // succeeded.
                    if (globalPacketIndex >= FileSize)
                    {
                        OperationStatus = FileTransferStatus.TransferCompletedSuccessfuly;
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        break;
                    }
                }
                // Only a cancel or a new request sets the flag, so Cancel is sent to the device
                // only for a stopped transfer, ahead of the Close in finally.
                if (StopWorkerThread)
                {
                    OperationStatus = FileTransferStatus.TransferStopped;
                    GetFileException(ref exceptionValue);
                    ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Cancel);
                    GetFileException(ref exceptionValue);
                    m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                OperationStatus = ex is IOException ? FileTransferStatus.FileAccessError : FileTransferStatus.ProtocolError;
                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
            }
            finally
            {
                // Runs on every exit path after the file opened, so the device always receives a
                // final Close.
                fs.Close();
                GetFileException(ref exceptionValue);
                ExecuteBlindUnitCommand((ushort)BlindUnitCommand.Close);
                GetFileException(ref exceptionValue);
            }
            // Only the field changes here; the cache keeps the last status the loop published.
            OperationStatus = FileTransferStatus.TransferCompletedSuccessfuly;
        }
    }
}
