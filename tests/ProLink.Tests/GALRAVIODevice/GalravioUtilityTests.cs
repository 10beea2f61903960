using GALRAVIO.Device;
using Xunit;

namespace ProLink.Tests.GALRAVIODevice
{
    /// <summary>
    /// GalravioUtility's temperature conversions, by which the gas summary (GasSummaryMediator) takes the device's
    /// temperatures to Fahrenheit and the gas wizard (GasWizardUtility) its standard temperature back to the device's
    /// unit (HART code 34 Rankine).
    /// </summary>
    public class GalravioUtilityTests
    {
        [Fact]
        public void Rankine_ConvertsToAndFromFahrenheit()
        {
            Assert.Equal(212, GalravioUtility.ConvertTemp2Fahrenheit(671.69, 34), 2);
            Assert.Equal(671.69, GalravioUtility.ConvertFahrenheit2Temp(212, 34), 2);
        }
    }
}
