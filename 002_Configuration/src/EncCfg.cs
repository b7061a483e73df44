namespace Configuration
{
    // ****************************************** EncCfg.cs ********************************************
    // Description    : -- Geberkonfiguration: default data of an encoder type. The firmware's table is
    //                     not in the sources: an encoder starts with no offset, modes, filter or
    //                     normalisation (those are computed by SP100Norm), and with the resolution
    //                     below.
    // *************************************************************************************************
    public class EncCfg
    {
        public enum ENCTYP { eNC = 0, eIncr, eSinCos, eSSI, ePs1Cnt, ePs1CntEs, ePs2Cnt90, eResolver, eResolv_EX, eIncr_EX, eHtl_EX, eSinCos_EX, eSSI_EX }

        private ENCTYP _encTyp = ENCTYP.eNC;

        public void SetEncoder(ENCTYP encTyp) { _encTyp = encTyp; }

        /// <summary>
        /// Resolution (at least 1): 1 for none and resolvers, 4096 for absolute (SSI) encoders and
        /// 1024 for pulse and sin/cos encoders.
        /// </summary>
        public int GetDefaultResolution()
        {
            switch (_encTyp)
            {
                case ENCTYP.eNC:
                case ENCTYP.eResolver:
                case ENCTYP.eResolv_EX:
                    return 1;
                case ENCTYP.eSSI:
                case ENCTYP.eSSI_EX:
                    return 4096;
                default:
                    return 1024;
            }
        }

        public int GetDefaultOffset() { return 0; }

        public short GetDefaultModes() { return 0; }

        public short GetDefaultExtModes() { return 0; }

        public int GetDefaultFilterTime(int cycles) { return 0; }

        public int GetDefaultClockFrequency() { return 0; }

        public int GetNormierung_Pos() { return 0; }

        public int GetNormierung_Speed() { return 0; }

        public short GetShiftval_pos() { return 0; }

        public short GetShiftval_speed() { return 0; }
    } // class EncCfg
} // namespace Configuration
