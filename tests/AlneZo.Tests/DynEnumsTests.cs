using System.Xml.Linq;
using AlneZo;
using Xunit;

namespace AlneZo.Tests
{
    public class DynEnumsTests
    {
        [Fact]
        public void ParsedEnumLooksUpValues()
        {
            DynEnums.Reset();
            string error = "";
            DynEnums.Parse(XElement.Parse("<Enums><E Name='Mode'><Off/><On Value='10'/><Auto/></E></Enums>"), null, ref error);
            Assert.Equal(11, DynEnums.ValueOf("Mode", "Auto", null));
            Assert.Equal(DynEnums.NotFound, DynEnums.ValueOf("Mode", "Missing", null));
        }
    }
}
