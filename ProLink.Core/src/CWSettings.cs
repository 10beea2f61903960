/*
 * Keeps commissioning-wizard progress as strings in the settings file, one property per key, each
 * read through SettingsBase.GetValue with a default and written back with SetValue. Only the
 * launch flag uses the Section given to the constructor. Every task, loop test, trim and sensor
 * status uses a fixed section name, so two instances built with different sections over the same
 * file read and write the same status keys. DeviceSettings.GetCommissioningWizardSettings builds
 * an instance and then calls Initialize. That call must come before any property is touched,
 * because it creates the ini file object.
 */
using System;

namespace ProLink.Core
{
    public class CWSettings : SettingsBase
    {
        /// <summary>
        /// Stores the path and section only; the file reader is not created until Initialize runs,
        /// so a property read straight after construction has no file to read.
        /// </summary>
        public CWSettings(string filePath, string section)
        {
            _Path = filePath;
            Section = section;
        }

        /// <summary>
        /// Stored as the text of bool.ToString, so True or False; Convert.ToBoolean accepts either
        /// in any letter case, but any other stored text makes the getter throw FormatException.
        /// With no key it reads as false.
        /// </summary>
        public bool IsCWDefaultLaunch
        {
            get
            {
                // GetValue already substitutes False for a missing or blank value, so the
                // conversion only ever sees real stored text or that default.
                return Convert.ToBoolean(GetValue(Section, "CWDefaultLaunch", "False"));
            }

            set
            {
                // bool.ToString writes True or False, which the getter converts back without loss.
                SetValue(Section, "CWDefaultLaunch", value.ToString());
            }
        }

        /// <summary>
        /// Task1Status through Task10Status share the TaskStatus section and read NotStarted until
        /// written. The values are free text, and nothing here restricts them to a fixed set of
        /// states.
        /// </summary>
        public string Task1Status
        {
            get
            {
                // A missing key and a key holding only whitespace both read as NotStarted, since
                // GetValue trims before testing for empty.
                return GetValue("TaskStatus", "Task1Status", "NotStarted");
            }

            set
            {
                // The value goes to the file at once through SetValue; there is no change check
                // and no PropertyChanged event for task statuses.
                SetValue("TaskStatus", "Task1Status", value.ToString());
            }
        }

        public string Task2Status
        {
            get
            {
                return GetValue("TaskStatus", "Task2Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task2Status", value.ToString());
            }
        }

        public string Task3Status
        {
            get
            {
                return GetValue("TaskStatus", "Task3Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task3Status", value.ToString());
            }
        }

        public string Task4Status
        {
            get
            {
                return GetValue("TaskStatus", "Task4Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task4Status", value.ToString());
            }
        }

        public string Task5Status
        {
            get
            {
                return GetValue("TaskStatus", "Task5Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task5Status", value.ToString());
            }
        }

        public string Task6Status
        {
            get
            {
                return GetValue("TaskStatus", "Task6Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task6Status", value.ToString());
            }
        }

        public string Task7Status
        {
            get
            {
                return GetValue("TaskStatus", "Task7Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task7Status", value.ToString());
            }
        }

        public string Task8Status
        {
            get
            {
                return GetValue("TaskStatus", "Task8Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task8Status", value.ToString());
            }
        }

        /// <summary>
        /// A separate key beside Task8Status, so the two values are stored and read independently
        /// of each other.
        /// </summary>
        public string Task8Status_Legacy
        {
            get
            {
                return GetValue("TaskStatus", "Task8Status_Legacy", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task8Status_Legacy", value.ToString());
            }
        }

        public string Task9Status
        {
            get
            {
                return GetValue("TaskStatus", "Task9Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task9Status", value.ToString());
            }
        }


        /// <summary>
        /// Likewise kept under its own key, independent of Task9Status.
        /// </summary>
        public string Task9Status_Gen5
        {
            get
            {
                return GetValue("TaskStatus", "Task9Status_Gen5", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task9Status_Gen5", value.ToString());
            }
        }

        public string Task10Status
        {
            get
            {
                return GetValue("TaskStatus", "Task10Status", "NotStarted");
            }
            set
            {
                SetValue("TaskStatus", "Task10Status", value.ToString());
            }
        }

        #region Task 5 - Configure I/O

        /// <summary>
        /// Loop test results live in the Task5LoopTestStatus section and default to NotPerformed
        /// rather than NotStarted. A caller checking for a not-run state has to compare against the
        /// default of the matching section.
        /// </summary>
        public string mAOutput1Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "mAOutput1Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "mAOutput1Status", value.ToString());
            }
        }

        public string mAOutput2Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "mAOutput2Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "mAOutput2Status", value.ToString());
            }
        }

        public string mAOutput3Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "mAOutput3Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "mAOutput3Status", value.ToString());
            }
        }

        /// <summary>
        /// FOStatus and FO2Status are distinct keys; the first carries no numeral in its key name.
        /// </summary>
        public string FOStatus
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "FOStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "FOStatus", value.ToString());
            }
        }


        public string FO2Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "FO2Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "FO2Status", value.ToString());
            }
        }

        /// <summary>
        /// DO1Status to DO3Status and DI1Status, DI2Status use the same section and default as the
        /// other loop test keys.
        /// </summary>
        public string DO1Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "DO1Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "DO1Status", value.ToString());
            }
        }

        public string DO2Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "DO2Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "DO2Status", value.ToString());
            }
        }

        public string DO3Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "DO3Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "DO3Status", value.ToString());
            }
        }

        public string DI1Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "DI1Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "DI1Status", value.ToString());
            }
        }

        public string DI2Status
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "DI2Status", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "DI2Status", value.ToString());
            }
        }

        /// <summary>
        /// FIStatus and MAIStatus complete the keys held in the Task5LoopTestStatus section.
        /// </summary>
        public string FIStatus
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "FIStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "FIStatus", value.ToString());
            }
        }

        public string MAIStatus
        {
            get
            {
                return GetValue("Task5LoopTestStatus", "MAIStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5LoopTestStatus", "MAIStatus", value.ToString());
            }
        }

        #endregion Task 5

        #region TMF/ MultiDrop Widget Trim Statuses

        /// <summary>
        /// Trim results sit in the Task6TrimStatus section, one key per property, each defaulting
        /// to NotPerformed.
        /// </summary>
        public string TrimmA1Status
        {
            get
            {
                return GetValue("Task6TrimStatus", "TrimmA1Status", "NotPerformed");
            }
            set
            {
                SetValue("Task6TrimStatus", "TrimmA1Status", value.ToString());
            }
        }

        public string TrimmA2Status
        {
            get
            {
                return GetValue("Task6TrimStatus", "TrimmA2Status", "NotPerformed");
            }
            set
            {
                SetValue("Task6TrimStatus", "TrimmA2Status", value.ToString());
            }
        }

        public string TrimmA3Status
        {
            get
            {
                return GetValue("Task6TrimStatus", "TrimmA3Status", "NotPerformed");
            }
            set
            {
                SetValue("Task6TrimStatus", "TrimmA3Status", value.ToString());
            }
        }


        /// <summary>
        /// The property name carries no task number, but the value lives in the Task4LoopTestStatus
        /// section under the Task4PulseOutputStatus key. Renaming either string leaves any value
        /// already saved unread.
        /// </summary>
        public string PulseOutputStatus
        {
            get
            {
                return GetValue("Task4LoopTestStatus", "Task4PulseOutputStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task4LoopTestStatus", "Task4PulseOutputStatus", value.ToString());
            }
        }

        /// <summary>
        /// Stored under the key Task4mAOutputStatus, not under the property name.
        /// </summary>
        public string AnalogOutputStatus
        {
            get
            {
                return GetValue("Task4LoopTestStatus", "Task4mAOutputStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task4LoopTestStatus", "Task4mAOutputStatus", value.ToString());
            }
        }


        /// <summary>
        /// This and the next two properties each use a section whose name equals its single key, so
        /// each status sits alone in its own section.
        /// </summary>
        public string Task5AnalogTrimStatus
        {
            get
            {
                return GetValue("Task5AnalogTrimStatus", "Task5AnalogTrimStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5AnalogTrimStatus", "Task5AnalogTrimStatus", value.ToString());
            }
        }

        public string Task5PulseTrimStatus
        {
            get
            {
                return GetValue("Task5PulseTrimStatus", "Task5PulseTrimStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5PulseTrimStatus", "Task5PulseTrimStatus", value.ToString());
            }
        }

        public string Task5_4maAnalogTrimStatus
        {
            get
            {
                // The Task5_4ma prefix keeps this key apart from Task5AnalogTrimStatus, so the two
                // trim results never overwrite each other.
                return GetValue("Task5_4maAnalogTrimStatus", "Task5_4maAnalogTrimStatus", "NotPerformed");
            }
            set
            {
                SetValue("Task5_4maAnalogTrimStatus", "Task5_4maAnalogTrimStatus", value.ToString());
            }
        }

        #endregion TMF Widget Perform Analog 1 Loop Test and Trim Statues

        /// <summary>
        /// Only IsCWDefaultLaunch reads this. The constructor sets it, and assigning it later moves
        /// that one flag to another section.
        /// </summary>
        public string Section { get; set; }

        #region ECP History Statues

        /// <summary>
        /// History for the first sensor: six task keys in ECPSensor1Status, each defaulting to
        /// NotStarted.
        /// </summary>
        public string ECPSensor1Task1Status
        {
            get
            {
                // A sensor whose history was never written reports NotStarted for every task,
                // since each getter falls back to the default.
                return GetValue("ECPSensor1Status", "ECPSensor1Task1Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task1Status", value.ToString());
            }
        }

        public string ECPSensor1Task2Status
        {
            get
            {
                return GetValue("ECPSensor1Status", "ECPSensor1Task2Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task2Status", value.ToString());
            }
        }

        public string ECPSensor1Task3Status
        {
            get
            {
                return GetValue("ECPSensor1Status", "ECPSensor1Task3Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task3Status", value.ToString());
            }
        }

        public string ECPSensor1Task4Status
        {
            get
            {
                return GetValue("ECPSensor1Status", "ECPSensor1Task4Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task4Status", value.ToString());
            }
        }

        public string ECPSensor1Task5Status
        {
            get
            {
                return GetValue("ECPSensor1Status", "ECPSensor1Task5Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task5Status", value.ToString());
            }
        }

        public string ECPSensor1Task6Status
        {
            get
            {
                return GetValue("ECPSensor1Status", "ECPSensor1Task6Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor1Status", "ECPSensor1Task6Status", value.ToString());
            }
        }

        /// <summary>
        /// Same six-key layout for the second sensor in the ECPSensor2Status section; the sensor
        /// prefix in each key keeps them apart from the first sensor's keys.
        /// </summary>
        public string ECPSensor2Task1Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task1Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task1Status", value.ToString());
            }
        }

        public string ECPSensor2Task2Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task2Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task2Status", value.ToString());
            }
        }

        public string ECPSensor2Task3Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task3Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task3Status", value.ToString());
            }
        }

        public string ECPSensor2Task4Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task4Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task4Status", value.ToString());
            }
        }

        public string ECPSensor2Task5Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task5Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task5Status", value.ToString());
            }
        }

        public string ECPSensor2Task6Status
        {
            get
            {
                return GetValue("ECPSensor2Status", "ECPSensor2Task6Status", "NotStarted");
            }
            set
            {
                SetValue("ECPSensor2Status", "ECPSensor2Task6Status", value.ToString());
            }
        }

        #endregion ECP History Statues    
    }
}
