namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;
    using ProLink.MessageBox;

    /// <summary>
    /// Imports a ProLink I configuration file (*.CFG) into the device, as ProLinkIDataUploadOperation reads
    /// it: the first two lines give the device type and hardware revision ("name=value"); a file of another
    /// device type is imported only if the user agrees. Each further line "name=value" whose name the
    /// ConfigrationTransferSection of ProLinkIUploadDataItem.xml maps to a data item gives that item's
    /// value (the first of repeated items counts).
    /// </summary>
    public class ProLinkIConfigurationViewModel : ConfigurationImportViewModel
    {
        private readonly ProLinkIConfigurationView _View;

        public ProLinkIConfigurationViewModel(ProLinkIConfigurationView view)
            : base(view, view.OperationProgress, view.lstErrorList)
        {
            _View = view;
        }

        protected override string FileTypeWarning
        {
            get { return "ProLinkIDataUpload_WarningMeassage"; }
        }

        protected override bool IsFileTypeAccepted(string extension)
        {
            return extension.Contains(".CFG");
        }

        /// <summary>
        /// The screen's path box is read-only and not bound: it shows the chosen file here.
        /// </summary>
        protected override void OnFilePathChanged(string filePath)
        {
            _View.txtFilePath.Text = filePath;
        }

        protected override List<KeyValuePair<string, string>> ReadItems(StreamReader reader)
        {
            string deviceTypeLine = reader.ReadLine();
            string hardwareLine = reader.ReadLine();
            if (deviceTypeLine == null || hardwareLine == null)
            {
                AskUser("NoData", MessageBoxButtons.OK, MessageBoxImage.Hand);
                return null;
            }

            int deviceType = Convert.ToInt32(deviceTypeLine.Split('=')[1]);
            if (Device.Identity.DeviceTypeCode != deviceType
                && AskUser("MisMatchFile", MessageBoxButtons.YesNo, MessageBoxImage.Question) != MessageBoxResults.Yes)
            {
                return null;
            }

            var configuration = new Configuration();
            configuration.Load(ProLinkPath.GetAbsoultePath("ProLinkIUploadDataItem.xml"));
            Section section = configuration.GetSection("ConfigrationTransferSection");

            var items = new List<KeyValuePair<string, string>>();
            var names = new HashSet<string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split('=');
                var element = section?.GetElement(parts[0]) as ConfigrationItemDefinition;
                if (parts.Length > 1 && element != null && !string.IsNullOrEmpty(element.DataItemName) && names.Add(element.DataItemName))
                {
                    items.Add(new KeyValuePair<string, string>(element.DataItemName, parts[1]));
                }
            }

            return items;
        }
    }
}
