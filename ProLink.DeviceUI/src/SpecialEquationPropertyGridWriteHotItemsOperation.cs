/*
 * In simulation or offline mode, computes the special equation output locally before the inherited
 * property grid write. One of three formulas is used, chosen by the Quartic, Type1 and Type2 flags
 * in that order. Each combines programmable constants with values reached through pointer
 * controls. The result is stored as a float in SpecialEquationOutput and marked hot. With no hot
 * items, nothing is computed or written and the method returns true.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.MessageBox;
using ProLink.Core.Client;
namespace ProLink.DeviceUI
{
    public class SpecialEquationPropertyGridWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        public SpecialEquationPropertyGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        { }

        /// <summary>
        /// Missing items and null values read as 0, so an unset constant drops its term.
        /// </summary>
        private double GetControlValueAsDouble(string name)
        {
            DataItem item = _DeviceWidget.GetItem(name);
            double controlValue = 0;
            if (item != null && item.Value != null)
            {
                controlValue = Convert.ToDouble(item.Value);
            }

            return controlValue;
        }

        /// <summary>
        /// Follows the pointer control to the item its child definition names and reads that value.
        /// A missing control, a control of another type or no child definition gives 0.
        /// </summary>
        private double GetPVAssignmentControlChildValue(string name)
        {
            PVAssignmentControl dashboardcontrol = _DeviceWidget.GetControl(name) as PVAssignmentControl;
            if (dashboardcontrol != null && dashboardcontrol.ChildControlDefinition != null)
            {
                return this.GetControlValueAsDouble(dashboardcontrol.ChildControlDefinition.Name);
            }

            return 0;
        }

        public override bool Execute()
        {
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    double Out_SpcEqn = 0;
                    DataItem quart = _DeviceWidget.GetItem("Quartic");
                    DataItem type1 = _DeviceWidget.GetItem("Type1");
                    DataItem type2 = _DeviceWidget.GetItem("Type2");
                    try
                    {
                        // Quartic: with x = DEN_UserBaseDensityA / DEN_ProgAirWaterDensity, output
                        // = A + B*x + C*x^2 + E*x^3 + F*x^4. Example: A 1, B 2, others 0 and x 0.5
                        // give 2. A zero air-water density makes x infinite or NaN instead of
                        // throwing.
                        if (quart != null && quart.Value != null && quart.Value.ToString() == "True")
                        {
                            double ai = this.GetControlValueAsDouble("DEN_ProgrammableConstA");
                            double Incol5 = this.GetControlValueAsDouble("DEN_UserBaseDensityA") / this.GetControlValueAsDouble("DEN_ProgAirWaterDensity");
                            double QuadTerm = this.GetControlValueAsDouble("DEN_ProgrammableConstB") * Incol5 + this.GetControlValueAsDouble("DEN_ProgrammableConstC") * Math.Pow(Incol5, 2) + this.GetControlValueAsDouble("DEN_ProgrammableConstE") * Math.Pow(Incol5, 3) + this.GetControlValueAsDouble("DEN_ProgrammableConstF") * Math.Pow(Incol5, 4);
                            Out_SpcEqn = ai + QuadTerm;
                        }
                        else if (type1 != null && type1.Value != null && type1.Value.ToString() == "True")
                        {
                            // Type1: output = A + B * l / m, where l = pa * (pb + C * pc) and m =
                            // pd * (pe + E * sqrt(pf)). The values pa to pf are read through the
                            // pointer controls.
                            double i = this.GetControlValueAsDouble("DEN_ProgrammableConstA");
                            double j = this.GetControlValueAsDouble("DEN_ProgrammableConstB");
                            double k = this.GetPVAssignmentControlChildValue("DEN_PointerfForSpcEquation");
                            double l = this.GetPVAssignmentControlChildValue("DEN_PointeraForSpcEquation") * (this.GetPVAssignmentControlChildValue("DEN_PointerbForSpcEquation") + this.GetControlValueAsDouble("DEN_ProgrammableConstC") * this.GetPVAssignmentControlChildValue("DEN_PointercForSpcEquation"));
                            double m = this.GetPVAssignmentControlChildValue("DEN_PointerdForSpcEquation") * (this.GetPVAssignmentControlChildValue("DEN_PointereForSpcEquation") + this.GetControlValueAsDouble("DEN_ProgrammableConstE") * Math.Sqrt(k));
                            Out_SpcEqn = i + j * ((l)/(m));
                        }
                        else if (type2 != null && type2.Value != null && type2.Value.ToString() == "True")
                        {
                            // Type2: output = exp(A + B * pa + C * pa^2).
                            double a = this.GetControlValueAsDouble("DEN_ProgrammableConstA");
                            double b = this.GetPVAssignmentControlChildValue("DEN_PointeraForSpcEquation");
                            double BterM = this.GetControlValueAsDouble("DEN_ProgrammableConstB") * b;
                            double CterM = this.GetControlValueAsDouble("DEN_ProgrammableConstC") * Math.Pow(b, 2);
                            Out_SpcEqn = Math.Exp(a + BterM + CterM);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("CalibrationOperations.cs :: SpecialEquationPropertyGridWriteHotItemsOperation : Execute() " + ex);
                    }
                    _DeviceWidget.GetItem("SpecialEquationOutput").SetValue(Convert.ToSingle(Out_SpcEqn));
                    _DeviceWidget.SetHotItem("SpecialEquationOutput");
                }

                return base.Execute();
            }
            else
            {
                return true;
            }
        }
    }
}
