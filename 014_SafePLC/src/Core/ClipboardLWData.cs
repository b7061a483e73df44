using System;
using System.Collections.Generic;
using SafePLC.MVVM.Model;

namespace SafePLC.Core
{
    /// <summary>
    /// Lightweight clipboard record of a copy or cut: where the selection came from (process,
    /// document, sheet and its owner, scheme type, program version and branding) and the ids of the
    /// copied elements. ClipboardHelper uses it to decide whether a paste may simply move the cut
    /// items and whether the target sheet accepts them; the copies themselves travel in
    /// ClipboardFullData.
    /// </summary>
    [Serializable]
    internal class ClipboardLWData
    {
        public const string CBFormat = "SafePLCClipboardLW";

        public ClipboardLWData()
        {
            LogElements = new List<Guid>();
            VisualItems = new List<Guid>();
        }

        public int AppId { get; set; }
        public Guid DocId { get; set; }
        public bool IsCutMode { get; set; }
        public Guid Sheet { get; set; }
        public Guid SheetOwner { get; set; }
        public SchemeTypeM SchemeType { get; set; }
        public string ProgramVersion { get; set; }
        public string ProgramBranding { get; set; }
        public List<Guid> LogElements { get; private set; }
        public List<Guid> VisualItems { get; private set; }
    }
}
