/*
 * Dialog that asks for a new folder name under a given directory and, when accepted, passes the
 * combined path to a new ProLinkFileTransferView. OK first checks the name against device-specific
 * rules. For most device type codes, a combined path longer than 20 characters raises a warning,
 * while codes 76 and 79 use the file-transfer operation's directory check instead. A name matching
 * an existing item, ignoring case, raises an overwrite warning. Typing in the name box strips
 * disallowed path characters and enables OK only for non-blank text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using System.Diagnostics.CodeAnalysis;
using NLog;

using Microsoft.Practices.Composite;
using Unity;

using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkCreateFolderPopupWindow.xaml
    /// </summary>
    public partial class ProLinkCreateFolderPopupWindow : Window
    {
        #region Constructor

        public ProLinkCreateFolderPopupWindow(ClientNDDADevice device, List<SDCardTreeViewItem> items, string Dirpath, FileTransferOperation fileTransferOperation)
        {
            this._Dirpath = Dirpath;
            this._Device = device;
            this._Items = items;
            this._FileTransferOperation = fileTransferOperation;
            // InitializeComponent must run before ApplyLabels, which writes to the named XAML
            // controls.
            this.InitializeComponent();
            this.ApplyLabels();
        }
        #endregion

        public string _Dirpath { get; set; }
        public ClientNDDADevice _Device { get; set; }
        public List<SDCardTreeViewItem> _Items { get; set; }
        public FileTransferOperation _FileTransferOperation { get; set; }
        #region Methods

        private void ApplyLabels()
        {
            // All button and prompt texts come from the device's resource provider, so _Device
            // must not be null when the window is constructed.
            this.btnOk.Content = this._Device.ResourceProvider.GetString("ok");
            this.closeBtn.Content = this._Device.ResourceProvider.GetString("Close");
            this.btnCancel.Content = this._Device.ResourceProvider.GetString("Cancel");
            this.txtCreateFolderText.Text = this._Device.ResourceProvider.GetString("CreateFolderText");
        }

        private void MouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window. DragMove needs the left mouse button to be down.
            this.DragMove();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var filetransfer = new ProLinkFileTransferView(null);
            this.Close();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Once isvalid is true, a warning or check has already handled the name, and the final
            // create step is skipped.
            bool isvalid = false;
            if (this._Device!=null)
            {
               
                // Check for the directory length is 20 or not
                if (((this._Dirpath + "\\" + this.txtNameBox.Text).Length > 20) && (this._Device.Identity.DeviceTypeCode != 76) && (this._Device.Identity.DeviceTypeCode != 79))
                {
                    // For example, a directory "DATA", plus "\" and a 16-character name, gives 21
                    // characters, which is over the limit. Type codes 76 and 79 never take this
                    // branch.
                    isvalid = true;
                    // Code 78 puts "1600E" into the warning text; any other code puts "4700".
                    string devicenametext = (this._Device.Identity.DeviceTypeCode == 78) ? "1600E" : "4700";
                    if (ProlinkMessageBox.Show(string.Format(this._Device.ResourceProvider.GetString("DirPathLengthwarning"),devicenametext),
                                             this._Device.ResourceProvider.GetString("ProLinkIII"),
                                              MessageBoxButtons.YesNo, MessageBoxImage.Warning) != MessageBoxResults.Yes)
                    {
                        // Any answer other than Yes closes the dialog without creating the folder.
                        // Yes returns focus to the name box and leaves the window open for another
                        // name.
                        Close();
                    }
                    else
                    {
                        this.txtNameBox.Focus();
                        var filetransfer = new ProLinkFileTransferView(null);
                        return;
                    }
                }
                else
                {
                    if ((this._Device.Identity.DeviceTypeCode == 76) || (this._Device.Identity.DeviceTypeCode == 79))
                    {
                        string strdirpath = this._Dirpath + "\\" + this.txtNameBox.Text;
                        // A failed directory check closes the dialog without creating the folder.
                        if (!(this._FileTransferOperation.IsDirectoryCheckSuccess(strdirpath, this.txtNameBox.Text)))
                        {
                            isvalid = true;
                            Close();
                        }
                    }
                    if (!isvalid && this._Items.Count > 0)
                    {
                        foreach (var item in _Items)
                        {
                            // The existing name is lowercased but not trimmed, while the typed
                            // name is lowercased and trimmed. On No the dialog closes; on Yes
                            // focus returns to the name box and the loop goes on checking the
                            // remaining items.
                            if (item.FileName.ToLower() == this.txtNameBox.Text.ToLower().Trim())
                            {
                                isvalid = true;
                                // Ask to the user wheather he wants to over writer the file or not 
                                if (ProlinkMessageBox.Show(this._Device.ResourceProvider.GetString("FileNameExistsInDirPathwarning"),
                                                  this._Device.ResourceProvider.GetString("ProLinkIII"), 
                                                  MessageBoxButtons.YesNo, MessageBoxImage.Information) != MessageBoxResults.Yes)
                                {
                                    Close();
                                }
                                else
                                {
                                    this.txtNameBox.Focus();
                                    var filetransfer = new ProLinkFileTransferView(null);
                                }
                            }
                        }
                    }
                }
                if (!isvalid)
                {
                    // Trailing and leading spaces are trimmed from the name before the path is
                    // built.
                    var filetransfer = new ProLinkFileTransferView(this._Dirpath + "\\" + this.txtNameBox.Text.Trim());
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The close button behaves exactly like Cancel.
            this.btnCancel_Click(sender, e);
        }

        private void txtNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string[] arrinvalidchars = new string[9] { @"/", @"\", @"""", ">", "<", "?", "*", ":", "|" };
            foreach (string item in arrinvalidchars)
            {
                if (this.txtNameBox.Text.Contains(item))
                {
                    // Each listed character found removes the last character of the text. Setting
                    // Text raises TextChanged again, so the handler re-runs on the shorter text
                    // until no listed character remains; for example, "abc*" becomes "abc".
                    this.txtNameBox.Text = this.txtNameBox.Text.Substring(0, this.txtNameBox.Text.Length - 1);
                }
            }
            // OK is enabled only when the text is not empty or whitespace-only.
            this.btnOk.IsEnabled = ((!string.IsNullOrEmpty(this.txtNameBox.Text)) && (!string.IsNullOrWhiteSpace(this.txtNameBox.Text)));
            if (this.btnOk.IsEnabled)
            {
                this.txtNameBox.Focus();
            }
        }
        #endregion
    }
}
