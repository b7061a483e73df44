using AlneZo;
using Xunit;

// The tests share the static DynEnums/DynDicts and the emulator port, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectionClassLibrary.Tests
{
    /// <summary>
    /// Loads the link's named numbers once, as a stand-alone host does, and lets messages be
    /// raised as events instead of message boxes.
    /// </summary>
    internal static class Definitions
    {
        internal static readonly string Error = Load();

        private static string Load()
        {
            DiMessageHelper.Initialize(true);
            return ConnectClass.LoadDynDefinitions();
        }
    }
}
