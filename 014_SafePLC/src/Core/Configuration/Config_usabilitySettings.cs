/*
 * Static forwarders from Config to prj.apwServer for autocomplete, grid row counts and property
 * value lists. Each returns null when prj.apwServer is null and the server's own result otherwise,
 * so a null result means there is no server rather than a server answer. Out and ref strings are
 * set to empty before that check, so on the null path they are never left stale.
 */
namespace SafePLC.Core.Configuration
{
    using Microsoft.Win32;
    internal static partial class Config
    {
        public static int? AddValueToAutoCompleteUsingSearchDllFunction(string iniPath,
            string section, string key, string value)
        {
            if (prj.apwServer == null) return null; //if process didn't start prj.apwServer is null
            // Always 0 here, and passed straight on as the last server argument.
            int useDefaultOrCurrent = 0;
            // A null path becomes an empty string before it reaches the server.
            string iniPathToUse = (iniPath == null ? string.Empty : iniPath);
            var res = prj.apwServer.AddValueToAutoCompleteUsingSearchDllFunction(iniPathToUse,
                section, key, value, useDefaultOrCurrent);
            return res;
        }

        public static int? GetValueByAutoCompleteUsingSearchDllFunction(string valueName,
                string lookupText, out string outputText)
        {
            outputText = "";
            if (prj.apwServer == null) return null; //if process didn't start prj.apwServer is null
            string outputTextLocal;
            var res = prj.apwServer.GetValueByAutoCompleteUsingSearchDllFunction(valueName,
                lookupText, out outputTextLocal);
            outputText = outputTextLocal;
            return res;
        }

        public static int? GetValueDecimalRowCountForGridUsingSearchDllFunction(string aKey, string aLookupName)
        {
            if (prj.apwServer == null) return null; //if process didn't start prj.apwServer is null
            var res = prj.apwServer.GetValueDecimalRowCountForGridUsingSearchDllFunction(aKey, aLookupName);
            return res;
        }

        public static bool? GetPropertyValueListUsingSearchDllFunction(string valueName,
                ref string outputList)
        {
            // The value the caller passed in is discarded. The server gets a fresh empty local,
            // and its result replaces outputList.
            outputList = "";
            if (prj.apwServer == null) return null; //if process didn't start prj.apwServer is null
            string outputListLocal = "";
            var res = prj.apwServer.GetPropertyValueListUsingSearchDllFunction(
                    valueName,
                    ref outputListLocal);
            outputList = outputListLocal;
            return res;
        }

        public static int? GetPropertyValueTypeListUsingSearchDllFunction(ref string outputList)
        {
            outputList = "";
            if (prj.apwServer == null) return null; //if process didn't start prj.apwServer is null
            string outputListLocal = "";
            var res = prj.apwServer.GetPropertyValueTypeListUsingSearchDllFunction(ref outputListLocal);
            outputList = outputListLocal;
            return res;
        }
    }
}
