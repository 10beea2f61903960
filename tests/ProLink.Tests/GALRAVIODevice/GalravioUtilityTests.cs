using GALRAVIO.Device;
using Xunit;

namespace ProLink.Tests.GALRAVIODevice
{
    /// <summary>
    /// GalravioUtility's temperature and density conversions, by which the gas summary (GasSummaryMediator) takes the
    /// device's temperatures to Fahrenheit and its densities to lb/ft3 and back (API gravity is unit code 104), and the
    /// gas wizard (GasWizardUtility) its standard temperature back to the device's unit (HART code 34 Rankine).
    /// </summary>
    public class GalravioUtilityTests
    {
        [Fact]
        public void Rankine_ConvertsToAndFromFahrenheit()
        {
            Assert.Equal(212, GalravioUtility.ConvertTemp2Fahrenheit(671.69, 34), 2);
            Assert.Equal(671.69, GalravioUtility.ConvertFahrenheit2Temp(212, 34), 2);
        }

        [Fact]
        public void ApiGravity_ConvertsToAndFromPoundsPerCubicFoot()
        {
            double density;
            Assert.True(GalravioUtility.ConvertDensity2LbPerCuFt(10, 104, out density));
            Assert.Equal(62.37, density, 2);
            Assert.Equal(10, GalravioUtility.ConvertLbPerCuFt2Density(density, 104), 2);
        }

        [Fact]
        public void KgPerCubicMetre_ConvertsToSpecificGravity()
        {
            Assert.Equal(1.0, GalravioUtility.ConvertKgPerCuM2Density(999.012, 90), 3);
        }
    }
}
