/*
 * Compares the data items listed in a fixed offline base XML file with the items in the device
 * configuration's "uploadDownloadSection". Each base item that the section lacks but the device
 * still defines is recorded in "MissingItems.ini" under the application path. LoadBasexml fills a
 * name-to-XML map from the base file, and GetItemCollection with the recursive AddItem builds the
 * device's item set. Execute calls them in that order before comparing, and always returns true.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace ProLink.DeviceUI
{
    public class FindMissingItemsOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly XmlDocument Basexmldocument = new XmlDocument();
        private XPathNavigator Basenavigator;
        private XPathNodeIterator Baseiterator;
        /// <summary>
        /// Maps each ItemValue "name" attribute to that element's full outer XML; this field is
        /// never cleared, so repeated Execute calls keep earlier entries.
        /// </summary>
        private readonly Dictionary<string, string> _BasecollectionID = new Dictionary<string, string>();
        private ItemCollection _ItemCollection;
        /// <summary>
        /// The INI path is built once, when the operation is constructed.
        /// </summary>
        private readonly IniFile file = new IniFile(ProLinkPath.ApplicationPath + @"\" + @"MissingItems.ini");
        public FindMissingItemsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        public override bool Execute()
        {
            string filepath = ProLinkPath.GetAbsoultePath(@"Devices/001f/DeviceLib/Offline/OfflineBase.xml");
            // The boolean from LoadBasexml is not used: a missing or unreadable file leaves the
            // map as it was, which is empty on a first run, so nothing is written.
            LoadBasexml(filepath);
            GetItemCollection();
            foreach (string IDStr in _BasecollectionID.Keys)
            {
                if (!_ItemCollection.Contains(IDStr))
                {
                    // Names the device has no definition for are skipped. Each written entry goes
                    // under section "MissingItems", keyed by the item name, with the base
                    // element's XML as its value.
                    if (null != Device.GetDataItemDefinition(IDStr))
                        file.WriteValue("MissingItems", IDStr, _BasecollectionID[IDStr]);
                }
            }
            return true;
        }
        private bool LoadBasexml(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                // With no resolver, loading does not fetch external DTDs or entities referenced by
                // the file.
                Basexmldocument.XmlResolver = null;
                Basexmldocument.Load(path);
                Basenavigator = Basexmldocument.CreateNavigator();
                XPathExpression xpathExpression = Basenavigator.Compile("/configuration/dataValueSection/ItemValue");
                Baseiterator = Basenavigator.Select(xpathExpression);
                while (Baseiterator.MoveNext())
                {
                    string Id = Baseiterator.Current.GetAttribute("name", "");
                    // When a name appears more than once in the base file, the first element's XML
                    // is kept.
                    if (!_BasecollectionID.ContainsKey(Id))
                    {
                        _BasecollectionID.Add(Id, Baseiterator.Current.OuterXml);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error("Exception captured in FindMissingItemsOperation::  LoadBasexml(): " + e.Message);
                return false;
            }

        }
        private void GetItemCollection()
        {
            // The collection is recreated on each call; if the section is missing it stays empty,
            // so every base item the device defines is reported as missing.
            _ItemCollection = new ItemCollection();
            try
            {

                Section section = Device.Context.Device.NDDADeviceConfiguration.GetSection("uploadDownloadSection");
                if (null == section)
                {
                    return;
                }
                foreach (ElementDefinition ed in section.Children)
                {
                    AddItem(ed);
                }
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }

        }
        public void AddItem(ElementDefinition elementDefinition)
        {
            try
            {
                foreach (ElementDefinition child in elementDefinition.Children)
                {
                    // Groups are walked recursively to any depth, and only children typed
                    // "UpDownItem" add their Name, once each; other types are ignored.
                    if (child.TypeOf == "UpDownGroup")
                    {
                        AddItem(child);
                    }
                    if (child.TypeOf == "UpDownItem")
                    {
                        if (!_ItemCollection.Contains(child.Name))
                        {
                            _ItemCollection.Add(new Item(child.Name));
                        }
                    }
                }
            }
            catch (Exception expection)
            {
                // An exception ends the walk at this level only: items already added stay, and a
                // caller one level up carries on with its next child.
                log.Error("Exception Captured", expection);
            }
        }
    }
}
