using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// CalculatePMValueOperation stages the units PMCalculationHelper derives from an API 2540 CTL table code: the
    /// density unit (HART codes 104 degrees API, 90 SGU, 92 kg/m3), the temperature unit (33 °F, 32 °C) and the
    /// APIChapterATables item.
    /// </summary>
    public class PMCalculationHelperTests
    {
        [Theory]
        [InlineData(17, 104, 33, 1)]  // crude oil, degrees API at 60 °F
        [InlineData(51, 90, 33, 4)]   // jet A1 / JP-5, SG at 60 °F
        [InlineData(82, 92, 32, 2)]   // refined products, kg/m3 at a user reference temperature
        public void CtlCode_GivesTheDensityAndTemperatureUnitsAndTheTable(int ctlCode, int densityUnit, int temperatureUnit, int table)
        {
            var helper = new PMCalculationHelper(null);

            Assert.Equal(densityUnit, helper.DeriveDensityUnitCode(ctlCode));
            Assert.Equal(temperatureUnit, helper.DeriveTempUnitCode(ctlCode));
            Assert.Equal(table, helper.SetAPITabelEnumItem(ctlCode));
        }
    }
}
