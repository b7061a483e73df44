/*
 * Groups a source and a target connector view model with optional position and orientation,
 * terminal id and terminal name for each end; all properties are freely settable.
 */
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Windows;

namespace SafePLC.Core
{
    class Src2TrgCon
    {
        public VisualConnectorVM SrcCon { get; set; }
        public VisualConnectorVM TrgCon { get; set; }

        public Point? SrcPos { get; set; }
        public Orientation? SrcOrientation { get; set; }
        public Guid SrcTerminalId { get; set; }
        public Point? TrgPos { get; set; }
        public Orientation? TrgOrientation { get; set; }
        public Guid TrgTerminalId { get; set; }

        public string TermInName { get; set; }
        public string TermOutName { get; set; }
    }
}
