/*
 * Horizontal and vertical box alignments, each with an eUndefined default, plus an X/Y offset
 * selector.
 */
namespace SafePLC.Core.Arranger
{
    enum BoxHAlignment { eUndefined, eLeft, eCenter, eRight }

    enum BoxVAlignment { eUndefined, eTop, eCenter, eBottom }

    enum OffsetPos { eX, eY }
}
