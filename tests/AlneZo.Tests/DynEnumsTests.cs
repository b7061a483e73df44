using System.Xml.Linq;
using AlneZo;
using Xunit;

namespace AlneZo.Tests
{
    public class DynEnumsTests
    {
        /// <summary>
        /// Resets both registries so every test starts from the same definitions. Parse appends to
        /// the shared error string, and an empty string afterwards means all three documents were
        /// accepted.
        /// </summary>
        static void Load()
        {
            DynEnums.Reset();
            DynDicts.Reset();
            string error = "";
            DynEnums.Parse(XElement.Parse("<Enums><E Name='Mode'><Off/><On Value='10'/><Auto/></E></Enums>"), null, ref error);
            DynEnums.Parse(XElement.Parse("<Enums><E Name='Mode'><Off>5</Off></E></Enums>"), "dev", ref error);
            // Keys and values in braces are enum references resolved at parse time, so Ack maps 10
            // to 11. Key 3 holds a list of two values, 7 and 8, that are read by index.
            DynDicts.Parse(XElement.Parse("<Dicts><D Name='Ack'><Entry Key='{Mode.On}' Value='{Mode.Auto}'/><Entry Key='3'><Value>7</Value><Value>8</Value></Entry></D></Dicts>"), null, ref error);
            Assert.Equal("", error);
        }

        [Fact]
        public void ParsedEnumLooksUpValuesBothWays()
        {
            Load();
            Assert.Equal(11, DynEnums.ValueOf("Mode", "Auto", null));
            Assert.Equal(10, DynEnums.ValueOf("Mode.On"));
            Assert.Equal("Auto", DynEnums.KeyOf("Mode", 11, null));
            Assert.Equal(DynEnums.NotFound, DynEnums.ValueOf("Mode", "Missing", null));
            Assert.Equal("NULL", DynEnums.KeyOf("Mode", 99, null));
            // A name with more than one dot is expected to give -1.
            Assert.Equal(-1, DynEnums.ValueOf("Mode.On.X"));
        }

        [Fact]
        public void DeviceSetOverridesDefaultAndFallsBack()
        {
            Load();
            Assert.Equal(5, DynEnums.ValueOf("Mode.Off", "dev"));
            Assert.Equal(DynEnums.NotFound, DynEnums.ValueOf("Mode.On", "dev"));
            Assert.Equal(10, DynEnums.ValueOf("Mode.On", "other"));
        }

        [Fact]
        public void DictResolvesEnumReferencesAndIndexes()
        {
            Load();
            Assert.Equal(11, DynDicts.ValueOf(null, "Ack", 10));
            // Index 1 picks the second value, 8. "dev" has no Ack dictionary of its own, so the
            // default one answers.
            Assert.Equal(8, DynDicts.ValueOf("dev", "Ack", 3, 1));
            // An index past the end of the list gives int.MinValue, and so does an unknown key.
            Assert.Equal(int.MinValue, DynDicts.ValueOf(null, "Ack", 3, 2));
            Assert.Equal(int.MinValue, DynDicts.ValueOf(null, "Ack", 4));
        }

        [Fact]
        public void BadDictEntryDropsDictionaryWithError()
        {
            DynEnums.Reset();
            DynDicts.Reset();
            string error = "";
            // The entry has no Key attribute, which must reject the whole dictionary and not only
            // this entry.
            DynDicts.Parse(XElement.Parse("<Dicts><D Name='Bad'><Entry Value='1'/></D></Dicts>"), null, ref error);
            Assert.Contains("key attribute", error);
            Assert.Null(DynDicts.FindDynDict("Bad", null));
        }
    }
}
