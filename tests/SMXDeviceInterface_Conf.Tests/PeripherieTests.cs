using smx_cfg;
using Xunit;

namespace SMXDeviceInterface_Conf.Tests
{
    public class PeripherieTests
    {
        // The range check copies an axis record, changes the copy and writes it back; the copy
        // must not share the encoder arrays with the original.
        [Fact]
        public void Set_copies_axes_and_encoders_without_sharing_them()
        {
            var source = new SMXConfigPeripherie_TYP();
            source.Initialize();
            source.Axis[1].FaktorPos = 7;
            source.Axis[1].Geber[0].Aufloesung = 4096;

            var copy = new SMXConfigPeripherie_TYP();
            copy.Set(ref source);
            copy.Axis[1].Geber[0].Aufloesung = 1;
            source.Axis[1].Clear();

            Assert.Equal(7, copy.Axis[1].FaktorPos);
            Assert.Equal(1, copy.Axis[1].Geber[0].Aufloesung);
            Assert.Equal(0, source.Axis[1].Geber[0].Aufloesung);
            Assert.Equal(AXIS_TYP.GeberCount, source.Axis[1].Geber.Length);
        }
    }
}
