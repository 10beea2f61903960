/*
 * Moves files between a local folder and a device's SD card over Modbus on a background thread. A
 * Write with a dictionary value resets the shared fields, keeps the dictionary in dicValues and
 * starts ExecuteFileReadOperation when its BlindUnitCommand entry is 2, otherwise
 * ExecuteFileWriteOperation. Each worker sends a header request per file and checks the device's
 * file exception register through GetFileException. It then moves data in 123-register frames,
 * each a 4-byte big-endian running byte count and up to 242 data bytes, and ends with a Close
 * command. Progress and status reach callers only through the data source cache, and a Write named
 * CancelMultipleFileTransferOperation sets StopWorkerThread, which the workers poll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ProLink.DA.Modbus
{
    public class MultipleFileReadFromDeviceHandler : WriteHandlerBase, IWriteHandler
    {
        /// <summary>
        /// Hides the base class logger so that entries from this class carry this class's name.
        /// </summary>
        private static new readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Command codes written to the device's BlindUnitCommand register. Requests carry them as
        /// int and ExecuteBlindUnitCommand carries them as ushort. Write compares the request value
        /// with the literal 2, the value of ReadFile.
        /// </summary>
        public enum BlindUnitCommand : int
        {
            Undefined = 0,
            DirectoryInformation = 1,
            ReadFile = 2,
            WriteFile = 3,
            DeleteFile = 4,
            RemoveDirectory = 5,
            FormatSDcard = 6,
            Cancel = 0x8001,
            Close = 0x8002
        }

        /// <summary>
        /// Codes the device reports in its file exception register. GetFileException keeps polling
        /// while the code is ERR_BlindUIProcessingCmd or ERR_ResendRequest. The workers store the
        /// codes but do not branch on them.
        /// </summary>
        public enum FileException
        {
            ERR_NoError = 0,
            ERR_FileOpenError = 12,
            ERR_FilenameTooLong = 13,
            ERR_FileWriteError = 14,
            ERR_FileCloseError = 15,
            ERR_EOF = 16,
            ERR_ReadError = 17,
            ERR_DeleteError = 18,
            ERR_PathNotFound = 19,
            ERR_FileError = 20,
            ERR_BlindUIProcessingCmd = 21,
            ERR_NoFreeSpaceOnSD = 22,
            ERR_InvalidDataByteNum = 23,
            ERR_ResendRequest = 24
        }

        /// <summary>
        /// Set on the caller's thread by a cancel request and by the workers on fatal errors. The
        /// data loops check it before each frame. The final status becomes OperationCanceled when
        /// it is set and no failure was recorded.
        /// </summary>
        private bool StopWorkerThread;
        /// <summary>
        /// Command taken from the request dictionary; only the value 2 selects the read worker, and
        /// a reset sets it to 0.
        /// </summary>
        private ushort BlindCommand;
        private string SystemFilePath;
        private string SCCardFilePath;
        /// <summary>
        /// Outcome of the current run. Write sets Initiated, and failures and cancels overwrite it.
        /// The last step of each worker turns a value that is still Initiated into
        /// OperationCompleted or OperationCanceled.
        /// </summary>
        private ProLink.Core.FileTransferStatus OperationStatus;
        /// <summary>
        /// Looked up once at construction; GetFileException builds its read item from this
        /// definition on every call.
        /// </summary>
        private readonly ModbusDataItemDefinition FileExceptionRegisterDefinition;

        /// <summary>
        /// Thread of the most recent transfer; nothing in this class refers to it again after
        /// Start.
        /// </summary>
        private Thread workerThread;
        /// <summary>
        /// Request dictionary of the running transfer. The write worker clears and refills it for
        /// each file's header, so that worker reads its request keys before its file loop.
        /// </summary>
        private Dictionary<string, object> dicValues;

        public MultipleFileReadFromDeviceHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            this.SystemFilePath = string.Empty;
            this.SCCardFilePath = string.Empty;
            this.FileExceptionRegisterDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("FileExceptionRegister");
        }

        /// <summary>
        /// Reads the device's file exception register at high priority and caches a good value as
        /// FileTransferExceptionCode. While the device answers ERR_ResendRequest (24) or
        /// ERR_BlindUIProcessingCmd (21), it waits 500 ms and reads again through recursion, so the
        /// call blocks until another code appears. The returned status is that of the first read
        /// only, and the ref value ends as the last value read.
        /// </summary>
        private Core.StatusCode GetFileException(ref int exeptionValue)
        {
            // Each recursive call starts from 0, so a read that is not good ends the retry chain
            // with 0 in the ref value.
            exeptionValue = 0;
            ModbusItem item = new ModbusItem(this.FileExceptionRegisterDefinition);
            ModbusItemValueResult itemValueResult = null;
            Core.DiagnosticInfo diagnosticInfo = null;

            Core.OperationContext context = new Core.OperationContext(Core.IOPriority.High);
            Core.StatusCode statusCode = m_DataSource.Read(context, item, out itemValueResult, out diagnosticInfo);

            if (Core.StatusCode.IsGood(itemValueResult.StatusCode))
            {
                exeptionValue = Convert.ToInt32(itemValueResult.Value);
                this.m_DataSource.SetDatatoCache("FileTransferExceptionCode", exeptionValue);
            }
            if ((int)FileException.ERR_ResendRequest == exeptionValue || (int)FileException.ERR_BlindUIProcessingCmd == exeptionValue)
            {

                Thread.Sleep(500);
                GetFileException(ref exeptionValue);
            }
            return statusCode;
        }

        /// <summary>
        /// Clears the per-transfer fields, the stop flag among them, and publishes zero speed and
        /// zero transferred bytes so that the cache starts the new run from nothing.
        /// </summary>
        private void ResetProperties()
        {
            this.StopWorkerThread = false;
            this.BlindCommand = 0;
            this.SystemFilePath = string.Empty;
            this.SCCardFilePath = string.Empty;
            this.OperationStatus = Core.FileTransferStatus.None;
            int speed = 0;
            this.m_DataSource.SetDatatoCache("FileTransferSpeed", speed);
            this.m_DataSource.SetDatatoCache("FileTransferedBytes", 0);

        }

        /// <summary>
        /// The overload that takes an address is not supported; transfers go through the overload
        /// below.
        /// </summary>
        public new Core.StatusCode Write(Core.OperationContext context, Core.ItemValue itemToWrite, out Core.ItemResult result, out Core.DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Either cancels the running transfer or starts a new one, and returns without waiting for
        /// the worker thread. A failure changes only result.StatusCode and diagnosticInfo, not the
        /// status this method returns.
        /// </summary>
        public new Core.StatusCode Write(Core.OperationContext context, Core.ItemValue itemToWrite, out Core.ItemResult result, out Core.DiagnosticInfo diagnosticInfo)
        {
            Core.StatusCode statusCode1 = Core.StatusCode.Good;
            result = new Core.ItemResult();
            diagnosticInfo = new Core.DiagnosticInfo();
            try
            {
                Dictionary<string, object> values = itemToWrite.Value as Dictionary<string, object>;
                if (null == values)
                {
                    // A cancel arrives as a write whose value is not a dictionary, so it leaves
                    // dicValues and the worker's other fields as they are.
                    if ("CancelMultipleFileTransferOperation" == itemToWrite.Name)
                    {
                        int exceptionValue = 0;
                        // The exception register is read first, which refreshes the cached
                        // exception code and may block while the device reports 21 or 24. Only
                        // then is the flag set, and the worker stops at its next check.
                        this.GetFileException(ref exceptionValue);
                        this.StopWorkerThread = true;
                        result.Name = itemToWrite.Name;
                        result.StatusCode = Core.StatusCode.Good;
                        return statusCode1;
                    }
                }
                // The reset also clears StopWorkerThread, so it runs only after a cancel request
                // has been ruled out.
                ResetProperties();
                this.dicValues = values;
                if (null != this.dicValues)
                {
                    // A missing BlindUnitCommand entry, or a value outside the ushort range,
                    // throws here, and the general catch turns it into a Bad result before any
                    // thread starts.
                    this.BlindCommand = Convert.ToUInt16(this.dicValues["BlindUnitCommand"]);
                }
                // Only ReadFile (2) selects the read worker; every other value, WriteFile (3)
                // included, runs the write worker.
                if (2 == this.BlindCommand)
                    this.workerThread = new Thread(ExecuteFileReadOperation);
                else
                    this.workerThread = new Thread(this.ExecuteFileWriteOperation);

                this.workerThread.Priority = ThreadPriority.AboveNormal;
                // A background thread does not keep the process alive, so a transfer still running
                // ends when the application exits.
                this.workerThread.IsBackground = true;
                this.StopWorkerThread = false;
                // Initiated is cached before the thread starts, so observers see it before any
                // status the worker writes.
                this.OperationStatus = Core.FileTransferStatus.Initiated;
                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                this.workerThread.Start();
                statusCode1.Code = 0;
            }
            catch (ConfigurationException ex)
            {
                log.Error(ex);
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            catch (System.Exception ex)
            {
                log.Error(ex);
                result.StatusCode = Core.StatusCode.Bad;
            }
            return statusCode1;
        }

        /// <summary>
        /// Writes one command code to the BlindUnitCommand register at high priority. Its status
        /// and result are discarded, and callers read the exception register around each call.
        /// </summary>
        private void ExecuteBlindUnitCommand(ushort value)
        {
            ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("BlindUnitCommand");
            ModbusItemValue item = new ModbusItemValue(definition, value);
            Core.OperationContext context = new Core.OperationContext(Core.IOPriority.High);
            ModbusItemResult itemResult;
            Core.DiagnosticInfo diagnosticInfo;
            this.m_DataSource.Write(context, item, out itemResult, out diagnosticInfo);
        }

        /// <summary>
        /// Copies SD card files to local files. DicLstSDCardsItems maps folder keys to file names
        /// and byte sizes. In each folder the first non-blank name is transferred, because the
        /// break after its transfer leaves that folder's file loop. A data failure ends only the
        /// current folder, while a cancel also stops the folder loop at its next check. When
        /// DeleteAfterTransfer is true, the completed files are deleted afterwards.
        /// </summary>
        private void ExecuteFileReadOperation()
        {
            Core.StatusCode statusCode = Core.StatusCode.Good;
            int exceptionValueInternal = 0, exceptionValueExternal = 0;
            uint sumOfAllFilesCalc = 0;
            Dictionary<string, Dictionary<string, uint>> dicLstSDCardsItems = dicValues["DicLstSDCardsItems"] as Dictionary<string, Dictionary<string, uint>>;
            int i = 0;
            this.m_DataSource.SetDatatoCache("TotalFileSize", dicValues["TotalFileSize"]);

            this.SystemFilePath = Convert.ToString(dicValues["SystemFilePath"]);
            this.SCCardFilePath = Convert.ToString(dicValues["SCCardFilePath"]);
            bool deleteAfterTransfer = Convert.ToBoolean(dicValues["DeleteAfterTransfer"]);
            // Device directory sent as DirName and recorded for deletion. It starts as
            // SCCardFilePath and is replaced for folder keys that have more than one segment.
            string deleteDirectoryName = SCCardFilePath;
            // Sum of the final counts of the completed files; each file's running count is added
            // to it for FileTransferedBytes.
            uint TransferedButes = 0;
            List<KeyValuePair<string, string>> copiedFiles = new List<KeyValuePair<string, string>>();
            foreach (string FolderName in dicLstSDCardsItems.Keys)
            {
                string[] tmpSystemFilePath = FolderName.Split('\\');
                if (this.StopWorkerThread)
                    break;
                i++;
                Dictionary<string, uint> dicFos = dicLstSDCardsItems[FolderName];
                foreach (string fileName in dicFos.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(fileName))
                    {
                        if (this.StopWorkerThread)
                            break;
                        sumOfAllFilesCalc = dicFos[fileName];
                        FileStream fs;
                        string strPath = this.SystemFilePath;
                        if (tmpSystemFilePath.Count() != 1)
                        {
                            deleteDirectoryName = FolderName.Replace("\\" + fileName, "");
                            foreach (string fldNameWithSubFolder in tmpSystemFilePath)
                            {
                                if (fldNameWithSubFolder == "a:")
                                {
                                    continue;
                                }
                                if (fldNameWithSubFolder == fileName)
                                {
                                    strPath = strPath + "\\" + fileName;
                                    break;
                                }
                                if (!strPath.EndsWith("\\"))
                                    strPath += "\\";
                                strPath += fldNameWithSubFolder;
                                if (!Directory.Exists(strPath))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(strPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A folder that cannot be created is only logged; creating
                                        // the file inside it below then fails and takes the
                                        // open-failure path.
                                        log.Error(ex);
                                    }

                                }

                            }
                        }
                        else
                        {
                            // A key with a single segment puts the file directly under
                            // SystemFilePath, and DirName keeps the value it already had.
                            strPath = this.SystemFilePath + "\\" + fileName;
                        }
                        System.Threading.Thread.Sleep(50);

                        // The header holds the size, the name, the directory with a trailing
                        // backslash and the ReadFile command, and BuildRequestModbusItem packs it
                        // into registers.
                        Dictionary<string, object> requestValues = new Dictionary<string, object>();
                        requestValues["FileSize"] = sumOfAllFilesCalc;
                        requestValues["FileName"] = fileName;
                        requestValues["DirName"] = deleteDirectoryName + "\\";

                        requestValues["BlindUnitCommand"] = (int)MultipleFileReadFromDeviceHandler.BlindUnitCommand.ReadFile;
                        ModbusItemValue requestItemValue = ContinuesRegistersWriteHandler.BuildRequestModbusItem(requestValues, m_DataSource);
                        ModbusItemResult requestItemResponse = null;

                        Core.ItemResult itemResultInternal = new Core.ItemResult();
                        Core.DiagnosticInfo requestItemDiagnosticInfo;
                        statusCode = m_DataSource.Write(new Core.OperationContext(Core.IOPriority.High), requestItemValue, out requestItemResponse, out requestItemDiagnosticInfo);
                        itemResultInternal.StatusCode = requestItemResponse.StatusCode;
                        // The header write gets one retry. A second failure caches
                        // DeviceCommunicationLost and ends the worker at once, which skips
                        // deletion and the final status step.
                        if (!Core.StatusCode.IsGood(statusCode))
                        {
                            statusCode = m_DataSource.Write(new Core.OperationContext(Core.IOPriority.High), requestItemValue, out requestItemResponse, out requestItemDiagnosticInfo);
                            itemResultInternal.StatusCode = requestItemResponse.StatusCode;
                            if (!Core.StatusCode.IsGood(statusCode))
                            {
                                requestItemDiagnosticInfo.StatusCode = statusCode.Code;
                                this.StopWorkerThread = true;
                                this.OperationStatus = Core.FileTransferStatus.DeviceCommunicationLost;
                                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);

                                return;
                            }
                        }
                        exceptionValueInternal = 0;
                        // The exception register is read after the header; a read that is not good
                        // ends the worker without any further status update.
                        statusCode = GetFileException(ref exceptionValueInternal);
                        if (!Core.StatusCode.IsGood(statusCode))
                        {
                            requestItemDiagnosticInfo.StatusCode = statusCode.Code;
                            return;
                        }

                        try
                        {
                            // FileMode.Create replaces any existing local file with the same name.
                            fs = new FileStream(strPath, FileMode.Create, FileAccess.Write);
                        }
                        catch (System.Exception ex)
                        {
                            log.Error("File open failed for read operation", ex);
                            // Only the cache receives FailedToWriteDataToLocalFile. The device is
                            // sent Close, the stop flag is set and the worker returns, which skips
                            // the remaining folders and the deletion step.
                            this.m_DataSource.SetDatatoCache("FileTransferStatus", Core.FileTransferStatus.FailedToWriteDataToLocalFile);
                            this.GetFileException(ref exceptionValueExternal);
                            this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                            this.GetFileException(ref exceptionValueExternal);
                            this.StopWorkerThread = true;

                            return;
                        }
                        Stopwatch stopwatch = new Stopwatch();
                        stopwatch.Start();
                        // Each read asks for 0x007B = 123 registers, which is 246 bytes: a 4-byte
                        // count followed by 242 file bytes, the layout the loop below depends on.
                        ModbusFrame message = new ModbusFrame();
                        message.SlaveAddress = (byte)m_DataSource.Address;
                        message.FunctionCode = (byte)ModbusFunction.ReadInputRegisters;
                        message.Address = 0x1ACB;
                        message.Quantity = 0x007B;

                        // Data frames use low priority, while header, register and command
                        // requests use high priority.
                        var context = new Core.OperationContext(Core.IOPriority.Low);

                        try
                        {
                            while (!this.StopWorkerThread)
                            {

                                ModbusFrame response = null;
                                Core.DiagnosticInfo diagnosticInfo = null;
                                statusCode = m_DataSource.Read(context, message, out response, out diagnosticInfo);
                                if (!Core.StatusCode.IsGood(statusCode))
                                {
                                    // The connection state chooses between DeviceCommunicationLost
                                    // and ReadOperationFailed. The break then leads to the folder
                                    // break and the finally block, so the next folder is still
                                    // attempted and the failure status is kept for the final step.
                                    if (m_DataSource.GetCommunicationStatus() == Core.ConnectionStatus.NotConnected)
                                        this.OperationStatus = Core.FileTransferStatus.DeviceCommunicationLost;
                                    else
                                        this.OperationStatus = Core.FileTransferStatus.ReadOperationFailed;

                                    m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                                    fs.Close();
                                    this.GetFileException(ref exceptionValueExternal);
                                    this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                                    this.GetFileException(ref exceptionValueExternal);
                                    break;
                                }

                                // Big-endian running count held in the first four bytes: bytes 00
                                // 00 04 BA give 1210. It counts every byte of this file up to and
                                // including this frame.
                                uint BufferCount = 0;
                                for (int tmpCount = 0; tmpCount < 4; tmpCount++)
                                {
                                    BufferCount <<= 8;
                                    BufferCount |= response.Data[tmpCount];
                                }

                                m_DataSource.SetDatatoCache("CurrentFileTransferName", fileName);
                                // An exact multiple of 1210, which is every fifth full frame,
                                // updates speed as 1210 bytes divided by the seconds since the
                                // last update, together with the total across files. A short last
                                // frame usually misses this update.
                                if (0 == BufferCount % 1210)
                                {
                                    stopwatch.Stop();
                                    m_DataSource.SetDatatoCache("FileTransferSpeed", 1210 / stopwatch.Elapsed.TotalSeconds);
                                    m_DataSource.SetDatatoCache("FileTransferedBytes", TransferedButes + BufferCount);
                                    stopwatch.Restart();
                                }
                                // Every 2420 bytes, which is ten full frames, the exception
                                // register is read, and the read waits out codes 21 and 24.
                                if (0 == BufferCount % 2420)
                                {
                                    this.GetFileException(ref exceptionValueExternal);
                                }
                                if (BufferCount >= sumOfAllFilesCalc)
                                {
                                    // Worked example: a 500-byte file yields counts 242, 484 and
                                    // 500. The last frame gives 500 % 242 = 16, so 16 bytes are
                                    // written, for 242 + 242 + 16 = 500. A count that is an exact
                                    // multiple of 242 writes a full frame.
                                    int length = (int)(BufferCount % 242 == 0 ? 242 : BufferCount % 242);
                                    fs.Write(response.Data, 4, length);
                                    TransferedButes += BufferCount;
                                    fs.Close();
                                    copiedFiles.Add(new KeyValuePair<string, string>(fileName, deleteDirectoryName));
                                    this.GetFileException(ref exceptionValueExternal);
                                    this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                                    this.GetFileException(ref exceptionValueExternal);
                                    break;
                                }
                                fs.Write(response.Data, 4, 242);
                            }
                            // A cancel sends the device the Cancel command, in addition to the
                            // Close that the finally block sends.
                            if (this.StopWorkerThread)
                            {
                                this.OperationStatus = Core.FileTransferStatus.OperationCanceled;
                                this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Cancel);
                                this.GetFileException(ref exceptionValueExternal);
                                m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                            }
                            // Leaves this folder's file loop whether the file completed, failed or
                            // was cancelled.
                            break;
                        }
                        catch (System.Exception ex)
                        {
                            log.Error(ex);
                            // The status is set but not cached here; the final step publishes it.
                            this.OperationStatus = Core.FileTransferStatus.ReadOperationFailed;
                            break;
                        }
                        finally
                        {
                            // Runs on every exit from the data loop, so Close can reach the device
                            // again after the Close sent inside the loop; closing a FileStream
                            // that is already closed has no effect.
                            fs.Close();
                            this.GetFileException(ref exceptionValueExternal);
                            this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                            this.GetFileException(ref exceptionValueExternal);
                        }
                    }
                }
            }
            // Deletion runs only for files that were copied completely, each with the device
            // directory it was read from.
            if (deleteAfterTransfer)
            {
                foreach (KeyValuePair<string, string> copiedFile in copiedFiles)
                {
                    // The delete request goes through the data source's named item
                    // WriteFileBytesHeader, with a dictionary value and default priority. Its
                    // DirName has no trailing backslash, unlike the header's.
                    Core.ItemValue itemValue = new Core.ItemValue("WriteFileBytesHeader");
                    Dictionary<string, object> value = new Dictionary<string, object>();
                    value["FileName"] = copiedFile.Key;
                    value["DirName"] = copiedFile.Value;
                    value["BlindUnitCommand"] = (int)MultipleFileReadFromDeviceHandler.BlindUnitCommand.DeleteFile;
                    itemValue.Value = value;
                    Core.ItemResult itemResult = null;
                    Core.DiagnosticInfo diagnosticInfo = null;
                    m_DataSource.Write(new Core.OperationContext(), itemValue, out itemResult, out diagnosticInfo);
                    this.GetFileException(ref exceptionValueExternal);
                    this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                    this.GetFileException(ref exceptionValueExternal);
                }
            }
            // Completed is reported only when no failure or cancel was recorded earlier in this
            // method.
            if (Core.FileTransferStatus.Initiated == this.OperationStatus)
                this.OperationStatus = this.StopWorkerThread ? Core.FileTransferStatus.OperationCanceled : Core.FileTransferStatus.OperationCompleted;
            // Published at the end of every run that gets this far, whether it completed, failed
            // or was cancelled.
            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
        }

        /// <summary>
        /// Sends each listed local file to the SD card; a file in a folder below SystemFilePath whose
        /// path contains web is placed under C: on the device at the same path relative to SystemFilePath.
        /// </summary>
        private void ExecuteFileWriteOperation()
        {
            // Data frames write 0x007B = 123 registers (246 bytes), with the running count in
            // bytes 0-3 and file bytes from offset 4.
            ModbusFrame message = new ModbusFrame();
            message.SlaveAddress = (byte)m_DataSource.Address;
            message.FunctionCode = (byte)ModbusFunction.PresetMultipleRegisters;
            message.Address = 0x1B46;
            message.Quantity = 0x007B;
            // Every request key is read before the file loop, because the loop clears dicValues to
            // reuse it for each header.
            this.m_DataSource.SetDatatoCache("TotalFileSize", dicValues["TotalFileSize"]);
            Core.StatusCode statusCode;
            int exceptionValueBefore = 0, exceptionValueAfter = 0;
            uint TransferedBytes = 0;
            Core.ItemResult itemResultInternal = new Core.ItemResult();
            this.SystemFilePath = Convert.ToString(dicValues["SystemFilePath"]);
            Core.DiagnosticInfo requestItemDiagnosticInfo;
            // Unchanged copies of the request paths, used to restore the shared fields for files
            // outside the web branch.
            string tmpSystemFilePath = this.SystemFilePath;
            this.SCCardFilePath = Convert.ToString(dicValues["SCCardFilePath"]);
            string tmpSCCardFilePath = this.SCCardFilePath;
            // Each FileInfo gives its Length and Name to that file's header, and its FullName is
            // opened for reading.
            List<FileInfo> lstFilesInformation = dicValues["FileListToTransfer"] as List<FileInfo>;
            uint sumOfAllFilesCalc = 0;
            foreach (FileInfo file in lstFilesInformation)
            {
                dicValues.Clear();
                Thread.Sleep(50);

                dicValues["FileSize"] = file.Length;
                dicValues["FileName"] = file.Name;
                // Remapping happens only for devices whose type code is Enhanced; for any other
                // device, every file uses the request's SCCardFilePath.
                if (m_DataSource.Identity.DeviceTypeCode == (byte)Core.DeviceFamilyCode.Enhanced)
                {

                    if (file.DirectoryName.Contains("web") && file.DirectoryName.Length > tmpSystemFilePath.Length)
                    {
                        this.SystemFilePath = file.DirectoryName;
                        int systemFilePath = tmpSystemFilePath.Length;
                        // Example: SystemFilePath is D:\Site and a file sits in D:\Site\web\img.
                        // The part after the root and its separator is web\img, and Path.Combine
                        // turns it into C:\web\img.
                        string replaceSCPath = SystemFilePath.Substring(systemFilePath + 1, SystemFilePath.Length - systemFilePath - 1);
                        string changesuch = Path.Combine("C:\\", replaceSCPath);

                        this.SCCardFilePath = changesuch;
                    }
                    else 
                    {
                        this.SCCardFilePath = tmpSCCardFilePath;
                        this.SystemFilePath = tmpSystemFilePath;
                    }
                }
                dicValues["DirName"] = SCCardFilePath + "\\";
                dicValues["BlindUnitCommand"] = (int)MultipleFileReadFromDeviceHandler.BlindUnitCommand.WriteFile;
                ModbusItemValue requestItemValue = ContinuesRegistersWriteHandler.BuildRequestModbusItem(dicValues, m_DataSource);
                ModbusItemResult requestItemResponse = null;

                // The header write gets one retry, and a second failure caches
                // DeviceCommunicationLost and ends the worker.
                statusCode = m_DataSource.Write(new Core.OperationContext(Core.IOPriority.High), requestItemValue, out requestItemResponse, out requestItemDiagnosticInfo);
                itemResultInternal.StatusCode = requestItemResponse.StatusCode;
                if (!Core.StatusCode.IsGood(statusCode))
                {
                    statusCode = m_DataSource.Write(new Core.OperationContext(Core.IOPriority.High), requestItemValue, out requestItemResponse, out requestItemDiagnosticInfo);
                    itemResultInternal.StatusCode = requestItemResponse.StatusCode;
                    if (!Core.StatusCode.IsGood(statusCode))
                    {
                        requestItemDiagnosticInfo.StatusCode = statusCode.Code;
                        this.StopWorkerThread = true;
                        this.OperationStatus = Core.FileTransferStatus.DeviceCommunicationLost;
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                        return;
                    }
                }
                exceptionValueBefore = 0;
                // A bad read of the exception register here also caches DeviceCommunicationLost
                // before the worker returns.
                statusCode = GetFileException(ref exceptionValueBefore);
                if (!Core.StatusCode.IsGood(statusCode))
                {
                    requestItemDiagnosticInfo.StatusCode = statusCode.Code;
                    this.StopWorkerThread = true;
                    this.OperationStatus = Core.FileTransferStatus.DeviceCommunicationLost;
                    m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                    return;
                }

                FileStream fs;
                try
                {
                    fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
                    // The local file's current length, not the header's FileSize, decides when the
                    // last frame has been sent.
                    sumOfAllFilesCalc = (uint)fs.Length;
                }
                catch (System.Exception ex)
                {
                    log.Error("File open failed for write operation", ex);
                    // The stop flag set here makes every later file send its header but no data
                    // and end in the cancel branch, so the final status becomes OperationCanceled.
                    this.m_DataSource.SetDatatoCache("FileTransferStatus", Core.FileTransferStatus.FailedToWriteDataToLocalFile);
                    this.GetFileException(ref exceptionValueBefore);
                    this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                    this.GetFileException(ref exceptionValueBefore);
                    this.StopWorkerThread = true;
                    continue;

                }
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                var context = new Core.OperationContext(Core.IOPriority.High);
                uint BufferSize = 0;
                // One frame buffer is reused for every block. It is cleared on each pass, so a
                // short last block is padded with zeros.
                byte[] buffer = new byte[246];
                try
                {
                    while (!this.StopWorkerThread)
                    {
                        ModbusFrame response = null;
                        Core.DiagnosticInfo diagnosticInfo = null;
                        Array.Clear(buffer, 0, buffer.Length);
                        // A lost connection ends only this file. The file loop goes on to the next
                        // header, and the lost status is kept because the final step replaces only
                        // Initiated.
                        if (m_DataSource.GetCommunicationStatus() == Core.ConnectionStatus.NotConnected)
                        {
                            this.OperationStatus = Core.FileTransferStatus.DeviceCommunicationLost;
                            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                            fs.Close();
                            break;
                        }
                        // Fills the buffer from byte 4 onward. count falls below 242 only on the
                        // last block, and a zero-length file gives 0 on the first pass but still
                        // sends one frame with count 0.
                        int count = fs.Read(buffer, 4, 242);
                        if (count < 242)
                        {
                            // Worked example: a 500-byte file sends counts 242 (00 00 00 F2), 484
                            // (00 00 01 E4) and 500 (00 00 01 F4). The last frame carries 16 file
                            // bytes and 226 zero bytes.
                            BufferSize += (uint)count;
                            buffer[0] = (byte)(BufferSize >> 24);
                            buffer[1] = (byte)((BufferSize >> 16) & 0xFF);
                            buffer[2] = (byte)((BufferSize >> 8) & 0xFF);
                            buffer[3] = (byte)(BufferSize & 0xFF);
                        }
                        else
                        {
                            BufferSize += 242;
                            buffer[0] = (byte)(BufferSize >> 24);
                            buffer[1] = (byte)((BufferSize >> 16) & 0xFF);
                            buffer[2] = (byte)((BufferSize >> 8) & 0xFF);
                            buffer[3] = (byte)(BufferSize & 0xFF);
                        }
                        message.Data = buffer;
                        statusCode = m_DataSource.Write(context, message, out response, out diagnosticInfo);
                        if (!Core.StatusCode.IsGood(statusCode))
                        {
                            // The same block is read and sent again on the next pass.
                            fs.Seek(-count, SeekOrigin.Current);
                            // Subtracting count restores the total, so the resent frame carries
                            // the same count. The resend repeats for as long as the connection
                            // holds and no cancel arrives.
                            BufferSize -= (uint)count;
                            continue;
                        }
                        if (Core.StatusCode.IsGood(statusCode))
                        {
                            m_DataSource.SetDatatoCache("CurrentFileTransferName", file.Name);
                            // The last block closes the file and sends Close here; the check
                            // further down repeats both steps and leaves the loop.
                            if (BufferSize >= sumOfAllFilesCalc)
                            {
                                fs.Close();
                                statusCode = GetFileException(ref exceptionValueBefore);
                                this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                                statusCode = GetFileException(ref exceptionValueAfter);
                            }
                            // Speed and transferred bytes update only when the total is an exact
                            // multiple of 2420, which is ten full blocks. Speed is 2420 bytes
                            // divided by the seconds since the last update.
                            if (0 == BufferSize % 2420)
                            {
                                stopwatch.Stop();
                                m_DataSource.SetDatatoCache("FileTransferSpeed", 2420 / stopwatch.Elapsed.TotalSeconds);
                                m_DataSource.SetDatatoCache("FileTransferedBytes", TransferedBytes + BufferSize);
                                stopwatch.Restart();
                            }
                            if (0 == BufferSize % 2420)
                            {
                                statusCode = GetFileException(ref exceptionValueBefore);
                            }
                        }
                        if (BufferSize >= sumOfAllFilesCalc)
                        {
                            // Publishes the status as it stands, normally still Initiated, and
                            // adds this file's total to the count used for FileTransferedBytes.
                            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                            TransferedBytes += BufferSize;
                            fs.Close();
                            statusCode = GetFileException(ref exceptionValueAfter);
                            this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                            statusCode = GetFileException(ref exceptionValueBefore);
                            break;

                        }
                    }
                    // Reached when the loop ends by a cancel, or when the stop flag was set by an
                    // earlier open failure. The device receives Cancel here and then Close from
                    // the finally block.
                    if (this.StopWorkerThread)
                    {
                        this.OperationStatus = Core.FileTransferStatus.OperationCanceled;
                        statusCode = GetFileException(ref exceptionValueBefore);
                        this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Cancel);
                        statusCode = GetFileException(ref exceptionValueAfter);
                        m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions are only logged, and the status is left as it was.
                    log.Error(ex);
                }
                finally
                {
                    // Runs for every file that was opened, so Close can be sent again after the
                    // ones sent inside the loop.
                    fs.Close();
                    statusCode = GetFileException(ref exceptionValueBefore);
                    this.ExecuteBlindUnitCommand((ushort)MultipleFileReadFromDeviceHandler.BlindUnitCommand.Close);
                    statusCode = GetFileException(ref exceptionValueAfter);
                }
            }
            // Completed is reported only when no failure or cancel was recorded inside the loop.
            if (Core.FileTransferStatus.Initiated == this.OperationStatus)
                this.OperationStatus = this.StopWorkerThread ? Core.FileTransferStatus.OperationCanceled : Core.FileTransferStatus.OperationCompleted;
            m_DataSource.SetDatatoCache("FileTransferStatus", OperationStatus);
        }
    }
}
