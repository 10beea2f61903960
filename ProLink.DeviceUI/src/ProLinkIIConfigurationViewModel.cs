/*
 * Supplies the ProLink II parts of ConfigurationImportViewModel: the accepted extensions, the
 * warning resource key and ReadItems, which turns the file's text into item name and value pairs.
 * ReadItems returns null after telling the user when the file has no lines.
 */
namespace ProLink.DeviceUI
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using ProLink.MessageBox;

    /// <summary>
    /// Imports a ProLink II configuration file (*.MODBUS, *.HART) into the device: after the header line,
    /// each line "[prefix_Name][Value]" gives the value of item Name (the first of repeated names counts),
    /// as ProLinkIIDataUploadOperation reads it.
    /// </summary>
    public class ProLinkIIConfigurationViewModel : ConfigurationImportViewModel
    {
        public ProLinkIIConfigurationViewModel(ProLinkIIConfigurationView view)
            : base(view, view.OperationProgress, view.lstErrorList)
        {
        }

        protected override string FileTypeWarning
        {
            get { return "ProLinkIIDataUpload_WarningMeassage"; }
        }

        protected override bool IsFileTypeAccepted(string extension)
        {
            return extension.Contains(".MODBUS") || extension.Contains(".HART");
        }

        protected override List<KeyValuePair<string, string>> ReadItems(StreamReader reader)
        {
            var items = new List<KeyValuePair<string, string>>();
            var names = new HashSet<string>();
            // The first line is a header and is discarded; a file with no lines at all shows
            // NoData and returns null rather than an empty list.
            if (reader.ReadLine() == null)
            {
                AskUser("NoData", MessageBoxButtons.OK, MessageBoxImage.Information);
                return null;
            }

            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Lines without "][", such as blank lines, are skipped.
                if (!line.Contains("]["))
                {
                    continue;
                }

                string[] parts = line.Split('[');
                string name = parts[1].Split(']')[0];
                // For "[ABC_Density][1.5]" this gives name "Density" and value "1.5"; with no
                // underscore, IndexOf returns -1, so the whole name is kept.
                name = name.Substring(name.IndexOf('_') + 1);
                string value = parts[2].Split(']')[0];
                // HashSet.Add returns false for a name already seen, so later repeats are dropped.
                if (names.Add(name))
                {
                    items.Add(new KeyValuePair<string, string>(name, value));
                }
            }

            return items;
        }
    }
}
