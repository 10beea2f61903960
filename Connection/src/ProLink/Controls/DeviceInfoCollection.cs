/*
 * Describes devices by name with the firmware versions seen for each, and keeps them in a
 * collection looked up by that name. DeviceInfoCollection uses Name as its key, so adding a second
 * item with a name already present throws an ArgumentException. DeviceInfo also counts two entries
 * with the same Name as equal, and shows its DisplayName as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    public class DeviceInfo
    {
        public DeviceInfo()
        {
            this.Versions = new List<double>();
        }

        public int DeviceTypeCode
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public List<double> Versions
        {
            get;
            set;
        }
        /// <summary>
        /// Equality looks only at Name; DeviceTypeCode, DisplayName and Versions are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            DeviceInfo curDev = obj as DeviceInfo;
            if (curDev == null)
            {
                return false;
            }
            if (this.Name == curDev.Name)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// A version is added only if the list does not already hold an equal double; adding 6.5
        /// twice keeps one entry, and first-seen order is preserved.
        /// </summary>
        internal void AddVersion(double firmareRevision)
        {
            if (!this.Versions.Contains(firmareRevision))
            {
                this.Versions.Add(firmareRevision);
            }
        }

        /// <summary>
        /// Returns null if DisplayName was never set.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }

    public class DeviceInfoCollection : KeyedCollection<string, DeviceInfo>
    {
        protected override string GetKeyForItem(DeviceInfo item)
        {
            return item.Name;
        }
    }	 
}
