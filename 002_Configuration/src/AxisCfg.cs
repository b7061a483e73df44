using System;

namespace Configuration
{
    // ****************************************** AxisCfg.cs *******************************************
    // Description    : -- Achskonfiguration: looks an axis configuration id up in
    //                     AxisID_Table.safePLC_AxisCfgIdTable and answers for its encoders, position
    //                     processing and disabled safety functions. The firmware's default values
    //                     are not in the sources: the defaults below are plain values inside the
    //                     ranges the checks allow (the measuring length 500 is the one the
    //                     normalisation comments work with).
    // *************************************************************************************************
    public class AxisCfg
    {
        public enum MVMTTYP { eLinear = 0, eRotatory = 1 }

        public enum DVCTYP { eUnknown = 0 }

        /// <summary>
        /// Bit of AXISCFGRECORD_TYP.dissabledMask. Both positional checks are disabled together in
        /// every configuration without position processing (bits 2 and 8, e.g. mask 260).
        /// </summary>
        public enum SAFETYTYP { eZSC_POS = 2, eDMC_POS = 8 }

        private AxisID_Table.AXISCFGRECORD_TYP _record;

        /// <summary>
        /// Selects the configuration with the given id; false (and an empty record: no encoders,
        /// no position processing) when the id is not in the table.
        /// </summary>
        public bool SetConfiguration(short id)
        {
            foreach (AxisID_Table.AXISCFGRECORD_TYP record in AxisID_Table.safePLC_AxisCfgIdTable)
            {
                if (record.id == id)
                {
                    _record = record;
                    return true;
                }
            }
            _record = new AxisID_Table.AXISCFGRECORD_TYP();
            return false;
        }

        public EncCfg.ENCTYP GetEncoderTypA() { return _record.typEncoderA; }

        public EncCfg.ENCTYP GetEncoderTypB() { return _record.typEncoderB; }

        public short GetImpulsMultiplierA() { return _record.impulsMultiplierA; }

        public short GetImpulsMultiplierB() { return _record.impulsMultiplierB; }

        public bool IsPosProcessingEnabled() { return _record.positionProcessingEnabled; }

        public bool IsDissabled(SAFETYTYP safetyTyp)
        {
            return (_record.dissabledMask & (1u << (int)safetyTyp)) != 0;
        }

        public int GetDefaultMesslaenge(DVCTYP dvcTyp, MVMTTYP mvmtTyp) { return 500; }

        public short GetDefaultMaxSpeed(MVMTTYP mvmtTyp) { return (short)(mvmtTyp == MVMTTYP.eRotatory ? 3000 : 1000); }

        public short GetDefaultAbschaltschwelle_Pos(MVMTTYP mvmtTyp, bool extendedMesslaenge) { return 10; }

        public short GetDefaultAbschaltschwelle_Speed(MVMTTYP mvmtTyp) { return 10; }
    } // class AxisCfg
} // namespace Configuration
