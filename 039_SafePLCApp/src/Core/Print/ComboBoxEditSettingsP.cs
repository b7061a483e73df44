/*
 * Subclass of the DevExpress combo box settings that adds no members of its own.
 */
using DevExpress.Xpf.Editors.Settings;

namespace SafePLCApp.Core.Print
{
    class ComboBoxEditSettingsP : ComboBoxEditSettings
    {
    }
}
