/*
 * Simulates items that are cells of a shared four-dimensional matrix. Every definition naming the
 * same MultiIndexDependentItem uses one object[,,,] held in the data source's MultiIndexDic. Its
 * four coordinates come from the Index1 to Index4 properties, either fixed or read live from other
 * items. Initialize creates the matrix on first use and stores the configured value; Read and
 * Write recompute the coordinates on every call and access the selected cell. Errors are logged
 * and become a return of 0 or false instead of propagating.
 */
using System;
using NLog;
using NLog.Config;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation 
{
    public class MultiIndexSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Index0 to Index3 hold the resolved values of properties Index1 to Index4 respectively.
        /// </summary>
        private int Index0, Index1, Index2, Index3;

        /// <summary>
        /// Used only when the base class supplies no _SimulationDataSource, in which case its
        /// MultiIndexDic belongs to this instance alone.
        /// </summary>
        private SimulationDataSource _simulateSource = new SimulationDataSource();
        public MultiIndexSimulator()
        {

        }

        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                if (_SimulationDataSource != null)
                {
                    _simulateSource = _SimulationDataSource;
                }
                if (_DataItemDefinition == null) return;

                Index0 = this.GetPropertyIndex("Index1");
                Index1 = this.GetPropertyIndex("Index2");
                Index2 = this.GetPropertyIndex("Index3");
                Index3 = this.GetPropertyIndex("Index4");

                if (!string.IsNullOrWhiteSpace(Definition.SimulationData) && !String.IsNullOrWhiteSpace(Definition.MultiIndexDependentItem))
                {
                    if (!_simulateSource.MultiIndexDic.ContainsKey(Definition.MultiIndexDependentItem))
                    {
                        // MatrixDimension holds four comma-separated maximum indices, each made
                        // inclusive by adding 1, so "5,6,0,0" creates a 6 x 7 x 1 x 1 array; only
                        // the first definition to initialize for a dependent item creates it, and
                        // its dimensions then apply to all the others.
                        String[] dimensions = Definition.MatrixDimension.Split(',');
                        _simulateSource.MultiIndexDic.Add(Definition.MultiIndexDependentItem,
                            new object[Convert.ToInt16(dimensions[0]) + 1, Convert.ToInt16(dimensions[1]) + 1, Convert.ToInt16(dimensions[2]) + 1, Convert.ToInt16(dimensions[3]) + 1]);
                    }
                    
                    object[,,,] values = _simulateSource.MultiIndexDic[Definition.MultiIndexDependentItem];
                    values[Index0, Index1, Index2, Index3] = Definition.SimulationData;

                    // Also sets fourth-index cells 1 to 5 of the current row to 107. This needs a
                    // fourth dimension of at least 6; a smaller one throws
                    // IndexOutOfRangeException, which is logged after the configured value above
                    // has already been stored.
                    if (Definition.Name == "CurveNConcUnitsCode") {
                        values[Index0, Index1, Index2, 1] = 107;
                        values[Index0, Index1, Index2, 2] = 107;
                        values[Index0, Index1, Index2, 3] = 107;
                        values[Index0, Index1, Index2, 4] = 107;
                        values[Index0, Index1, Index2, 5] = 107;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("exception captured in MultiIndexSimulator: Initialize():: " + ex.Message);
            }
        }

        public object Read()
        {
            try
            {
                // Coordinates are recomputed on each call because properties with Index -1 follow
                // the current values of other items.
                Index0 = this.GetPropertyIndex("Index1"); 
                Index1 = this.GetPropertyIndex("Index2"); 
                Index2 = this.GetPropertyIndex("Index3"); 
                Index3 = this.GetPropertyIndex("Index4"); 

                object[,,,] values = null;
                if (_SimulationDataSource != null)
                {
                    values = _SimulationDataSource.MultiIndexDic[Definition.MultiIndexDependentItem];
                }
                else
                {
                    values = _simulateSource.MultiIndexDic[Definition.MultiIndexDependentItem];
                }

                // These names always read NaN, whatever their cell holds.
                if (Definition.Name == "CurveTemperature1Concentration6" ||
                   Definition.Name == "CurveTemperature2Concentration6" ||
                   Definition.Name == "CurveTemperature3Concentration6" ||
                   Definition.Name == "CurveTemperature4Concentration6" ||
                   Definition.Name == "CurveTemperature5Concentration6" ||
                   Definition.Name == "CurveTemperature6Concentration6" ||
                   Definition.Name == "CurveConcentrationIndex6Value")
                {
                    return double.NaN;
                }
                else if (values[Index0, Index1, Index2, Index3] != null)
                {
                    return values[Index0, Index1, Index2, Index3];
                }
                else
                {
                    // An empty cell is filled with the first enumeration value, which the read
                    // returns.
                    PropertyDefinition pDefinition = this._DataItemDefinition.GetElement("Enum") as PropertyDefinition;
                    // With an Enum property, the first item of that enumeration is stored into the
                    // cell and returned, so later reads find it; if the enumeration is missing,
                    // the read falls through to 0 without trying the name defaults below.
                    if (pDefinition != null && pDefinition.Value != null)
                    {
                        EnumerationDefinition enumDef = this.DataSource.DeviceConfiguration.GetSection("enumerationSection").GetElement(pDefinition.Value) as EnumerationDefinition;

                        if (enumDef != null)
                        {
                            EnumItemDefinition enumItemDef = enumDef.Children[0] as EnumItemDefinition;
                            values[Index0, Index1, Index2, Index3] = enumItemDef.Value;
                            return values[Index0, Index1, Index2, Index3];
                        }
                    }
                    else if (Definition.Name == "CurveNConcUnits_Str8")
                    {
                        return "NONE";
                    }
                    else if (Definition.Name == "CurveNConcUnitsCode")
                    {
                        return 107;
                    }
                    else if (Definition.Name == "MaxCurveFitOrder")
                    {
                        return 3;
                    }
                    else if (Definition.Name == "CurveNSlopeTrim")
                    {
                        return 1;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("exception captured in MultiIndexSimulator: Read():: " + ex.Message);
            }
            // Reached for empty cells with no default, and after any logged exception such as a
            // dependent item missing from MultiIndexDic or a coordinate outside the matrix.
            return 0;

        }

        /// <summary>
        /// Stores the value in the selected cell as given, without conversion; a missing matrix or
        /// an out-of-range coordinate is logged and returns false.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                Index0 = this.GetPropertyIndex("Index1");
                Index1 = this.GetPropertyIndex("Index2");
                Index2 = this.GetPropertyIndex("Index3");
                Index3 = this.GetPropertyIndex("Index4");

                object[,,,] values = null;
                if (_SimulationDataSource != null)
                {
                    values = _SimulationDataSource.MultiIndexDic[Definition.MultiIndexDependentItem];
                }
                else
                {
                    values = _simulateSource.MultiIndexDic[Definition.MultiIndexDependentItem];
                }
                values[Index0, Index1, Index2, Index3] = value;
                return true;
            }
            catch (Exception ex)
            {
                log.Error("exception captured in MultiIndexSimulator: Write():: " + ex.Message);
            }return false;
        }

        /// <summary>
        /// A missing property gives 0, and a non-negative Index is used as is. Index -1 means Value
        /// names an item whose current value becomes the coordinate, so an item holding 3 gives 3
        /// and an item with no value gives 0.
        /// </summary>
        private int GetPropertyIndex(string name)
        {
            int value = 0;
            PropertyDefinition definition = this._DataItemDefinition.GetElement(name) as PropertyDefinition;
            if (definition != null)
            {
                if (definition.Index == -1)
                {
                    ItemValueResult retValue = null;
                    DiagnosticInfo result = null;
                    if (_SimulationDataSource != null)
                    {
                        _SimulationDataSource.Read(new OperationContext(), new Item(definition.Value), out retValue, out result);
                    }
                    else if (DataSource != null)
                    {
                        DataSource.Read(new OperationContext(), new Item(definition.Value), out retValue, out result);
                    }
                    if (retValue != null && retValue.Value != null)
                    {
                        // Convert.ToInt16 throws OverflowException outside the Int16 range, and
                        // that exception reaches the caller's catch.
                        value = Convert.ToInt16(retValue.Value);
                    }
                }
                else
                {
                    value = definition.Index;
                }
            }
            return value;
        }

        public void OnDataChanged(string itemName, object value)
        {
            log.Info("MultiIndexSimulator :: OnDataChanged : This function is not implemented");
        }

        public object GetValue()
        {
            return this.Read();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }

    }

}
