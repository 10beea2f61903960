/*
 * Answers reads of Gen5 alarm items by folding each alarm's alert conditions into one boolean. The
 * collection Read first looks up the children of every requested item's AlertConditions element
 * and gathers one ModbusItem per condition. It then reads all of them in a single data-source
 * call. A second pass over the requested items matches each condition to its result by Tag. An
 * alarm reads true unless a condition that was read came back false.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.DA;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Read handler for Gen5 alarm items.
    /// </summary>
    public class Gen5AlarmItemReadHandler : IReadHandler
    {
        #region Private Fields

        /// <summary>
        /// The log.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies both the Modbus configuration that resolves alarm and condition definitions and
        /// the batch Read that fetches the condition values.
        /// </summary>
        private readonly IModbusDataSource m_DataSource;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/sets the name.
        /// </summary>
        public string Name { get; set; }


       #region Constructor Method
        /// <summary>
        /// Initializes a new instance of the ReadHandler class.
        /// </summary>
        /// <param name="dataSource">The <see cref="IModbusDataSource">ModbusDataSource.</see></param>
        public Gen5AlarmItemReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
        #endregion

        #endregion
        #region Public Method
        /// <summary>
        /// This handler does not support the address-based overload; every call throws
        /// NotSupportedException.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs the collection Read on a one-item collection and returns its first result and
        /// diagnostic. These belong to the one item because the first pass of that Read adds
        /// exactly one entry per requested item.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection resultList;
            DiagnosticInfoCollection diagnosticList;
            ItemCollection itemList = new ItemCollection();
            itemList.Add(itemToRead);
            var StatusCode = Read(context, itemList, out resultList, out diagnosticList);
            result = resultList[0];
            diagnosticInfo = diagnosticList[0];
            return StatusCode;
        }

        public StatusCode Read(
            OperationContext context,
            ItemCollection itemsToRead,
            out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ModbusItemCollection modbusItems = new ModbusItemCollection();

            // Holds the condition name added last and carries across requested items, so a name is
            // skipped only when it equals the one just before it. For example, children A, A, B
            // gather A and B, while A, B, A gather all three.
            string relationItemName = "";

            //loop through items and get all the items for each item

            foreach (var item in itemsToRead)
            {
                // Each result starts as BadCode with a Bad diagnostic. It keeps them if the second
                // pass never runs, which happens when no condition was gathered for any item.
                ItemValueResult result = new ItemValueResult(new ItemIdentifier(item.Name), ProLink.Core.StatusCode.BadCode);
                DiagnosticInfo diagnostic = new DiagnosticInfo(ProLink.Core.StatusCode.Bad);

                result.ClientHandle = item.ClientHandle;
                result.ServerHandle = item.ServerHandle;

                try
                {
                    var elem = (m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusGen5AlarmItemDataItemDefinition).GetElement("AlertConditions") as ElementDefinition;
                    // A definition without an AlertConditions element contributes no conditions to
                    // the batch.
                    if (elem != null)
                    {
                        foreach (var alarmName in elem.Children.Select((alertCond) => alertCond.Name).Where((alertName) => relationItemName != alertName))
                        {
                            ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(alarmName));
                            modbusItems.Add(modbusItem);
                            relationItemName = alarmName;
                        }
                    }
                }
                catch (ConfigurationException ce)
                {
                    // A lookup failure is recorded only on this item's result and diagnostic, and
                    // the remaining items are still processed.
                    log.Error(ce);
                    result.StatusCode = ce.StatusCode;
                    diagnostic = ce.DiagnosticInfo;
                }

                values.Add(result);
                diagnosticInfoCollection.Add(diagnostic);
            }

            DiagnosticInfoCollection tempDiagnosticInfo = null;
            ModbusItemValueResultCollection tempValues = null;
            var StatusCode = m_DataSource.Read(context, modbusItems, out tempValues, out tempDiagnosticInfo);

            int j = 0;

            // The inner while advances j through every requested item during the first outer pass,
            // so later passes do nothing. In effect, the outer loop only seeds temp_val and
            // temp_diag from the first condition's result.
            for (int i = 0; i < modbusItems.Count; i++)
            {
                ModbusItem modbusItem = modbusItems[i];
                var temp_diag = tempDiagnosticInfo[i];
                var temp_val = tempValues[i];
                while (j < itemsToRead.Count)
                {
                    try
                    {
                        bool isSumRetAlarmCond = true;
                        var AF_Item = itemsToRead[j];
                        var elem = (m_DataSource.ModbusConfiguration.GetDataItemDefinition(AF_Item.Name) as ModbusGen5AlarmItemDataItemDefinition).GetElement("AlertConditions") as ElementDefinition;
                        if (elem != null)
                        {
                            // Conditions are combined with AND, and the loop stops at the first
                            // one whose value converts to false. For example, A=true, B=false,
                            // C=true stops at B: the alarm reads false and takes B's status. If
                            // all three are true, it reads true with C's status.
                            foreach (var alarmdata in elem.Children.OfType<ElementDefinition>())
                            {
                                ModbusItemValueResult new_val = new ModbusItemValueResult(m_DataSource.ModbusConfiguration.GetDataItemDefinition(alarmdata.Name));
                                // The condition's read result is the one that carries its
                                // definition; a condition that was not read has none.
                                var index = tempValues.FindIndex((read) => read.Tag != null && read.Tag == new_val.Tag);
                                // A condition with no matching batch result is ignored, so an
                                // alarm none of whose conditions were read still reads true.
                                if (index >= 0)
                                {
                                    temp_val = tempValues[index];
                                    temp_diag = tempDiagnosticInfo[index];
                                }
                                if (index >= 0 && !Convert.ToBoolean(tempValues[index].Value))
                                {
                                    isSumRetAlarmCond = false;
                                    break;
                                }
                            }
                            values[j].Timestamp = DateTime.Now;
                            values[j].TimestampSpecified = true;
                            values[j].QualitySpecified = false;
                            // The status and diagnostic are those of the alarm's own condition
                            // that was looked at last.
                            values[j].StatusCode = temp_val.StatusCode;
                        }

                        values[j].Value = isSumRetAlarmCond; ;
                        diagnosticInfoCollection[j] = temp_diag;
                        j++;
                    }
                    catch (ConfigurationException ce)
                    {
                        // A lookup failure here still advances j, so the item keeps the result the
                        // first pass gave it.
                        log.Error(ce);
                        j++;
                    }
                }
            }
            // This is the batch read's overall status; per-item outcomes are carried in values.
            return StatusCode;
        }
        #endregion
    }
}
