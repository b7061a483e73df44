using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

/// <summary>
/// Calls the plug-in the way the host does: loaded from Configuration.dll by file, the method
/// found by name, its "Variables" companion run first, then the inputs and the culture filled and
/// Error cleared.
/// </summary>
public class PluginTests
{
    static readonly Assembly Plugin = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(typeof(PluginTests).Assembly.Location), "Configuration.dll"));

    /// <summary>
    /// An axis with incremental encoders (configuration id 1) and a cycle time of 8 ms.
    /// </summary>
    static object AxisValue(string key)
    {
        if (key.EndsWith("IDP_CycleTime")) return 0.008;
        if (key.EndsWith("IDP_ExtendedMesslaenge")) return false;
        if (key.EndsWith("IDP_Encoder_Type")) return "Encoder";
        if (key.EndsWith("_Unit") && !key.EndsWith("IDP_Cfg_Unit")) return "IDS_mm";
        if (key.EndsWith("IDP_Cfg_AxisCfgId")) return 1;
        if (key.EndsWith("IDP_Cfg_SectionLength")) return 500;
        if (key.EndsWith("IDP_Cfg_MaximalSpeed")) return 3000;
        if (key.EndsWith("IDP_Cfg_FactorPos") || key.EndsWith("IDP_Cfg_FactorSpeed")) return 1;
        if (key.EndsWith("IDP_Cfg_Resolution")) return 1024;
        if (key.EndsWith("IDP_AUFL_MAX")) return 2000000;
        return 0;
    }

    static Dictionary<string, object> Call(string typeFunction, Dictionary<string, object> values, bool variables = true)
    {
        int dot = typeFunction.LastIndexOf('.');
        Type type = Plugin.GetType(typeFunction.Substring(0, dot));
        MethodInfo function = type.GetMethod(typeFunction.Substring(dot + 1));
        var inputs = new Dictionary<string, object>();
        if (variables)
        {
            MethodInfo companion = type.GetMethod(typeFunction.Substring(dot + 1) + "Variables");
            Assert.NotNull(companion);
            companion.Invoke(null, new object[] { inputs });
            foreach (string key in new List<string>(inputs.Keys))
                if (inputs[key] == null)
                    inputs[key] = AxisValue(key);
        }
        foreach (var pair in values)
            inputs[pair.Key] = pair.Value;
        inputs["CurrentCultureName"] = "en-US";
        inputs["Error"] = "";
        inputs["Result"] = function.Invoke(null, new object[] { inputs });
        return inputs;
    }

    [Fact]
    public void SafetyFunctionChecksTheValueAgainstTheNormRange()
    {
        var inRange = Call("Configuration.RangeCalculator.ESS_Latenztime", new Dictionary<string, object> { ["Value"] = 20.0 });
        Assert.Equal("", inRange["Error"]);
        Assert.Equal(true, inRange["Enable"]);
        Assert.Equal(8.0, (double)inRange["Minimum"], 6);
        Assert.Equal(500.0, inRange["Maximum"]);
        Assert.Equal(true, inRange["ValueValidation"]);

        var outOfRange = Call("Configuration.RangeCalculator.ESS_LatenztimeDCS", new Dictionary<string, object> { ["Value"] = 600.0 });
        Assert.Equal(false, outOfRange["ValueValidation"]);
        Assert.Contains("600", (string)outOfRange["ValidationResult"]);
        Assert.Contains("500", (string)outOfRange["ValidationResult"]);
    }

    [Fact]
    public void PositionOfTheConnectedAxisIsChecked()
    {
        var result = Call("Configuration.RangeCalculator.OLC_PosSmfX", new Dictionary<string, object> { ["Value"] = 1.0 });
        Assert.Equal("", result["Error"]);
        Assert.Equal(true, result["Enable"]);
        Assert.Equal("IDS_mm", result["Unit"]);

        var dcs = Call("Configuration.RangeCalculator.ZSC_LimitPosDCS", new Dictionary<string, object> { ["Value"] = 1.0 });
        Assert.Equal("", dcs["Error"]);
        Assert.Equal(true, dcs["Enable"]);
    }

    [Fact]
    public void ProfileSpeedUpToTheAxisMaximumIsAccepted()
    {
        // A maximum speed of 1000 gives a speed factor of 10.
        var result = Call("Configuration.RangeCalculator.PRF_Speed", new Dictionary<string, object> { ["Value"] = 500.0, ["MyAxis.IDP_Cfg_MaximalSpeed"] = 1000 });
        Assert.Equal("", result["Error"]);
        Assert.Equal(1000.0, result["Maximum"]);
        Assert.Equal(true, result["ValueValidation"]);
    }

    [Fact]
    public void LimitSpeedOfAnAbsoluteEncoderAxisKeepsItsPositionalMaximum()
    {
        // Configurations 64 and 65 both have an absolute encoder on channel B and position
        // processing, so their positional checks are enabled alike.
        var values = new Dictionary<string, object> { ["Value"] = 100.0, ["IDP_UseFastChannel"] = false, ["IDP_DEM_Limit_Speed"] = null, ["MyAxis.IDP_Cfg_AxisCfgId"] = 64 };
        var axis64 = Call("Configuration.RangeCalculator.ZSC_LimitSpeed", values);
        values["MyAxis.IDP_Cfg_AxisCfgId"] = 65;
        var axis65 = Call("Configuration.RangeCalculator.ZSC_LimitSpeed", values);
        Assert.Equal("", axis64["Error"]);
        Assert.Equal(axis65["Maximum"], axis64["Maximum"]);
        Assert.Equal(true, axis64["ValueValidation"]);
    }

    [Fact]
    public void PositionCutoffAboveTheMeasureDistanceIsCappedAtIt()
    {
        // Section length 500 with resolution 1024 gives a position factor of 1000.
        var values = new Dictionary<string, object> { ["IDP_Cutoff_Threshold_Incr.DefaultValue"] = 10.0, ["IDP_Cutoff_Threshold_Incr"] = 600.0, ["IDP_PositionProcessingEnabled"] = true, ["IDP_Cfg_Unit"] = 0, ["MyEncoder1.IDP_Cfg_Resolution"] = 1024, ["IDP_Cfg_SectionLength"] = 500, ["IDP_ExtendedMesslaenge"] = false };
        Assert.Equal(500000, Call("Configuration.RangeCalculator.GetAxisCutoffThresholdPos", values)["Result"]);
        values["IDP_Cutoff_Threshold_Incr"] = 50.0;
        Assert.Equal(50000, Call("Configuration.RangeCalculator.GetAxisCutoffThresholdPos", values)["Result"]);
    }

    [Fact]
    public void AccelerationOfTheDcsAxisTakesItsUnit()
    {
        var result = Call("Configuration.RangeCalculator.ZSC_AccDCS", new Dictionary<string, object> { ["Value"] = 1.0 });
        Assert.Equal("", result["Error"]);
        Assert.Equal("IDS_mm", result["Unit"]);
    }

    [Fact]
    public void AnAxisThatCannotBeFilledIsNotConnected()
    {
        var result = Call("Configuration.RangeCalculator.ESS_Latenztime", new Dictionary<string, object> { ["Value"] = 20.0, ["MyAxis.IDP_Cfg_Modes"] = null });
        Assert.Equal(false, result["Enable"]);
        Assert.Equal(false, result["ValueValidation"]);
        Assert.Equal(1.0, result["Maximum"]);
    }

    [Fact]
    public void PresetGivesTheDefaultWithoutErrors()
    {
        var result = Call("Configuration.RangeCheckerWrapper.GetSEL_Latenztime_Preset", new Dictionary<string, object>());
        Assert.Equal(0, result["Result"]);
        Assert.Equal("", result["Error"]);
    }

    [Fact]
    public void EveryCheckOfTheDcsFormHasItsCompanion()
    {
        var result = Call("Configuration.RangeCalculator.ELC_AccMaxDCS", new Dictionary<string, object>());
        Assert.True(result.ContainsKey("Minimum"));
    }

    [Fact]
    public void EncoderOffsetOutsideItsLimitsIsRejected()
    {
        var result = Call("Configuration.RangeCalculator.EncoderOffsetComplexFunctionDCS", new Dictionary<string, object> { ["Value"] = 300000000 });
        Assert.Equal(false, result["ValueValidation"]);
        Assert.Contains("300000000", (string)result["ValidationResult"]);
        Assert.Equal(0, result["DefaultValue"]);
    }

    [Fact]
    public void ConversionParsesHexText()
    {
        Assert.Equal(26, Call("Utils.Conversion.HexStringToInt", new Dictionary<string, object> { ["_HexString"] = "1A" })["Result"]);
    }

    [Fact]
    public void CrcFunctionsWorkOnTheGivenData()
    {
        byte[] data = { 1, 2, 3, 4 };
        var crc32 = Call("Configuration.CRCCalculator.UniversalCRC32", new Dictionary<string, object> { ["polynomial"] = "0x814141AB", ["structName"] = data }, false);
        var other = Call("Configuration.CRCCalculator.UniversalCRC32", new Dictionary<string, object> { ["polynomial"] = "0x04C11DB7", ["structName"] = data }, false);
        Assert.IsType<uint>(crc32["Result"]);
        Assert.NotEqual(crc32["Result"], other["Result"]);

        var toc = Call("Configuration.CRCCalculator.CreateCRC_TOCSTRUCT", new Dictionary<string, object> { ["Configuration.Data"] = data }, false);
        Assert.Equal((uint)TocExtractor.TocHead.CreateCRC_TOC(data, 0, 4), toc["Result"]);

        var missing = Call("Configuration.CRCCalculator.UniversalCRC32", new Dictionary<string, object> { ["polynomial"] = "0x814141AB" }, false);
        Assert.Null(missing["Result"]);
        Assert.Contains("structName", (string)missing["Error"]);
    }
}
