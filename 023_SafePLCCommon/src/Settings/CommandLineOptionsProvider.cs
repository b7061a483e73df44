/*
 * Turns the process arguments into configuration command-line arguments, rewriting each bare
 * argument into the CommonModule StartupFilePath option.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Common.Settings
{
    public static class CommandLineOptionsProvider
    {
        public static string[] GetCommandLineOptions()
        {
            var result = new List<string>();
            // The first element is the program itself, so it is skipped.
            foreach (var argument in Environment.GetCommandLineArgs().Skip(1))
            {
                var convertedArgument = IsStartupFileArgument(argument) ? ConvertStartupFileArgumentToConfigurationOption(argument) : argument;
                result.Add(convertedArgument);
            }

            return result.ToArray();
        }
        
        private static bool IsStartupFileArgument(string argument)
        {
            // Example: plant.xml becomes --CommonModule:StartupFilePath=plant.xml, while -v, /v
            // and key=value pass through unchanged.
            return !(argument.StartsWith("-") || argument.StartsWith("/") || argument.Contains("="));
        }

        private static string ConvertStartupFileArgumentToConfigurationOption(string argument)
        {
           return "--CommonModule:StartupFilePath="+argument;
        }
    }
}
