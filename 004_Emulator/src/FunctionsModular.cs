/*
 * Each call of loop runs the supervision functions PSC, DMC, ELC, JSS, OLC, MSC, ZSC and ESS, then
 * EMU, the input elements and the PLC timers, using SMXmodular1 configuration and CoreCycle
 * signals and axis values, and writes packed result bytes back. The supervision and EMU registers
 * start each pass with all bits set and lose the bit of each failing instance; most are ANDed into
 * a _PA latch that holds until a reset. State stays in static arrays across passes, so Init must
 * run first. A_DrivePSC reads the previous pass's ELC and OLC stop positions, and DriveMSC sets
 * thresholds that DriveESS reads in the same pass.
 */
using System;

namespace Emulator
{
    partial class FunctionsModular
    {
        #region not globals

        /// <summary>
        /// One bit per EMU channel 0 to 15. EMU_Task sets it to 0xFFFF on each pass and clears the
        /// bit of every supervised channel that sits in state 5, so a bit stays cleared until
        /// DriveEMU_Reset moves that channel back to state 1.
        /// </summary>
        static ushort EMUOutRegister;
        /// <summary>
        /// Bits 0 to 4 mirror the MEZ elements whose result was 1 on the latest IEM_MEZ_Element
        /// pass. loop writes it to buffer byte 78, and byte 79 always receives 0 because the value
        /// fits in one byte.
        /// </summary>
        static byte MEZ_result_reg;
        /// <summary>
        /// DMC result for instances 0 to 11 on the current pass only. The _PA twin collects every
        /// bit cleared since the last A_DriveDMC_Reset, and that latched value is what
        /// A_Get_DMC_result returns.
        /// </summary>
        static ushort DMCOutRegister;
        static ushort DMCOutRegister_PA;
        /// <summary>
        /// The same per-pass and latched pair for the 12 ELC instances; ELC_OutRegister_PA keeps a
        /// cleared bit until A_DriveELC_Reset.
        /// </summary>
        static ushort ELC_OutRegister;
        static ushort ELC_OutRegister_PA;
        /// <summary>
        /// Per-pass and latched JSS results, 12 bits; the latched word is released only by
        /// A_DriveJSS_Reset or A_DriveJSS_Init.
        /// </summary>
        static ushort JSSOutRegister;
        static ushort JSSOutRegister_PA;
        /// <summary>
        /// Per-pass and latched OLC results, 12 bits; the latched word is released by
        /// A_DriveOLC_Reset or A_DriveOLC_Init.
        /// </summary>
        static ushort OLCOutRegister;
        static ushort OLCOutRegister_PA;
        /// <summary>
        /// Per-pass and latched ZSC results, 12 bits; the latched word is released by
        /// A_DriveZSC_Reset or A_DriveZSC_Init.
        /// </summary>
        static ushort ZSCOutRegister;
        static ushort ZSCOutRegister_PA;

        #endregion

        /// <summary>
        /// Source of all configuration (SMXmodular1) and of every signal, axis value and output
        /// buffer (CoreCycle). The constructor sets it once, and every Drive and GetPAA method
        /// dereferences it.
        /// </summary>
        private EmulatorForm EmulatorForm;

        #region part1

        /// <summary>
        /// Puts all 16 channels into state 1 with a zero timer and releases every result bit. Until
        /// this runs, the channels hold state 0, which EMU_Task passes through its default case
        /// without change.
        /// </summary>
        public void EMU_Init()
        {
            uint ii, status;

            //Init globale Variable
            EMUOutRegister = 0xFFFF;

            for (ii = 0; ii < 16; ii++)
            {
                status = 1;
                emu[ii].TM_Status = status;
                emu[ii].timer = 0;
            }
        }
        #endregion

        #region part2

        /// <summary>
        /// Runs one step of a five-state machine for each enabled channel, comparing its output bit
        /// (Aktivierung) with its feedback bit (Rueckmeldung). State 1 expects feedback 1 and moves
        /// to 2 when the output also turns on. State 2 waits at most Anzugszeit passes for the
        /// feedback to drop (to 3) or for the output to drop (to 4). State 3 holds while the
        /// feedback stays 0. State 4 waits at most Abfallzeit passes for feedback 1 (back to 1) or
        /// a new output (to 2). Feedback that contradicts these steps, or a timer that runs out,
        /// leads to state 5.
        /// </summary>
        public void EMU_Task()
        {
            int RR, AK;
            uint ii;
            uint eingang, ausgang;
            uint bitMask = 0x0001;
            byte status;
            uint status_fb, control_fb;
            uint EMU_Runde = 4;

            // The register is rebuilt from all ones on every pass, so a channel's bit is cleared
            // only while that channel is actually in state 5.
            EMUOutRegister = 0xFFFF;

            for (ii = 0; ii < 16; ii++)
            {
                // Bit 0 of General_flags selects the channel. EMU_Runde is 4 from its declaration,
                // so that flag alone decides. A channel that is not selected keeps its state and
                // timer frozen.
                if (((EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].General_flags & 0x01) != 0) && (EMU_Runde == 4))
                {
                    // Aktivierung and Rueckmeldung are stored 1-based, so both are decremented to
                    // bit numbers before the lookups. For example, Aktivierung 3 reads output bit
                    // 2.
                    AK = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Aktivierung;
                    AK--;

                    RR = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Rueckmeldung;
                    RR--;

                    ausgang = GetPAA_Output_Status(AK);
                    eingang = GetPAA_Input_Status(RR);

                    // The state is narrowed to a byte for the switch. Values other than 1 to 5
                    // fall into the default case and are written back unchanged.
                    status = (byte)emu[ii].TM_Status;
                    switch (status)
                    {
                        case 1:
                            // Output and feedback both at 1 start the on-phase, with the timer
                            // loaded from Anzugszeit. Feedback 0 in this state goes straight to
                            // state 5, and output 0 with feedback 1 simply stays in state 1.
                            if ((ausgang == 1) && (eingang == 1))          //einschaltung triggern wenn relai an
                            {
                                emu[ii].timer = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Anzugszeit;
                                status = 2;
                            }
                            if (eingang == 0)                                   //Fehler unzulässige rückmeldung
                            {
                                status = 5;
                            }
                            break;
                        case 2:
                            // The tests form an else-if chain, so an output drop wins over a
                            // feedback drop on the same pass. Example: with Anzugszeit 3 and
                            // output and feedback both held at 1, the timer counts 3 down to 0
                            // over three passes and state 5 is set on the fourth, unless the
                            // feedback drops first.
                            if (ausgang == 0)                                   //Prüfen Aktivierungssignal wenn Ausgang wegnimmt dann reaktion               
                            {
                                emu[ii].timer = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Abfallzeit;
                                status = 4;
                            }
                            else if (eingang == 0)                             //Eingang 1 für Abfallzeit?
                            {
                                emu[ii].timer = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Abfallzeit;
                                status = 3;
                            }
                            else                                                //Einschaltung abgeschlossen wenn Zeit vorbei     
                            {
                                if (emu[ii].timer > 0)
                                {
                                    emu[ii].timer = emu[ii].timer - 1;
                                }
                                else
                                {
                                    status = 5;
                                }
                            }
                            break;
                        case 3:                                                 //prüfen ob rückmeldung komplett geschlossen
                            // Both tests run in sequence, so output 0 together with feedback 1
                            // ends in state 5; the second assignment overwrites the move to state
                            // 4.
                            if (ausgang == 0)
                            {
                                emu[ii].timer = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Abfallzeit;
                                status = 4;
                            }
                            if (eingang == 1)
                            {
                                status = 5;
                            }
                            break;
                        case 4:                                                 //Zeit für geschlossen
                            // An output returning to 1 restarts the on-phase with Anzugszeit.
                            // Otherwise, feedback returning to 1 completes the cycle back to state
                            // 1. If neither happens before the Abfallzeit countdown reaches 0, the
                            // channel goes to state 5.
                            if (ausgang == 1)
                            {
                                emu[ii].timer = EmulatorForm.SMXmodular1.smx_basis_io.EMU[ii].Anzugszeit;
                                status = 2;
                            }
                            else if (eingang == 1)
                            {
                                status = 1;
                            }
                            else
                            {
                                if (emu[ii].timer > 0)
                                {
                                    emu[ii].timer = emu[ii].timer - 1;
                                }
                                else
                                {
                                    status = 5;
                                }
                            }
                            break;
                        case 5:
                            // Clears the channel's bit. bitMask holds 1 << ii because it is
                            // shifted on every pass, including passes for channels that are not
                            // supervised.
                            EMUOutRegister = (ushort)(EMUOutRegister ^ bitMask);
                            break;
                        default:
                            break;
                    }
                    // Writing the state back keeps it for the next pass. State 5 persists across
                    // passes because no case leaves it.
                    emu[ii].TM_Status = status;
                }
                bitMask = (ushort)(bitMask << 1);
            }
        }
        /// <summary>
        /// Returns the register from the latest EMU_Task. loop stores its low byte in buffer byte
        /// 48 and its high byte in byte 49.
        /// </summary>
        public ushort Get_EMU_result()
        {
            return EMUOutRegister;
        }
        /// <summary>
        /// Re-arms only faulted channels: a channel in state 5 returns to state 1 with timer 0,
        /// while channels in states 1 to 4 keep running with their current timers. The register is
        /// set to all ones here, and EMU_Task rebuilds it on its next pass.
        /// </summary>
        public void DriveEMU_Reset()
        {
            byte ii;

            EMUOutRegister = 0xFFFF;

            for (ii = 0; ii < 16; ii++)
            {
                if (emu[ii].TM_Status == 5)
                {
                    emu[ii].TM_Status = 1;
                    emu[ii].timer = 0;
                }
            }
        }

        /// <summary>
        /// Returns 0 or 1 for output bit output_no. It reads signal 282 + (output_no mod 8) and
        /// takes bit (output_no mod 8) of that signal. Example: output_no 10 gives index 1 and
        /// bit_adr 2, so signal 284 is read and its bit 2 is returned.
        /// </summary>
        public uint GetPAA_Output_Status(int output_no)
        {
            int index;
            int bit_adr;
            uint aktuellesEreigniswort;

            index = output_no >> 3;
            bit_adr = output_no - (index << 3);

            aktuellesEreigniswort = (uint)EmulatorForm.CoreCycle.getSignalValueModular(282 + bit_adr);
            return (aktuellesEreigniswort >> bit_adr) & 1;
        }

        /// <summary>
        /// Same lookup for feedback bits, based at signal 80. input_no 3 reads signal 83 and
        /// returns its bit 3; input_no 11 also gives bit_adr 3 and reads the same signal.
        /// </summary>
        public uint GetPAA_Input_Status(int input_no)
        {

            int index;
            int bit_adr;
            uint aktuellesEreigniswort;

            index = input_no >> 3;
            bit_adr = input_no - (index << 3); ;
            aktuellesEreigniswort = (uint)EmulatorForm.CoreCycle.getSignalValueModular(80 + bit_adr);
            return (aktuellesEreigniswort >> bit_adr) & 1;
        }

        #endregion

        #region Part3         

        /// <summary>
        /// Starts every MET, MEZ and MEA element in state 1 with a cleared result, and sets the
        /// eight Meisterschalter slots to state 1, count 0 and result 2. The MET and MEZ timers
        /// hold a number of passes: with a cycle time of 8, 2000/8 gives 250 and 500/8 gives 62
        /// after integer division. getCfgCycleTime must be nonzero here, because the integer
        /// division would otherwise throw DivideByZeroException.
        /// </summary>
        public void IEM_Init()
        {
            uint ii;

            for (ii = 0; ii < 64; ii++)
            {
                MET[ii].state = 1;
                MET[ii].timer = (int)((uint)2000 / EmulatorForm.CoreCycle.getCfgCycleTime());
                MET[ii].result = 0;
            }

            for (ii = 0; ii < 8; ii++)
            {
                MET_result_reg[ii] = 0;
            }

            for (ii = 0; ii < 5; ii++)
            {
                MEZ[ii].state = 1;
                MEZ[ii].timer = (int)((uint)500 / EmulatorForm.CoreCycle.getCfgCycleTime());
                MEZ[ii].result = 0;
            }

            MEZ_result_reg = 0;


            for (ii = 0; ii < 64; ii++)
            {
                MEA[ii].state = 1;
                MEA[ii].timer = 0;
                MEA[ii].result = 0;
            }

            for (int i = 0; i < 8; i++)
            {
                MEA_result_reg[i] = 0;
            }

            for (ii = 0; ii < 8; ii++)
            {
                meisterschalter_state[ii] = 1;
                meisterschalter_count[ii] = 0;
                // Result 2 in every slot makes each byte from Get_Meisterschalter_Result read 0x22
                // right after IEM_Init.
                meisterschalter_ergebnis[ii] = 2;
            }
        }
        /// <summary>
        /// Evaluates the four input-element groups in a fixed order. loop does not call this
        /// method; it calls the same four methods itself, with MEA before MEZ.
        /// </summary>
        public void Eingangselemente()
        {
            IEM_MET_Element();
            IEM_MEZ_Element();
            IEM_MEA_Element();
            Meisterschalter();
        }
        /// <summary>
        /// Steps each of the 64 MET elements through a four-state machine driven by its two input
        /// bits. State 1 arms on bit 0. State 2 counts the 2000-unit window down and moves to state
        /// 3 once bit 1 is set. State 3 reports result 1 and reloads the window until bit 1 drops.
        /// State 4 is the timeout and returns to state 1. Results are rebuilt from zero on each
        /// pass, so MET_result_reg shows only the elements that were in state 3 during this pass.
        /// </summary>
        public void IEM_MET_Element()
        {
            int ii;
            int bitadr;
            uint eingang;
            int testbyte;
            int testbit;

            // Clears all eight result bytes first, because the loop below only ever sets bits.
            for (ii = 0; ii < 8; ii++)
            {
                MET_result_reg[ii] = 0;
            }

            for (ii = 0; ii < 64; ii++)
            {

                // Results are packed 8 per byte; testbyte is 0..7 for elements 0..63.
                testbyte = ii >> 3;
                eingang = GetPAA_METEnable(ii);

                // Bit within the result byte: element 13 lands in byte 1 with testbit 0x20.
                testbit = 1 << (ii & 7);
                switch (MET[ii].state)
                {
                    case 1:
                        // While the element is idle the window is reloaded on every pass, so the
                        // countdown always starts full when bit 0 arrives.
                        MET[ii].timer = (int)((uint)2000 / EmulatorForm.CoreCycle.getCfgCycleTime());
                        MET[ii].result = 0;
                        if ((eingang & 0x01) != 0)
                        {
                            MET[ii].state = 2;
                        }
                        break;

                    case 2:
                        {
                            MET[ii].result = 0;
                            MET[ii].timer--;

                            // The three tests run in order, and later ones overwrite earlier ones.
                            // Bit 1 beats both the timeout and the both-bits-clear check, and both
                            // bits clear beats the timeout. With timer 250, bit 1 must arrive
                            // within 250 passes of entering state 2, and it still wins on the pass
                            // where the timer reaches 0.
                            if (MET[ii].timer == 0)
                            {
                                MET[ii].state = 4;
                            }
                            if ((eingang & 3) == 0)
                            {
                                MET[ii].state = 1;
                            }
                            if ((eingang & 2) != 0)
                            {
                                MET[ii].state = 3;
                            }
                            break;
                        }

                    case 3:
                        {
                            // The window is reloaded while bit 1 is held, so dropping back to
                            // state 2 starts a fresh full countdown.
                            MET[ii].timer = (int)((uint)2000 / EmulatorForm.CoreCycle.getCfgCycleTime());
                            if ((eingang & 2) == 0)
                            {
                                MET[ii].state = 2;
                            }
                            // The result is set after the transition test, so the pass that leaves
                            // for state 2 still reports 1; state 2 clears it on the next pass.
                            MET[ii].result = 1;
                            break;
                        }

                    case 4:
                        {
                            // The timeout only returns the element to idle. Its result is already
                            // 0 because state 2 cleared it on every pass.
                            MET[ii].state = 1;
                            break;
                        }
                }//switch
                if (MET[ii].result != 0)
                {
                    MET_result_reg[testbyte] |= (byte)testbit;
                }
            }//for
        }
        /// <summary>
        /// Returns one packed byte for elements 8*index to 8*index+7. index must be 0 to 7,
        /// otherwise the array access throws IndexOutOfRangeException.
        /// </summary>
        public byte Get_MET_Ergebnis(uint index)
        {
            return MET_result_reg[index];
        }
        /// <summary>
        /// Steps five MEZ elements through a five-state machine driven by three input bits. Bit 1
        /// arms the element (state 1 to 2), and bit 0 starts the 500-unit window (state 3). Bit 2
        /// arriving before the window ends gives result 1 (state 4) until bit 2 drops. A timeout
        /// (state 5) returns the element to idle. If bit 0 drops during the window the element
        /// falls back to state 2 without reloading the timer, so a later return to state 3
        /// continues the same countdown.
        /// </summary>
        public void IEM_MEZ_Element()
        {
            int ii;
            int eingang;
            int testbit;

            MEZ_result_reg = 0;
            for (ii = 0; ii < 5; ii++)
            {

                eingang = GetPAA_MEZEnable(ii);
                // Math.Pow returns a double that is cast back to int; for ii 0 to 4 it yields bits
                // 0x01 to 0x10.
                testbit = (int)Math.Pow(2, ii);
                switch (MEZ[ii].state)
                {
                    case 1:
                        MEZ[ii].timer = (int)((uint)500 / EmulatorForm.CoreCycle.getCfgCycleTime());
                        MEZ[ii].result = 0;
                        if ((eingang & 2) != 0)
                        {
                            MEZ[ii].state = 2;
                        }
                        break;

                    case 2:
                        {
                            MEZ[ii].result = 0;
                            if ((eingang & 1) != 0)
                            {
                                MEZ[ii].state = 3;
                            }
                            break;
                        }

                    case 3:
                        {
                            MEZ[ii].result = 0;
                            MEZ[ii].timer--;
                            // Later tests overwrite earlier ones: bit 2 wins over bit 0 dropping,
                            // and both win over a timeout reached on the same pass.
                            if (MEZ[ii].timer == 0)
                            {
                                MEZ[ii].state = 5;
                            }
                            if ((eingang & 1) == 0)
                            {
                                MEZ[ii].state = 2;
                            }
                            if ((eingang & 4) != 0)
                            {
                                MEZ[ii].state = 4;
                            }
                            break;
                        }
                    case 4:
                        {
                            // The timer is reloaded while the element reports. Leaving on a bit 2
                            // drop returns to state 1, so a new cycle needs bit 1 again.
                            MEZ[ii].timer = (int)((uint)500 / EmulatorForm.CoreCycle.getCfgCycleTime());
                            if ((eingang & 4) == 0)
                            {
                                MEZ[ii].state = 1;
                            }
                            MEZ[ii].result = 1;
                            break;
                        }

                    case 5:
                        {
                            // The timeout clears the result and goes idle in a single pass.
                            MEZ[ii].result = 0;
                            MEZ[ii].state = 1;
                            break;
                        }
                }//switch
                // Only result 1 sets a bit, because the register was cleared before the loop.
                if (MEZ[ii].result == 1)
                {
                    MEZ_result_reg |= (byte)testbit;
                }
            }//for
        }

        /// <summary>
        /// Returns the packed MEZ bits from the latest pass, with bit n for element n.
        /// </summary>
        public byte Get_MEZ_Ergebnis()
        {
            return MEZ_result_reg;
        }

        /// <summary>
        /// Steps 64 MEA elements through a sequence: bit 1 (state 1 to 2), then bit 0 (to 3), then
        /// bit 1 again (to 4). State 4 reports result 1 and has no exit in this method, so an
        /// element keeps reporting until IEM_Init sets it back to state 1. No timer is involved.
        /// The result stays 0 through states 1 to 3, because states 1 and 2 clear it and state 3
        /// leaves it alone.
        /// </summary>
        public void IEM_MEA_Element()
        {
            int ii;
            int bitadr, eingang;
            int testbyte, testbit;

            for (ii = 0; ii < 8; ii++)
            {
                MEA_result_reg[ii] = 0;
            }

            for (ii = 0; ii < 64; ii++)
            {

                // Eight elements per result byte, as for MET: element 42 uses byte 5 with bit
                // 0x04.
                testbyte = ii >> 3;

                eingang = GetPAA_MEAEnable(ii);
                testbit = 1 << (ii & 7);
                switch (MEA[ii].state)
                {
                    case 1:
                        MEA[ii].result = 0;
                        if ((eingang & 2) != 0)
                        {
                            MEA[ii].state = 2;
                        }
                        break;

                    case 2:
                        {
                            MEA[ii].result = 0;
                            if ((eingang & 1) != 0)
                            {
                                MEA[ii].state = 3;
                            }
                            break;
                        }

                    case 3:
                        {
                            if ((eingang & 2) != 0)
                            {
                                MEA[ii].state = 4;
                            }
                            break;
                        }

                    case 4:
                        {
                            MEA[ii].result = 1;
                            break;
                        }
                    default:
                        break;
                }//switch
                if (MEA[ii].result == 1)
                {
                    MEA_result_reg[testbyte] |= (byte)testbit;
                }
            }//for
        }

        /// <summary>
        /// Returns one packed byte for elements 8*index to 8*index+7; an index above 7 throws.
        /// </summary>
        public byte Get_MEA_Ergebnis(uint index)
        {
            return MEA_result_reg[index];
        }

        /// <summary>
        /// Packs two 4-bit Meisterschalter results into one byte: slot 2*zugriffsindex goes in the
        /// low nibble and the next slot in the high nibble. Example: zugriffsindex 1 combines slot
        /// 2 in bits 0 to 3 with slot 3 shifted into bits 4 to 7. A zugriffsindex above 3 reads
        /// past the eight slots and throws.
        /// </summary>
        public byte Get_Meisterschalter_Result(uint zugriffsindex)
        {
            uint index;

            index = zugriffsindex << 1;

            return (byte)(meisterschalter_ergebnis[index] | (meisterschalter_ergebnis[index + 1] << 4));
        }
        /// <summary>
        /// Returns the two enable bits of MET element zugriffsindex. Each 16-bit word, built from
        /// two consecutive signals starting at 248 with the higher-numbered one as the high byte,
        /// holds eight elements. Example: element 11 gives index 2, so signals 251 and 250 are
        /// combined, and rotate 6 returns bits 6 and 7.
        /// </summary>
        public ushort GetPAA_METEnable(int zugriffsindex)
        {
            uint eingang;
            int index;

            index = zugriffsindex >> 3;
            index <<= 1;

            eingang = (uint)EmulatorForm.CoreCycle.getSignalValueModular(248 + index + 1);
            eingang <<= 8;
            eingang |= (uint)EmulatorForm.CoreCycle.getSignalValueModular(248 + index);

            Byte rotate = (byte)(zugriffsindex & 0x07);
            rotate <<= 1;

            return (ushort)((eingang >> rotate) & 3);

        }

        /// <summary>
        /// Returns three bits per MEZ element from the word formed by signal 281 (high byte) and
        /// signal 280 (low byte). Element n uses bits 3n to 3n+2, so element 4 uses bits 12 to 14,
        /// and all five elements fit in bits 0 to 14.
        /// </summary>
        public ushort GetPAA_MEZEnable(int zugriffsindex)
        {
            uint eingang;
            byte rotate;

            eingang = (uint)EmulatorForm.CoreCycle.getSignalValueModular(281);
            eingang <<= 8;
            eingang |= (uint)EmulatorForm.CoreCycle.getSignalValueModular(280);

            rotate = (byte)(zugriffsindex * 3);

            return (ushort)((eingang >> rotate) & 7);

        }

        /// <summary>
        /// Same two-bits-per-element layout as GetPAA_METEnable, based at signal 264, so elements 0
        /// to 63 span signals 264 to 279.
        /// </summary>
        public ushort GetPAA_MEAEnable(int zugriffsindex)
        {
            uint eingang;
            int index;

            index = zugriffsindex >> 3;
            index <<= 1;

            eingang = (uint)EmulatorForm.CoreCycle.getSignalValueModular(264 + index + 1);
            eingang <<= 8;
            eingang |= (uint)EmulatorForm.CoreCycle.getSignalValueModular(264 + index);

            Byte rotate = (byte)(zugriffsindex & 0x07);
            rotate <<= 1;

            return (ushort)((eingang >> rotate) & 3);

        }

        /// <summary>
        /// Returns the 4-bit enable of a Meisterschalter slot. Two slots share signal 482 +
        /// zugriffsindex/2, the even slot in the low nibble and the odd slot in the high nibble.
        /// Example: slot 5 reads signal 484 and shifts it right by 4.
        /// </summary>
        public byte Get_Meisterschalter_Enable(int zugriffsindex)
        {
            byte eingang;
            int index;

            index = zugriffsindex >> 1;

            eingang = EmulatorForm.CoreCycle.getSignalValueModular(482 + index);

            if ((zugriffsindex & 1) != 0)
            {
                eingang >>= 4;
            }
            else
            {
                eingang &= 0x0F;
            }
            return eingang;
        }
        #endregion

        #region PSC

        /// <summary>
        /// Releases the four PSC result words in use. Instances 0 to 63 map onto words 0 to 3; the
        /// other entries of the 8-entry array are not written.
        /// </summary>
        public void A_DrivePSC_Init()
        {
            uint jj;

            for (jj = 0; jj < 4; jj++)
            {
                PSCOutRegister[jj] = 0xFFFF;
            }
        }
        /// <summary>
        /// Checks each of the 64 PSC instances whose enable bit is set, using the checks chosen by
        /// its Mode bits. These are a position window (PSC_OLC) with optional ELC or OLC
        /// stop-position bounds, speed (PSC_SPEED_UP, optionally against the accumulated overspeed
        /// distance), acceleration (PSC_ACC), and a minimum speed in a set direction
        /// (PSC_SPEED_NULL). Any failing check clears freigabe_1oo2 and then the instance's bit.
        /// PSC results are not latched: PSCOutRegister is rebuilt on every pass and
        /// A_Get_PSC_result returns it directly.
        /// </summary>
        public void A_DrivePSC()
        {

            int Position, Position_R, Speed, Acc;
            int nr, ii;
            int fr;
            int laenge;
            int ausgangsbyte;
            int Richtung;
            uint bitMask;
            uint enable;
            uint freigabe_1oo2;
            int Fr_Freigabe;
            int Achsnummer, rotate;

            // All four words start released on every pass; only instances that fail below lose
            // their bit.
            for (ii = 0; ii < 4; ii++)
            {
                PSCOutRegister[ii] = 0xFFFF;
            }

            for (ii = 0; ii < 64; ii++)
            {
                // Sixteen instances per word: instance 37 reads enable word 2 and uses bitMask
                // 0x20, since 37 mod 16 is 5.
                ausgangsbyte = ii >> 4;

                ushort Config_Enable = GetPAA_PSCEnable(ausgangsbyte);

                bitMask = (uint)Math.Pow(2, ii % 16);
                // enable is either 0 or exactly this instance's bit, so clearing ~enable later
                // affects no other instance in the word.
                enable = Config_Enable & bitMask;
                // Axis selects the monitored axis. CoreCycle axis values are read at Axis + 3, and
                // rotate (Axis / 2) is the module index passed to Overspeed_Limit_Processing.
                Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Axis;
                Fr_Freigabe = this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].General_flags & 1;
                rotate = Achsnummer >> 1;
                laenge = 1;
                fr = 1;

                // Position is the relative position. Speed and Acc are magnitudes, while Richtung
                // keeps the signed speed, so its sign gives the direction of travel for the
                // stop-position and PSC_SPEED_NULL checks.
                Position = (int)EmulatorForm.CoreCycle.getAxisRelPosition(Achsnummer + 3);
                Speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(Achsnummer + 3));
                Acc = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc(Achsnummer + 3));
                Richtung = (int)(EmulatorForm.CoreCycle.getAxisSpeed(Achsnummer + 3));

                // Both stop positions are looked up with the axis number as the index into the OLC
                // and ELC result arrays. loop runs A_DrivePSC before A_DriveELC and A_DriveOLC, so
                // these are the values from the previous pass (0 after Init).
                nr = A_GetStopPositionOLC((uint)Achsnummer);                //Stopweg von der OLC
                Position_R = A_GetStopPositionELC((uint)Achsnummer);        //Stopweg von der ELC

                freigabe_1oo2 = 1;

                if (enable != 0)
                {
                    // Position window. In OLC_RELATIVE mode the window is a forbidden zone: a
                    // position strictly between Minposval and Maxposval fails. The round-axis and
                    // linear branches test the same condition.
                    if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_OLC) != 0)
                    {
                        if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & OLC_RELATIVE) != 0)
                        {
                            if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & FRAM_ROTATION) != 0)
                            {
                                if ((Position > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) && (Position < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }

                            else
                            {
                                if ((Position > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) && (Position < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }

                        }
                        else
                        {
                            // Without OLC_RELATIVE the window is the allowed zone. On a round axis
                            // whose Minposval exceeds Maxposval, the zone wraps past zero: with
                            // Minposval 300 and Maxposval 60, position 100 fails (below 300 and
                            // above 60) while 350 and 30 pass. Otherwise a position below
                            // Minposval or above Maxposval fails, and the bounds themselves pass.
                            if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & FRAM_ROTATION) != 0)
                            {
                                if (this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval)
                                {
                                    if ((Position < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) && (Position > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                    {
                                        freigabe_1oo2 = 0;
                                    }
                                }
                                else
                                {
                                    if ((Position < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) || (Position > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                    {
                                        freigabe_1oo2 = 0;
                                    }
                                }
                            }
                            else
                            {
                                if ((Position < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) || (Position > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }
                            if (fr == 0)
                            {
                                freigabe_1oo2 = 0;
                            }

                        }

                        // This check runs only inside the PSC_OLC branch and tests the ELC stop
                        // position. In OLC_RELATIVE mode a stop position inside the open window
                        // fails. Otherwise only the side of travel is checked: Maxposval when
                        // moving positive, and Minposval when the signed speed is zero or
                        // negative.
                        if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_ELC) != 0)
                        {
                            if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & OLC_RELATIVE) != 0)
                            {
                                if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & FRAM_ROTATION) != 0)
                                {
                                    if ((Position_R > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) && (Position_R < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                    {
                                        freigabe_1oo2 = 0;
                                    }
                                }
                                else
                                {
                                    if ((Position_R > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval) && (Position_R < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval))
                                    {
                                        freigabe_1oo2 = 0;
                                    }
                                }
                            }
                            else if (Richtung > 0)
                            {
                                if (Position_R > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval)
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }
                            else
                            {
                                if (Position_R < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval)
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }
                        }
                        else if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_POS) != 0)
                        {
                            // PSC_POS is consulted only when PSC_ELC is clear. It applies the same
                            // direction-dependent bound to the OLC stop position nr.
                            if (Richtung > 0)
                            {
                                if (nr > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Maxposval)
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }
                            else
                            {
                                if (nr < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Minposval)
                                {
                                    freigabe_1oo2 = 0;
                                }
                            }
                        }
                        if (fr == 0)
                        {
                            freigabe_1oo2 = 0;
                        }

                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_SPEED_UP) != 0)
                    {
                        // With PSC_SPEED_UP_HYSTERESE the speed may exceed the limit for a while.
                        // Overspeed_Limit_Processing integrates the excess in accumulator slot 48
                        // + ii and fails only when the resulting distance passes AccMax. Without
                        // it, any speed strictly above Speed fails at once.
                        if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_SPEED_UP_HYSTERESE) != 0)
                        {
                            if (Overspeed_Limit_Processing(rotate, Achsnummer, this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Speed, this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].AccMax, (48 + ii)) != 0)
                            {
                                freigabe_1oo2 = 0;
                            }
                        }
                        else
                        {
                            if (Speed > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Speed)
                            {
                                freigabe_1oo2 = 0;
                            }
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_ACC) != 0)
                    {
                        // An acceleration magnitude strictly above AccMax fails; equality passes.
                        if (Acc > this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].AccMax)
                        {
                            freigabe_1oo2 = 0;
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Mode & PSC_SPEED_NULL) != 0)
                    {
                        // Requires motion in a chosen direction at no less than Speed, using the
                        // signed speed. With Speed 100 and Direction nonzero, speeds below 100
                        // fail. With Direction 0, speeds above -100 fail, so -50 fails and -150
                        // passes.
                        if (this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Direction != 0)
                        {
                            if (Richtung < this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Speed)
                            {
                                freigabe_1oo2 = 0;
                            }
                        }
                        else
                        {
                            if (Richtung > (-1 * this.EmulatorForm.SMXmodular1.Supervision.PSC[ii].Speed))
                            {
                                freigabe_1oo2 = 0;
                            }
                        }
                    }
                    // With General_flags bit 0 clear, an enabled instance fails on every pass.
                    if ((laenge == 0) || (Fr_Freigabe == 0))
                    {
                        freigabe_1oo2 = 0;
                    }
                    if (freigabe_1oo2 == 0)
                    {
                        PSCOutRegister[ausgangsbyte] &= (ushort)~(enable);
                    }
                }
                else
                {
                    // A disabled instance empties its overspeed accumulator on every pass it stays
                    // disabled, so re-enabling starts the hysteresis from zero.
                    Clear_FilterBuffer(48 + ii);
                }
            }//for ii=0...
        }

        /// <summary>
        /// Returns the unlatched word from the latest A_DrivePSC. loop reads words 0 to 3 into
        /// buffer bytes 24 to 31.
        /// </summary>
        public ushort A_Get_PSC_result(uint indexOutRegister)
        {
            return PSCOutRegister[indexOutRegister];
        }

        /// <summary>
        /// Integrates how far the speed exceeds vlimit. Each call adds |speed| - vlimit to the
        /// accumulator of Instanz, which never drops below 0, so passes under the limit drain it.
        /// The sum is scaled by the FaktorPos/FaktorSpeed ratio, divided by the passes per 1000
        /// time units and by 60 when Einheit is 5, then compared with overspeed_distance. Example:
        /// equal factors, cycle time 8 (125 passes), vlimit 100 and speed 150 for 10 passes give
        /// 500/125 = 4, which exceeds overspeed_distance 3 and returns 1.
        /// </summary>
        public uint Overspeed_Limit_Processing(int baugruppe, int axis_no, int vlimit, int overspeed_distance, int Instanz)
        {
            uint overspeed;
            int usv, anzahl, skalierung, faktor, usv_wegdiff;
            int lageDevider;
            uint akt_axis;

            // Axis parity picks slot 0 or 1 of module baugruppe for the scaling factors.
            if ((axis_no & 1) != 0)
            {
                akt_axis = 1;
            }
            else
            {
                akt_axis = 0;
            }

            // The excess is negative when the speed is under vlimit, which drains the accumulator
            // before the clamp to 0 below.
            usv = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axis_no + 2)) - vlimit;

            overspeed_distance_akku[Instanz] += usv;
            if (overspeed_distance_akku[Instanz] < 0)
            {
                overspeed_distance_akku[Instanz] = 0;
            }

            // The larger factor is divided by the smaller, so the ratio is at least 1 under
            // integer division. FaktorPos 10 and FaktorSpeed 4 give skalierung 2 and faktor 1, and
            // the remainder is dropped. A factor of 0 on the divisor side throws
            // DivideByZeroException.
            if (this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos >= this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorSpeed)
            {
                skalierung = this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos / this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorSpeed;
                faktor = 1;
            }
            else
            {
                faktor = this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorSpeed / this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos;
                skalierung = 1;
            }

            usv_wegdiff = overspeed_distance_akku[Instanz];
            usv_wegdiff *= skalierung;

            // anzahl is the number of passes per 1000 time units, so cycle time 8 gives 125. A
            // cycle time above 1000 makes it 0, and the division below then throws.
            anzahl = (int)(1000 / EmulatorForm.CoreCycle.getCfgCycleTime());

            usv_wegdiff /= anzahl;

            // Einheit 5 divides by a further 60.
            if (this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].Einheit == 5)
            {
                usv_wegdiff /= 60;
            }

            usv_wegdiff /= faktor;

            overspeed = 0;
            // Only a distance strictly greater than overspeed_distance fails; an equal distance
            // still returns 0.
            if (usv_wegdiff > overspeed_distance)
            {
                overspeed = 1;
            }
            else
            {
                overspeed = 0;
            }

            return overspeed;
        }

        /// <summary>
        /// Resets one overspeed accumulator. Slots 0 to 47 belong to MSC instances and 48 to 111 to
        /// PSC instances; indices of 112 or more are ignored.
        /// </summary>
        private void Clear_FilterBuffer(int Instanz)
        {

            if (Instanz < 112)
            {
                overspeed_distance_akku[Instanz] = 0;
            }
        }

        /// <summary>
        /// Returns PSC enable word zugriffsindex from signal 213 + 2*zugriffsindex + 1 (high byte)
        /// and signal 213 + 2*zugriffsindex (low byte). For example, word 2 uses signals 218 and
        /// 217.
        /// </summary>
        public ushort GetPAA_PSCEnable(int zugriffsindex)
        {

            ushort eingang;
            int index;

            index = zugriffsindex << 1;

            eingang = (ushort)EmulatorForm.CoreCycle.getSignalValueModular(213 + index + 1);
            eingang <<= 8;
            eingang |= (ushort)EmulatorForm.CoreCycle.getSignalValueModular(213 + index);

            return eingang;
        }
        #endregion

        #region DMC

        /// <summary>
        /// Releases both DMC registers (12 bits, one per instance) and clears all references,
        /// deviations and capture locks.
        /// </summary>
        public void A_DriveDMC_Init()
        {
            int jj;

            DMCOutRegister = 0xFFF;
            DMCOutRegister_PA = 0xFFF;
            for (jj = 0; jj < 12; jj++)
            {
                DMC_PosDif[jj] = 0;
                DMC_Lock[jj] = 0;
                DMCPosition[jj] = 0;

            }
        }
        /// <summary>
        /// For each of the 12 DMC instances enabled with code 1 or 2, captures a reference position
        /// once, and again on each axis align change. With DMC_POSV_CHECK it checks how far the
        /// axis has moved back from the reference, where code 1 tracks the highest position and
        /// code 2 the lowest. With DMC_SPEED_CHECK it checks speed against the opposite direction.
        /// Codes 0 and 3 unlock the instance. A failing instance clears its bit in DMCOutRegister,
        /// which is then ANDed into the latched DMCOutRegister_PA.
        /// </summary>
        public void A_DriveDMC()
        {
            int DMC_Nummer;
            uint bitMask, ausgangsbyte;
            int Achsnummer, frei, freigabe_stoerung, Position;
            int Speed;
            bool Flanke;
            int enable;
            uint baug;

            DMCOutRegister = 0xFFF;
            for (DMC_Nummer = 0; DMC_Nummer < 12; DMC_Nummer++)
            {

                // Instances share module indices in pairs: instances 4 and 5 both use module 2 for
                // the singleturn scaling.
                baug = (uint)DMC_Nummer >> 1;
                Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Axis;
                int DMC_Fr_Freigabe = 1;
                uint stoerung = 1;

                freigabe_stoerung = 1;

                enable = GetPAA_DMCEnable((uint)DMC_Nummer);
                // Instance n uses result bit n, up to 0x800 for instance 11.
                bitMask = (uint)Math.Pow(2, DMC_Nummer);

                // DMC works on the absolute position from getAxisPos, with Axis + 3 as the
                // CoreCycle index.
                Flanke = EmulatorForm.CoreCycle.getAxisAlignChange(Achsnummer + 3);
                Position = (int)EmulatorForm.CoreCycle.getAxisPos(Achsnummer + 3);
                Speed = (int)EmulatorForm.CoreCycle.getAxisSpeed(Achsnummer + 3);
                if (enable == 1 || enable == 2)
                {
                    // The non-short-circuit | evaluates both operands and gives the same result as
                    // ||. The reference is captured on the first enabled pass and captured again
                    // on every align change.
                    if ((DMC_Lock[DMC_Nummer] == 0) | Flanke)
                    {
                        DMC_Lock[DMC_Nummer] = 1;
                        DMCPosition[DMC_Nummer] = Position;
                        // On an align change the fresh position is shifted by the last deviation,
                        // plus for code 1 and minus for code 2, so the deviation survives the
                        // jump. Example: DMC_PosDif 5 and new position 1000 with code 1 give
                        // reference 1005.
                        if (Flanke)
                        {
                            if (enable == 1)
                            {
                                DMCPosition[DMC_Nummer] += DMC_PosDif[DMC_Nummer];
                            }
                            else
                            {
                                DMCPosition[DMC_Nummer] -= DMC_PosDif[DMC_Nummer];
                            }
                        }
                        // Plausibility check on the captured reference: it must be above 0 and
                        // below twice the position. With position 1000 only 1 to 1999 pass, and a
                        // position of 0 or less always fails on the capture pass.
                        if (DMCPosition[DMC_Nummer] <= 0 || DMCPosition[DMC_Nummer] >= Position << 1)
                        {
                            freigabe_stoerung = 0;
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Mode & DMC_POSV_CHECK) != 0)
                    {
                        if (enable == 1)
                        {
                            // Modes bit 2, the same bit as FRAM_ROTATION, marks a round axis. For
                            // code 1 the reference follows the position while the signed speed is
                            // not negative, so the deviation grows only while the axis moves
                            // backwards. A_Berechne_Singleturn_Differenz handles the crossing of a
                            // full turn.
                            if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & 4) != 0)
                            {
                                if (Speed >= 0)
                                {
                                    DMCPosition[DMC_Nummer] = Position;
                                }
                                DMC_PosDif[DMC_Nummer] = A_Berechne_Singleturn_Differenz(baug, (uint)Achsnummer, (uint)DMC_Nummer, Position);

                            }
                            else
                            {
                                // Linear axis, code 1: the reference holds the highest position
                                // seen, so the deviation is how far the axis has come back from
                                // it. Example: with reference 500, position 520 raises it to 520
                                // with deviation 0; position 510 then gives 10, which fails for
                                // Limit 8.
                                if (Position > DMCPosition[DMC_Nummer])
                                {
                                    DMCPosition[DMC_Nummer] = Position;
                                }
                                if (Position >= DMCPosition[DMC_Nummer])
                                {
                                    DMC_PosDif[DMC_Nummer] = (Position - DMCPosition[DMC_Nummer]);
                                }

                                else
                                {
                                    DMC_PosDif[DMC_Nummer] = (DMCPosition[DMC_Nummer] - Position);
                                }
                            }
                            // Only a deviation strictly greater than Limit fails.
                            if (DMC_PosDif[DMC_Nummer] > this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Limit)
                            {
                                freigabe_stoerung = 0;
                            }
                        }
                        if (enable == 2)
                        {
                            if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & 4) != 0)
                            {
                                if (Speed <= 0)
                                {
                                    DMCPosition[DMC_Nummer] = Position;
                                }
                                // For code 2 the reference follows while the speed is not
                                // positive. The singleturn result is negated so that movement back
                                // in the positive direction gives a positive deviation that can be
                                // compared with Limit.
                                DMC_PosDif[DMC_Nummer] = A_Berechne_Singleturn_Differenz(baug, (uint)Achsnummer, (uint)DMC_Nummer, Position);
                                DMC_PosDif[DMC_Nummer] = (-1) * DMC_PosDif[DMC_Nummer];

                            }
                            else
                            {
                                // Linear axis, code 2: the reference holds the lowest position
                                // seen, and the deviation is how far the axis is above it.
                                if (Position < DMCPosition[DMC_Nummer])
                                {
                                    DMCPosition[DMC_Nummer] = Position;
                                }
                                if (Position >= DMCPosition[DMC_Nummer])
                                {
                                    DMC_PosDif[DMC_Nummer] = (Position - DMCPosition[DMC_Nummer]);
                                }

                                else
                                {
                                    DMC_PosDif[DMC_Nummer] = (DMCPosition[DMC_Nummer] - Position);
                                }
                            }
                            if (DMC_PosDif[DMC_Nummer] > this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Limit)
                            {
                                freigabe_stoerung = 0;
                            }
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Mode & DMC_SPEED_CHECK) != 0)
                    {
                        // The speed check zeroes the stored deviation. If DMC_POSV_CHECK is also
                        // set, the position check above has already used this pass's deviation,
                        // but the value carried into the next align change is 0.
                        DMC_PosDif[DMC_Nummer] = 0;
                        if (enable == 1)
                        {
                            // Code 1 fails for a signed speed below -Limit, and code 2 for a speed
                            // above Limit, so speed in the enabled direction never fails this
                            // check. The else branch covers only code 2, because the outer test
                            // admits only 1 and 2.
                            if (Speed < (-1 * this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Limit))
                            {
                                freigabe_stoerung = 0;
                            }
                        }
                        else
                        {
                            if (Speed > this.EmulatorForm.SMXmodular1.Supervision.DMC[DMC_Nummer].Limit)
                            {
                                freigabe_stoerung = 0;
                            }
                        }
                    }
                }
                else
                {
                    // Codes 0 and 3 clear the lock, so re-enabling captures a fresh reference. The
                    // stored deviation is kept.
                    DMC_Lock[DMC_Nummer] = 0;
                }

                if ((DMC_Fr_Freigabe == 0) || (stoerung == 0))
                {
                    freigabe_stoerung = 0;
                }
                if (freigabe_stoerung == 0)
                {
                    // XOR with 0xFFF clears only this instance's bit within the 12 used bits.
                    DMCOutRegister &= (ushort)(bitMask ^ 0xFFF);
                }
            }//for DMC_Nummer=0...
            // Latching: once a bit is cleared it stays cleared in DMCOutRegister_PA until
            // A_DriveDMC_Reset, even if the instance passes again.
            DMCOutRegister_PA &= DMCOutRegister;
        }
        /// <summary>
        /// Returns the latched word; loop writes it to buffer bytes 6 and 7.
        /// </summary>
        public ushort A_Get_DMC_result()
        {
            return DMCOutRegister_PA;
        }
        /// <summary>
        /// Releases the latch only. References, deviations and locks are kept, so an instance that
        /// still fails clears its bit again on the next pass.
        /// </summary>
        public void A_DriveDMC_Reset()
        {
            DMCOutRegister_PA = 0xFFF;
        }
        /// <summary>
        /// Returns DMCPosition[DMC_instance] minus akt_position on a circle of hilfsachse =
        /// 360*FaktorPos units, wrapping when the plain difference would cross the zero point. Half
        /// a turn, held in Position, splits the cases. Example with FaktorPos 1: position 10 and
        /// reference 350 give -(10 + 360 - 350) = -20; position 350 and reference 10 give 360 - 350
        /// + 10 = 20; position 100 and reference 150 give 50.
        /// </summary>
        public int A_Berechne_Singleturn_Differenz(uint baugruppe, uint axis, uint DMC_instance, int akt_position)
        {

            int Position, Position_neu, hilfsachse = 0;
            uint Instanz = DMC_instance;
            uint akt_axis;

            // Axis parity picks slot 0 or 1 of module baugruppe for FaktorPos.
            if ((axis & 1) != 0)
            {
                akt_axis = 1;
            }
            else
            {
                akt_axis = 0;
            }

            Position = 180 * this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos;
            hilfsachse = 360 * this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos;
            // Position holds half a turn here, not an axis position. For akt_position in the first
            // half, a reference up to half a turn ahead, or anywhere behind, gives the plain
            // difference. A reference further ahead is taken as lying behind across zero.
            if (akt_position <= Position) //Normiertungsreserve > 180 deg
            {
                if ((akt_position <= DMCPosition[Instanz]) && (DMCPosition[Instanz] < (akt_position + Position)))
                {
                    Position_neu = DMCPosition[Instanz] - akt_position;
                }
                else if (DMCPosition[Instanz] < akt_position)
                {
                    Position_neu = DMCPosition[Instanz] - akt_position;
                }
                else
                {

                    // A reference at least half a turn ahead of a first-half position is counted
                    // backwards across zero, which gives a negative result.
                    Position_neu = (-1) * (akt_position + (hilfsachse - DMCPosition[Instanz]));

                }
            }
            else if ((akt_position > DMCPosition[Instanz]) && (DMCPosition[Instanz] >= (akt_position - Position)))
            {
                Position_neu = DMCPosition[Instanz] - akt_position;
            }
            else if (DMCPosition[Instanz] > akt_position)
            {
                Position_neu = DMCPosition[Instanz] - akt_position;
            }
            else
            {

                // A reference more than half a turn behind a second-half position is counted
                // forward across zero, which gives a positive result.
                Position_neu = hilfsachse - akt_position + DMCPosition[Instanz];
            }
            // A difference of exactly one full turn is the same point and is reported as 0. A
            // reference equal to a second-half position reaches the last branch and gives a full
            // turn, so it also becomes 0.
            if ((Position_neu == hilfsachse) || (Position_neu == -(hilfsachse)))
            {
                Position_neu = 0;
            }
            return Position_neu;
        }

        /// <summary>
        /// Builds a 24-bit word from signals 192, 191 and 190 (190 lowest) and returns the two bits
        /// of instance zugriffsindex. Instance 5 uses shift 10, which is bits 2 and 3 of signal
        /// 191. Values 1 and 2 enable the instance; 0 and 3 unlock it.
        /// </summary>
        public ushort GetPAA_DMCEnable(uint zugriffsindex)
        {
            uint eingang;
            Byte rotate;

            eingang = (uint)(((EmulatorForm.CoreCycle.getSignalValueModular(192) << 8) | EmulatorForm.CoreCycle.getSignalValueModular(191)) << 8) | EmulatorForm.CoreCycle.getSignalValueModular(190);

            rotate = (Byte)(zugriffsindex << 1);

            return (ushort)((eingang >> rotate) & 3);
        }

        #endregion

        #region ELC

        /// <summary>
        /// Releases both ELC registers and clears the stop positions and stop distances of all 12
        /// instances.
        /// </summary>
        public void A_DriveELC_Init()
        {
            uint jj;

            ELC_OutRegister = 0xFFF;
            ELC_OutRegister_PA = 0xFFF;

            for (jj = 0; jj < 12; jj++)
            {
                ELC_StopPos[jj] = 0;
                ELC_StopDistanz[jj] = 0;
            }
        }
        /// <summary>
        /// For each of the 12 ELC instances, predicts the stop distance from the current speed
        /// (TypCurve 1 quadratic, TypCurve 2 jerk-limited) and the stop position, even when the
        /// instance is not enabled; A_DrivePSC also reads these values. An enabled instance fails
        /// when its stop position leaves [PosMin, PosMax], and General_flags bit 0 clear fails it
        /// unconditionally. Failures are latched in ELC_OutRegister_PA.
        /// </summary>
        public void A_DriveELC()
        {
            int Position, Position_R, Drehzahl, Beschleunigung;
            int BeschleunigungMax, BeschleunigungAbs, Ruckbegrenzung, Skalierung, laenge;
            float Distanz_1, Distanz_2, Distanz_3, Distanz_4, Distanz_5, Distanz_6;
            int SkalierungQ, BSkalierung, Normativ, Achnummer;
            int Timebase;
            uint bitMask, Ausgangsbyte;
            uint ELC_Nummer, Erlaubnis_Steuersignalbehandlung;
            uint akt_axis;
            uint Fr_Freigabe, stoerung;


            ELC_OutRegister = 0xFFF;
            int ii;
            for (ii = 0; ii < 12; ii++)
            {

                // ii/2 is used as the module index into AchsBG, not as an output byte, so
                // instances 6 and 7 read module 3.
                Ausgangsbyte = (uint)ii >> 1;

                Achnummer = this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].Axis;
                Fr_Freigabe = (uint)(this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].General_flags & 0x01);
                laenge = 1;
                bitMask = (uint)Math.Pow(2, ii);

                // The enable word is reduced to this instance's bit, so a nonzero value means the
                // instance is enabled.
                Erlaubnis_Steuersignalbehandlung = GetPAA_ELCEnable() & bitMask;
                stoerung = 1;


                Position = (int)this.EmulatorForm.CoreCycle.getAxisPos(Achnummer + 3);
                Drehzahl = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(Achnummer + 3);
                Beschleunigung = (int)this.EmulatorForm.CoreCycle.getAxisAcc(Achnummer + 3);
                BeschleunigungMax = this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].AccMax;
                Ruckbegrenzung = this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].AccDiffMax;

                if ((Achnummer & 1) != 0)
                {
                    akt_axis = 1;
                }
                else
                {
                    akt_axis = 0;
                }

                // Integer ratio FaktorPos/FaktorSpeed. If FaktorPos is the smaller factor the
                // ratio truncates to 0 and every stop distance becomes 0. FaktorSpeed 0 throws.
                BSkalierung = this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].FaktorPos;
                BSkalierung /= this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].FaktorSpeed;

                // Timebase 60 applies when Einheit is 5 and divides into the result; otherwise 1
                // leaves it unchanged.
                if (this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].Einheit == 5)
                {
                    Timebase = 60;
                }
                else
                {
                    Timebase = 1;
                }

                if (this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].TypCurve == 1)
                    //Stopweg nach DIN ist Quadratischer Geschwindigkeitsverlauf                    
                {
                    // TypCurve 1: speed squared over twice AccMax, in integer steps. Example:
                    // speed 100, AccMax 50, BSkalierung 2 and Timebase 1 give 10000/100 = 100,
                    // then 200. AccMax 0 throws, and in C#'s default unchecked context the square
                    // wraps for speed magnitudes above 46340.
                    ELC_StopDistanz[ii] = Drehzahl * Drehzahl;
                    ELC_StopDistanz[ii] /= (2 * BeschleunigungMax);
                    ELC_StopDistanz[ii] *= BSkalierung;
                    ELC_StopDistanz[ii] /= Timebase;
                }
                else if (this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].TypCurve == 2)        // Stopweg nach S-Geschwindigkeitsprofil
                {
                    //Eingangsabschnitt des Stoppweges
                    if (Drehzahl >= 0)
                        Normativ = Drehzahl;
                    else
                        Normativ = -Drehzahl;

                    // Both inputs are reduced to magnitudes, and the acceleration magnitude is
                    // capped at AccMax before use.
                    if (Beschleunigung >= 0)
                        BeschleunigungAbs = Beschleunigung;
                    else
                        BeschleunigungAbs = -Beschleunigung;

                    if (BeschleunigungAbs >= BeschleunigungMax)
                        BeschleunigungAbs = BeschleunigungMax;

                    // Let a be the capped acceleration, A = AccMax, J = Ruckbegrenzung, T =
                    // Timebase. Skalierung (S) is |v| + a²/2J. Distanz_3 is A³/(6J²T), Distanz_4
                    // is S·A/(JT) minus Distanz_3, and Distanz_5 is S²/(2AT) minus S·A/(2JT).
                    // Distanz_6 is |v|·a/(JT) + a³/(4J²T) when acceleration and speed share a
                    // sign, and a³/(6J²T) − |v|·a/(JT) otherwise.
                    SkalierungQ = BeschleunigungAbs * Timebase;
                    Distanz_1 = (long)SkalierungQ * SkalierungQ;
                    Distanz_2 = Distanz_1 / Ruckbegrenzung;
                    Distanz_2 /= (2 * Timebase * Timebase);
                    Skalierung = Normativ + (int)Distanz_2;

                    Distanz_1 = BeschleunigungMax;
                    Distanz_3 = Distanz_1 * Distanz_1 * Distanz_1 * Timebase * Timebase * Timebase / (6 * Ruckbegrenzung);
                    Distanz_3 /= Ruckbegrenzung;
                    Distanz_3 /= Timebase * Timebase * Timebase * Timebase;

                    Distanz_1 = (long)Skalierung * BeschleunigungMax;
                    Distanz_2 = Distanz_1 * Timebase / (Ruckbegrenzung * Timebase * Timebase);
                    Distanz_4 = Distanz_2 - Distanz_3;

                    Distanz_1 = (long)Skalierung * Skalierung;
                    Distanz_1 /= BeschleunigungMax;
                    Distanz_1 /= 2 * Timebase;
                    Distanz_5 = Distanz_1 - Distanz_2 / 2;

                    //Ausgangsabschnitt des Stoppweges
                    if ((Beschleunigung >= 0 && Drehzahl >= 0) || (Beschleunigung <= 0 && Drehzahl <= 0))
                    {
                        Distanz_1 = (long)Normativ * SkalierungQ;
                        Distanz_1 /= Ruckbegrenzung;
                        Distanz_1 /= Timebase * Timebase;

                        Distanz_2 = SkalierungQ;
                        Distanz_2 = Distanz_2 * Distanz_2 * Distanz_2 / Ruckbegrenzung;
                        Distanz_2 /= Ruckbegrenzung;
                        Distanz_2 /= 4;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_6 = Distanz_1 + Distanz_2;
                    }
                    else
                    {
                        Distanz_1 = (long)Normativ * SkalierungQ;
                        Distanz_1 /= Ruckbegrenzung;
                        Distanz_1 /= Timebase * Timebase;

                        Distanz_2 = SkalierungQ;
                        Distanz_2 = Distanz_2 * Distanz_2 * Distanz_2 / (6 * Ruckbegrenzung);
                        Distanz_2 /= Ruckbegrenzung;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_6 = Distanz_2 - Distanz_1;
                    }
                    // The float sum is truncated to int and then multiplied by BSkalierung.
                    // Example: v 100, a 0, A 10, J 5 and T 1 give Skalierung 100, Distanz_3 about
                    // 6.67, Distanz_4 about 193.33, Distanz_5 400 and Distanz_6 0, so the total is
                    // about 600.
                    ELC_StopDistanz[ii] = (int)(Distanz_4 + Distanz_3 + Distanz_5 + Distanz_6);
                    ELC_StopDistanz[ii] *= BSkalierung;
                }
                //ELC Stopposition
                if (Drehzahl > 0)
                {
                    // A positive speed puts the stop ahead of the position. On a round axis (Modes
                    // bit 2 of AchsBG[0].Axis[Achnummer]), one full turn of 360*FaktorPos is
                    // subtracted once the result reaches it. Example: FaktorPos 10, position 3500
                    // and distance 200 give 3700, stored as 100.
                    ELC_StopPos[ii] = Position + ELC_StopDistanz[ii];

                    if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achnummer].Modes & 4) != 0)//Bit 2: Fram modus
                    {
                        Skalierung = 360 * this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achnummer].FaktorPos;
                        if (ELC_StopPos[ii] >= Skalierung)
                        {
                            ELC_StopPos[ii] = ELC_StopPos[ii] - Skalierung;
                        }
                    }

                    // The window is checked on both sides in either direction, but only an enabled
                    // instance fails; a disabled one just stores its stop position.
                    if (((ELC_StopPos[ii] > this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].PosMax) || (ELC_StopPos[ii] < this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].PosMin))
                        && (Erlaubnis_Steuersignalbehandlung != 0))
                    {
                        stoerung = 0;
                    }
                }
                else
                {
                    // Zero or negative speed subtracts the distance. With speed 0 and TypCurve 1
                    // the distance is 0, so the stop position equals the position. A negative
                    // result on a round axis gets one full turn added.
                    ELC_StopPos[ii] = Position - ELC_StopDistanz[ii];
                    if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achnummer].Modes & 4) != 0)//Bit 2: Fram modus
                    {
                        Skalierung = 360 * this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achnummer].FaktorPos;

                        if (ELC_StopPos[ii] < 0)
                        {
                            ELC_StopPos[ii] = ELC_StopPos[ii] + Skalierung;
                        }
                    }

                    if ((ELC_StopPos[ii] < this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].PosMin) || (ELC_StopPos[ii] > this.EmulatorForm.SMXmodular1.Supervision.ELC[ii].PosMax))
                    {
                        if (Erlaubnis_Steuersignalbehandlung != 0)
                        {
                            stoerung = 0;
                        }
                    }
                }

                if ((Fr_Freigabe == 0) || (laenge == 0))
                {
                    stoerung = 0;
                }
                if (stoerung == 0)
                {
                    // Clears this instance's bit within the 12 used bits; ELC_OutRegister_PA then
                    // keeps it cleared until A_DriveELC_Reset.
                    ELC_OutRegister &= (ushort)(bitMask ^ 0xFFF);
                }
            } //end for(ii=0;ii... 

            ELC_OutRegister_PA &= ELC_OutRegister;
        }
        public ushort A_Get_ELC_result()
        {
            return ELC_OutRegister_PA;
        }
        /// <summary>
        /// Returns the stop position that A_DriveELC stored for instance axis_no on its latest
        /// pass; A_DrivePSC passes an axis number here.
        /// </summary>
        public int A_GetStopPositionELC(uint axis_no)
        {
            return ELC_StopPos[axis_no];
        }
        /// <summary>
        /// Returns the stored stop distance of instance axis_no. For TypCurve values other than 1
        /// and 2 it is whatever the last computing pass left, which is 0 after Init.
        /// </summary>
        public int A_GetStopDistanzELC(uint axis_no)
        {
            return ELC_StopDistanz[axis_no];
        }
        public void A_DriveELC_Reset()
        {
            ELC_OutRegister_PA = 0xFFF;
        }

        /// <summary>
        /// Builds the ELC enable word with signal 196 as the high byte and signal 197 as the low
        /// byte, so instances 0 to 7 come from signal 197 and instances 8 to 11 from bits 0 to 3 of
        /// signal 196.
        /// </summary>
        public ushort GetPAA_ELCEnable()
        {
            ushort eingang;

            eingang = this.EmulatorForm.CoreCycle.getSignalValueModular(196);
            eingang <<= 8;
            eingang |= EmulatorForm.CoreCycle.getSignalValueModular(197);
            return eingang;
        }
        #endregion

        #region JSS

        /// <summary>
        /// Releases both JSS registers and clears the locks, references and stored differences of
        /// all 12 instances.
        /// </summary>
        public void A_DriveJSS_Init()
        {
            uint jj;

            JSSOutRegister = 0xFFF;
            JSSOutRegister_PA = 0xFFF;

            for (jj = 0; jj < 12; jj++)
            {
                JSS_Lock[jj] = 0;
                JSSPosition[jj] = 0;
                JSSPosDiff[jj] = 0;
            }
        }

        /// <summary>
        /// For each of the 12 JSS instances enabled with code 1 or 2, captures a reference position
        /// on the first enabled pass and on every axis align change. With JSS_PP_CHECK set in
        /// ActivationSource, reference minus position must stay within an asymmetric band: from
        /// -StepMeasure to Limit for code 1, and from -Limit to StepMeasure for code 2. Example for
        /// code 1 with StepMeasure 5, Limit 20 and reference 1000: position 990 gives 10 and
        /// passes, while position 1010 gives -10 and fails.
        /// </summary>
        public void A_DriveJSS()
        {
            int Position, Speed, PositionAkt;
            uint bitMask, Instanz, Freigabe;
            uint JSS_Nummer, Ausgang_Bit, Fr_Freigabe, Ausgangsbyte;
            uint enable, eingang, Achsnummer;
            int jj, hilfs_Position, hilfs_Position2, Tiefe, Sollwert, Istwert_Diff, sollwinkel;
            bool Flanke;
            JSSOutRegister = 0xFFF;

            for (JSS_Nummer = 0; JSS_Nummer < 12; JSS_Nummer++)
            {

                // The instance number divided by 2 serves as the module index for the singleturn
                // scaling.
                Ausgangsbyte = (JSS_Nummer >> 1);

                Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].Axis;
                Fr_Freigabe = 1;
                Freigabe = 1;

                enable = GetPAA_JSSEnable(JSS_Nummer);
                bitMask = (uint)Math.Pow(2, JSS_Nummer);

                PositionAkt = (int)this.EmulatorForm.CoreCycle.getAxisPos((int)Achsnummer + 3);
                Flanke = this.EmulatorForm.CoreCycle.getAxisAlignChange((int)Achsnummer + 3);

                Freigabe = 1;

                if (enable == 1 || enable == 2)
                {
                    // On an align change the stored difference is added back for both codes,
                    // whereas DMC subtracts it for code 2.
                    if ((JSS_Lock[JSS_Nummer] == 0) | Flanke)
                    {
                        JSS_Lock[JSS_Nummer] = 1;
                        JSSPosition[JSS_Nummer] = PositionAkt;
                        if (Flanke == true)
                        {
                            JSSPosition[JSS_Nummer] = JSSPosition[JSS_Nummer] + JSSPosDiff[JSS_Nummer];
                        }
                        // The plausibility check allows a reference from 0 up to twice the
                        // position, inclusive at both ends, which is wider than the DMC test.
                        if (JSSPosition[JSS_Nummer] < 0 || JSSPosition[JSS_Nummer] > PositionAkt << 1)
                        {
                            Freigabe = 0;
                        }
                    }

                    if ((this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].ActivationSource & JSS_PP_CHECK) != 0)
                    {
                        // On a round axis the difference comes from
                        // A_Berechne_Singleturn_DifferenzJSS and JSSPosDiff is not updated. On a
                        // linear axis the difference is stored for the next align change.
                        if ((this.EmulatorForm.SMXmodular1.AchsBG[0].Axis[Achsnummer].Modes & FRAM_ROTATION) != 0)
                        {
                            hilfs_Position = A_Berechne_Singleturn_DifferenzJSS(Ausgangsbyte, Achsnummer, JSS_Nummer, PositionAkt);
                        }
                        else
                        {
                            hilfs_Position = JSSPosition[JSS_Nummer] - PositionAkt;
                            JSSPosDiff[JSS_Nummer] = hilfs_Position;
                        }
                        // Both comparisons are strict, so a difference exactly at -StepMeasure or
                        // at Limit still passes.
                        if (enable == 1) // Vorzeichen zur Position
                        {
                            if ((hilfs_Position < (-1 * this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].StepMeasure)) || (hilfs_Position > this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].Limit))
                                Freigabe = 0;
                        }
                        else
                        {
                            if ((hilfs_Position > this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].StepMeasure) || (hilfs_Position < (-1 * this.EmulatorForm.SMXmodular1.Supervision.JSS[JSS_Nummer].Limit)))
                                Freigabe = 0;
                        }

                    } // ende ist JSS_PPCHECK aktiviert


                }
                else
                {
                    // Disabling clears the lock and the stored difference, so the next enable
                    // captures a fresh, unshifted reference.
                    JSS_Lock[JSS_Nummer] = 0;
                    JSSPosDiff[JSS_Nummer] = 0;
                }


                if (Fr_Freigabe == 0 || (Freigabe == 0))
                {
                    Freigabe = 0;
                }

                if (Freigabe == 0)
                {
                    // Clears this instance's bit; JSSOutRegister_PA latches it until
                    // A_DriveJSS_Reset.
                    JSSOutRegister &= (ushort)(bitMask ^ 0xFFF);
                }
            }//for JSS_NUMMER =0...

            JSSOutRegister_PA &= JSSOutRegister;

        }

        /// <summary>
        /// Returns the latched JSS word; loop writes it to buffer bytes 8 and 9.
        /// </summary>
        public ushort A_Get_JSS_result()
        {
            return JSSOutRegister_PA;
        }

        public void A_DriveJSS_Reset()
        {
            JSSOutRegister_PA = 0xFFF;
        }

        /// <summary>
        /// Same circular difference as A_Berechne_Singleturn_Differenz, applied to
        /// JSSPosition[DMC_instance]. It returns the reference minus akt_position, wrapped across
        /// zero when the plain difference exceeds half a turn of 360*FaktorPos, and 0 for exactly a
        /// full turn.
        /// </summary>
        public int A_Berechne_Singleturn_DifferenzJSS(uint baugruppe, uint axis, uint DMC_instance, int akt_position)
        {

            int Position, Position_neu, hilfsachse;
            uint Instanz = DMC_instance;
            uint akt_axis;

            if ((axis & 1) != 0)
            {
                akt_axis = 1;
            }
            else
            {
                akt_axis = 0;
            }

            Position = 180 * this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos;
            hilfsachse = 360 * this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[akt_axis].FaktorPos;
            if (akt_position <= Position) //Normiertungsreserve > 180 deg
            {
                if ((akt_position <= JSSPosition[Instanz]) && (JSSPosition[Instanz] < (akt_position + Position)))
                {
                    Position_neu = JSSPosition[Instanz] - akt_position;
                }
                else if (JSSPosition[Instanz] < akt_position)
                {
                    Position_neu = JSSPosition[Instanz] - akt_position;
                }
                else
                {

                    Position_neu = (-1) * (akt_position + (hilfsachse - JSSPosition[Instanz]));

                }
            }
            else if ((akt_position > JSSPosition[Instanz]) && (JSSPosition[Instanz] >= (akt_position - Position)))
            {
                Position_neu = JSSPosition[Instanz] - akt_position;
            }
            else if (JSSPosition[Instanz] > akt_position)
            {
                Position_neu = JSSPosition[Instanz] - akt_position;
            }
            else
            {

                Position_neu = hilfsachse - akt_position + JSSPosition[Instanz];
            }
            if ((Position_neu == hilfsachse) || (Position_neu == -(hilfsachse)))
            {
                Position_neu = 0;
            }
            return Position_neu;
        }
        /// <summary>
        /// Builds a 24-bit word from signals 195, 194 and 193 (193 lowest), with two bits per
        /// instance. Instance 9 uses shift 18, which is bits 2 and 3 of signal 195.
        /// </summary>
        public ushort GetPAA_JSSEnable(uint zugriffsindex)
        {
            uint eingang;
            int rotate;

            eingang = (uint)(((EmulatorForm.CoreCycle.getSignalValueModular(195) << 8) | EmulatorForm.CoreCycle.getSignalValueModular(194)) << 8) | EmulatorForm.CoreCycle.getSignalValueModular(193);

            rotate = (byte)(zugriffsindex << 1);

            return (ushort)((eingang >> rotate) & 3);
        }

        #endregion

        #region OLC
        /// <summary>
        /// Releases both OLC registers, clears stop positions, stop distances and SMC_OLCEnable,
        /// and resets the teach-in state of all 12 instances.
        /// </summary>
        public void A_DriveOLC_Init()
        {
            int ii;

            OLCOutRegister = 0xFFF;
            OLCOutRegister_PA = 0xFFF;

            for (ii = 0; ii < 12; ii++)
            {
                StopPos[ii] = 0;
                StopDistanz[ii] = 0;
                SMC_OLCEnable[ii] = 0;
            }

            A_DriveOLC_TeachIn_Init();
        }
        /// <summary>
        /// Puts every instance's teach-in machine into state 0 with all counters, flags and locks
        /// cleared. State 0 then counts 12 passes before the first target becomes valid.
        /// </summary>
        public void A_DriveOLC_TeachIn_Init()
        {
            uint AchsNummer;
            for (AchsNummer = 0; AchsNummer < 12; AchsNummer++)
            {
                OLCT_State[AchsNummer] = 0;
                OLCT_ZSC_Enable[AchsNummer] = 0;
                OLCT_Enable[AchsNummer] = 0;
                OLCT_Enable_K1[AchsNummer] = 0;
                OLCT_Timer[AchsNummer] = 0;
                OLCT_Valid[AchsNummer] = 0;
                OLCT_VFRAM_count[AchsNummer] = 0;
                OLCT_Lock[AchsNummer] = 0;
            }
        }
        /// <summary>
        /// For each of the 12 OLC instances, predicts the stop position as A_DriveELC does and
        /// compares it with a target. With Mode bit 0 clear the target is the configured Pos. With
        /// it set, a teach-in state machine runs, and the target is the axis position at CoreCycle
        /// index Axis + 2, shifted by Pos in the enabled direction once a taught value is valid.
        /// The low two bits of the enable nibble select the direction checks and the high two bits
        /// are the teach-in inputs. Failures are latched in OLCOutRegister_PA.
        /// </summary>
        public void A_DriveOLC()
        {

            int Position, Position_R, Drehzahl, Beschleunigung;
            int BeschleunigungMax, BeschleunigungAbs, Ruckbegrenzung, Skalierung, laenge;
            int bitMask;
            float Distanz_1, Distanz_2, Distanz_3, Distanz_4, Distanz_5, Distanz_6;
            int BSkalierung, Speed, Achsnummer;

            int Timebase;
            uint OLC_Fr_Freigabe, stoerung, OLC_stoerung;
            uint OLC_Nummer;
            uint status = 0, tempvar2, Ausgangsbyte, Als_Impuls;
            uint fr_Freigabe;
            uint hilfsvar;
            int Normativ;
            uint WSkalierung;
            long SkalierungQ;
            uint akt_axis;
            int akt_pos;
            uint taktung;
            uint teachStart, teachSignal;
            int OLC_Enable;

            OLCOutRegister = 0xFFF;

            // hilfsvar is the cycle time divided by 8 and is added to the teach-in timers on each
            // pass; the timers time out at 375. Cycle time 16 gives 2 per pass and a timeout after
            // 188 passes. A cycle time below 8 gives 0, and the timers never advance.
            hilfsvar = EmulatorForm.CoreCycle.getCfgCycleTime();
            hilfsvar >>= 3;
            int ii;
            for (ii = 0; ii < 12; ii++)
            {

                Ausgangsbyte = (uint)ii >> 1;

                Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Axis;
                fr_Freigabe = 1;
                stoerung = 1;
                bitMask = (int)Math.Pow(2, ii);
                OLC_Fr_Freigabe = (uint)(this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].General_flags & 0x01);

                OLC_Enable = GetPAA_OLC_Enable((uint)ii);

                // Bits 2 and 3 of the nibble become OLCT_Enable bit 0 (teachStart) and bit 1
                // (teachSignal). The masked OLC_Enable keeps bit 0 for the plus-side check and bit
                // 1 for the minus-side check.
                OLCT_Enable[ii] = (uint)OLC_Enable;
                OLCT_Enable[ii] = OLCT_Enable[ii] >> 2;


                OLC_Enable = OLC_Enable & 3;

                Position = (int)EmulatorForm.CoreCycle.getAxisPos(Achsnummer + 3);
                Speed = (int)EmulatorForm.CoreCycle.getAxisSpeed(Achsnummer + 3);
                Beschleunigung = (int)EmulatorForm.CoreCycle.getAxisAcc(Achsnummer + 3);
                BeschleunigungMax = this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].AccMax;
                Ruckbegrenzung = this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].AccDiffMax;

                if ((Achsnummer & 1) != 0)
                {
                    akt_axis = 1;
                }
                else
                {
                    akt_axis = 0;
                }
                // Same module-index and Timebase derivation as A_DriveELC: instance ii reads
                // module ii/2, and axis parity picks the slot.
                BSkalierung = this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].FaktorPos;
                BSkalierung /= this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].FaktorSpeed;

                if (this.EmulatorForm.SMXmodular1.AchsBG[Ausgangsbyte].Axis[akt_axis].Einheit == 5)
                {
                    Timebase = 60;
                }
                else
                {
                    Timebase = 1;
                }

                if (this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].TypCurve == 1)
                //Stopweg nach DIN ist Quadratischer Geschwindigkeitsverlauf
                {
                    // TypCurve 1 matches A_DriveELC: speed squared over 2*AccMax, times
                    // BSkalierung, divided by Timebase.
                    StopDistanz[ii] = Speed * Speed;
                    StopDistanz[ii] /= (2 * BeschleunigungMax);
                    StopDistanz[ii] *= BSkalierung;
                    StopDistanz[ii] /= Timebase;
                }
                else if (this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].TypCurve == 2)
                // Stopweg nach S-Geschwindigkeitsprofil
                {
                    //Eingangsabschnitt des Stoppweges
                    if (Speed >= 0)
                        Normativ = Speed;
                    else
                        Normativ = -Speed;

                    if (Beschleunigung >= 0)
                        BeschleunigungAbs = Beschleunigung;
                    else
                        BeschleunigungAbs = -Beschleunigung;

                    if (BeschleunigungAbs >= BeschleunigungMax)
                        BeschleunigungAbs = BeschleunigungMax;

                    // TypCurve 2 uses the A_DriveELC S-curve formula, with SkalierungQ held as a
                    // long.
                    SkalierungQ = (long)BeschleunigungAbs * Timebase;
                    Distanz_1 = SkalierungQ * SkalierungQ;
                    Distanz_2 = Distanz_1 / Ruckbegrenzung;
                    Distanz_2 /= (2 * Timebase * Timebase);
                    Skalierung = Normativ + (int)Distanz_2;

                    Distanz_1 = BeschleunigungMax;
                    Distanz_3 = Distanz_1 * Distanz_1 * Distanz_1 * Timebase * Timebase * Timebase / (6 * Ruckbegrenzung);
                    Distanz_3 /= Ruckbegrenzung;
                    Distanz_3 /= Timebase * Timebase * Timebase * Timebase;

                    Distanz_1 = (long)Skalierung * BeschleunigungMax;
                    Distanz_2 = Distanz_1 * Timebase / (Ruckbegrenzung * Timebase * Timebase);
                    Distanz_4 = Distanz_2 - Distanz_3;

                    Distanz_1 = (long)Skalierung * Skalierung;
                    Distanz_1 /= BeschleunigungMax;
                    Distanz_1 /= 2 * Timebase;
                    Distanz_5 = Distanz_1 - Distanz_2 / 2;

                    //Ausgangsabschnitt des Stoppweges
                    if ((Beschleunigung >= 0 && Speed >= 0) || (Beschleunigung <= 0 && Speed <= 0))
                    {
                        Distanz_1 = Normativ * SkalierungQ;
                        Distanz_1 /= Ruckbegrenzung;
                        Distanz_1 /= Timebase * Timebase;

                        Distanz_2 = SkalierungQ;
                        Distanz_2 = Distanz_2 * Distanz_2 * Distanz_2 / Ruckbegrenzung;
                        Distanz_2 /= Ruckbegrenzung;
                        Distanz_2 /= 4;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_6 = Distanz_1 + Distanz_2;
                    }
                    else
                    {
                        Distanz_1 = Normativ * SkalierungQ;
                        Distanz_1 /= Ruckbegrenzung;
                        Distanz_1 /= Timebase * Timebase;

                        Distanz_2 = SkalierungQ;
                        Distanz_2 = Distanz_2 * Distanz_2 * Distanz_2 / (6 * Ruckbegrenzung);
                        Distanz_2 /= Ruckbegrenzung;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_2 /= Timebase * Timebase;
                        Distanz_6 = Distanz_2 - Distanz_1;
                    }
                    StopDistanz[ii] = (int)(Distanz_4 + Distanz_3 + Distanz_5 + Distanz_6);
                    StopDistanz[ii] *= BSkalierung;
                }
                if ((this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Mode & 0x01) != 0)   // Stopweg mit Teach-In
                {
                    // With a valid taught value, the target is the present position at CoreCycle
                    // index Axis + 2, plus Pos for the plus check or minus Pos for the minus
                    // check; without one, the target is that position itself. Example: plus
                    // enabled, position 1000 and Pos 50 give target 1050.
                    if ((OLC_Enable & 1) != 0 && OLCT_Valid[ii] == 1)           //Plus Richtung
                    {
                        Position_R = (int)EmulatorForm.CoreCycle.getAxisPos(Achsnummer + 2);
                        Position_R += this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos;
                        akt_pos = Position_R;
                    }
                    else if ((OLC_Enable & 2) != 0 && OLCT_Valid[ii] == 1)                  //Minus Richtung
                    {
                        Position_R = (int)EmulatorForm.CoreCycle.getAxisPos(Achsnummer + 2);
                        Position_R -= this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos;
                        akt_pos = Position_R;
                    }
                    else
                    {
                        akt_pos = (int)EmulatorForm.CoreCycle.getAxisPos(Achsnummer + 2);
                    }
                }
                else
                {
                    // Without teach-in, the fixed Pos is the target for both directions.
                    akt_pos = this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos;
                }
                if (Speed > 0)
                {
                    StopPos[ii] = Position + StopDistanz[ii];
                }
                else
                {
                    StopPos[ii] = Position - StopDistanz[ii];
                }
                // Plus check: a stop position beyond the target fails. Minus check: a stop
                // position below the target fails. With both bits set both tests apply, so only a
                // stop position equal to the target passes; with neither bit set, no stop-position
                // check applies.
                if ((StopPos[ii] > akt_pos) && (OLC_Enable & 1) != 0)
                {
                    stoerung = 0;
                }
                if ((StopPos[ii] < akt_pos) && (OLC_Enable & 2) != 0)
                {
                    stoerung = 0;
                }
                if ((this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Mode & 0x01) != 0)      //wenn Stopweg mit TEach-In gwünscht, dann behandeln
                {
                    // Teach-in sequence driven by edges of teachStart and teachSignal, compared
                    // with their values from the previous pass in OLCT_Enable_K1. States 2 to 4
                    // set the ZSC teach flag and time out to state 6 at 375. State 6 has no case,
                    // so it holds until A_DriveOLC_Reset sets state 1. State 5 makes the new
                    // target valid after three passes.
                    switch (OLCT_State[ii])
                    {
                        case 0:
                            // A locked instance waits in state 0; instance 0 unlocks instance 1
                            // when it leaves this state.
                            if (OLCT_Lock[ii] != 0)
                            {
                                break;
                            }

                            // teachStart always equals ~teachSignal here, so after 12 cycles the
                            // target becomes 1 and is marked valid.
                            teachStart = 0x01;
                            teachSignal = ~teachStart;

                            // Reaching 12 sets this instance's lock, and state 4 clears it again.
                            // A lock that instance 0 sets on instance 1 halts instance 1's
                            // counting here and in state 5.
                            OLCT_VFRAM_count[ii] += 1;

                            if (OLCT_VFRAM_count[ii] >= 12)
                            {
                                if (teachStart == (~teachSignal))
                                {
                                    OLCT_Ziel_Pos[ii] = teachStart;
                                    OLCT_Valid[ii] = 1;
                                }
                                else
                                {
                                    OLCT_Ziel_Pos[ii] = 0;
                                    OLCT_Valid[ii] = 0;
                                }
                                if (ii == 0)
                                {
                                    OLCT_Lock[1] = 0;
                                }
                                OLCT_Lock[ii] = 1;
                                OLCT_State[ii] = 1;
                            }
                            break;
                        case 1:                                                 //State 1 warten auf plus taste freigeben ZSC sperren
                            OLCT_ZSC_Enable[ii] = 0;
                            OLCT_Timer[ii] = 0;

                            // State 1 keeps the ZSC flag and the timer at 0 and moves to state 2
                            // on a falling teachStart while teachSignal is 1. OLCT_Enable_K1 is
                            // updated after the test, so the next pass sees this pass's inputs as
                            // the previous ones.
                            teachSignal = OLCT_Enable[ii] & 2;
                            teachStart = OLCT_Enable[ii] & 1;

                            if (teachStart == 0 && (OLCT_Enable_K1[ii] & 1) != 0 && teachSignal != 0)
                            {
                                OLCT_State[ii] = 2;
                            }
                            OLCT_Enable_K1[ii] = OLCT_Enable[ii];

                            break;
                        case 2:                                                 //State 2 Plus Taste wurde gedrückt ZSC frei, Pos speichern bis Zeit abgelaufen
                            // Entering state 2 invalidates the current target, so until state 5
                            // completes the OLC target falls back to the plain axis position.
                            OLCT_ZSC_Enable[ii] = 1;
                            OLCT_Valid[ii] = 0;
                            teachSignal = OLCT_Enable[ii] & 2;
                            teachStart = OLCT_Enable[ii] & 1;

                            // A rising teachStart with teachSignal held moves to state 3 and
                            // resets the timer, so neither check after it can undo the move.
                            // Otherwise a timeout, or teachSignal dropping, ends in state 6.
                            if (teachStart != 0 && (OLCT_Enable_K1[ii] & 1) == 0 && teachSignal != 0)
                            {
                                OLCT_Timer[ii] = 0;
                                OLCT_State[ii] = 3;
                            }

                            OLCT_Enable_K1[ii] = OLCT_Enable[ii];

                            if (OLCT_Timer[ii] >= 375)
                            {
                                OLCT_State[ii] = 6;
                            }
                            OLCT_Timer[ii] += hilfsvar;

                            if (teachSignal == 0)
                            {
                                OLCT_State[ii] = 6;
                            }
                            break;
                        case 3:                                                 //State 3 auf Minus warten
                            OLCT_ZSC_Enable[ii] = 1;

                            teachSignal = OLCT_Enable[ii] & 2;
                            teachStart = OLCT_Enable[ii] & 1;

                            // A falling teachSignal while teachStart is held moves to state 4. The
                            // timer was reset just before, so the timeout test below cannot
                            // overwrite this move on the same pass.
                            if (teachSignal == 0 && (OLCT_Enable_K1[ii] & 2) != 0 && teachStart != 0)
                            {
                                OLCT_Timer[ii] = 0;
                                OLCT_State[ii] = 4;
                            }

                            OLCT_Enable_K1[ii] = OLCT_Enable[ii];
                            if (OLCT_Timer[ii] >= 375)
                            {
                                OLCT_State[ii] = 6;
                            }
                            OLCT_Timer[ii] += hilfsvar;
                            break;
                        case 4:                                                 //State 4 auf Display warten zum plus wert
                            OLCT_ZSC_Enable[ii] = 1;

                            // State 4 records the present position as the target if it leaves a
                            // margin of at least Pos. With the minus check enabled, the position
                            // must be at least Pos. With only the plus check,
                            // GetMesslaenge_Normiert(Axis) minus the position must be at least
                            // Pos. With neither, both conditions must hold. The last qualifying
                            // position stays stored.
                            if ((OLC_Enable & 2) != 0)
                            {
                                if (Position >= this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos)
                                {
                                    OLCT_Ziel_Pos[ii] = (uint)Position;
                                }
                            }
                            else if ((OLC_Enable & 1) != 0)
                            {
                                if ((GetMesslaenge_Normiert(this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Axis) - Position) >= this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos)
                                {
                                    OLCT_Ziel_Pos[ii] = (uint)Position;
                                }
                            }
                            else if ((Position >= this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos) &&
                                    (GetMesslaenge_Normiert(this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Axis) - Position) >= this.EmulatorForm.SMXmodular1.Supervision.OLC[ii].Pos)
                            {
                                OLCT_Ziel_Pos[ii] = (uint)Position;
                            }
                            teachSignal = OLCT_Enable[ii] & 2;
                            teachStart = OLCT_Enable[ii] & 1;

                            // A rising teachSignal with teachStart held starts state 5, clearing
                            // the pass count and this instance's lock; instance 0 also locks
                            // instance 1 at this point.
                            if (teachSignal != 0 && (OLCT_Enable_K1[ii] & 2) == 0 && teachStart != 0)
                            {
                                OLCT_Timer[ii] = 0;
                                OLCT_VFRAM_count[ii] = 0;
                                OLCT_Lock[ii] = 0;
                                if (ii == 0)
                                {
                                    OLCT_Lock[1] = 1;
                                }
                                OLCT_State[ii] = 5;
                            }
                            OLCT_Enable_K1[ii] = OLCT_Enable[ii];
                            if (OLCT_Timer[ii] >= 375)
                            {
                                OLCT_State[ii] = 6;
                            }
                            OLCT_Timer[ii] += hilfsvar;
                            break;
                        case 5:                                                 //State 5 Positionsernennung 3 fache Messung der Pos bei abgeschaltetem ZSC
                            // State 5 turns the ZSC flag off and, while the instance is unlocked,
                            // counts three passes before the recorded target becomes valid and the
                            // machine returns to state 1.
                            OLCT_ZSC_Enable[ii] = 0;
                            if (OLCT_Lock[ii] == 0)
                            {
                                OLCT_VFRAM_count[ii] += 1;

                                if (OLCT_VFRAM_count[ii] >= 3)
                                {
                                    OLCT_Valid[ii] = 1;
                                    OLCT_State[ii] = 1;
                                }
                            }
                            break;

                        default:
                            break;
                    }

                }

                // The instance fails when General_flags bit 0 is clear or when the stop check
                // above failed.
                if (fr_Freigabe == 0 || OLC_Fr_Freigabe == 0 || (stoerung == 0))
                {
                    OLC_stoerung = 0;
                }
                else
                {
                    OLC_stoerung = 1;
                }

                if (OLC_stoerung == 0)
                {
                    // Clears this instance's bit; OLCOutRegister_PA latches it until
                    // A_DriveOLC_Reset.
                    OLCOutRegister &= (ushort)(bitMask ^ 0xFFF);
                }
            } //end for(ii=0...
            OLCOutRegister_PA &= OLCOutRegister;
        }
        /// <summary>
        /// Returns the latched OLC word; loop writes it to buffer bytes 16 and 17.
        /// </summary>
        public ushort A_Get_OLC_result()
        {
            return OLCOutRegister_PA;
        }

        /// <summary>
        /// Releases the latch and returns every teach-in machine to state 1 with its inputs and
        /// previous inputs cleared, so a new teach-in needs fresh edges. Valid flags, taught
        /// targets, locks and the state-0 start-up count are kept.
        /// </summary>
        public void A_DriveOLC_Reset()
        {
            uint ii;
            OLCOutRegister_PA = 0xFFF;
            for (ii = 0; ii < 12; ii++)
            {
                SMC_OLCEnable[ii] = 0;
                OLCT_State[ii] = 1;
                OLCT_Enable[ii] = 0;
                OLCT_Enable_K1[ii] = 0;
                OLCT_ZSC_Enable[ii] = 0;
            }
        }
        /// <summary>
        /// Indexed by OLC instance and filled by the latest A_DriveOLC pass; A_DrivePSC passes an
        /// axis number here.
        /// </summary>
        public int A_GetStopPositionOLC(uint axis_no) // Index ist der OLC Nummer
        {
            return StopPos[axis_no];
        }
        /// <summary>
        /// Returns 1 only when OLC instance axis_no uses teach-in (Mode bit 0), monitors the axis
        /// with its own number, and has its ZSC flag set. States 2 to 4 set that flag; states 1 and
        /// 5 and A_DriveOLC_Reset clear it.
        /// </summary>
        public uint A_OLC_TaskIn_ZSCEnable(uint axis_no)
        {
            uint Rueckgabewert = 0;

            if ((this.EmulatorForm.SMXmodular1.Supervision.OLC[axis_no].Mode & 0x01) != 0)
            {
                if (this.EmulatorForm.SMXmodular1.Supervision.OLC[axis_no].Axis == axis_no)
                {
                    if (OLCT_ZSC_Enable[axis_no] != 0)
                    {
                        Rueckgabewert = 1;

                    }
                }

            }
            return Rueckgabewert;
        }
        /// <summary>
        /// Returns the taught target of OLC instance olc_no while it is valid and 0 otherwise, so 0
        /// is also reported during a teach-in sequence from state 2 until state 5 completes.
        /// </summary>
        public uint A_Get_OLCT_Position(uint olc_no)
        {
            uint akt_pos;

            if (OLCT_Valid[olc_no] == 1)
            {
                akt_pos = OLCT_Ziel_Pos[olc_no];
            }
            else
            {
                akt_pos = 0;
            }
            return akt_pos;
        }

        /// <summary>
        /// Multiplies Messlaenge by FaktorPos for axis axis_no, which is slot axis_no&amp;1 of
        /// module axis_no/2; axis 5 reads module 2, slot 1.
        /// </summary>
        public long GetMesslaenge_Normiert(int axis_no)
        {

            Int32 baugruppe;
            Int32 axis;

            baugruppe = (axis_no >> 1);
            axis = (axis_no & 1);

            return (this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[axis].Messlaenge * this.EmulatorForm.SMXmodular1.AchsBG[baugruppe].Axis[axis].FaktorPos);
        }

        /// <summary>
        /// Returns the 4-bit OLC enable nibble. Two instances share signal 201 + zugriffsindex/2,
        /// the even one in the low nibble and the odd one in the high nibble, so instance 7 reads
        /// the high nibble of signal 204.
        /// </summary>
        public byte GetPAA_OLC_Enable(uint zugriffsindex)
        {
            uint index;
            byte eingang;

            index = zugriffsindex >> 1;

            eingang = EmulatorForm.CoreCycle.getSignalValueModular((int)(201 + index));

            if ((zugriffsindex & 1) != 0)
            {

                eingang >>= 4;
            }
            else
            {
                eingang &= 0x0F;
            }
            return eingang;

        }
        #endregion

        #region MSC

        /// <summary>
        /// Releases the three MSC words, both per-pass and latched, and puts all 48 instances in
        /// state 1.
        /// </summary>
        public void DriveMSC_Init()
        {
            uint jj;

            for (jj = 0; jj < 3; jj++)
            {
                MSCOutRegister[jj] = 0xFFFF;
                MSCOutRegister_PA[jj] = 0xFFFF;
            }

            for (jj = 0; jj < 48; jj++)
            {
                MSC_state[jj] = 1;
            }
        }

        /// <summary>
        /// For each of the 48 enabled MSC instances, checks speed (MSC_SPEED_UP, optionally with
        /// overspeed hysteresis in accumulator slot ii) and acceleration (MSC_ACC) against SpeedMax
        /// and AccMax. When its Mode couples it to an ESS instance, it publishes SpeedMax as that
        /// instance's threshold and skips its own checks while in states 1 and 2, moving on once
        /// the ESS channel is seen in state 1. It fails whenever that ESS channel is in state 9.
        /// Failures are latched in MSCOutRegister_PA.
        /// </summary>
        public void DriveMSC()
        {
            uint bitMask, enabled;
            uint Mode;
            uint Achsnummer;
            int MSC_Fr_Freigabe;
            uint ii, Ausgangsbyte, Ausgang_bit, laenge;
            uint MSC_stoerung, fr, wsc;
            uint MSC_basemode;
            uint pokay;
            uint datenbus;
            UInt16 ESS_Nummer;
            UInt16 numberAchse;
            int Position, Drehzahl, Beschleunigung;
            int baugruppe, rotate;


            for (ii = 0; ii < 3; ii++)
            {
                MSCOutRegister[ii] = 0xFFFF;
            }

            // All ESS thresholds return to 0x7FFF before the loop, so only MSC instances enabled
            // on this pass can lower them. DriveESS, which loop runs after DriveMSC, reads the
            // result.
            Reset_ESS_von_MSC_Schwellen();

            for (ii = 0; ii < 48; ii++)
            {

                Ausgangsbyte = ii >> 4;

                ushort enable = GetPAA_MSCEnable((int)Ausgangsbyte);

                // Instance 20 reads word 1 with bitMask 0x10, since 20 mod 16 is 4.
                bitMask = (uint)Math.Pow(2, ii % 16);
                enabled = enable & bitMask;

                if (enabled != 0)
                {

                    Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].Axis;
                    MSC_Fr_Freigabe = 1;
                    baugruppe = (int)Achsnummer >> 1;
                    laenge = 1;

                    Drehzahl = (int)(Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((int)Achsnummer + 3)));
                    Beschleunigung = (int)(Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc((int)Achsnummer + 3)));

                    MSC_stoerung = 1;
                    fr = 1;

                    // Each axis owns two ESS instances, 2*Axis and 2*Axis+1, and a
                    // Wrapper_SSX_Mode result of 8 selects the odd one. Example: Axis 3 with mode
                    // 8 couples to ESS instance 7.
                    ESS_Nummer = (UInt16)(Achsnummer << 1);

                    Mode = Wrapper_SSX_Mode((uint)this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].Mode);

                    if ((Mode & 0x08) != 0)
                    {
                        ESS_Nummer++;
                    }

                    if ((Mode & 0x0C) != 0)
                    {
                        // Reads the state of channel 0 of the coupled ESS instance; state 9 fails
                        // this MSC instance on every pass it persists.
                        datenbus = Get_ESS_State(ESS_Nummer, 0);

                        if (datenbus == 9)
                        {
                            fr = 0;
                        }

                        if (MSC_state[ii] == 1)
                        {
                            MSC_stoerung = 0;
                            // Uses the non-short-circuit & on two bools. The threshold is
                            // published only while the latched word holding this instance still
                            // has at least one bit set.
                            if ((enabled != 0) & (MSCOutRegister_PA[Ausgangsbyte] != 0))

                            {
                                Put_ESS_von_MSC_Schwellen(ESS_Nummer, (uint)this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].SpeedMax);
                            }
                            MSC_state[ii] = 2;
                        }
                        else if (MSC_state[ii] == 2)
                        {
                            MSC_stoerung = 0;
                            if ((enabled != 0) & (MSCOutRegister_PA[Ausgangsbyte] != 0))
                            {
                                Put_ESS_von_MSC_Schwellen(ESS_Nummer, (uint)this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].SpeedMax);
                            }

                            // State 2 moves to 3 once the coupled ESS channel is back in state 1.
                            // In state 3 the coupling block sets nothing, so the instance's own
                            // checks run.
                            if (datenbus == 1)
                            {
                                MSC_state[ii] = 3;
                            }

                        }

                    } //Ende von mask mode ESS

                    if (MSC_stoerung == 1)
                    {
                        if ((this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].Mode & MSC_SPEED_UP) != 0)
                        {
                            // With MSC_SPEED_UP_HYSTERESE the excess over SpeedMax is integrated
                            // and fails once its distance passes AccMax. Otherwise reaching
                            // SpeedMax fails at once; this test is inclusive, unlike the strict
                            // test in A_DrivePSC.
                            if ((this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].Mode & MSC_SPEED_UP_HYSTERESE) != 0)
                            {
                               if(Overspeed_Limit_Processing(baugruppe, (int)Achsnummer, this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].SpeedMax, this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].AccMax, (int)ii) != 0)
                                {
                                    fr = 0;
                                }
                            }
                            else
                            {
                                if (Drehzahl >= (this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].SpeedMax))
                                {
                                    fr = 0;
                                }
                            }
                        }


                        // An acceleration equal to or above AccMax fails.
                        if ((this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].Mode & MSC_ACC) != 0)
                            if (Beschleunigung >= (this.EmulatorForm.SMXmodular1.Supervision.MSC[ii].AccMax))
                            {
                                fr = 0;
                            }

                    }

                    if (MSC_Fr_Freigabe == 0 || (laenge == 0))
                    {
                        fr = 0;
                    }

                    if (fr == 0)
                    {
                        MSCOutRegister[Ausgangsbyte] &= (ushort)(bitMask ^ 0xFFFF);
                    }
                }
                else
                {
                    // A disabled instance restarts its coupling sequence from state 1 and empties
                    // its overspeed accumulator (slots 0 to 47).
                    MSC_state[ii] = 1;
                    Clear_FilterBuffer((int)ii);
                }
            } //end for

            // Latches all three words; only DriveMSC_Reset or DriveMSC_Init releases them.
            for (ii = 0; ii < 3; ii++)
            {
                MSCOutRegister_PA[ii] &= MSCOutRegister[ii];
            }

        }

        /// <summary>
        /// Returns latched word indexMSC (0 to 2); loop writes the three words to buffer bytes 18
        /// to 23.
        /// </summary>
        public ushort Get_MSC_result(uint indexMSC)
        {
            return MSCOutRegister_PA[indexMSC];
        }



        /// <summary>
        /// Releases the three latched words; instance states and accumulators are kept.
        /// </summary>
        public void DriveMSC_Reset()
        {
            uint ii;

            for (ii = 0; ii < 3; ii++)
            {
                MSCOutRegister_PA[ii] = 0xFFFF;
            }
        }

        /// <summary>
        /// Maps a configuration Mode to a coupling code: any of bits 0x14 gives 4, otherwise any of
        /// bits 0x28 gives 8, otherwise 0. Bits from both groups give 4 because the first test
        /// wins. Callers test bit 0x08 to select the odd ESS instance and 0x0C for any coupling.
        /// </summary>
        public uint Wrapper_SSX_Mode(uint Mode_Config)
        {
            uint Mode;

            Mode = 0;

            if ((Mode_Config & 0x14) != 0)
            {
                Mode = 4;
            }
            else if ((Mode_Config & 0x28) != 0)
            {
                Mode = 8;
            }
            return Mode;
        }

        /// <summary>
        /// Returns the stored state of one ESS channel. ESS_Nummer must be below 24 and ESS_Mode
        /// must be 0 or 1, otherwise the array access throws.
        /// </summary>
        public uint Get_ESS_State(uint ESS_Nummer, uint ESS_Mode)
        {
            return ess[ESS_Nummer, ESS_Mode].TM_ESSStatus;
        }

        /// <summary>
        /// Returns MSC enable word zugriffsindex from signal 207 + 2*zugriffsindex + 1 (high byte)
        /// and signal 207 + 2*zugriffsindex (low byte); words 0 to 2 use signals 207 to 212.
        /// </summary>
        public ushort GetPAA_MSCEnable(int zugriffsindex)
        {
            uint eingang;
            int index;

            index = zugriffsindex << 1;

            eingang = (uint)EmulatorForm.CoreCycle.getSignalValueModular(207 + index + 1);
            eingang <<= 8;
            eingang |= (uint)EmulatorForm.CoreCycle.getSignalValueModular(207 + index);

            return (ushort)eingang;
        }



        #endregion

        #region ZSC

        /// <summary>
        /// Releases both ZSC registers and clears the capture flags, references and differences of
        /// all 12 instances.
        /// </summary>
        public void A_DriveZSC_Init()
        {
            uint jj;

            ZSCOutRegister = 0xFFF;
            ZSCOutRegister_PA = 0xFFF;

            for (jj = 0; jj < 12; jj++)
            {
                FlankeZSC[jj] = 0;
                ZSCPosition[jj] = 0;
                ZSCPosDiff[jj] = 0;
            }
        }

        /// <summary>
        /// For each of the 12 enabled ZSC instances, ZSC_PP_CHECK captures a reference position and
        /// fails when the relative position moves more than Limit away from it in either direction.
        /// ZSC_SPEED_CHECK fails on speed above Limit, and ZSC_ACC_CHECK on acceleration above Acc.
        /// General_flags is not consulted. Failures are latched in ZSCOutRegister_PA.
        /// </summary>
        public void A_DriveZSC()
        {
            int Position, Diff, Position_Akt, Geschwindigkeit, Beschleunigung;
            int ZSC_Nummer;
            byte Fr_Freigabe, Achsnummer, laenge, stoerung;
            bool Flanke;
            uint enable, ausgang_bit;

            ZSCOutRegister = 0xFFF;

            for (ZSC_Nummer = 0; ZSC_Nummer < 12; ZSC_Nummer++)
            {
                Fr_Freigabe = 1;
                Achsnummer = this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Axis;
                laenge = 1;
                ausgang_bit = (uint)Math.Pow(2, ZSC_Nummer);
                // The enable word is read again for every instance; it is the same value within
                // one pass.
                enable = GetPAA_ZSCEnable();
                
                stoerung = 1;

                if ((enable & ausgang_bit) != 0)
                {
                    Flanke = EmulatorForm.CoreCycle.getAxisAlignChange(Achsnummer + 3);

                    // ZSC uses the relative position, as A_DrivePSC does, together with the
                    // magnitudes of speed and acceleration.
                    Position_Akt = (int)this.EmulatorForm.CoreCycle.getAxisRelPosition(Achsnummer + 3);
                    Geschwindigkeit = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(Achsnummer + 3));
                    Beschleunigung = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc(Achsnummer + 3));

                    if ((this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Mode & ZSC_PP_CHECK) != 0)
                    {
                        // The reference is captured on the first enabled pass and on each align
                        // change. The previous reference is saved first so that the direction of
                        // the jump can be judged.
                        if ((FlankeZSC[ZSC_Nummer] == 0) | Flanke)
                        {
                            FlankeZSC[ZSC_Nummer] = 1;

                            Position = ZSCPosition[ZSC_Nummer];
                            ZSCPosition[ZSC_Nummer] = Position_Akt;

                            if (Flanke == true)
                            {
                                // After an align change the stored difference is applied in the
                                // direction of the jump: a new position below the old reference
                                // subtracts it, otherwise it is added. Example: old reference 800,
                                // difference 4 and new position 200 give 196.
                                if (Position_Akt < Position)
                                {
                                    ZSCPosition[ZSC_Nummer] -= ZSCPosDiff[ZSC_Nummer];
                                }
                                else
                                {
                                    ZSCPosition[ZSC_Nummer] += ZSCPosDiff[ZSC_Nummer];
                                }
                            }
                            // Plausibility check: the reference must be above 0 and below twice
                            // the position.
                            if ((ZSCPosition[ZSC_Nummer] <= 0) || (ZSCPosition[ZSC_Nummer] >= (Position_Akt << 1)))
                            {
                                stoerung = 0;
                            }
                        }
                        // The absolute difference is stored for the next align change. A
                        // difference equal to Limit passes.
                        if (ZSCPosition[ZSC_Nummer] >= Position_Akt)
                        {
                            Diff = ZSCPosition[ZSC_Nummer] - Position_Akt;
                        }
                        else
                        {
                            Diff = Position_Akt - ZSCPosition[ZSC_Nummer];
                        }
                        ZSCPosDiff[ZSC_Nummer] = Diff;
                        if (Diff > this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Limit)
                        {
                            stoerung = 0;
                        }
                        if (Fr_Freigabe == 0)
                        {
                            stoerung = 0;
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Mode & ZSC_SPEED_CHECK) != 0)
                    {
                        // The speed check uses the same Limit field as the position check.
                        if (Geschwindigkeit > this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Limit)
                        {
                            stoerung = 0;
                        }
                    }
                    if ((this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Mode & ZSC_ACC_CHECK) != 0)
                    {
                        if (Beschleunigung > this.EmulatorForm.SMXmodular1.Supervision.ZSC[ZSC_Nummer].Acc)
                        {
                            stoerung = 0;
                        }
                    }
                }
                else
                {
                    // Disabling clears the capture flag and the difference, so re-enabling
                    // captures a fresh reference.
                    FlankeZSC[ZSC_Nummer] = 0;
                    ZSCPosDiff[ZSC_Nummer] = 0;
                }

                if (laenge == 0)
                {
                    stoerung = 0;
                }
                if (stoerung == 0)
                {
                    // XOR with 0xFFFF clears only this bit; the upper four bits are already 0
                    // because the register starts at 0xFFF.
                    ZSCOutRegister &= (ushort)(ausgang_bit ^ 0xFFFF);
                }
            }
            // Latches the result until A_DriveZSC_Reset; loop writes it to buffer bytes 34 and 35.
            ZSCOutRegister_PA &= ZSCOutRegister;
        }
        public ushort A_Get_ZSC_result()
        {
            return ZSCOutRegister_PA;
        }
        public void A_DriveZSC_Reset()
        {
            ZSCOutRegister_PA = 0xFFF;
        }

        /// <summary>
        /// ZSC enable word, with signal 224 as the high byte and signal 223 as the low byte; bit n
        /// enables instance n.
        /// </summary>
        public ushort GetPAA_ZSCEnable()
        {
            ushort eingang;

            eingang = (ushort)EmulatorForm.CoreCycle.getSignalValueModular(224);
            eingang <<= 8;
            eingang |= (ushort)EmulatorForm.CoreCycle.getSignalValueModular(223);

            return eingang;
        }

        #endregion

        #region ESS
        /// <summary>
        /// Sets every instance's MSC threshold to 32767, the same value as 0x7FFF. It clears the
        /// latency and trigger values, puts both channels of all 24 instances in state 1, and
        /// releases both result words.
        /// </summary>
        public void DriveESS_Init()
        {
            int jj;
            int kk;

            for (jj = 0; jj < 24; jj++)
            {

                ess_basic[jj].ESS_MSC_Schwelle = 32767;
                ess_basic[jj].latenzzeit = 0;
                ess_basic[jj].acc_trigger = 0;

                for (kk = 0; kk <= 1; kk++)
                {
                    ess[jj, kk].acc_akt = 0;
                    ess[jj, kk].v_von_acc = 0;
                    ess[jj, kk].v_grenze_akt = 0;
                    ess[jj, kk].v_trigger = 0;
                    ess[jj, kk].acc_diff_ctr = 0;
                    ess[jj, kk].acc_akt_grenze = 0;
                    ess[jj, kk].ESS_Schwelle = 0;
                    ess[jj, kk].TM_ESSStatus = 1;
                }
            }

            for (jj = 0; jj < 2; jj++)
            {
                ESSOutRegister[jj] = 0xFFFF;
                ESSOutRegister_PA[jj] = 0xFFFF;
            }
        }

        public ushort A_Get_ESS_result(uint indexESS)
        {
            return ESSOutRegister_PA[indexESS];
        }

        /// <summary>
        /// Runs up to two channels per ESS instance; channel 1 runs only when General_flags bit 4
        /// is set. After a trigger (its enable bit, or the axis reaching an MSC threshold), a
        /// channel captures a trigger speed and lowers a limit speed from it on each pass, down to
        /// a threshold. The ramp is linear (TypCurve bit 0, state 3) or jerk-limited (bit 1, states
        /// 4 to 6). Channel 0 fails when the speed exceeds the limit, and channel 1 when the speed
        /// falls below it. A failure clears the bit in state 9, and the bit is latched in
        /// ESSOutRegister_PA.
        /// </summary>
        public void DriveESS()
        {
            int Achsnummer, drehzahl, beschleunigung, Beschleunigungsgrenze, VonAcc, Grenze, neueGrenze, v_diff, acc_akt;
            uint Mode;
            byte status = 0;
            UInt16 ESS_Nummer;
            int ii, Bitnummer;
            uint Ausgangsbyte, test, enable, invertenable, testvar;
            int MSC_Fr_Freigabe;
            int Fr_Freigabe;
            UInt16 ESS_Mode;
            UInt16 ESS_MaxIndex;
            char ESS_LoadAllMandatory;
            UInt16 ESS_MSCAbwahl;
            UInt32 wert;

            for (ii = 0; ii < 2; ii++)
            {
                ESSOutRegister[ii] = 0xFFFF;
            }

            for (ii = 0; ii < 24; ii++)
            {

                // Instances 0 to 15 use word 0, and instances 16 to 23 use word 1.
                Ausgangsbyte = (uint)ii >> 4;

                enable = GetPAA_ESSEnable(Ausgangsbyte);

                test = (uint)Math.Pow(2, ii % 16);
                enable &= (ushort)test;

                // Two ESS instances per axis, matching the 2*Axis and 2*Axis+1 numbering used by
                // DriveMSC.
                Achsnummer = ii >> 1;

                Fr_Freigabe = 1;
                // 1 when the axis speed magnitude has reached this instance's MSC threshold, which
                // stays at 0x7FFF unless DriveMSC lowered it on this pass.
                MSC_Fr_Freigabe = MSC_Schwellenberechnung((uint)ii, (uint)Achsnummer);

                // beschleunigung is AccMax times Cycle_Time divided by 8. It is the amount added
                // to v_von_acc per pass, and the limit falls by v_von_acc / 10. Example: AccMax
                // 100 and Cycle_Time 8 give 100 per pass, so a linear profile lowers the limit by
                // 10 per pass.
                beschleunigung = this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].AccMax;
                beschleunigung *= this.EmulatorForm.SMXmodular1.device[0].Cycle_Time;
                beschleunigung >>= 3;

                int loopindex_max;
                int loopindex;
                // esstest is 0 or 1, so the inner loop runs channel 0 alone or channels 0 and 1,
                // always with channel 0 first.
                byte esstest = (byte)(EmulatorForm.SMXmodular1.Supervision.ESS[ii].General_flags & 0x10);
                esstest >>= 4;

                for (loopindex = 0; loopindex <= esstest; loopindex++)
                {

                    status = ess[ii, loopindex].TM_ESSStatus;

                    switch (status)
                    {
                        case 1:
                            // State 1 clears the channel, sets its threshold to 0x7FFF and samples
                            // the axis acceleration at index Axis + 2 as acc_trigger, clamped to
                            // beschleunigung/10 with a minimum of 1. A magnitude beyond the clamp
                            // is replaced by the positive clamp value. Either trigger moves the
                            // channel on to state 2. The latency counter in ess_basic is shared by
                            // both channels.
                            ess_basic[ii].latenzzeit = 0;
                            ess[ii, loopindex].acc_akt = 0;
                            ess[ii, loopindex].v_von_acc = 0;
                            ess[ii, loopindex].v_grenze_akt = 0;
                            ess[ii, loopindex].acc_diff_ctr = 0;
                            ess[ii, loopindex].acc_akt_grenze = 0;
                            ess[ii, loopindex].ESS_Schwelle = 0x7FFF;
                            ess[ii, loopindex].count = 0;

                            ess_basic[ii].acc_trigger = (int)(EmulatorForm.CoreCycle.getAxisAcc((byte)(Achsnummer + 2)));

                            Beschleunigungsgrenze = beschleunigung / 10; //128ms
                            if (Beschleunigungsgrenze == 0)
                            {
                                Beschleunigungsgrenze = 1;
                            }

                            if (Math.Abs(ess_basic[ii].acc_trigger) > Beschleunigungsgrenze)
                            {
                                ess_basic[ii].acc_trigger = Beschleunigungsgrenze;
                            }

                            if (MSC_Fr_Freigabe != 0 || enable != 0)
                            {
                                status = 2;
                            }
                            break;

                        case 2: //fix 1 ms
                            // The enable bit sets threshold 0, so the limit may fall all the way
                            // to zero; an MSC trigger alone uses the MSC threshold.
                            if (enable != 0)
                            {
                                ess[ii, loopindex].ESS_Schwelle = 0;
                            }
                            else if (MSC_Fr_Freigabe != 0)
                            {
                                ess[ii, loopindex].ESS_Schwelle = ess_basic[ii].ESS_MSC_Schwelle;
                            }
                            else
                            {
                                status = 1;
                            }

                            drehzahl = (int)EmulatorForm.CoreCycle.getAxisSpeed((byte)(Achsnummer + 3));

                            if (loopindex == 0)
                            {
                                // Channel 0 waits out Latenztime in steps of 8 per pass before
                                // capturing. With Latenztime 24 the counter reads 8, 16, 24 and
                                // captures on the third pass, then restarts at 8. The trigger
                                // speed is the present speed pushed away from zero by
                                // SpeedTolerance.
                                ess_basic[ii].latenzzeit = ess_basic[ii].latenzzeit + 8;
                                if (ess_basic[ii].latenzzeit >= this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].Latenztime)
                                {
                                    ess_basic[ii].latenzzeit = 8;
                                    if (drehzahl >= 0)
                                    {
                                        ess[ii, loopindex].v_trigger = drehzahl + this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].SpeedTolerance;
                                    }
                                    else
                                    {
                                        ess[ii, loopindex].v_trigger = drehzahl - this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].SpeedTolerance;
                                    }
                                    ess[ii, loopindex].acc_akt = ess_basic[ii].acc_trigger;

                                    // TypCurve bit 0 selects the linear profile (state 3) and
                                    // takes precedence, and bit 1 selects the S-profile (state 4).
                                    // With neither bit set, no profile state is chosen here.
                                    if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].TypCurve & 0x01) != 0)
                                    {
                                        status = 3;
                                    }
                                    else if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].TypCurve & 0x02) != 0)
                                    {
                                        status = 4;
                                    }
                                }
                            }
                            else
                            {
                                // Channel 1 captures at once. It pulls the speed towards zero by
                                // SpeedTolerance, stopping at 0, so its limit starts inside the
                                // present speed.
                                if (drehzahl >= 0)
                                {
                                    ess[ii, loopindex].v_trigger = drehzahl - this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].SpeedTolerance;
                                    if (ess[ii, loopindex].v_trigger < 0)
                                    {
                                        ess[ii, loopindex].v_trigger = 0;
                                    }
                                }
                                else
                                {
                                    ess[ii, loopindex].v_trigger = drehzahl + this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].SpeedTolerance;
                                    if (ess[ii, loopindex].v_trigger > 0)
                                    {
                                        ess[ii, loopindex].v_trigger = 0;
                                    }
                                }
                                ess[ii, loopindex].acc_akt = ess_basic[ii].acc_trigger;

                                if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].TypCurve & 0x01) != 0)
                                {
                                    status = 3;
                                }
                                else if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].TypCurve & 0x02) != 0)
                                {
                                    status = 4;
                                }
                            }
                            break;

                        case 3: //fix 1 ms
                            // Linear profile: v_von_acc grows by beschleunigung per pass, and the
                            // limit is the trigger speed minus a tenth of it, but not past the
                            // threshold. Statusumschaltung_Profilueberwachung then decides the
                            // next state.
                            ess[ii, loopindex].v_von_acc += beschleunigung;
                            acc_akt = (int)ess[ii, loopindex].v_von_acc / 10;
                            ess[ii, loopindex].v_grenze_akt = Berechne_Grenzgeschwindigkeit((uint)ii, (uint)loopindex, acc_akt);
                            status = (byte)Statusumschaltung_Profilueberwachung((uint)ii, (uint)loopindex, (uint)Achsnummer, enable, test, status, (uint)MSC_Fr_Freigabe);
                            break;

                        case 4: //fix 1 ms
                            // S-profile ramp-in: acc_diff_ctr counts up to AccDiffMax, after which
                            // state 5 keeps the reduction rate constant. On each pass the
                            // increment grows with the counter through
                            // Berechne_Aktuelle_S_Geschwindigkeitsprofil.
                            if (ess[ii, loopindex].acc_diff_ctr < this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].AccDiffMax)
                            {
                                ess[ii, loopindex].acc_diff_ctr += 1;
                            }
                            else
                            {
                                status = 5;
                            }
                            ess[ii, loopindex].v_von_acc = Berechne_Aktuelle_S_Geschwindigkeitsprofil((uint)ii, (uint)loopindex, beschleunigung, (int)ess[ii, loopindex].v_von_acc);
                            acc_akt = (int)ess[ii, loopindex].v_von_acc / 10;
                            ess[ii, loopindex].v_grenze_akt = Berechne_Grenzgeschwindigkeit((uint)ii, (uint)loopindex, acc_akt);

                            // v_diff is the midpoint between the trigger speed magnitude and the
                            // threshold; once the limit has fallen past it, the ramp-out (state 6)
                            // starts and the counter steps back by one. Example: trigger 1000 and
                            // threshold 0 give a midpoint of 500.
                            v_diff = (Math.Abs(ess[ii, loopindex].v_trigger) - ess[ii, loopindex].ESS_Schwelle) >> 1;
                            v_diff += ess[ii, loopindex].ESS_Schwelle;
                            if ((Math.Abs(v_diff)) > (Math.Abs(ess[ii, loopindex].v_grenze_akt)))
                            {
                                if (ess[ii, loopindex].acc_diff_ctr >= 1)
                                {
                                    ess[ii, loopindex].acc_diff_ctr -= 1;
                                }
                                status = 6;
                            }
                            status = (byte)Statusumschaltung_Profilueberwachung((uint)ii, (uint)loopindex, (uint)Achsnummer, enable, test, status, (uint)MSC_Fr_Freigabe);
                            break;


                        case 5: //fix 1 ms
                            // Constant-rate phase. v_diff is beschleunigung*acc_diff_ctr/2/10 plus
                            // the threshold; once the limit is at or below that value, state 6
                            // starts. count only records the passes spent here.
                            ess[ii, loopindex].v_von_acc += beschleunigung;
                            acc_akt = (int)ess[ii, loopindex].v_von_acc / 10;
                            ess[ii, loopindex].v_grenze_akt = Berechne_Grenzgeschwindigkeit((uint)ii, (uint)loopindex, acc_akt);
                            v_diff = (beschleunigung * ess[ii, loopindex].acc_diff_ctr) >> 1;
                            v_diff /= 10;
                            v_diff += ess[ii, loopindex].ESS_Schwelle;
                            if ((v_diff) >= (Math.Abs(ess[ii, loopindex].v_grenze_akt)))
                            {
                                status = 6;
                            }

                            status = (byte)Statusumschaltung_Profilueberwachung((uint)ii, (uint)loopindex, (uint)Achsnummer, enable, test, status, (uint)MSC_Fr_Freigabe);
                            ess[ii, loopindex].count += 1;
                            break;


                        case 6: //fix 1 ms
                            // Ramp-out: acc_diff_ctr counts down to 1, so the per-pass increment
                            // shrinks but never reaches 0.
                            if (ess[ii, loopindex].acc_diff_ctr > 1)
                            {
                                ess[ii, loopindex].acc_diff_ctr -= 1;
                            }
                            ess[ii, loopindex].v_von_acc = Berechne_Aktuelle_S_Geschwindigkeitsprofil((uint)ii, (uint)loopindex, beschleunigung, (int)ess[ii, loopindex].v_von_acc);
                            acc_akt = (int)ess[ii, loopindex].v_von_acc / 10;
                            ess[ii, loopindex].v_grenze_akt = Berechne_Grenzgeschwindigkeit((uint)ii, (uint)loopindex, acc_akt);
                            status = (byte)Statusumschaltung_Profilueberwachung((uint)ii, (uint)loopindex, (uint)Achsnummer, enable, test, status, (uint)MSC_Fr_Freigabe);
                            break;


                        case 8: //fix 2 ms

                            // State 8 ends a profile. For channel 0, a nonzero threshold (MSC
                            // trigger) re-arms at once. Threshold 0 with Typ 1 keeps the bit
                            // cleared until the enable bit drops, and any other Typ waits for the
                            // drop without failing. Channel 1 copies the state that channel 0
                            // reached on this pass.
                            if (loopindex == 0)
                            {
                                if (ess[ii, loopindex].ESS_Schwelle != 0)
                                {
                                    status = 1;
                                }
                                else if (this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].Typ == 1)
                                {
                                    ESSOutRegister[Ausgangsbyte] &= (ushort)(test ^ 0xFFFF);
                                    if (enable == 0)
                                    {
                                        status = 1;
                                    }
                                }
                                else
                                {
                                    if (enable == 0)
                                    {
                                        status = 1;
                                    }
                                }
                            }
                            else
                            {
                                status = ess[ii, 0].TM_ESSStatus;
                            }
                            break;


                        case 9:
                            // State 9 clears the bit on every pass until the enable bit is 0. A
                            // channel triggered only by an MSC threshold has enable 0, so it
                            // re-arms on the next pass, but the latch keeps its bit cleared.
                            ESSOutRegister[Ausgangsbyte] &= (ushort)(test ^ 0xFFFF);
                            if (enable == 0)
                            {
                                status = 1;
                            }
                            break;

                        default:
                            break;
                    } //Ende von "switch(status)"

                    // Both channels write their state back on each pass; DriveMSC reads channel 0
                    // through Get_ESS_State.
                    ess[ii, loopindex].TM_ESSStatus = status;

                }

                if (Fr_Freigabe == 0)
                {
                    ESSOutRegister[Ausgangsbyte] &= (ushort)(test ^ 0xFFFF);
                }
            } //end "for(ii=0;ii<24;ii++)"

            for (ii = 0; ii < 2; ii++)
            {
                // Latches both words. Only DriveESS_Init releases them again, because
                // ResetFunction does not call an ESS reset.
                ESSOutRegister_PA[ii] &= ESSOutRegister[ii];
            }
        }

        /// <summary>
        /// Lowers the trigger speed by delta_speed towards zero, but not past the threshold.
        /// Trigger 1000, delta 300 and threshold 800 give 800; with threshold 0 they give 700. For
        /// a negative trigger the limit rises towards the threshold instead.
        /// </summary>
        public int Berechne_Grenzgeschwindigkeit(uint ii, uint kk, int delta_speed)
        {
            int hv_v_grenze;

            if (ess[ii, kk].v_trigger >= 0)
            {
                hv_v_grenze = ess[ii, kk].v_trigger - delta_speed;
                if (hv_v_grenze < ess[ii, kk].ESS_Schwelle)
                {
                    hv_v_grenze = ess[ii, kk].ESS_Schwelle;
                }
            }
            else
            {
                hv_v_grenze = ess[ii, kk].v_trigger + delta_speed;
                if (hv_v_grenze > ess[ii, kk].ESS_Schwelle)
                {
                    hv_v_grenze = ess[ii, kk].ESS_Schwelle;
                }
            }
            return hv_v_grenze;
        }

        /// <summary>
        /// Decides a channel's next state after each profile step; the speed test at the end
        /// overrides everything before it. A set enable bit forces threshold 0. A limit at or below
        /// the threshold either lowers the threshold to the MSC threshold or ends the profile
        /// (state 8). With threshold 0 and Typ 2, the profile also ends on a direction reversal, or
        /// when ZSC[axis] Mode bit 2 is set and the limit is under half of SpeedTolerance. A
        /// threshold that is neither 0 nor the MSC threshold adopts the MSC threshold and restarts
        /// at state 4, or returns to state 1 without an MSC trigger.
        /// </summary>
        public uint Statusumschaltung_Profilueberwachung(uint ii, uint kk,
            uint axis, uint enable_flag, uint bitmaske,
            uint aktueller_state, uint MSC_Trigger)
        {
            uint status = aktueller_state;
            int drehzahl;

            if ((enable_flag & bitmaske) != 0)
            {
                ess[ii, kk].ESS_Schwelle = 0;
            }
            if ((Math.Abs(ess[ii, kk].v_grenze_akt)) <= ess[ii, kk].ESS_Schwelle)
            {
                if (ess[ii, kk].ESS_Schwelle > ess_basic[ii].ESS_MSC_Schwelle)
                {
                    ess[ii, kk].ESS_Schwelle = ess_basic[ii].ESS_MSC_Schwelle;
                }
                else
                {
                    status = 8;
                }
            }
            else if (ess[ii, kk].ESS_Schwelle == 0)
            {
                if (this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].Typ == 2)
                {
                    drehzahl = (int)EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 3));
                    if (((ess[ii, kk].v_trigger > 0) && (drehzahl < 0))
                        || ((ess[ii, kk].v_trigger < 0) && (drehzahl > 0)))
                    {
                        status = 8;
                    }
                    int gk_abs = Math.Abs(ess[ii, kk].v_grenze_akt);
                    if ((this.EmulatorForm.SMXmodular1.Supervision.ZSC[axis].Mode & 4) != 0
                        && gk_abs < this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].SpeedTolerance / 2)
                    {
                        status = 8;
                    }
                }
                // Threshold 0 is set only by the enable bit, so when the bit is now absent the
                // channel goes back to state 1.
                if ((enable_flag & bitmaske) == 0)
                {
                    status = 1;
                }
            }
            else if ((ess[ii, kk].ESS_Schwelle != ess_basic[ii].ESS_MSC_Schwelle)
                        && (ess[ii, kk].ESS_Schwelle != 0))
            {
                if (MSC_Trigger != 0)
                {
                    ess[ii, kk].ESS_Schwelle = ess_basic[ii].ESS_MSC_Schwelle;
                    status = 4;
                }
                else
                {
                    status = 1;
                }
            }

            // Channel 0 fails when the speed passes the limit outwards, and channel 1 when the
            // speed falls inside it. With Typ 2 and ZSC[axis] Mode bit 0, a speed magnitude below
            // that ZSC Limit ends the profile (state 8) instead of failing.
            if (kk == 0)  // Overspeed
            {
                if (Teste_Overspeed_Anforderung(ii, axis, ess[ii, kk].v_grenze_akt) != 0)
                {
                    drehzahl = (int)Math.Abs(EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 3)));
                    if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].Typ == 2)
                          && (this.EmulatorForm.SMXmodular1.Supervision.ZSC[axis].Mode & 1) != 0
                          && drehzahl < this.EmulatorForm.SMXmodular1.Supervision.ZSC[axis].Limit)
                    {
                        status = 8;
                    }
                    else
                    {
                        // ii >> 4 picks the word, so instance 18 clears bit 0x04 of word 1 through
                        // bitmaske.
                        uint outRegisterIndex = (ii >> 4);
                        ESSOutRegister[outRegisterIndex] &= (ushort)(bitmaske ^ 0xFFFF);
                        status = 9;
                    }
                }
            }
            else // Underspeed
            {
                if (Teste_Underspeed_Anforderung(ii, axis, ess[ii, kk].v_grenze_akt) != 0)
                {
                    drehzahl = (int)Math.Abs(EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 3)));
                    if ((this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].Typ == 2)
                          && (this.EmulatorForm.SMXmodular1.Supervision.ZSC[axis].Mode & 1) != 0
                          && drehzahl < this.EmulatorForm.SMXmodular1.Supervision.ZSC[axis].Limit)
                    {
                        status = 8;
                    }
                    else
                    {
                        uint outRegisterIndex = (ii >> 4);
                        ESSOutRegister[outRegisterIndex] &= (ushort)(bitmaske ^ 0xFFFF);
                        status = 9;
                    }
                }
            }
            return status;
        }


        /// <summary>
        /// Returns 1 when the signed speed is beyond the limit in the direction of channel 0's
        /// trigger speed. Trigger 1000, limit 700 and speed 750 give 50 and return 1; for a
        /// negative trigger, a speed below the limit returns 1.
        /// </summary>
        public uint Teste_Overspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
        {
            int hv2;
            uint overspeed = 0;

            hv2 = (int)(EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 3)) - grenzgeschwindigkeit);
            if (ess[ii, 0].v_trigger >= 0)
            {
                if (hv2 > 0)
                {
                    overspeed = 1;
                }
            }
            else
            {
                if (hv2 < 0)
                {
                    overspeed = 1;
                }
            }

            return overspeed;
        }

        /// <summary>
        /// Mirror of the overspeed test, using channel 1's trigger: for a positive trigger a speed
        /// below the limit returns 1, and for a negative trigger a speed above it returns 1.
        /// </summary>
        public uint Teste_Underspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
        {
            int hv2;
            uint underspeed = 0;

            hv2 = (int)(EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 3)) - grenzgeschwindigkeit);
            if (ess[ii, 1].v_trigger >= 0)
            {
                if (hv2 < 0)
                {
                    underspeed = 1;
                }
            }
            else
            {
                if (hv2 > 0)
                {
                    underspeed = 1;
                }
            }
            return underspeed;
        }

        /// <summary>
        /// Returns profilpunkt_k1 plus an increment of acc_calc*acc_diff_ctr/AccDiffMax, capped at
        /// acc_calc and set to 1 when the product is below AccDiffMax; the increment is also stored
        /// in acc_akt. Example: acc_calc 100, AccDiffMax 10 and counter 3 give 30. A nonnegative
        /// product with AccDiffMax 0 throws DivideByZeroException.
        /// </summary>
        public int Berechne_Aktuelle_S_Geschwindigkeitsprofil(uint ii, uint kk, int acc_calc, int profilpunkt_k1)
        {
            int ess_inc;
            int rv;

            ess_inc = acc_calc;

            ess_inc = ess_inc * ess[ii, kk].acc_diff_ctr;
            if (ess_inc >= this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].AccDiffMax)
            {
                ess_inc /= this.EmulatorForm.SMXmodular1.Supervision.ESS[ii].AccDiffMax;
            }
            else
            {
                ess_inc = 1;

            }
            ess[ii, kk].acc_akt = ess_inc;

            if (ess[ii, kk].acc_akt > acc_calc)
            {
                rv = acc_calc;
            }
            else
            {
                rv = ess[ii, kk].acc_akt;
            }

            return profilpunkt_k1 + rv;
        }

        public int MSC_Schwellenberechnung(uint ESS_Nummer, uint axis_no)
        {
            int result;

            if (((int)Math.Abs(EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis_no + 2)))) >= ess_basic[ESS_Nummer].ESS_MSC_Schwelle)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public void Reset_ESS_von_MSC_Schwellen()
        {
            uint ii;

            for (ii = 0; ii < 24; ii++)
            {
                ess_basic[ii].ESS_MSC_Schwelle = 0x7FFF;
            }
        }

        public void Put_ESS_von_MSC_Schwellen(uint ESS_Nummer, uint Schwelle)
        {
            if (ess_basic[ESS_Nummer].ESS_MSC_Schwelle >= Schwelle)
            {
                ess_basic[ESS_Nummer].ESS_MSC_Schwelle = (int)Schwelle;
            }
        }

        public ushort GetPAA_ESSEnable(uint zugriffsindex)
        {
            ushort eingang;
            int index;

            index = (int)zugriffsindex << 1;

            eingang = (ushort)(EmulatorForm.CoreCycle.getSignalValueModular(198 + index + 1) << 8);
            eingang |= (ushort)EmulatorForm.CoreCycle.getSignalValueModular(198 + index);

            if (index == 1)
            {
                eingang &= 0xFF;
            }

            return eingang;
        }
        #endregion
        #region Planner

        internal byte ITimer(byte offset)
        {

            byte i;
            UInt16 PaaBit;
            byte status_figure = 0;
            byte status_comu = 0;
            byte PaaData = 0;
            byte loop_start;
            byte loop_end;

            if (offset == 0)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(240);
                loop_start = 0;
                loop_end = 8;
            }
            else if (offset == 8)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(241);
                loop_start = 8;
                loop_end = 16;
            }
            else if (offset == 16)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(242);
                loop_start = 16;
                loop_end = 24;
            }
            else if (offset == 24)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(243);
                loop_start = 24;
                loop_end = 32;
            }
            else if (offset == 32)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(244);
                loop_start = 32;
                loop_end = 40;
            }
            else if (offset == 40)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(245);
                loop_start = 40;
                loop_end = 48;
            }
            else if (offset == 48)
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(246);
                loop_start = 48;
                loop_end = 56;
            }
            else
            {
                PaaData = EmulatorForm.CoreCycle.getSignalValueModular(247);
                loop_start = 56;
                loop_end = 64;
            }

            for (i = loop_start; i < loop_end; status_figure |= (byte)(status_comu << (i % 8)), i++)
            {
                PaaBit = (UInt16)(1 << (i % 8));

                bool bit_is_high = (PaaData & PaaBit) != 0;
                byte signal_type = (byte)(EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[i] >> 28);
                switch (signal_type)
                {
                    case 0:
                        status_comu = PLCT_DriveSwitchOn(i, bit_is_high);
                        break;

                    case 1:
                        status_comu = PLCT_DriveSwitchOff(i, bit_is_high);
                        break;

                    case 2:
                        status_comu = PLCT_DriveImpulse(i, bit_is_high);
                        break;

                    case 4:
                        status_comu = PLCT_DriveIntermitting(i, bit_is_high);
                        break;

                    default:
                        break;
                }

            }

            return status_figure;
        }

        internal byte PLCT_DriveSwitchOn(byte ii, bool enabled)
        {

            if (enabled == true)
            {

                if (tPlcTimer[ii].ulValue < (EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
                {
                    tPlcTimer[ii].ulValue++;
                    tPlcTimer[ii].bState = 0;
                }
                else
                {
                    tPlcTimer[ii].bState = 1;
                }
            }
            else
            {
                tPlcTimer[ii].ulValue = 0;
                tPlcTimer[ii].bState = 0;
            }

            return tPlcTimer[ii].bState;
        }

        internal byte PLCT_DriveSwitchOff(byte ii, bool enabled)
        {
            if (enabled == true)
            {

                tPlcTimer[ii].ulValue = EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF;
                tPlcTimer[ii].bState = 1;
            }

            else if (tPlcTimer[ii].ulValue > 0)
            {
                tPlcTimer[ii].ulValue--;
                tPlcTimer[ii].bState = 1;
            }
            else
            {
                tPlcTimer[ii].bState = 0;
            }

            return tPlcTimer[ii].bState;
        }
        internal byte PLCT_DriveImpulse(byte ii, bool enabled)
        {

            if (enabled == false)
            {

                if ((tPlcTimer[ii].ulValue > 0) && (tPlcTimer[ii].ulValue < (EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF)))
                {
                    tPlcTimer[ii].ulValue += 1;
                    tPlcTimer[ii].bState = 1;
                }
                else
                {
                    tPlcTimer[ii].ulValue = 0;
                    tPlcTimer[ii].bState = 0;
                }
            }
            else
            {
                if (tPlcTimer[ii].ulValue < (EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
                {
                    tPlcTimer[ii].ulValue += 1;
                    tPlcTimer[ii].bState = 1;
                }
                else
                {
                    tPlcTimer[ii].bState = 0;
                }
            }

            return tPlcTimer[ii].bState;
        }
        internal byte PLCT_DriveIntermitting(byte ii, bool enabled)
        {
            if (enabled == true)
            {
                if (tPlcTimer[ii].bState == 1)
                {
                    tPlcTimer[ii].ulValue++;
                    if (tPlcTimer[ii].ulValue < (EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
                    {
                        tPlcTimer[ii].bState = 1;
                    }
                    else
                    {
                        tPlcTimer[ii].bState = 0;
                        tPlcTimer[ii].ulValue = 0;
                    }
                }
                else
                {
                    tPlcTimer[ii].ulValue++;
                    if (tPlcTimer[ii].ulValue < (EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
                    {
                        tPlcTimer[ii].bState = 0;
                    }
                    else
                    {
                        tPlcTimer[ii].bState = 1;
                        tPlcTimer[ii].ulValue = 0;
                    }
                }

            }
            else
            {
                tPlcTimer[ii].ulValue = EmulatorForm.SMXmodular1.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF;
                tPlcTimer[ii].bState = 0;
            }

            return tPlcTimer[ii].bState;

        }

        public struct EMU_Control_Typ
        {
            internal uint TM_Status;
            internal uint output;
            internal uint timer;
        }

        public struct PlcTimerState
        {
            internal byte bState;
            internal uint ulValue;
        }

        public struct EssBasicState
        {
            internal int ESS_MSC_Schwelle;
            internal int latenzzeit;
            internal int acc_trigger;
        }

        public struct EssChannelState
        {
            internal int latenzzeit;
            internal int acc_akt;
            internal long v_von_acc;
            internal int v_grenze_akt;
            internal int v_trigger;
            internal int acc_trigger;
            internal int acc_diff_ctr;
            internal int acc_akt_grenze;
            internal int ESS_MSC_Schwelle;
            internal int ESS_Schwelle;
            internal byte TM_ESSStatus;
            internal byte free;
            internal int count;
        }

        public struct MetElementState
        {
            internal int state;
            internal int timer;
            internal int result;
        }

        static EMU_Control_Typ[] emu = new EMU_Control_Typ[16];

        static MetElementState[] MET = new MetElementState[64];

        static byte[] MET_result_reg = new byte[8];
        static MetElementState[] MEZ = new MetElementState[5];

        static MetElementState[] MEA = new MetElementState[64];

        static byte[] MEA_result_reg = new byte[8];

        static byte[] meisterschalter_state = new byte[8];

        static byte[] meisterschalter_count = new byte[8];

        static byte[] meisterschalter_ergebnis = new byte[8];

        /// <summary>
        /// Result of the enabling switch for each pattern of its three contacts (see Meisterschalter).
        /// </summary>
        static byte[] meisterschalter_funktion = { 10, 1, 2, 10, 4, 10, 10, 10 };

        static UInt16[] PSCOutRegister = new UInt16[8];

        static Int32[] overspeed_distance_akku = new Int32[112];

        static Int32[] DMCPosition = new Int32[12];

        static Int32[] DMC_PosDif = new Int32[12];

        static byte[] DMC_Lock = new byte[12];

        static Int32[] ELC_StopPos = new Int32[12];

        static Int32[] ELC_StopDistanz = new Int32[12];

        static Int32[] JSSPosDiff = new Int32[12];

        static Int32[] JSSPosition = new Int32[12];

        static byte[] JSS_Lock = new byte[12];

        static Int32[] StopPos = new Int32[12];

        static Int32[] StopDistanz = new Int32[12];

        static uint[] SMC_OLCEnable = new uint[12];

        static uint[] OLCT_State = new uint[12];

        static uint[] OLCT_ZSC_Enable = new uint[12];

        static uint[] OLCT_Enable = new uint[12];

        static uint[] OLCT_Enable_K1 = new uint[12];

        static uint[] OLCT_Timer = new uint[12];

        static uint[] OLCT_Valid = new uint[12];

        static uint[] OLCT_Ziel_Pos = new uint[12];

        static uint[] OLCT_VFRAM_count = new uint[12];

        static uint[] OLCT_Lock = new uint[12];

        static byte[] MSC_state = new byte[48];

        static UInt16[] MSCOutRegister = new UInt16[3];

        static UInt16[] MSCOutRegister_PA = new UInt16[3];

        static byte[] FlankeZSC = new byte[12];

        static Int32[] ZSCPosition = new Int32[12];

        static Int32[] ZSCPosDiff = new Int32[12];

        static UInt16[] ESSOutRegister = new UInt16[2];

        static UInt16[] ESSOutRegister_PA = new UInt16[2];

        static EssBasicState[] ess_basic = new EssBasicState[24];

        static EssChannelState[,] ess = new EssChannelState[24, 2];


        public static PlcTimerState[] tPlcTimer = new PlcTimerState[64];

        #endregion

        #region Functions        
        private const uint PSC_OLC = 0x00000004,
                         OLC_RELATIVE = 0x00000040,
                         PSC_SPEED_UP = 0x00000001,
                         PSC_SPEED_UP_HYSTERESE = 0x00000100,
                         PSC_ACC = 0x00000002,
                         FRAM_ROTATION = 0x00000004,
                         PSC_SPEED_NULL = 0x00000008,
                         PSC_ELC = 0x00000010,
                         PSC_POS = 0x00000020,
                         DMC_POSV_CHECK = 0x02,
                         DMC_SPEED_CHECK = 0x01,
                         JSS_PP_CHECK = 0x02,
                         MSC_SPEED_UP = 0x01,
                         MSC_SPEED_UP_HYSTERESE = 0x40,
                         MSC_ACC = 0x02,
                         ZSC_PP_CHECK = 0x04,
                         ZSC_SPEED_CHECK = 0x01,
                         ZSC_ACC_CHECK = 0x02;


        internal FunctionsModular(EmulatorForm EmulatorForm)
        {
            this.EmulatorForm = EmulatorForm;
        }

        internal void loop()
        {
            ushort tempret;

            if (EmulatorForm.SMXmodular1.smx_basis_io.Reset_Alarm != 0)
            {
                byte[] ausgang = new byte[2];

                ausgang[0] = (byte)(EmulatorForm.SMXmodular1.smx_basis_io.Reset_Alarm & 0x00FF);
                ausgang[1] = (byte)((EmulatorForm.SMXmodular1.smx_basis_io.Reset_Alarm & 0xFF00) >> 8);

                if ((EmulatorForm.CoreCycle.getSignalValueModular(80) & ausgang[0]) != 0
                    || (EmulatorForm.CoreCycle.getSignalValueModular(81) & ausgang[1]) != 0)
                {
                    ResetFunction();
                }
            }

            A_DrivePSC();
            A_DriveDMC();
            A_DriveELC();
            A_DriveJSS();
            A_DriveOLC();
            DriveMSC();
            A_DriveZSC();
            DriveESS();
            EMU_Task();
            IEM_MET_Element();
            IEM_MEA_Element();
            IEM_MEZ_Element();
            Meisterschalter();

            //update JSS Result 
            tempret = this.A_Get_JSS_result();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(8, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(9, (byte)(tempret >> 8));


            //update DMC Result 
            tempret = this.A_Get_DMC_result();

            EmulatorForm.CoreCycle.setInternalBuferValueModular(6, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(7, (byte)(tempret >> 8));

            //update ELC Result 
            tempret = this.A_Get_ELC_result();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(10, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(11, (byte)(tempret >> 8));

            //update ESS Resul
            tempret = this.A_Get_ESS_result(0);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(12, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(13, (byte)(tempret >> 8));
            tempret = this.A_Get_ESS_result(1);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(14, (byte)(tempret & 0xFF));

            //update OLC Result 
            tempret = this.A_Get_OLC_result();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(16, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(17, (byte)(tempret >> 8));

            //update MSC Result 
            tempret = this.Get_MSC_result(0);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(18, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(19, (byte)(tempret >> 8));
            tempret = this.Get_MSC_result(1);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(20, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(21, (byte)(tempret >> 8));
            tempret = this.Get_MSC_result(2);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(22, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(23, (byte)(tempret >> 8));

            //update PSC Result 
            tempret = this.A_Get_PSC_result(0);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(24, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(25, (byte)(tempret >> 8));
            tempret = this.A_Get_PSC_result(1);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(26, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(27, (byte)(tempret >> 8));
            tempret = this.A_Get_PSC_result(2);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(28, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(29, (byte)(tempret >> 8));
            tempret = this.A_Get_PSC_result(3);
            EmulatorForm.CoreCycle.setInternalBuferValueModular(30, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(31, (byte)(tempret >> 8));

            //update ZSC Result 
            tempret = this.A_Get_ZSC_result();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(34, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(35, (byte)(tempret >> 8));

            //update EMU
            tempret = this.Get_EMU_result();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(48, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(49, (byte)(tempret >> 8));
            //update PLC Timer
            EmulatorForm.CoreCycle.setInternalBuferValueModular(50, this.ITimer(0));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(51, this.ITimer(8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(52, this.ITimer(16));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(53, this.ITimer(24));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(54, this.ITimer(32));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(55, this.ITimer(40));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(56, this.ITimer(48));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(57, this.ITimer(56));
            // update MET'S
            tempret = (ushort)(this.Get_MET_Ergebnis(0) | (this.Get_MET_Ergebnis(1) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(58, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(59, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MET_Ergebnis(2) | (this.Get_MET_Ergebnis(3) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(60, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(61, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MET_Ergebnis(4) | (this.Get_MET_Ergebnis(5) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(62, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(63, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MET_Ergebnis(6) | (this.Get_MET_Ergebnis(7) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(64, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(65, (byte)(tempret >> 8));
            //update MEA's
            tempret = (ushort)(this.Get_MEA_Ergebnis(0) | (this.Get_MEA_Ergebnis(1) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(70, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(71, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MEA_Ergebnis(2) | (this.Get_MEA_Ergebnis(3) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(72, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(73, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MEA_Ergebnis(4) | (this.Get_MEA_Ergebnis(5) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(74, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(75, (byte)(tempret >> 8));
            tempret = (ushort)(this.Get_MEA_Ergebnis(6) | (this.Get_MEA_Ergebnis(7) << 8));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(76, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(77, (byte)(tempret >> 8));
            // update MEZ
            tempret = this.Get_MEZ_Ergebnis();
            EmulatorForm.CoreCycle.setInternalBuferValueModular(78, (byte)(tempret & 0xFF));
            EmulatorForm.CoreCycle.setInternalBuferValueModular(79, (byte)(tempret >> 8));
            // update enabling switches, two per byte, in the bytes between the MET and MEA results
            for (uint i = 0; i < 4; i++)
            {
                EmulatorForm.CoreCycle.setInternalBuferValueModular(66 + (int)i, this.Get_Meisterschalter_Result(i));
            }
        }

        internal void ResetFunction()
        {
            A_DriveDMC_Reset();
            A_DriveOLC_Reset();
            A_DriveELC_Reset();
            A_DriveJSS_Reset();
            DriveMSC_Reset();
            A_DriveZSC_Reset();
            DriveEMU_Reset();
        }

        internal void Init()
        {
            A_DrivePSC_Init();
            A_DriveDMC_Init();
            A_DriveELC_Init();
            DriveESS_Init();
            A_DriveJSS_Init();
            DriveMSC_Init();
            A_DriveOLC_Init();
            A_DrivePSC_Init();
            A_DriveZSC_Init();
            IEM_Init();
            EMU_Init();
        }

        #endregion    
    }
}
