namespace SafePLC.Core.Arranger
{
    enum BoxHAlignment { eUndefined, eLeft, eCenter, eRight }

    enum BoxVAlignment { eUndefined, eTop, eCenter, eBottom }

    enum MarginPos { eLeft, eTop, eRight, eBottom }

    enum OffsetPos { eX, eY }
}
