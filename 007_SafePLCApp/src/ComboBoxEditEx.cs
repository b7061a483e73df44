/*
 * Registers a ComboBoxEdit subclass and its settings type with the DevExpress editor settings
 * provider, so that the editor and its settings create each other's extended types. It also gives
 * the editor an automation peer that answers Text and Scroll pattern requests by asking the peer
 * of the editor's inner edit box. All other pattern requests go to the base peer.
 */
using System.Windows.Automation.Peers;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Automation;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Settings;
namespace SafePLCApp
{
    public class ComboBoxEditSettingsEx : ComboBoxEditSettings
    {
        /// <summary>
        /// Runs once, before the first instance of this settings type is created.
        /// ComboBoxEditEx.CreateEditorSettings creates one, so the registration is in place no
        /// later than the first editor building its settings.
        /// </summary>
        static ComboBoxEditSettingsEx()
        {
            EditorSettingsProvider.Default.RegisterUserEditor(typeof(ComboBoxEditEx), typeof(ComboBoxEditSettingsEx),
                () => new ComboBoxEditEx(), () => new ComboBoxEditSettingsEx());
        }
    }

    public class ComboBoxEditEx : ComboBoxEdit
    {
        /// <summary>
        /// UI automation clients reach the extended peer below through this override, not the stock
        /// combo box peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TextEditAutomationPeerEx(this);
        }

        protected override BaseEditSettings CreateEditorSettings()
        {
            return new ComboBoxEditSettingsEx();
        }
    }


    public class TextEditAutomationPeerEx : TextEditAutomationPeer
    {
        public TextEditAutomationPeerEx(TextEditBase element)
            : base(element)
        {
        }
        public override object GetPattern(PatternInterface patternInterface)
        {
            switch (patternInterface)
            {
                // Scroll and Text are the only patterns redirected to the inner edit box. Any
                // other request falls through to the base implementation.
                case PatternInterface.Scroll:
                    return GetScrollInterface();

                case PatternInterface.Text:
                    return GetTextInterface();
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Each With step yields null when its input is null. If EditCore or its peer is missing,
        /// the result is null rather than an exception.
        /// </summary>
        object GetPatternFromEditBox(PatternInterface pi)
        {
            return ((TextEditBase)Editor).With(x => x.EditCore)
                    .With(x => UIElementAutomationPeer.CreatePeerForElement(x))
                    .With(x => x.GetPattern(pi)); ;
        }

        object GetTextInterface()
        {
            return GetPatternFromEditBox(PatternInterface.Text);
        }

        object GetScrollInterface()
        {
            return GetPatternFromEditBox(PatternInterface.Scroll);
        }
    }
}
