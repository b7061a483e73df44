/*
 * Evaluates, once per emulator cycle, supervision functions for up to two axes and publishes one
 * result byte per function group. The supervision steps read enable bits and axis position, speed
 * and acceleration from EmulatorForm.CoreCycle and limits from EmulatorForm.SMX.Config, and clear
 * an instance's bit in a live register on a violation. Most groups AND that register into a "_PA"
 * copy each cycle, so a cleared bit stays cleared until the group's *_Reset; loop publishes these
 * bytes. State is static, Init must run first, and loop's order matters: DriveSCA reads stop
 * positions from DriveSEL and DriveSLP, and DriveSSX reads thresholds DriveSLS sets.
 */
using System;

namespace Emulator
{
	/// <summary>
	/// All fields the methods use are static, so every Functions instance, whatever EmulatorForm it
	/// was built with, reads and writes the same registers, counters and state machines.
	/// </summary>
	internal class Functions
	{
		/// <summary>
		/// Puts both channels into the idle state: bits 0 and 1 of the live and latched output
		/// registers are set (value 3, one bit per channel), and the muting, diagnosis, alarm and
		/// align-request flags are cleared. Init calls this before the first cycle.
		/// </summary>
		public void A_DriveDEM_Init()
		{
			Functions.DEMOutRegister = 3;
			Functions.DEMOutRegister_PA = 3;
			for (uint channel = 0U; channel < 2U; channel++)
			{
				Functions.SF_DEM_Aktiv[(int)channel] = 0;
				Functions.Encoder_Diag_S[(int)channel] = 0U;
				Functions.Encoder_Diag_S_Pass2[(int)channel] = 0;
				Functions.Encoder_Diag_Akt[(int)channel] = 0U;
				Functions.DEM_Out[(int)channel] = 0;
				Functions.DEM_Muting_Aktiv[(int)channel] = 0;
				Functions.DEM_Muting_Aktiv_k_1[(int)channel] = 0;
				Functions.Alarmstatus[(int)channel] = 0;
				Functions.DEM_Pos_align_request[(int)channel] = 0;
			}
			Functions.alarm_code_B_pass2 = 0U;
			Functions.achs_alarm_B_achse = 0U;
		}

		/// <summary>
		/// Decides per channel whether muting is active from the axis speed, with a hysteresis
		/// band, and clears the channel's output bit when muting meets a pending
		/// Encoder_Diag_S_Pass2 flag. Unlike the other groups, the latched register can regain a
		/// channel's bit inside this method, at the end of the loop body, once muting is off and
		/// the pass-2 flag is 0, so no reset call is needed for this group to recover.
		/// </summary>
		public void A_DriveDEM()
		{
			// The live register restarts at 3 on each call so its bits reflect only this cycle's
			// channels.
			Functions.DEMOutRegister = 3;
			for (uint channel = 0U; channel < 2U; channel++)
			{
				// The previous cycle's muting flag is saved before it is recomputed;
				// A_Encoder_Diagnose_Status and Process_Muting_B use it to see the cycle in which
				// muting ended.
				Functions.DEM_Muting_Aktiv_k_1[(int)channel] = Functions.DEM_Muting_Aktiv[(int)channel];
				// Axis is a 0-based configuration index; CoreCycle's axis calls below take axis +
				// 1.
				uint axis = (uint)this.EmulatorForm.SMX.Config.DEM[(int)channel].Axis;
				uint modes = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)channel].Modes & 1);
				uint generalFlags = (uint)(this.EmulatorForm.SMX.Config.DEM[(int)channel].General_flags & 1);
				// Math.Pow gives 2^channel: mask 1 for channel 0 and 2 for channel 1, matching the
				// channel's bit in signal 179 and in both output registers.
				uint bitMask = (uint)Math.Pow(2.0, (double)channel);
				byte enableSignals = this.EmulatorForm.CoreCycle.getSignalValue(179, true);
				// Get_SF_Status is called with the channel number, not with axis, and returns 1
				// when any ZSC, MSC, PSC or ESS instance configured on that number is enabled, or
				// when the two-bit fields of signals 99 or 109 for it are non-zero; any such
				// activity forces muting off below.
				Functions.SF_DEM_Aktiv[(int)channel] = (byte)this.Get_SF_Status(channel);
				// Muting is only evaluated when this channel's bit in signal 179 is set, no other
				// function is active, bit 0 of the axis Modes is clear and bit 0 of General_flags
				// is set; in every other case the else branch forces muting off.
				if ((enableSignals & bitMask) != 0U && Functions.SF_DEM_Aktiv[(int)channel] == 0 && modes == 0U && generalFlags != 0U)
				{
					int speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1));
					uint mutingSpeed = (uint)this.EmulatorForm.SMX.Config.DEM[(int)channel].Muting_speed;
					uint mutingHysteresis = (uint)this.EmulatorForm.SMX.Config.DEM[(int)channel].Muting_hysterese;
					// Hysteresis example with Muting_speed 100 and Muting_hysterese 20: while
					// muting is off it turns on only above 120; once on it stays on down to 100
					// and drops when the speed falls below 100. The casts widen both sides so the
					// signed speed is compared with the unsigned sums as long values.
					if (Functions.DEM_Muting_Aktiv[(int)channel] == 0)
					{
						if (speed > (long)(ulong)(mutingSpeed + mutingHysteresis))
						{
							Functions.DEM_Muting_Aktiv[(int)channel] = 1;
						}
					}
					else if (speed >= (long)(ulong)mutingSpeed)
					{
						Functions.DEM_Muting_Aktiv[(int)channel] = 1;
					}
					else if (speed < (long)(ulong)mutingSpeed)
					{
						// Falling below Muting_speed ends muting and raises DEM_Pos_align_request;
						// in this file only A_DriveDEM_Init clears that request again.
						Functions.DEM_Pos_align_request[(int)channel] = 1;
						Functions.DEM_Muting_Aktiv[(int)channel] = 0;
					}
					// Checked after the muting update, so the same call that switches muting on
					// can already clear the bit.
					if (Functions.Encoder_Diag_S_Pass2[(int)channel] != 0 && Functions.DEM_Muting_Aktiv[(int)channel] == 1)
					{
						// bitMask ^ 3 is the other channel's bit (1 gives 2, 2 gives 1), so the
						// AND clears only this channel's bit; the latched register then keeps it
						// cleared until the restore step below or A_DriveDEM_Reset sets it.
						Functions.DEMOutRegister &= (byte)(bitMask ^ 3U);
						Functions.DEMOutRegister_PA &= Functions.DEMOutRegister;
					}
				}
				else
				{
					// Outside the enable conditions muting is forced off, which also lets the
					// restore step below run for this channel.
					Functions.DEM_Muting_Aktiv[(int)channel] = 0;
				}
				// Only when Encoder_Diag_S_Pass2 is 0 and muting is off does the latched bit come
				// back; a channel with a pending pass-2 flag and no muting keeps whatever latched
				// value it had.
				if (Functions.Encoder_Diag_S_Pass2[(int)channel] == 0 && Functions.DEM_Muting_Aktiv[(int)channel] == 0)
				{
					// OR sets only this channel's bit and leaves the other channel's latched state
					// unchanged.
					Functions.DEMOutRegister_PA |= (byte)bitMask;
				}
			}
		}

		/// <summary>
		/// Returns 1 if any supervision function assigned to axis_no is currently enabled, else 0.
		/// It scans ZSC instances 0–1 against signal 105, MSC 0–7 against signal 108, the two-bit
		/// fields of signals 99 and 109, PSC 0–15 against the 16-bit word from signals 103 and 102,
		/// and ESS 0–3 against signal 104. A scanned instance counts only when its configured Axis
		/// equals axis_no and its own enable bit is set.
		/// </summary>
		public uint Get_SF_Status(uint axis_no)
		{
			uint active = 0U;
			uint bitMask;
			uint index;
			uint signals = this.EmulatorForm.CoreCycle.getSignalValue(105, true);
			// Each scan loop stops once active is 1, so later instances are skipped after a match;
			// the two bit-field checks below run regardless but can only set active, never clear
			// it.
			for (index = 0U; index < 2U && active == 0U; index++)
			{
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Axis == axis_no)
				{
					// The instance index selects the enable bit: instance 1 uses mask 2, instance
					// 3 mask 8.
					bitMask = (uint)Math.Pow(2.0, (double)index);
					if ((signals & bitMask) != 0U)
					{
						active = 1U;
					}
				}
			}
			signals = this.EmulatorForm.CoreCycle.getSignalValue(108, true);
			for (index = 0U; index < 8U && active == 0U; index++)
			{
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Axis == axis_no)
				{
					bitMask = (uint)Math.Pow(2.0, (double)index);
					if ((signals & bitMask) != 0U)
					{
						active = 1U;
					}
				}
			}
			signals = this.EmulatorForm.CoreCycle.getSignalValue(99, true);
			// Dividing by 2^(2·axis_no) shifts right by two bits per axis, and & 3 keeps that
			// axis's pair: for axis_no 1 the value is divided by 4 and its bits 2 and 3 remain.
			signals /= (uint)Math.Pow(2.0, (double)(axis_no * 2U));
			signals &= 3U;
			if (signals != 0U)
			{
				active = 1U;
			}
			signals = this.EmulatorForm.CoreCycle.getSignalValue(109, true);
			signals /= (uint)Math.Pow(2.0, (double)(axis_no * 2U));
			signals &= 3U;
			if (signals != 0U)
			{
				active = 1U;
			}
			// Signal 103 is the high byte and 102 the low byte, so PSC instance 9 is tested
			// against bit 1 of signal 103.
			signals = this.EmulatorForm.CoreCycle.getSignalValue(103, true) * 256U + this.EmulatorForm.CoreCycle.getSignalValue(102, true);
			for (index = 0U; index < 16U && active == 0U; index++)
			{
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Axis == axis_no)
				{
					bitMask = (uint)Math.Pow(2.0, (double)index);
					if ((signals & bitMask) != 0U)
					{
						active = 1U;
					}
				}
			}
			signals = this.EmulatorForm.CoreCycle.getSignalValue(104, true);
			for (index = 0U; index < 4U && active == 0U; index++)
			{
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].Axis == axis_no)
				{
					bitMask = (uint)Math.Pow(2.0, (double)index);
					if ((signals & bitMask) != 0U)
					{
						active = 1U;
					}
				}
			}
			return active;
		}

		/// <summary>
		/// Returns the latched byte that loop publishes; a cleared bit may still stem from an
		/// earlier cycle.
		/// </summary>
		public byte A_Get_DEM_result()
		{
			return Functions.DEMOutRegister_PA;
		}

		/// <summary>
		/// Sets both latched bits; the live register is rebuilt by the next A_DriveDEM call, which
		/// may clear a bit again in the same loop pass.
		/// </summary>
		public void A_DriveDEM_Reset()
		{
			Functions.DEMOutRegister_PA = 3;
		}

		/// <summary>
		/// Maintains the stored diagnosis code per channel: while muting is on and a live code is
		/// present the live code is copied; in the first cycle after muting ends (previous flag 1,
		/// current 0) with no other function active the stored code is cleared. In all other cases
		/// the stored value is left unchanged.
		/// </summary>
		public void A_Encoder_Diagnose_Status()
		{
			for (uint channel = 0U; channel < 2U; channel++)
			{
				if (Functions.DEM_Muting_Aktiv[(int)channel] != 0 && Functions.Encoder_Diag_Akt[(int)channel] != 0U)
				{
					Functions.Encoder_Diag_S[(int)channel] = Functions.Encoder_Diag_Akt[(int)channel];
				}
				else if (Functions.DEM_Muting_Aktiv[(int)channel] == 0 && Functions.DEM_Muting_Aktiv_k_1[(int)channel] == 1 && Functions.SF_DEM_Aktiv[(int)channel] == 0)
				{
					Functions.Encoder_Diag_S[(int)channel] = 0U;
				}
			}
		}

		/// <summary>
		/// Sets Alarmstatus while muting is on and no other function is active, when the stored
		/// code equals 0 or equals alarm_code_B_pass2. The flag is only ever set here;
		/// A_DriveDEM_Init is the only place that clears it.
		/// </summary>
		public void A_Alarmstatus_DEM()
		{
			for (uint channel = 0U; channel < 2U; channel++)
			{
				if (Functions.DEM_Muting_Aktiv[(int)channel] != 0 && Functions.SF_DEM_Aktiv[(int)channel] == 0)
				{
					int axisAlarmCode = 0;
					uint alarmCode = Functions.alarm_code_B_pass2;
					if (axisAlarmCode == (int)Functions.Encoder_Diag_S[(int)channel] || alarmCode == Functions.Encoder_Diag_S[(int)channel])
					{
						Functions.Alarmstatus[(int)channel] = 1;
					}
				}
			}
		}

		/// <summary>
		/// Derives DEM_Out per channel, 1 meaning no diagnosis code applies. While muting is on the
		/// live code Encoder_Diag_Akt decides; otherwise the stored code Encoder_Diag_S does, so a
		/// code captured during muting keeps DEM_Out at 0 after muting ends until
		/// A_Encoder_Diagnose_Status clears it.
		/// </summary>
		public void A_DEM_Out_Status()
		{
			for (uint channel = 0U; channel < 2U; channel++)
			{
				if (Functions.DEM_Muting_Aktiv[(int)channel] == 1)
				{
					if (Functions.Encoder_Diag_Akt[(int)channel] > 0U)
					{
						Functions.DEM_Out[(int)channel] = 0;
					}
					else
					{
						Functions.DEM_Out[(int)channel] = 1;
					}
				}
				else if (Functions.Encoder_Diag_S[(int)channel] > 0U)
				{
					Functions.DEM_Out[(int)channel] = 0;
				}
				else
				{
					Functions.DEM_Out[(int)channel] = 1;
				}
			}
		}

		/// <summary>
		/// axis_no indexes a two-element array; values above 1 throw IndexOutOfRangeException, as
		/// in the other per-channel getters below.
		/// </summary>
		public void Set_DEM_Encoder_Diag_Akt(uint value, uint axis_no)
		{
			Functions.Encoder_Diag_Akt[(int)axis_no] = value;
		}

		public uint Get_DEM_Muting_Status(uint axis_no)
		{
			return (uint)Functions.DEM_Muting_Aktiv[(int)axis_no];
		}

		/// <summary>
		/// Returns 1 only while muting is on and a live diagnosis code is present at the same time.
		/// </summary>
		public uint Process_Muting(uint axis_no)
		{
			uint result = 0U;
			if (Functions.DEM_Muting_Aktiv[(int)axis_no] == 1 && Functions.Encoder_Diag_Akt[(int)axis_no] != 0U)
			{
				result = 1U;
			}
			return result;
		}

		public uint Get_Alarm_Status(uint axis_no)
		{
			return (uint)Functions.Alarmstatus[(int)axis_no];
		}

		/// <summary>
		/// Returns 1 while muting is on and also in the first cycle after it ends, because the
		/// previous cycle's flag is still 1 then.
		/// </summary>
		public uint Process_Muting_B(uint axis_no)
		{
			uint result = 0U;
			if (Functions.DEM_Muting_Aktiv[(int)axis_no] == 1 || Functions.DEM_Muting_Aktiv_k_1[(int)axis_no] == 1)
			{
				result = 1U;
			}
			return result;
		}

		public uint Get_Encoder_Diag_Akt(uint axis_no)
		{
			uint index;
			uint diagnosticCode = 0U;
			uint found = 0U;
			uint diagnosticEnabled = 0U;
			if (axis_no == 0U && diagnosticCode != 0U && diagnosticEnabled != 0U)
			{
				for (index = 0U; index < 34U && found == 0U; index++)
				{
					if (diagnosticCode == 3301U)
					{
						found = 1U;
					}
				}
			}
			else if (axis_no == 2U && diagnosticCode != 0U && diagnosticEnabled != 0U)
			{
				for (index = 0U; index < 34U && found == 0U; index++)
				{
					if (diagnosticCode == 3301U)
					{
						found = 1U;
					}
				}
			}
			return found;
		}

		public uint Get_Encoder_Diag_Akt_Compl(uint axis_no)
		{
			uint result = 0U;
			uint diagnosticEnabled = 0U;
			if (axis_no == 0U && diagnosticEnabled != 0U)
			{
				result = 1U;
			}
			else if (axis_no == 1U && diagnosticEnabled != 0U)
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Writes a live diagnosis code for channels 0 and 1: Get_Encoder_Diag_Akt returning 1
		/// takes precedence and writes 0, a complement result of 1 writes alarm_code_B_pass2, and
		/// everything else writes 0. So the only non-zero code this method can produce is
		/// alarm_code_B_pass2.
		/// </summary>
		public void Process_Encoder_Diag_Akt()
		{
			uint[] diagnosis = new uint[2];
			uint[] diagnosisCompl = new uint[2];
			for (uint axis = 0U; axis < 2U; axis++)
			{
				diagnosis[(int)axis] = this.Get_Encoder_Diag_Akt(axis);
				diagnosisCompl[(int)axis] = this.Get_Encoder_Diag_Akt_Compl(axis);
				uint code;
				if (diagnosis[(int)axis] == 1U)
				{
					code = 0U;
					this.Set_DEM_Encoder_Diag_Akt(code, axis);
				}
				else if (diagnosisCompl[(int)axis] == 1U)
				{
					code = Functions.alarm_code_B_pass2;
					this.Set_DEM_Encoder_Diag_Akt(code, axis);
				}
				else
				{
					this.Set_DEM_Encoder_Diag_Akt(0U, axis);
				}
			}
		}

		/// <summary>
		/// Sets the single output bit (value 1) in both registers and starts each channel in state
		/// 4, the first feedback check, with its output off, its timer at 0 and its ok flag set.
		/// </summary>
		public void A_EMU_Init()
		{
			Functions.EMUOutRegister = 1;
			Functions.EMUOutRegister_PA = 1;
			for (uint channel = 0U; channel < 2U; channel++)
			{
				Functions.emu[(int)channel].TM_Status = 4U;
				Functions.emu[(int)channel].output = 0U;
				Functions.emu[(int)channel].timer = 0U;
				Functions.EMU_ok[(int)channel] = 1U;
			}
		}

		/// <summary>
		/// Returns 0 when the feedback contacts disagree with the expected power status, else 1.
		/// Signals 16, 17 and 18 form a 24-bit word (low, middle, high byte) masked by the
		/// channel's Rueckmeldung bits. Power status 0 expects at least one masked bit set; power
		/// status 1 expects all masked bits clear. Example: mask 0x000104 and signal 16 = 0x04 give
		/// feedback 4, which passes for powerstatus 0 and fails for powerstatus 1. Any other
		/// powerstatus leaves the result at 1.
		/// </summary>
		public uint A_TesteRueckmeldung(uint EMU_ID, uint powerstatus)
		{
			uint result = 1U;
			byte lowByte = this.EmulatorForm.CoreCycle.getSignalValue(16, false);
			byte middleByte = this.EmulatorForm.CoreCycle.getSignalValue(17, false);
			byte highByte = this.EmulatorForm.CoreCycle.getSignalValue(18, false);
			uint feedback = lowByte + ((uint)middleByte << 8) + ((uint)highByte << 16);
			uint feedbackMask = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)EMU_ID].Rueckmeldung;
			feedback &= feedbackMask;
			// An EMU_ID that reaches the switch with a value other than 0 or 1 matches no case and
			// returns 1.
			switch (EMU_ID)
			{
			case 0U:
				if (powerstatus == 0U)
				{
					if (feedback == 0U)
					{
						result = 0U;
					}
				}
				else if (powerstatus == 1U && feedback != 0U)
				{
					result = 0U;
				}
				break;
			case 1U:
				if (powerstatus == 0U)
				{
					if (feedback == 0U)
					{
						result = 0U;
					}
				}
				else if (powerstatus == 1U && feedback != 0U)
				{
					result = 0U;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Runs one step of a per-channel state machine for channels whose Aktivierung is non-zero;
		/// channels with Aktivierung 0 keep their state and ok flag. States: 4 first feedback
		/// check, 5 output off and idle, 6 output on while the Anzugszeit timer runs, 7 output on,
		/// 8 output off while the Abfallzeit timer runs, 9 fault with EMU_ok 0. A fault in either
		/// channel clears the single output bit in both registers.
		/// </summary>
		public void A_EMU_Task()
		{
			Functions.EMUOutRegister = 1;
			for (uint channel = 0U; channel < 2U; channel++)
			{
				ushort aktivierung = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)channel].Aktivierung;
				// The command word is built from signals 112 and 168 and is the same for both
				// channels apart from the Aktivierung check inside.
				uint command = this.A_GetEMUAktivCommand(channel);
				if (aktivierung != 0)
				{
					// Transitions are collected in status and written back after the switch, so a
					// new state takes effect on the next call.
					uint status = Functions.emu[(int)channel].TM_Status;
					switch (Functions.emu[(int)channel].TM_Status)
					{
					// State 4 runs once after init: a failed off-state check goes straight to
					// fault, otherwise to the idle state 5.
					case 4U:
						if (this.A_TesteRueckmeldung(channel, 0U) == 0U)
						{
							status = 9U;
						}
						else
						{
							status = 5U;
						}
						break;
					case 5U:
						// Idle holds the output off and rechecks the off-state feedback on every
						// call; a good check is what sets EMU_ok back to 1 after a reset.
						Functions.emu[(int)channel].output = 0U;
						if (this.A_TesteRueckmeldung(channel, 0U) == 0U)
						{
							status = 9U;
						}
						else
						{
							Functions.EMU_ok[(int)channel] = 1U;
						}
						// A command moves to state 6 even in a call whose feedback check chose 9,
						// because this later assignment overwrites status.
						if (command != 0U)
						{
							// Anzugszeit divided by 8 gives the timer in calls; example: 200 gives
							// 25, so state 7 is reached on the 25th call in state 6.
							Functions.emu[(int)channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)channel].Anzugszeit / 8);
							Functions.emu[(int)channel].output = 1U;
							status = 6U;
						}
						break;
					case 6U:
						// The timer reaching 0 wins over a dropped command in the same call; a
						// command that drops earlier cancels the switch-on and starts the
						// Abfallzeit timer with the output off.
						Functions.emu[(int)channel].timer--;
						if (Functions.emu[(int)channel].timer == 0U)
						{
							status = 7U;
						}
						else if (command == 0U)
						{
							Functions.emu[(int)channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)channel].Abfallzeit / 8);
							Functions.emu[(int)channel].output = 0U;
							status = 8U;
						}
						break;
					case 7U:
						// Steady on: a dropped command starts switch-off; otherwise the on-state
						// feedback check runs and a failure moves to fault.
						if (command == 0U)
						{
							Functions.emu[(int)channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)channel].Abfallzeit / 8);
							Functions.emu[(int)channel].output = 0U;
							status = 8U;
						}
						else if (this.A_TesteRueckmeldung(channel, 1U) == 0U)
						{
							status = 9U;
						}
						else
						{
							Functions.EMU_ok[(int)channel] = 1U;
						}
						break;
					case 8U:
						// After Abfallzeit / 8 calls the channel returns to idle, where the
						// off-state feedback is checked again.
						Functions.emu[(int)channel].timer--;
						if (Functions.emu[(int)channel].timer == 0U)
						{
							status = 5U;
						}
						break;
					case 9U:
						// Fault holds EMU_ok at 0 on every call; only A_DriveEMU_Reset moves a
						// channel out of this state.
						Functions.EMU_ok[(int)channel] = 0U;
						break;
					}
					Functions.emu[(int)channel].TM_Status = status;
				}
			}
			// With both channels ok the latched bit is set again here, without any reset call;
			// otherwise the live bit is cleared and the AND below clears the latched one as well.
			if (Functions.EMU_ok[0] != 0U && Functions.EMU_ok[1] != 0U)
			{
				Functions.EMUOutRegister_PA = 1;
			}
			else
			{
				Functions.EMUOutRegister = 0;
			}
			Functions.EMUOutRegister_PA &= Functions.EMUOutRegister;
		}

		/// <summary>
		/// Returns 1 when the configured Aktivierung is non-zero and any bit of a combined command
		/// word is set. The word takes bits 0–5 of signal 112 as bits 0–5, signal 168 as bits 6–13
		/// and bits 6–7 of signal 112 as bits 14–15. Example: signal 112 = 0x41 and signal 168 = 0
		/// give 0x4000 | 0x0001, which is non-zero, so the result is 1. Kanalnummer only selects
		/// the Aktivierung entry.
		/// </summary>
		public uint A_GetEMUAktivCommand(uint Kanalnummer)
		{
			uint result = 0U;
			uint activation = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(int)Kanalnummer].Aktivierung;
			int highBits = (this.EmulatorForm.CoreCycle.getSignalValue(112, true) & 192) << 8;
			uint middleBits = this.EmulatorForm.CoreCycle.getSignalValue(168, true);
			middleBits <<= 6;
			uint lowBits = this.EmulatorForm.CoreCycle.getSignalValue(112, true) & 63U;
			if ((highBits | (int)middleBits | (int)lowBits) != 0 && activation != 0U)
			{
				result = 1U;
			}
			return result;
		}

		public byte A_Get_EMU_result()
		{
			return Functions.EMUOutRegister_PA;
		}

		/// <summary>
		/// Only channels in fault (EMU_ok 0) are moved to state 5 with the output off; EMU_ok stays
		/// 0 until state 5 sees a good off-state feedback on a later A_EMU_Task call.
		/// </summary>
		public void A_DriveEMU_Reset()
		{
			for (uint channel = 0U; channel < 2U; channel++)
			{
				if (Functions.EMU_ok[(int)channel] == 0U)
				{
					Functions.emu[(int)channel].TM_Status = 5U;
					Functions.emu[(int)channel].output = 0U;
				}
			}
		}

		/// <summary>
		/// Initialises the input-element state machines: eight MET instances with a 375-call timer,
		/// one MEZ with 62 calls, two MEA without a timer, and four MET_F whose timer comes from
		/// the low 13 bits of Config.free[index + 1] divided by 8. Example: a free entry of 0x2640
		/// masks to 1600 and gives 200 calls. All result registers start at 0.
		/// </summary>
		public void A_IEM_Init()
		{
			uint index = 0U;
			while (index < 8U)
			{
				Functions.MET[(int)index].state = 1;
				Functions.MET[(int)index].timer = 375;
				Functions.MET[(int)index].result = 0;
				index += 1U;
			}
			Functions.MET_result_reg = 0;
			Functions.MEZ.state = 1;
			Functions.MEZ.timer = 62;
			Functions.MEZ.result = 0;
			Functions.MEZ_result_reg = 0;
			index = 0U;
			while (index < 2U)
			{
				Functions.MEA[(int)index].state = 1;
				Functions.MEA[(int)index].timer = 0;
				Functions.MEA[(int)index].result = 0;
				index += 1U;
			}
			Functions.MEA_result_reg = 0;
			index = 0U;
			while (index < 4U)
			{
				Functions.MET_F[(int)index].state = 1;
				Functions.MET_F[(int)index].timer = (int)((uint)this.EmulatorForm.SMX.Config.free[(int)index + 1] & 8191U) / 8;
				Functions.MET_F[(int)index].result = 0;
				index += 1U;
			}
			index = 0U;
			while (index < 2U)
			{
				Functions.MET_F_result_reg[(int)index] = 0;
				index += 1U;
			}
		}

		/// <summary>
		/// Runs the three input elements in the order MET, MEZ, MEA; loop calls the same methods
		/// directly, with MEA before MEZ.
		/// </summary>
		public void A_Eingangselemente()
		{
			this.A_MET_Element();
			this.A_MEZ_Element();
			this.A_MEA_Element();
		}

		/// <summary>
		/// Evaluates eight instances on a 16-bit word, signal 175 as high byte and 164 as low byte,
		/// two bits per instance: instance i reads bits 2i and 2i+1 because the word is shifted
		/// right by two after each instance. Result bit i is 1 while the second input is held after
		/// the first input came and the second arrived within 375 calls; otherwise it is 0.
		/// </summary>
		public void A_MET_Element()
		{
			uint inputs = this.EmulatorForm.CoreCycle.getSignalValue(175, true);
			inputs = inputs << 8 | this.EmulatorForm.CoreCycle.getSignalValue(164, true);
			// The result register is rebuilt from scratch on every call, so it carries no latch
			// between cycles.
			Functions.MET_result_reg = 0;
			uint bitMask = 1U;
			for (uint index = 0U; index < 8U; index++)
			{
				// State 1 idle, 2 first input seen and timer running, 3 both inputs in sequence
				// (result 1), 4 timeout. Checks inside state 2 run in order and the last matching
				// one wins: the second input beats a timeout in the same call, and both inputs low
				// also overrides a timeout.
				switch (Functions.MET[(int)index].state)
				{
				case 1:
					Functions.MET[(int)index].timer = 375;
					Functions.MET[(int)index].result = 0;
					if (index == 0U)
					{
						Functions.MET[(int)index].result = 0;
					}
					if ((inputs & 1U) != 0U)
					{
						Functions.MET[(int)index].state = 2;
					}
					break;
				case 2:
					Functions.MET[(int)index].result = 0;
					Functions.MET[(int)index].timer--;
					if (Functions.MET[(int)index].timer == 0)
					{
						Functions.MET[(int)index].state = 4;
					}
					if ((inputs & 3U) == 0U)
					{
						Functions.MET[(int)index].state = 1;
					}
					if ((inputs & 2U) != 0U)
					{
						Functions.MET[(int)index].state = 3;
					}
					break;
				case 3:
					Functions.MET[(int)index].timer = 375;
					// Releasing the second input goes back to state 2 with a fresh 375-call timer,
					// not to idle.
					if ((inputs & 2U) == 0U)
					{
						Functions.MET[(int)index].state = 2;
					}
					Functions.MET[(int)index].result = 1;
					break;
				case 4:
					// A timeout spends one call here and returns to idle, which re-enters state 2
					// at once if the first input is still set.
					Functions.MET[(int)index].result = 0;
					Functions.MET[(int)index].state = 1;
					break;
				}
				if (Functions.MET[(int)index].result == 1)
				{
					Functions.MET_result_reg |= (byte)bitMask;
				}
				bitMask <<= 1;
				inputs >>= 2;
			}
		}

		public byte A_Get_MET_Ergebnis()
		{
			return Functions.MET_result_reg;
		}

		/// <summary>
		/// Evaluates one instance on bits 0–2 of signal 165. The sequence is bit 1, then bit 0,
		/// then bit 2 within 62 calls of entering state 3; result bit 0 is 1 while bit 2 stays set
		/// after that. Releasing bit 2 returns to idle, where bit 1 must be seen again.
		/// </summary>
		public void A_MEZ_Element()
		{
			uint inputs = this.EmulatorForm.CoreCycle.getSignalValue(165, true);
			Functions.MEZ_result_reg = 0;
			switch (Functions.MEZ.state)
			{
			case 1:
				Functions.MEZ.timer = 62;
				Functions.MEZ.result = 0;
				if ((inputs & 2U) != 0U)
				{
					Functions.MEZ.state = 2;
				}
				break;
			case 2:
				Functions.MEZ.result = 0;
				if ((inputs & 1U) != 0U)
				{
					Functions.MEZ.state = 3;
				}
				break;
			// Checks run as timeout, loss of bit 0, then bit 2, so bit 2 wins when they coincide:
			// a timer reaching 0 in the call where bit 2 arrives still leads to state 4.
			case 3:
				Functions.MEZ.result = 0;
				Functions.MEZ.timer--;
				if (Functions.MEZ.timer == 0)
				{
					Functions.MEZ.state = 5;
				}
				if ((inputs & 1U) == 0U)
				{
					Functions.MEZ.state = 2;
				}
				if ((inputs & 4U) != 0U)
				{
					Functions.MEZ.state = 4;
				}
				break;
			case 4:
				Functions.MEZ.timer = 62;
				if ((inputs & 4U) == 0U)
				{
					Functions.MEZ.state = 1;
				}
				Functions.MEZ.result = 1;
				break;
			case 5:
				Functions.MEZ.result = 0;
				Functions.MEZ.state = 1;
				break;
			}
			if (Functions.MEZ.result == 1)
			{
				Functions.MEZ_result_reg |= 1;
			}
		}

		public byte A_Get_MEZ_Ergebnis()
		{
			return Functions.MEZ_result_reg;
		}

		/// <summary>
		/// Evaluates two instances on signal 167, instance 0 on bits 0–1 and instance 1 on bits
		/// 2–3. Each must see its second bit, then its first bit, then its second bit again, one
		/// step per call; state 4 then holds result 1 with no exit here, and only A_IEM_Init
		/// returns it to idle. Example with both bits held from the start: calls 1 to 3 move the
		/// state from 1 to 4 and call 4 sets the result bit.
		/// </summary>
		public void A_MEA_Element()
		{
			uint inputs = this.EmulatorForm.CoreCycle.getSignalValue(167, true);
			Functions.MEA_result_reg = 0;
			uint bitMask = 1U;
			for (uint index = 0U; index < 2U; index++)
			{
				switch (Functions.MEA[(int)index].state)
				{
				case 1:
					Functions.MEA[(int)index].result = 0;
					if ((inputs & 2U) != 0U)
					{
						Functions.MEA[(int)index].state = 2;
					}
					break;
				case 2:
					Functions.MEA[(int)index].result = 0;
					if ((inputs & 1U) != 0U)
					{
						Functions.MEA[(int)index].state = 3;
					}
					break;
				case 3:
					if ((inputs & 2U) != 0U)
					{
						Functions.MEA[(int)index].state = 4;
					}
					break;
				case 4:
					Functions.MEA[(int)index].result = 1;
					break;
				}
				if (Functions.MEA[(int)index].result == 1)
				{
					Functions.MEA_result_reg |= (byte)bitMask;
				}
				bitMask <<= 1;
				inputs >>= 2;
			}
		}

		public byte A_Get_MEA_Ergebnis()
		{
			return Functions.MEA_result_reg;
		}

		/// <summary>
		/// Evaluates four instances, each on three input bits packed back to back from signal 181
		/// onward, instance i starting at bit 3i. Config.free[i + 1] supplies the settings: bit 15
		/// enables the instance, bit 13 enables the time check, and bits 0–12 divided by 8 give the
		/// timer in calls. Each result holds bit 0 for a completed sequence and bit 1 for a fault,
		/// raised when the third input comes before the second or the time runs out.
		/// </summary>
		public void IEM_MET_F_Element()
		{
			uint config;
			uint byteIndex;
			uint lowByte;
			uint index;
			for (index = 0U; index < 2U; index++)
			{
				Functions.MET_F_result_reg[(int)index] = 0;
			}
			for (index = 0U; index < 4U; index++)
			{
				config = this.EmulatorForm.SMX.Config.free[(int)index + 1];
				byteIndex = index * 3U / 8U;
				uint inputs;
				// When the three bits start above bit 5 of a byte they cross into the next signal,
				// so two bytes are joined. Example: instance 2 starts at bit 6, so signals 181 and
				// 182 form a 16-bit word, shifted right 6 and masked to 7, giving bits 6–7 of 181
				// and bit 0 of 182. Instance 3 starts at bit 9, which is bit 1 of signal 182
				// alone.
				if (index * 3U % 8U > 5U)
				{
					lowByte = this.EmulatorForm.CoreCycle.getSignalValue(181 + (int)byteIndex, true);
					inputs = this.EmulatorForm.CoreCycle.getSignalValue(181 + (int)byteIndex + 1, true);
					inputs = inputs << 8 | lowByte;
					inputs >>= (int)(index * 3U & 7U);
					inputs &= 7U;
				}
				else
				{
					lowByte = this.EmulatorForm.CoreCycle.getSignalValue(181 + (int)byteIndex, true);
					lowByte >>= (int)(index * 3U & 7U);
					inputs = lowByte & 7U;
				}
				// A disabled instance keeps its state and last result, which is still packed into
				// the output below.
				if ((config & 32768U) != 0U)
				{
					switch (Functions.MET_F[(int)index].state)
					{
					// Idle clears the completed-sequence bit; input bit 1 starts a sequence and
					// clears the fault bit, while input bit 2 without it raises the fault. With
					// the time check on, input bit 0 held in idle counts the timer down and raises
					// the fault at 0.
					case 1:
						Functions.MET_F[(int)index].result &= 254;
						if ((inputs & 2U) != 0U)
						{
							Functions.MET_F[(int)index].state = 2;
							Functions.MET_F[(int)index].result &= 253;
						}
						else if ((inputs & 4U) != 0U)
						{
							Functions.MET_F[(int)index].result |= 2;
							Functions.MET_F[(int)index].state = 5;
						}
						if ((inputs & 1U) != 0U && (config & 8192U) != 0U)
						{
							if (Functions.MET_F[(int)index].timer == 0)
							{
								Functions.MET_F[(int)index].state = 5;
								Functions.MET_F[(int)index].result |= 2;
							}
							else
							{
								Functions.MET_F[(int)index].timer--;
							}
						}
						break;
					case 2:
						Functions.MET_F[(int)index].result &= 254;
						if ((inputs & 1U) != 0U)
						{
							Functions.MET_F[(int)index].state = 3;
							Functions.MET_F[(int)index].timer = (int)(config & 8191U) / 8;
						}
						break;
					case 3:
						// Waits for input bit 2 while input bit 0 is held; losing bit 0 falls back
						// to state 2. The time check runs last, so a timeout in the same call
						// overrides a move to state 4.
						Functions.MET_F[(int)index].result &= 254;
						if ((inputs & 4U) != 0U)
						{
							Functions.MET_F[(int)index].state = 4;
						}
						if ((inputs & 1U) == 0U)
						{
							Functions.MET_F[(int)index].state = 2;
						}
						if ((config & 8192U) != 0U)
						{
							if (Functions.MET_F[(int)index].timer == 0)
							{
								Functions.MET_F[(int)index].state = 5;
								Functions.MET_F[(int)index].result |= 2;
							}
							else
							{
								Functions.MET_F[(int)index].timer--;
							}
						}
						break;
					case 4:
						// Completed: bit 0 of the result stays set and the timer is reloaded while
						// input bit 2 is held; releasing it returns to idle, which clears bit 0
						// again.
						Functions.MET_F[(int)index].result |= 1;
						Functions.MET_F[(int)index].timer = (int)(config & 8191U) / 8;
						if ((inputs & 4U) == 0U)
						{
							Functions.MET_F[(int)index].state = 1;
						}
						break;
					case 5:
						// State 5 lasts one call and returns to idle; the fault bit itself stays
						// set until idle sees input bit 1.
						Functions.MET_F[(int)index].result |= 2;
						Functions.MET_F[(int)index].state = 1;
						break;
					}
				}
				// Each instance's two result bits go to bits 2i and 2i+1; with four instances
				// index >> 2 is always 0, so all four pack into MET_F_result_reg[0] and element 1
				// stays 0 after the clear above.
				Functions.MET_F_result_reg[(int)(index >> 2)] |= (byte)((Functions.MET_F[(int)index].result & 3) << (int)(index * 2U % 8U));
			}
		}

		/// <summary>
		/// index selects one of the two result bytes; loop publishes both.
		/// </summary>
		public byte Get_MET_F_Ergebnis(int index)
		{
			return Functions.MET_F_result_reg[index];
		}

		/// <summary>
		/// Position, speed and direction windows for 16 instances, enabled by the word signal 103 *
		/// 256 + signal 102. Each call evaluates the eight instances from offset (0 or 8) and
		/// returns their byte. There is no latched copy, so the result follows the current cycle
		/// and has no reset.
		/// </summary>
		internal byte DriveSCA(int offset)
		{
			// Sets this half's eight bits on each call, 0x00FF for offset 0 and 0xFF00 for offset
			// 8; the other half keeps the value from its own call, and bits are only cleared below
			// for violations.
			Functions.PSCOutRegister |= (ushort)(255 << offset);
			// Instance i uses bit i of both the enable word and the output register, so bitMask
			// starts at bit offset.
			ushort bitMask = (ushort)(1 << offset);
			uint enableSignals = this.EmulatorForm.CoreCycle.getSignalValue(103, true) * 256U + this.EmulatorForm.CoreCycle.getSignalValue(102, true);
			for (uint index = (uint)offset; index < (uint)offset + 8U; index++)
			{
				// Axis is 0-based in the configuration; CoreCycle's axis calls take the number
				// plus 1.
				byte axisNumber = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Axis + 1);
				int position = (int)this.EmulatorForm.CoreCycle.getAxisRelPosition(axisNumber);
				int absSpeed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber));
				int acceleration = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axisNumber);
				int speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber);
				// Stop positions come from StopPos and ELC_StopPos, indexed here by axisNumber -
				// 1; since loop runs DriveSCA before DriveSEL and DriveSLP, they are the values
				// left by the previous cycle.
				int stopPositionOLC = this.A_GetStopPositionOLC(axisNumber - 1);
				int stopPositionELC = Functions.A_GetStopPositionELC(axisNumber - 1);
				uint axis = (byte)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Axis;
				// ok starts at 1 and each enabled check may clear it; the checks do not stop
				// early, so one failing test is enough.
				uint ok = 1U;
				if ((enableSignals & bitMask) != 0U)
				{
					// Mode bit 4 checks the current position against the Minposval–Maxposval
					// window. With Mode bit 64 the window is forbidden (fail inside it), without
					// it the window is required (fail outside it). On a single-turn axis a
					// Minposval above Maxposval describes a window that wraps through 0.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 4) != 0)
					{
						if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 64) != 0)
						{
							if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
							{
								// Forbidden wrapped window, example Minposval 300 and Maxposval
								// 60: positions above 300 or below 60 fail, 200 passes.
								if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									if (position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
									{
										ok = 0U;
									}
								}
								else if (position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									ok = 0U;
								}
							}
							else if (position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
						{
							// Required wrapped window, example Minposval 300 and Maxposval 60:
							// only positions strictly between 60 and 300 fail, so 350 and 30 pass;
							// with Minposval 100 and Maxposval 200 anything below 100 or above 200
							// fails.
							if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								if (position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									ok = 0U;
								}
							}
							else if (position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
						{
							ok = 0U;
						}
					}
					// Mode bit 16 applies the same window tests to the stop position computed by
					// DriveSEL. Without Mode bit 64 and on a non-single-turn axis only the travel
					// direction's bound is checked: moving positive fails above Maxposval,
					// otherwise below Minposval.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 16) != 0)
					{
						if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 64) != 0)
						{
							if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
							{
								if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									if (stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
									{
										ok = 0U;
									}
								}
								else if (stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									ok = 0U;
								}
							}
							else if (stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (speed > 0)
						{
							if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
							{
								if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									if (stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
									{
										ok = 0U;
									}
								}
								else if (stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									ok = 0U;
								}
							}
							else if (stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
						{
							if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								if (stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval && stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
								{
									ok = 0U;
								}
							}
							else if (stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval || stopPositionELC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (stopPositionELC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval)
						{
							ok = 0U;
						}
					}
					else if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 32) != 0)
					{
						// Mode bit 32 is reached only when bit 16 is clear and tests the DriveSLP
						// stop position against the bound in the travel direction; zero speed
						// counts as negative.
						if (speed > 0)
						{
							if (stopPositionOLC > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Maxposval)
							{
								ok = 0U;
							}
						}
						else if (stopPositionOLC < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Minposval)
						{
							ok = 0U;
						}
					}
					// Mode bit 1 limits speed: with Mode bit 256 it uses the integrated overshoot
					// of A_Overspeed_Limit_Processing, accumulator 8 + index, with AccMax as the
					// allowed distance; otherwise |speed| above Speed fails.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 1) != 0)
					{
						if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 256) != 0)
						{
							if (this.A_Overspeed_Limit_Processing(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Axis, this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Speed, this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].AccMax, 8U + index) != 0)
							{
								ok = 0U;
							}
						}
						else if (absSpeed > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Speed)
						{
							ok = 0U;
						}
					}
					// Mode bit 2 compares the signed acceleration, so negative values never exceed
					// a positive AccMax.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 2) != 0 && acceleration > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].AccMax)
					{
						ok = 0U;
					}
					// Mode bit 8 requires motion in one direction at no less than Speed: Direction
					// non-zero needs speed ≥ Speed, Direction 0 needs speed ≤ -Speed. Example with
					// Speed 50 and Direction 1: speed 40 fails, speed 60 passes.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Mode & 8) != 0)
					{
						if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Direction != 0)
						{
							if (speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Speed)
							{
								ok = 0U;
							}
						}
						else if (speed > -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[(int)index].Speed)
						{
							ok = 0U;
						}
					}
					if (ok == 0U)
					{
						// Clears this instance's bit; it stays 1 when all enabled checks passed.
						Functions.PSCOutRegister &= (ushort)~bitMask;
					}
				}
				else
				{
					// A disabled instance drops its overshoot accumulator and keeps the bit set at
					// the start of the call.
					this.A_Clear_FilterBuffer(8U + index);
				}
				bitMask <<= 1;
			}
			byte result;
			// offset 0 returns the low byte, any other offset the high byte.
			if (offset == 0)
			{
				result = (byte)(Functions.PSCOutRegister & 255);
			}
			else
			{
				result = (byte)((Functions.PSCOutRegister & 65280) >> 8);
			}
			return result;
		}

		/// <summary>
		/// Returns 1 when the axis Modes value has bit 2 (value 4) set; the window and difference
		/// calculations then treat positions as wrapping at one turn.
		/// </summary>
		public int Check_SingleTurn_Verarbeitung(uint axis_no)
		{
			int result = 0;
			if ((this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis_no].Modes & 4) != 0)
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Integrates how far |speed| exceeds vlimit and returns 1 when the scaled sum exceeds
		/// overspeed_distance. The accumulator grows by the excess on each call and shrinks while
		/// the speed is below the limit, but never below 0. Example: vlimit 1000 and speed 1500 for
		/// 10 calls give 5000; FaktorPos 10 and FaktorSpeed 1 give multiplier 10, so 50000 / 125 =
		/// 400, which exceeds an overspeed_distance of 300.
		/// </summary>
		public int A_Overspeed_Limit_Processing(char axis_no, short vlimit, short overspeed_distance, uint Instanz)
		{
			int result;
			int excessSpeed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis_no + 1)) - vlimit;
			Functions.overspeed_distance_akku[(int)Instanz] += excessSpeed;
			if (Functions.overspeed_distance_akku[(int)Instanz] < 0)
			{
				Functions.overspeed_distance_akku[(int)Instanz] = 0;
			}
			int faktorPos = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis_no].FaktorPos;
			int faktorSpeed = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis_no].FaktorSpeed;
			int multiplier;
			int divisor;
			// Integer ratio of the two factors: FaktorPos 15 and FaktorSpeed 10 give multiplier 1,
			// since 15 / 10 truncates. A factor of 0 makes the integer division throw
			// DivideByZeroException, which loop catches, skipping the rest of that cycle's
			// evaluations.
			if (faktorPos >= faktorSpeed)
			{
				multiplier = faktorPos / faktorSpeed;
				divisor = 1;
			}
			else
			{
				divisor = faktorSpeed / faktorPos;
				multiplier = 1;
			}
			int distance = Functions.overspeed_distance_akku[(int)Instanz];
			distance *= multiplier;
			distance /= 125;
			// Einheit 5 adds a further division by 60 before the divisor is applied.
			if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis_no].Einheit == 5)
			{
				distance /= 60;
			}
			distance /= divisor;
			if (distance > overspeed_distance)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Accumulators 0–7 belong to DriveSLS and 8–23 to DriveSCA, matching the 24 entries of
		/// overspeed_distance_akku.
		/// </summary>
		public void A_Clear_FilterBuffer(uint Instanz)
		{
			Functions.overspeed_distance_akku[(int)Instanz] = 0;
		}

		/// <summary>
		/// index 0 returns the low byte, anything else the high byte; loop passes 8.
		/// </summary>
		public byte A_Get_PSC_result(int index)
		{
			if (index == 0)
			{
				return (byte)(Functions.PSCOutRegister & 255);
			}
			return (byte)((Functions.PSCOutRegister & 65280) >> 8);
		}

		public void A_DrivePSC_Init()
		{
			// All 16 bits set, so every PSC instance reports no violation until DriveSCA runs.
			Functions.PSCOutRegister = ushort.MaxValue;
		}

		/// <summary>
		/// Evaluates two instances that latch a reference position when enabled and then supervise
		/// the distance back from it and the speed. The enable pair for instance i is bits 2i and
		/// 2i+1 of signal 109; only the values 1 and 2 count as active, and Direction swaps them (1
		/// and 2, 0 and 3). Inactive instances lose their latch, so the next activation takes a
		/// fresh reference. Returns the live register; loop publishes the latched one.
		/// </summary>
		internal byte DriveSDI(int offset)
		{
			Functions.DMCOutRegister = 3;
			long halfTurn;
			long fullTurn;
			long position;
			int speed;
			bool alignChange;
			uint bitMask = 1U;
			for (uint index = 0U; index < 2U; index++)
			{
				uint ok = 1U;
				Functions.SMC_DMCEnable[(int)index] = this.EmulatorForm.CoreCycle.getSignalValue(109, true);
				Functions.SMC_DMCEnable[(int)index] = Functions.SMC_DMCEnable[(int)index] >> (int)index * 2;
				Functions.SMC_DMCEnable[(int)index] &= 3;
				uint axis;
				// Axis 0 selects CoreCycle axis 1, any other value axis 2.
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Axis == 0)
				{
					alignChange = this.EmulatorForm.CoreCycle.getAxisAlignChange(1);
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(1);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(1);
					axis = 0U;
				}
				else
				{
					alignChange = this.EmulatorForm.CoreCycle.getAxisAlignChange(2);
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(2);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(2);
					axis = 1U;
				}
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Direction != 0)
				{
					Functions.SMC_DMCEnable[(int)index] ^= 3;
				}
				if (Functions.SMC_DMCEnable[(int)index] == 1 || Functions.SMC_DMCEnable[(int)index] == 2)
				{
					// The first active call, or any call with an alignment change, latches the
					// current position. On alignment change the last difference is re-applied so
					// the reference keeps its distance: added for enable value 1, subtracted for
					// 2.
					if (Functions.DMC_Lock[(int)index] == 0 | alignChange)
					{
						Functions.DMC_Lock[(int)index] = 1;
						Functions.DMCPosition[(int)index] = (int)position;
						if (alignChange)
						{
							if (Functions.SMC_DMCEnable[(int)index] == 1)
							{
								Functions.DMCPosition[(int)index] += Functions.DMC_PosDif[(int)index];
							}
							else
							{
								Functions.DMCPosition[(int)index] -= Functions.DMC_PosDif[(int)index];
							}
						}
						// A latched reference below 0 or above twice the position fails the
						// instance.
						if (Functions.DMCPosition[(int)index] < 0 || Functions.DMCPosition[(int)index] > position << 1)
						{
							ok = 0U;
						}
					}
					// Mode bit 2: with enable 1 the reference follows the position upward and
					// DMC_PosDif is how far the axis has come back from that peak; with enable 2
					// the reference follows downward. Example, enable 1 on a linear axis:
					// reference 1000, axis goes to 1500 (reference 1500, difference 0), then back
					// to 1400, giving 100, which fails a Limit of 80.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Mode & 2) != 0)
					{
						if (Functions.SMC_DMCEnable[(int)index] == 1)
						{
							if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
							{
								halfTurn = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
								fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
								// Single-turn, position in the first half turn: a reference
								// between position + half turn and a full turn lies behind the
								// position across 0, so it is replaced by the position; otherwise
								// the reference only moves up.
								if (position <= halfTurn)
								{
									if (Functions.DMCPosition[(int)index] <= fullTurn && Functions.DMCPosition[(int)index] >= position + halfTurn)
									{
										Functions.DMCPosition[(int)index] = (int)position;
									}
									else if (position > Functions.DMCPosition[(int)index])
									{
										Functions.DMCPosition[(int)index] = (int)position;
									}
								}
								else if (Functions.DMCPosition[(int)index] < 0 || Functions.DMCPosition[(int)index] > position - halfTurn)
								{
									if (position > Functions.DMCPosition[(int)index])
									{
										Functions.DMCPosition[(int)index] = (int)position;
									}
								}
								// The wrap-aware difference reference − position is stored for the
								// Limit check and for re-applying after an alignment change.
								Functions.DMC_PosDif[(int)index] = (int)this.A_Berechne_Singleturn_Differenz((int)axis, (int)index, position);
							}
							else
							{
								if (position > Functions.DMCPosition[(int)index])
								{
									Functions.DMCPosition[(int)index] = (int)position;
								}
								// Linear case: DMC_PosDif is the absolute distance between
								// position and reference.
								if (position >= Functions.DMCPosition[(int)index])
								{
									Functions.DMC_PosDif[(int)index] = (int)position - Functions.DMCPosition[(int)index];
								}
								else
								{
									Functions.DMC_PosDif[(int)index] = Functions.DMCPosition[(int)index] - (int)position;
								}
							}
							if (Functions.DMC_PosDif[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Limit)
							{
								ok = 0U;
							}
						}
						if (Functions.SMC_DMCEnable[(int)index] == 2)
						{
							if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
							{
								halfTurn = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
								fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
								// Enable 2 mirrors the single-turn tracking for a minimum; the
								// difference is negated so that a position above the minimum gives
								// a positive value to compare with Limit.
								if (position <= halfTurn)
								{
									if ((Functions.DMCPosition[(int)index] > fullTurn || Functions.DMCPosition[(int)index] < position + halfTurn) && position < Functions.DMCPosition[(int)index])
									{
										Functions.DMCPosition[(int)index] = (int)position;
									}
								}
								else if (Functions.DMCPosition[(int)index] >= 0 && Functions.DMCPosition[(int)index] <= position - halfTurn)
								{
									Functions.DMCPosition[(int)index] = (int)position;
								}
								else if (position < Functions.DMCPosition[(int)index])
								{
									Functions.DMCPosition[(int)index] = (int)position;
								}
								Functions.DMC_PosDif[(int)index] = (int)this.A_Berechne_Singleturn_Differenz((int)axis, (int)index, position);
								Functions.DMC_PosDif[(int)index] = -Functions.DMC_PosDif[(int)index];
							}
							else
							{
								if (position < Functions.DMCPosition[(int)index])
								{
									Functions.DMCPosition[(int)index] = (int)position;
								}
								if (position >= Functions.DMCPosition[(int)index])
								{
									Functions.DMC_PosDif[(int)index] = (int)position - Functions.DMCPosition[(int)index];
								}
								else
								{
									Functions.DMC_PosDif[(int)index] = Functions.DMCPosition[(int)index] - (int)position;
								}
							}
							if (Functions.DMC_PosDif[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Limit)
							{
								ok = 0U;
							}
						}
					}
					// Mode bit 1 is a speed check using the same Limit: enable 1 fails when speed
					// is below -Limit, enable 2 when it is above Limit. It also zeroes DMC_PosDif
					// after any Mode bit 2 result, so with both mode bits set the stored
					// difference is 0 at the end of each call.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Mode & 1) != 0)
					{
						Functions.DMC_PosDif[(int)index] = 0;
						if (Functions.SMC_DMCEnable[(int)index] == 1)
						{
							if (speed < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Limit)
							{
								ok = 0U;
							}
						}
						else if (speed > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[(int)index].Limit)
						{
							ok = 0U;
						}
					}
				}
				else
				{
					// Enable value 0 or 3: latch and stored enable are cleared; DMC_PosDif and the
					// reference keep their last values.
					Functions.DMC_Lock[(int)index] = 0;
					Functions.SMC_DMCEnable[(int)index] = 0;
				}
				if (ok == 0U)
				{
					// bitMask ^ 3 keeps the other instance's bit, so only this instance's bit is
					// cleared.
					Functions.DMCOutRegister &= (byte)(bitMask ^ 3U);
				}
				bitMask <<= 1;
			}
			// The latched register keeps every cleared bit until A_DriveDMC_Reset.
			Functions.DMCOutRegister_PA &= Functions.DMCOutRegister;
			return Functions.DMCOutRegister;
		}

		/// <summary>
		/// Returns the reference minus akt_position measured the short way around one turn, where
		/// halfTurn and fullTurn are 180 and 360 times FaktorPos. Example with FaktorPos 10 (full
		/// turn 3600): position 100 and reference 3500 give -(100 + 100) = -200; position 3500 and
		/// reference 100 give 3600 - 3500 + 100 = 200. A result of exactly ±fullTurn is reported as
		/// 0.
		/// </summary>
		public long A_Berechne_Singleturn_Differenz(int achse, int DMC_instance, long akt_position)
		{
			long difference;
			int instance = DMC_instance;
			long halfTurn = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos;
			long fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos;
			if (akt_position <= halfTurn)
			{
				if (akt_position <= Functions.DMCPosition[instance] && Functions.DMCPosition[instance] < akt_position + halfTurn)
				{
					difference = Functions.DMCPosition[instance] - akt_position;
				}
				else if (Functions.DMCPosition[instance] < akt_position)
				{
					difference = Functions.DMCPosition[instance] - akt_position;
				}
				else
				{
					difference = -(akt_position + (fullTurn - Functions.DMCPosition[instance]));
				}
			}
			else if (akt_position > Functions.DMCPosition[instance] && Functions.DMCPosition[instance] >= akt_position - halfTurn)
			{
				difference = Functions.DMCPosition[instance] - akt_position;
			}
			else if (Functions.DMCPosition[instance] > akt_position)
			{
				difference = Functions.DMCPosition[instance] - akt_position;
			}
			else
			{
				difference = fullTurn - akt_position + Functions.DMCPosition[instance];
			}
			if (difference == fullTurn || difference == -fullTurn)
			{
				difference = 0L;
			}
			return difference;
		}

		/// <summary>
		/// Clears latch, stored enable, reference and difference for both instances and sets both
		/// result bits.
		/// </summary>
		public void A_DriveDMC_Init()
		{
			Functions.DMCOutRegister = 3;
			Functions.DMCOutRegister_PA = 3;
			Functions.DMC_PosDif[0] = 0;
			Functions.DMC_PosDif[1] = 0;
			Functions.DMC_Lock[0] = 0;
			Functions.DMC_Lock[1] = 0;
			Functions.SMC_DMCEnable[0] = 0;
			Functions.SMC_DMCEnable[1] = 0;
			Functions.DMCPosition[0] = 0;
			Functions.DMCPosition[1] = 0;
		}

		public byte A_Get_DMC_result()
		{
			return Functions.DMCOutRegister_PA;
		}

		/// <summary>
		/// Sets both latched bits; the stored enable is cleared, but DriveSDI overwrites it from
		/// signal 109 at the start of its next call.
		/// </summary>
		public void A_DriveDMC_Reset()
		{
			Functions.DMCOutRegister_PA = 3;
			Functions.SMC_DMCEnable[0] = 0;
			Functions.SMC_DMCEnable[1] = 0;
		}

		/// <summary>
		/// Returns 1 when the instance's stored difference is positive, else 0.
		/// </summary>
		public uint B_Get_SMC_DMCEnable(uint axis_no)
		{
			uint result = 0U;
			if (Functions.DMC_PosDif[(int)axis_no] > 0)
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Evaluates two instances that predict where the axis would stop and check that stop
		/// position against PosMin/PosMax while the instance's bit in signal 107 is set. Axis 0
		/// selects CoreCycle axis 1 and configuration entries 0, anything else axis 2 and entries
		/// 1; AccMax and AccDiffMax come from the ELC entry of that axis rather than from index.
		/// positionFactor is the integer ratio FaktorPos / FaktorSpeed, and timeFactor is 60 for
		/// Einheit 5, otherwise 1.
		/// </summary>
		internal byte DriveSEL(int offset)
		{
			Functions.ELC_OutRegister = 3;
			int speed;
			int speedAbs;
			int speedSum;
			int acceleration;
			int accAbs;
			int accMax;
			int accScaled;
			int accDiffMax;
			float term1;
			float term2;
			float term3;
			float term4;
			int positionFactor;
			int position;
			int timeFactor;
			uint ok;
			uint bitMask = 1U;
			for (uint index = 0U; index < 2U; index++)
			{
				ok = 1U;
				float temp1;
				float temp2;
				int fullTurn;
				uint axis;
				byte axisNumber;
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].Axis == 0)
				{
					axisNumber = 1;
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber);
					acceleration = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axisNumber);
					accMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[0].AccMax;
					accDiffMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[0].AccDiffMax;
					positionFactor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorPos;
					positionFactor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorSpeed;
					if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].Einheit == 5)
					{
						timeFactor = 60;
					}
					else
					{
						timeFactor = 1;
					}
					axis = 0U;
				}
				else
				{
					axisNumber = 2;
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber);
					acceleration = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axisNumber);
					accMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[1].AccMax;
					accDiffMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[1].AccDiffMax;
					positionFactor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorPos;
					positionFactor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorSpeed;
					if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].Einheit == 5)
					{
						timeFactor = 60;
					}
					else
					{
						timeFactor = 1;
					}
					axis = 1U;
				}
				// TypCurve 1: stop distance = speed² / (2·AccMax) · positionFactor / timeFactor in
				// integer steps. Example: speed 100, AccMax 50, both factors 1: 10000 / 100 = 100.
				// A TypCurve other than 1 or 2 leaves the previous stop distance in place.
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].TypCurve == 1)
				{
					Functions.ELC_StopDistanz[(int)index] = speed * speed;
					Functions.ELC_StopDistanz[(int)index] = Functions.ELC_StopDistanz[(int)index] / (2 * accMax);
					Functions.ELC_StopDistanz[(int)index] = Functions.ELC_StopDistanz[(int)index] * positionFactor;
					Functions.ELC_StopDistanz[(int)index] = Functions.ELC_StopDistanz[(int)index] / timeFactor;
				}
				else if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].TypCurve == 2)
				{
					// TypCurve 2 builds the distance in float from four terms using |speed|,
					// |acceleration| capped at AccMax, AccMax and AccDiffMax. speedSum adds
					// accScaled² / (2·AccDiffMax), scaled by timeFactor, to |speed|; term2 is
					// AccMax³ / (6·AccDiffMax²); term1 and term3 combine speedSum with AccMax and
					// AccDiffMax; term4 depends on whether speed and acceleration share a sign.
					// Only positionFactor is applied to the sum.
					if (speed >= 0)
					{
						speedAbs = speed;
					}
					else
					{
						speedAbs = -speed;
					}
					if (acceleration >= 0)
					{
						accAbs = acceleration;
					}
					else
					{
						accAbs = -acceleration;
					}
					if (accAbs >= accMax)
					{
						accAbs = accMax;
					}
					accScaled = accAbs * timeFactor;
					temp1 = (long)accScaled * (long)accScaled;
					temp2 = temp1 / accDiffMax;
					temp2 /= 2 * timeFactor * timeFactor;
					speedSum = speedAbs + (int)temp2;
					temp1 = accMax;
					term2 = temp1 * temp1 * temp1 * timeFactor * timeFactor * timeFactor / (6 * accDiffMax);
					term2 /= accDiffMax;
					term2 /= timeFactor * timeFactor * timeFactor * timeFactor;
					temp1 = (long)speedSum * (long)accMax;
					temp2 = temp1 * timeFactor / (accDiffMax * timeFactor * timeFactor);
					term1 = temp2 - term2;
					temp1 = (long)speedSum * (long)speedSum;
					temp1 /= accMax;
					temp1 /= 2 * timeFactor;
					term3 = temp1 - temp2 / 2f;
					// Same-sign speed and acceleration (zero counts for either) add the speed part
					// and the cube part of term4; opposite signs subtract the speed part from a
					// cube part that uses 6 instead of 4 in its divisor.
					if ((acceleration >= 0 && speed >= 0) || (acceleration <= 0 && speed <= 0))
					{
						temp1 = (long)speedAbs * (long)accScaled;
						temp1 /= accDiffMax;
						temp1 /= timeFactor * timeFactor;
						temp2 = accScaled;
						temp2 = temp2 * temp2 * temp2 / accDiffMax;
						temp2 /= accDiffMax;
						temp2 /= 4f;
						temp2 /= timeFactor * timeFactor;
						temp2 /= timeFactor * timeFactor;
						term4 = temp1 + temp2;
					}
					else
					{
						temp1 = (long)speedAbs * (long)accScaled;
						temp1 /= accDiffMax;
						temp1 /= timeFactor * timeFactor;
						temp2 = accScaled;
						temp2 = temp2 * temp2 * temp2 / (6 * accDiffMax);
						temp2 /= accDiffMax;
						temp2 /= timeFactor * timeFactor;
						temp2 /= timeFactor * timeFactor;
						term4 = temp2 - temp1;
					}
					// The float sum is truncated to int before positionFactor is applied.
					Functions.ELC_StopDistanz[(int)index] = (int)(term1 + term2 + term3 + term4);
					Functions.ELC_StopDistanz[(int)index] = Functions.ELC_StopDistanz[(int)index] * positionFactor;
				}
				// Moving positive: the stop position is position plus distance; on a single-turn
				// axis it wraps once below a full turn and must lie inside PosMin–PosMax, on a
				// linear axis only PosMax is checked. A violation counts only when signal 107 has
				// this instance's bit. Example: position 900, distance 150, PosMax 1000 gives stop
				// 1050, which fails.
				if (speed > 0)
				{
					if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
					{
						fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
						Functions.ELC_StopPos[(int)index] = position + Functions.ELC_StopDistanz[(int)index];
						if (Functions.ELC_StopPos[(int)index] >= fullTurn)
						{
							Functions.ELC_StopPos[(int)index] = Functions.ELC_StopPos[(int)index] - fullTurn;
						}
						if ((Functions.ELC_StopPos[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMax || Functions.ELC_StopPos[(int)index] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMin) && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & bitMask) != 0U)
						{
							ok = 0U;
						}
					}
					else
					{
						Functions.ELC_StopPos[(int)index] = position + Functions.ELC_StopDistanz[(int)index];
						if (Functions.ELC_StopPos[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMax && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & bitMask) != 0U)
						{
							ok = 0U;
						}
					}
				}
				else if (speed < 0)
				{
					// Moving negative mirrors the positive case: the distance is subtracted, a
					// single-turn result below 0 wraps up by one turn, and a linear axis checks
					// only PosMin.
					if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
					{
						fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
						Functions.ELC_StopPos[(int)index] = position - Functions.ELC_StopDistanz[(int)index];
						if (Functions.ELC_StopPos[(int)index] < 0)
						{
							Functions.ELC_StopPos[(int)index] = Functions.ELC_StopPos[(int)index] + fullTurn;
						}
						if ((Functions.ELC_StopPos[(int)index] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMin || Functions.ELC_StopPos[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMax) && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & bitMask) != 0U)
						{
							ok = 0U;
						}
					}
					else
					{
						Functions.ELC_StopPos[(int)index] = position - Functions.ELC_StopDistanz[(int)index];
						if (Functions.ELC_StopPos[(int)index] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMin && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & bitMask) != 0U)
						{
							ok = 0U;
						}
					}
				}
				else
				{
					// At standstill the distance is subtracted and both bounds are checked; with
					// TypCurve 1 the distance is 0 then, so the current position itself must be
					// inside the range.
					Functions.ELC_StopPos[(int)index] = position - Functions.ELC_StopDistanz[(int)index];
					if (Functions.ELC_StopPos[(int)index] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMin || Functions.ELC_StopPos[(int)index] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[(int)index].PosMax)
					{
						if ((this.EmulatorForm.CoreCycle.getSignalValue(107, true) & bitMask) != 0U)
						{
							ok = 0U;
						}
					}
				}
				if (ok == 0U)
				{
					// Clears only this instance's bit; the other instance's bit stays as it is.
					Functions.ELC_OutRegister &= (byte)(bitMask ^ 3U);
				}
				bitMask <<= 1;
			}
			// The latched register keeps cleared bits until A_DriveELC_Reset.
			Functions.ELC_OutRegister_PA &= Functions.ELC_OutRegister;
			return Functions.ELC_OutRegister;
		}

		/// <summary>
		/// Static accessor used by DriveSCA; axis_no indexes the two-element ELC stop array.
		/// </summary>
		public static int A_GetStopPositionELC(int axis_no)
		{
			return Functions.ELC_StopPos[axis_no];
		}

		public void A_DriveELC_Init()
		{
			// Sets both result bits and clears stop positions and distances.
			Functions.ELC_OutRegister = 3;
			Functions.ELC_OutRegister_PA = 3;
			Functions.ELC_StopPos[0] = 0;
			Functions.ELC_StopPos[1] = 0;
			Functions.ELC_StopDistanz[0] = 0;
			Functions.ELC_StopDistanz[1] = 0;
		}

		public byte A_Get_ELC_result()
		{
			return Functions.ELC_OutRegister_PA;
		}

		public long A_GetStopDistanzELC(uint axis_no)
		{
			return (long)Functions.ELC_StopDistanz[(int)axis_no];
		}

		public void A_DriveELC_Reset()
		{
			// Sets both latched bits; stop data is kept and recomputed on the next DriveSEL call.
			Functions.ELC_OutRegister_PA = 3;
		}

		/// <summary>
		/// Evaluates two instances that latch a reference position when enabled and keep the
		/// position inside a band around it. Enable pairs come from bits 2i and 2i+1 of signal 99,
		/// only 1 and 2 count as active, and Direction swaps them. With ActivationSource bit 2 the
		/// difference reference − position must stay within StepMeasure on one side and Limit on
		/// the other. Example for enable 1, reference 1000, StepMeasure 10, Limit 50: position 1015
		/// gives -15 and fails, 960 gives 40 and passes, 940 gives 60 and fails.
		/// </summary>
		internal byte DriveSLI(int offset)
		{
			Functions.JSSOutRegister = 3;
			uint ok;
			uint bitMask = 1U;
			for (uint index = 0U; index < 2U; index++)
			{
				Functions.SMC_JSSEnable[(int)index] = this.EmulatorForm.CoreCycle.getSignalValue(99, true);
				Functions.SMC_JSSEnable[(int)index] = Functions.SMC_JSSEnable[(int)index] >> (int)index * 2;
				Functions.SMC_JSSEnable[(int)index] &= 3;
				int position;
				int difference;
				uint axis;
				bool alignChange;
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].Axis == 0)
				{
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(1);
					axis = 0U;
					alignChange = this.EmulatorForm.CoreCycle.getAxisAlignChange(1);
				}
				else
				{
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(2);
					axis = 1U;
					alignChange = this.EmulatorForm.CoreCycle.getAxisAlignChange(2);
				}
				ok = 1U;
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].Direction != 0)
				{
					Functions.SMC_JSSEnable[(int)index] ^= 3;
				}
				if (Functions.SMC_JSSEnable[(int)index] == 1 || Functions.SMC_JSSEnable[(int)index] == 2)
				{
					// The first active call or an alignment change latches the position; on
					// alignment change JSSPosDiff is added whatever the enable value, and a latch
					// below 0 or above twice the position fails.
					if (Functions.JSS_Lock[(int)index] == 0 | alignChange)
					{
						Functions.JSS_Lock[(int)index] = 1;
						Functions.JSSPosition[(int)index] = position;
						if (alignChange)
						{
							Functions.JSSPosition[(int)index] = Functions.JSSPosition[(int)index] + Functions.JSSPosDiff[(int)index];
						}
						if (Functions.JSSPosition[(int)index] < 0 || Functions.JSSPosition[(int)index] > position << 1)
						{
							ok = 0U;
						}
					}
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].ActivationSource & 2) != 0)
					{
						// On a single-turn axis the difference comes from the wrap-aware helper
						// and JSSPosDiff is not updated; on a linear axis it is stored for the
						// next alignment change.
						if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
						{
							difference = (int)this.A_Berechne_Singleturn_DifferenzJSS((int)axis, (int)index, (long)position);
						}
						else
						{
							difference = Functions.JSSPosition[(int)index] - position;
							Functions.JSSPosDiff[(int)index] = difference;
						}
						// Enable 1 allows differences from -StepMeasure to Limit; the other active
						// value, 2, allows -Limit to StepMeasure.
						if (Functions.SMC_JSSEnable[(int)index] == 1)
						{
							if (difference < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].StepMeasure || difference > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].Limit)
							{
								ok = 0U;
							}
						}
						else if (difference > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].StepMeasure || difference < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[(int)index].Limit)
						{
							ok = 0U;
						}
					}
				}
				else
				{
					// Inactive: latch, stored difference and stored enable are cleared, so a later
					// activation takes a fresh reference without a carried offset.
					Functions.JSS_Lock[(int)index] = 0;
					Functions.JSSPosDiff[(int)index] = 0;
					Functions.SMC_JSSEnable[(int)index] = 0;
				}
				if (ok == 0U)
				{
					Functions.JSSOutRegister &= (byte)(bitMask ^ 3U);
				}
				bitMask <<= 1;
			}
			Functions.JSSOutRegister_PA &= Functions.JSSOutRegister;
			return Functions.JSSOutRegister;
		}

		/// <summary>
		/// Same short-way difference as A_Berechne_Singleturn_Differenz, computed against
		/// JSSPosition instead of DMCPosition; DMC_instance indexes the JSS arrays here.
		/// </summary>
		public long A_Berechne_Singleturn_DifferenzJSS(int achse, int DMC_instance, long akt_position)
		{
			long difference;
			int instance = DMC_instance;
			long halfTurn = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos;
			long fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos;
			if (akt_position <= halfTurn)
			{
				if (akt_position <= Functions.JSSPosition[instance] && Functions.JSSPosition[instance] < akt_position + halfTurn)
				{
					difference = Functions.JSSPosition[instance] - akt_position;
				}
				else if (Functions.JSSPosition[instance] < akt_position)
				{
					difference = Functions.JSSPosition[instance] - akt_position;
				}
				else
				{
					difference = -(akt_position + (fullTurn - Functions.JSSPosition[instance]));
				}
			}
			else if (akt_position > Functions.JSSPosition[instance] && Functions.JSSPosition[instance] >= akt_position - halfTurn)
			{
				difference = Functions.JSSPosition[instance] - akt_position;
			}
			else if (Functions.JSSPosition[instance] > akt_position)
			{
				difference = Functions.JSSPosition[instance] - akt_position;
			}
			else
			{
				difference = fullTurn - akt_position + Functions.JSSPosition[instance];
			}
			if (difference == fullTurn || difference == -fullTurn)
			{
				difference = 0L;
			}
			return difference;
		}

		public void A_DriveJSS_Init()
		{
			// Sets both result bits and clears latches, references, differences and enables.
			Functions.JSSOutRegister = 3;
			Functions.JSSOutRegister_PA = 3;
			Functions.JSS_Lock[0] = 0;
			Functions.JSS_Lock[1] = 0;
			Functions.JSSPosition[0] = 0;
			Functions.JSSPosition[1] = 0;
			Functions.JSSPosDiff[0] = 0;
			Functions.JSSPosDiff[1] = 0;
			Functions.SMC_JSSEnable[0] = 0;
			Functions.SMC_JSSEnable[1] = 0;
		}

		public byte A_Get_JSS_result()
		{
			return Functions.JSSOutRegister_PA;
		}

		public void A_DriveJSS_Reset()
		{
			// Sets both latched bits; the stored enable is cleared but rewritten from signal 99 on
			// the next DriveSLI call.
			Functions.JSSOutRegister_PA = 3;
			Functions.SMC_JSSEnable[0] = 0;
			Functions.SMC_JSSEnable[1] = 0;
		}

		/// <summary>
		/// Evaluates two instances that predict the stop position with the same TypCurve formulas
		/// as DriveSEL and check it against a target in the enabled direction, and runs a teach-in
		/// state machine when Mode bit 1 is set. Enable pairs are bits 2i and 2i+1 of signal 106;
		/// the teach-in inputs are bits 4+2i (teachStart) and 5+2i (teachSignal). Unlike DriveSEL,
		/// the axis number is OLC.Axis + 1 in both branches and the limits come from this
		/// instance's entry.
		/// </summary>
		internal byte DriveSLP(int offset)
		{
			Functions.OLCOutRegister = 3;
			int speed;
			int speedAbs;
			int speedSum;
			int acceleration;
			int accAbs;
			int accMax;
			int accScaled;
			int accDiffMax;
			float term1;
			float term2;
			float term3;
			float term4;
			int positionFactor;
			int position;
			int timeFactor;
			int targetPosition;
			int ok;
			int bitMask = 1;
			for (int index = 0; index < 2; index++)
			{
				ok = 1;
				Functions.SMC_OLCEnable[index] = this.EmulatorForm.CoreCycle.getSignalValue(106, false);
				Functions.OLCT_Enable[index] = Functions.SMC_OLCEnable[index];
				Functions.OLCT_Enable[index] = Functions.OLCT_Enable[index] >> (4 + index * 2);
				// The enable value is masked to two bits; the teach-in copy keeps the higher bits,
				// but only its bits 0 and 1 are ever tested.
				Functions.SMC_OLCEnable[index] = Functions.SMC_OLCEnable[index] >> index * 2;
				Functions.SMC_OLCEnable[index] &= 3;
				float temp1;
				float temp2;
				uint teachStart;
				uint teachSignal;
				int storedValue;
				int storedComplement;
				byte axisNumber;
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Axis == 0)
				{
					axisNumber = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Axis + 1);
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber);
					acceleration = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axisNumber);
					accMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].AccMax;
					accDiffMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].AccDiffMax;
					positionFactor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorPos;
					positionFactor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorSpeed;
					if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].Einheit == 5)
					{
						timeFactor = 60;
					}
					else
					{
						timeFactor = 1;
					}
				}
				else
				{
					axisNumber = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Axis + 1);
					position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(axisNumber);
					acceleration = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axisNumber);
					accMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].AccMax;
					accDiffMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].AccDiffMax;
					positionFactor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorPos;
					positionFactor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorSpeed;
					if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].Einheit == 5)
					{
						timeFactor = 60;
					}
					else
					{
						timeFactor = 1;
					}
				}
				// Direction swaps the two enable bits before any of the checks below use them.
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Direction != 0)
				{
					Functions.SMC_OLCEnable[index] ^= 3;
				}
				// TypCurve 1 and 2 compute StopDistanz exactly as DriveSEL computes
				// ELC_StopDistanz, with this instance's AccMax and AccDiffMax.
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].TypCurve == 1)
				{
					Functions.StopDistanz[index] = speed * speed;
					Functions.StopDistanz[index] = Functions.StopDistanz[index] / (2 * accMax);
					Functions.StopDistanz[index] = Functions.StopDistanz[index] * positionFactor;
					Functions.StopDistanz[index] = Functions.StopDistanz[index] / timeFactor;
				}
				else if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].TypCurve == 2)
				{
					if (speed >= 0)
					{
						speedAbs = speed;
					}
					else
					{
						speedAbs = -speed;
					}
					if (acceleration >= 0)
					{
						accAbs = acceleration;
					}
					else
					{
						accAbs = -acceleration;
					}
					if (accAbs >= accMax)
					{
						accAbs = accMax;
					}
					accScaled = accAbs * timeFactor;
					temp1 = (long)accScaled * (long)accScaled;
					temp2 = temp1 / accDiffMax;
					temp2 /= 2 * timeFactor * timeFactor;
					speedSum = speedAbs + (int)temp2;
					temp1 = accMax;
					term2 = temp1 * temp1 * temp1 * timeFactor * timeFactor * timeFactor / (6 * accDiffMax);
					term2 /= accDiffMax;
					term2 /= timeFactor * timeFactor * timeFactor * timeFactor;
					temp1 = (long)speedSum * (long)accMax;
					temp2 = temp1 * timeFactor / (accDiffMax * timeFactor * timeFactor);
					term1 = temp2 - term2;
					temp1 = (long)speedSum * (long)speedSum;
					temp1 /= accMax;
					temp1 /= 2 * timeFactor;
					term3 = temp1 - temp2 / 2f;
					if ((acceleration >= 0 && speed >= 0) || (acceleration <= 0 && speed <= 0))
					{
						temp1 = (long)speedAbs * (long)accScaled;
						temp1 /= accDiffMax;
						temp1 /= timeFactor * timeFactor;
						temp2 = accScaled;
						temp2 = temp2 * temp2 * temp2 / accDiffMax;
						temp2 /= accDiffMax;
						temp2 /= 4f;
						temp2 /= timeFactor * timeFactor;
						temp2 /= timeFactor * timeFactor;
						term4 = temp1 + temp2;
					}
					else
					{
						temp1 = (long)speedAbs * (long)accScaled;
						temp1 /= accDiffMax;
						temp1 /= timeFactor * timeFactor;
						temp2 = accScaled;
						temp2 = temp2 * temp2 * temp2 / (6 * accDiffMax);
						temp2 /= accDiffMax;
						temp2 /= timeFactor * timeFactor;
						temp2 /= timeFactor * timeFactor;
						term4 = temp2 - temp1;
					}
					Functions.StopDistanz[index] = (int)(term1 + term2 + term3 + term4);
					Functions.StopDistanz[index] = Functions.StopDistanz[index] * positionFactor;
				}
				// Target selection: with Mode bit 1 and a valid teach-in the target is the current
				// position shifted by Pos in the enabled direction, so it moves with the axis;
				// with Mode bit 1 but no valid teach-in it is the current position itself; without
				// Mode bit 1 it is the fixed Pos.
				if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Mode & 1) != 0)
				{
					if ((Functions.SMC_OLCEnable[index] & 1) != 0 && Functions.OLCT_Valid[index] == 1)
					{
						targetPosition = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
						targetPosition += this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos;
					}
					else if ((Functions.SMC_OLCEnable[index] & 2) != 0 && Functions.OLCT_Valid[index] == 1)
					{
						targetPosition = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
						targetPosition -= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos;
					}
					else
					{
						targetPosition = (int)this.EmulatorForm.CoreCycle.getAxisPos(axisNumber);
					}
				}
				else
				{
					targetPosition = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos;
				}
				// Any speed not above 0, standstill included, subtracts the distance.
				if (speed > 0)
				{
					Functions.StopPos[index] = position + Functions.StopDistanz[index];
				}
				else
				{
					Functions.StopPos[index] = position - Functions.StopDistanz[index];
				}
				// Enable bit 1 forbids a stop above the target and bit 2 a stop below it. Example:
				// target 500, stop position 520 and enable 1 fail.
				if (Functions.StopPos[index] > targetPosition && (Functions.SMC_OLCEnable[index] & 1) != 0)
				{
					ok = 0;
				}
				if (Functions.StopPos[index] < targetPosition && (Functions.SMC_OLCEnable[index] & 2) != 0)
				{
					ok = 0;
				}
				// Teach-in runs only with Mode bit 1. States 2 to 4 each wait for one edge of the
				// two teach-in bits and fall to state 6 after 375 calls; state 6 has no case and
				// holds until A_DriveOLC_Reset sets state 1. Each edge test compares the current
				// bits with OLCT_Enable_K1, the copy saved on the previous call.
				if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Mode & 1) != 0)
				{
					switch (Functions.OLCT_State[index])
					{
					case 0:
						// State 0 waits while OLCT_Lock is set. A_DriveOLC_TeachIn_Init locks only
						// instance 1, so instance 0 counts 12 calls, becomes valid, releases
						// instance 1 and moves to idle, and instance 1 then does the same.
						if (Functions.OLCT_Lock[index] != 0)
						{
							break;
						}
						storedValue = 1;
						storedComplement = ~storedValue;
						Functions.OLCT_VFRAM_count[index]++;
						if (Functions.OLCT_VFRAM_count[index] < 12)
						{
							break;
						}
						if (storedValue == ~storedComplement)
						{
							Functions.OLCT_Ziel_Pos[index] = storedValue;
							Functions.OLCT_Valid[index] = 1;
						}
						else
						{
							Functions.OLCT_Ziel_Pos[index] = 0;
							Functions.OLCT_Valid[index] = 0;
						}
						if (index == 0)
						{
							Functions.OLCT_Lock[1] = 0;
						}
						Functions.OLCT_Lock[index] = 1;
						Functions.OLCT_State[index] = 1;
						break;
					case 1:
						Functions.OLCT_ZSC_Enable[index] = 0;
						Functions.OLCT_Timer[index] = 0;
						teachSignal = (uint)(Functions.OLCT_Enable[index] & 2);
						teachStart = (uint)(Functions.OLCT_Enable[index] & 1);
						// Idle waits for teachStart to fall (set last time, clear now) while
						// teachSignal is set, then moves to state 2; the saved copy is updated on
						// every idle call.
						if (teachStart == 0U && (Functions.OLCT_Enable_K1[index] & 1) != 0 && teachSignal != 0U)
						{
							Functions.OLCT_State[index] = 2;
						}
						Functions.OLCT_Enable_K1[index] = Functions.OLCT_Enable[index];
						break;
					case 2:
						// State 2 clears the valid flag, so during teach-in the target falls back
						// to the current position. A rising teachStart with teachSignal set moves
						// to 3 with the timer cleared; losing teachSignal, or the timer check
						// reaching 375 before the increment (the 376th call), moves to 6.
						Functions.OLCT_ZSC_Enable[index] = 1;
						Functions.OLCT_Valid[index] = 0;
						teachSignal = (uint)(Functions.OLCT_Enable[index] & 2);
						teachStart = (uint)(Functions.OLCT_Enable[index] & 1);
						if (teachStart != 0U && (Functions.OLCT_Enable_K1[index] & 1) == 0 && teachSignal != 0U)
						{
							Functions.OLCT_Timer[index] = 0;
							Functions.OLCT_State[index] = 3;
						}
						Functions.OLCT_Enable_K1[index] = Functions.OLCT_Enable[index];
						if (Functions.OLCT_Timer[index] >= 375)
						{
							Functions.OLCT_State[index] = 6;
						}
						Functions.OLCT_Timer[index]++;
						if (teachSignal == 0U)
						{
							Functions.OLCT_State[index] = 6;
						}
						break;
					case 3:
						Functions.OLCT_ZSC_Enable[index] = 1;
						teachSignal = (uint)(Functions.OLCT_Enable[index] & 2);
						teachStart = (uint)(Functions.OLCT_Enable[index] & 1);
						// State 3 waits for teachSignal to fall while teachStart stays set, then
						// moves to 4 with a fresh timer; it times out like state 2.
						if (teachSignal == 0U && (Functions.OLCT_Enable_K1[index] & 2) != 0 && teachStart != 0U)
						{
							Functions.OLCT_Timer[index] = 0;
							Functions.OLCT_State[index] = 4;
						}
						Functions.OLCT_Enable_K1[index] = Functions.OLCT_Enable[index];
						if (Functions.OLCT_Timer[index] >= 375)
						{
							Functions.OLCT_State[index] = 6;
						}
						Functions.OLCT_Timer[index]++;
						break;
					case 4:
						Functions.OLCT_ZSC_Enable[index] = 1;
						// State 4 captures the position into OLCT_Ziel_Pos under conditions that
						// depend on the enable bits, Pos and Messlaenge · FaktorPos, then waits
						// for teachSignal to rise again with teachStart set.
						if ((Functions.SMC_OLCEnable[index] & 2) != 0)
						{
							if (position >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos)
							{
								Functions.OLCT_Ziel_Pos[index] = position;
							}
						}
						else if ((Functions.SMC_OLCEnable[index] & 1) != 0)
						{
							if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axisNumber - 1].Messlaenge * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axisNumber - 1].FaktorPos >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos)
							{
								Functions.OLCT_Ziel_Pos[index] = position;
							}
						}
						else if (position >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos && this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axisNumber - 1].Messlaenge * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axisNumber - 1].FaktorPos >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[index].Pos)
						{
							Functions.OLCT_Ziel_Pos[index] = position;
						}
						teachSignal = (uint)(Functions.OLCT_Enable[index] & 2);
						teachStart = (uint)(Functions.OLCT_Enable[index] & 1);
						if (teachSignal != 0U && (Functions.OLCT_Enable_K1[index] & 2) == 0 && teachStart != 0U)
						{
							// That rising edge unlocks this instance for the count in state 5,
							// locks instance 1 when this is instance 0, and restarts timer and
							// counter.
							Functions.OLCT_Timer[index] = 0;
							Functions.OLCT_VFRAM_count[index] = 0;
							Functions.OLCT_Lock[index] = 0;
							if (index == 0)
							{
								Functions.OLCT_Lock[1] = 1;
							}
							Functions.OLCT_State[index] = 5;
						}
						Functions.OLCT_Enable_K1[index] = Functions.OLCT_Enable[index];
						if (Functions.OLCT_Timer[index] >= 375)
						{
							Functions.OLCT_State[index] = 6;
						}
						Functions.OLCT_Timer[index]++;
						break;
					case 5:
						// State 5 counts three calls while unlocked, then sets the valid flag and
						// returns to idle.
						Functions.OLCT_ZSC_Enable[index] = 0;
						if (Functions.OLCT_Lock[index] == 0)
						{
							Functions.OLCT_VFRAM_count[index]++;
							if (Functions.OLCT_VFRAM_count[index] >= 3)
							{
								Functions.OLCT_Valid[index] = 1;
								Functions.OLCT_State[index] = 1;
							}
						}
						break;
					}
				}
				if (ok == 0)
				{
					Functions.OLCOutRegister &= (byte)(bitMask ^ 3);
				}
				bitMask <<= 1;
			}
			Functions.OLCOutRegister_PA &= Functions.OLCOutRegister;
			return Functions.OLCOutRegister;
		}

		/// <summary>
		/// Used by DriveSCA; axis_no indexes the two-element OLC stop array.
		/// </summary>
		public int A_GetStopPositionOLC(int axis_no)
		{
			return Functions.StopPos[axis_no];
		}

		/// <summary>
		/// Sets both latched bits and returns teach-in to idle (state 1) with edges and enables
		/// cleared; the valid flag and locks are kept, so a valid teach-in stays valid.
		/// </summary>
		public void A_DriveOLC_Reset()
		{
			Functions.OLCOutRegister_PA = 3;
			Functions.SMC_OLCEnable[0] = 0;
			Functions.SMC_OLCEnable[1] = 0;
			Functions.OLCT_State[0] = 1;
			Functions.OLCT_State[1] = 1;
			Functions.OLCT_Enable[0] = 0;
			Functions.OLCT_Enable[1] = 0;
			Functions.OLCT_Enable_K1[0] = 0;
			Functions.OLCT_Enable_K1[1] = 0;
			Functions.OLCT_ZSC_Enable[0] = 0;
			Functions.OLCT_ZSC_Enable[1] = 0;
		}

		/// <summary>
		/// Clears stop data and enables, sets both result bits and restarts teach-in at state 0
		/// through A_DriveOLC_TeachIn_Init.
		/// </summary>
		public void A_DriveOLC_Init()
		{
			Functions.OLCOutRegister = 3;
			Functions.OLCOutRegister_PA = 3;
			Functions.StopPos[0] = 0;
			Functions.StopPos[1] = 0;
			Functions.StopDistanz[0] = 0;
			Functions.StopDistanz[1] = 0;
			Functions.SMC_OLCEnable[0] = 0;
			Functions.SMC_OLCEnable[1] = 0;
			this.A_DriveOLC_TeachIn_Init();
		}

		public void A_DriveOLC_TeachIn_Init()
		{
			Functions.OLCT_State[0] = 0;
			Functions.OLCT_State[1] = 0;
			Functions.OLCT_ZSC_Enable[0] = 0;
			Functions.OLCT_ZSC_Enable[1] = 0;
			Functions.OLCT_Enable[0] = 0;
			Functions.OLCT_Enable[1] = 0;
			Functions.OLCT_Enable_K1[0] = 0;
			Functions.OLCT_Enable_K1[1] = 0;
			Functions.OLCT_Timer[0] = 0;
			Functions.OLCT_Timer[1] = 0;
			Functions.OLCT_Valid[0] = 0;
			Functions.OLCT_Valid[1] = 0;
			Functions.OLCT_VFRAM_count[0] = 0;
			Functions.OLCT_VFRAM_count[1] = 0;
			Functions.OLCT_Lock[0] = 0;
			// Only instance 1 starts locked, which makes the two start-up counts in state 0 run
			// one after the other.
			Functions.OLCT_Lock[1] = 1;
		}

		/// <summary>
		/// loop uses this to publish the latched OLC byte.
		/// </summary>
		private byte A_Get_OLC_result()
		{
			return Functions.OLCOutRegister_PA;
		}

		/// <summary>
		/// Evaluates eight instances, each enabled by bit i of signal 108, against speed and
		/// acceleration limits of its axis, and publishes SpeedMax as a threshold for the linked
		/// ESS instance. Thresholds are reset to 32767 first and Put_ESS_von_MSC_Schwellen keeps
		/// the lowest, so DriveSSX, which loop runs afterwards, sees this cycle's minimum. Bits
		/// start at 0xFF and only enabled instances can clear theirs.
		/// </summary>
		internal byte DriveSLS(int offset)
		{
			Functions.MSCOutRegister = byte.MaxValue;
			this.Reset_ESS_von_MSC_Schwellen();
			for (uint index = 0U; index < 8U; index++)
			{
				byte enableSignals = this.EmulatorForm.CoreCycle.getSignalValue(108, true);
				uint bitMask = (uint)Math.Pow(2.0, (double)index);
				uint enabled = enableSignals & bitMask;
				if (enabled != 0U)
				{
					uint axis = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Axis;
					int generalFlags = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].General_flags & 1;
					int speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1));
					int acceleration = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc((byte)axis + 1));
					uint ok = 1U;
					uint checkLimits = 1U;
					// The ESS number is axis·2, plus 1 when the wrapped mode is 8; example: axis 1
					// with Mode 0x20 selects ESS 3.
					uint essNumber = axis << 1;
					uint ssxMode = this.Wrapper_SSX_Mode((uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Mode);
					if ((ssxMode & 8U) != 0U)
					{
						essNumber++;
					}
					// With an ESS link, the first enabled call (MSC_state 1) and the following
					// ones until that ESS is back in state 1 skip the own limit checks; the
					// threshold is published then only when signal 12 has this instance's bit. ESS
					// state 9 fails the instance in every phase.
					if ((ssxMode & 12U) != 0U)
					{
						uint essState = this.Get_ESS_State(essNumber, 0U);
						if (essState == 9U)
						{
							ok = 0U;
						}
						if (Functions.MSC_state[(int)index] == 1)
						{
							checkLimits = 0U;
							if ((enabled & this.EmulatorForm.CoreCycle.getSignalValue(12, false)) != 0U)
							{
								this.Put_ESS_von_MSC_Schwellen(essNumber, (uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].SpeedMax);
							}
							Functions.MSC_state[(int)index] = 2;
						}
						else if (Functions.MSC_state[(int)index] == 2)
						{
							checkLimits = 0U;
							if ((enabled & this.EmulatorForm.CoreCycle.getSignalValue(12, false)) != 0U)
							{
								this.Put_ESS_von_MSC_Schwellen(essNumber, (uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].SpeedMax);
							}
							if (essState == 1U)
							{
								Functions.MSC_state[(int)index] = 3;
							}
						}
					}
					// Mode bit 1: with Mode bit 64 the integrated overshoot (accumulator index)
					// with AccMax as distance decides; otherwise |speed| ≥ SpeedMax fails. Mode
					// bit 2: |acceleration| ≥ AccMax fails. Both comparisons include equality,
					// unlike those in DriveSCA.
					if (checkLimits == 1U)
					{
						if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Mode & 1) != 0)
						{
							if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Mode & 64) != 0)
							{
								if (this.A_Overspeed_Limit_Processing(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Axis, this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].SpeedMax, this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].AccMax, index) != 0)
								{
									ok = 0U;
								}
							}
							else if (speed >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].SpeedMax)
							{
								ok = 0U;
							}
						}
						if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Mode & 2) != 0 && acceleration >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].AccMax)
						{
							ok = 0U;
						}
					}
					// Mode bit 4096 replaces every earlier result with bit i of the SLA state,
					// which can also set ok back to 1.
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[(int)index].Mode & 4096) != 0)
					{
						ok = this.SLA_GetStatus(index);
					}
					// General_flags bit 0 clear fails an enabled instance regardless of the checks
					// above.
					if (generalFlags == 0)
					{
						ok = 0U;
					}
					if (ok == 0U)
					{
						// bitMask ^ 255 clears only this instance's bit.
						Functions.MSCOutRegister &= (byte)(bitMask ^ 255U);
					}
				}
				else
				{
					// A disabled instance restarts its ESS link at MSC_state 1 and drops its
					// overshoot accumulator.
					Functions.MSC_state[(int)index] = 1;
					this.A_Clear_FilterBuffer(index);
				}
			}
			Functions.MSCOutRegister_PA &= Functions.MSCOutRegister;
			return Functions.MSCOutRegister;
		}

		/// <summary>
		/// Maps the configured mode to an ESS selector: value 4 or 16 (mask 20) gives 4, else value
		/// 8 or 32 (mask 40) gives 8, else 0, meaning no ESS link. Example: Mode 0x24 gives 4
		/// because the first test wins.
		/// </summary>
		public uint Wrapper_SSX_Mode(uint Mode_Config)
		{
			uint result = 0U;
			if ((Mode_Config & 20U) != 0U)
			{
				result = 4U;
			}
			else if ((Mode_Config & 40U) != 0U)
			{
				result = 8U;
			}
			return result;
		}

		/// <summary>
		/// Division by 2^uiIndex shifts uiSlaState right, and &amp; 1 keeps bit uiIndex.
		/// </summary>
		public uint SLA_GetStatus(uint uiIndex)
		{
			return Functions.uiSlaState / (uint)Math.Pow(2.0, (double)uiIndex) & 1U;
		}

		public void A_DriveMSC_Init()
		{
			// All eight bits set and every instance at MSC_state 1.
			Functions.MSCOutRegister = byte.MaxValue;
			Functions.MSCOutRegister_PA = byte.MaxValue;
			for (uint index = 0U; index < 8U; index++)
			{
				Functions.MSC_state[(int)index] = 1;
			}
		}

		public byte A_Get_MSC_result()
		{
			return Functions.MSCOutRegister_PA;
		}

		public void A_DriveMSC_Reset()
		{
			// Sets all latched bits; MSC_state is left as it is.
			Functions.MSCOutRegister_PA = byte.MaxValue;
		}

		/// <summary>
		/// Evaluates two standstill instances, enabled by bit i of signal 105. Mode bit 4 latches a
		/// position and fails when the axis moves more than Limit from it; Mode bit 1 fails when
		/// |speed| exceeds the same Limit; Mode bit 2 fails when |acceleration| exceeds Acc.
		/// General_flags bit 0 clear fails the instance whether it is enabled or not.
		/// </summary>
		internal byte DriveSOS(int offset)
		{
			Functions.ZSCOutRegister = 3;
			for (uint index = 0U; index < 2U; index++)
			{
				uint axis = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Axis;
				int generalFlags = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].General_flags & 1;
				uint bitMask = (uint)Math.Pow(2.0, (double)index);
				byte enableSignals = this.EmulatorForm.CoreCycle.getSignalValue(105, true);
				uint ok = 1U;
				if ((enableSignals & bitMask) != 0U)
				{
					bool alignChange = this.EmulatorForm.CoreCycle.getAxisAlignChange((byte)axis + 1);
					int position = (int)this.EmulatorForm.CoreCycle.getAxisRelPosition((byte)axis + 1);
					int speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1));
					int acceleration = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc((byte)axis + 1));
					int difference;
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Mode & 4) != 0)
					{
						// The first enabled call or an alignment change latches the relative
						// position. On alignment change the last stored difference is re-applied:
						// subtracted when the new position is below the previous latch, added
						// otherwise. A latch below 0 or above twice the position fails.
						if (Functions.FlankeZSC[(int)index] == 0 | alignChange)
						{
							Functions.FlankeZSC[(int)index] = 1;
							int previousPosition = Functions.ZSCPosition[(int)index];
							Functions.ZSCPosition[(int)index] = position;
							if (alignChange)
							{
								if (position < previousPosition)
								{
									Functions.ZSCPosition[(int)index] = Functions.ZSCPosition[(int)index] - Functions.ZSCPosDiff[(int)index];
								}
								else
								{
									Functions.ZSCPosition[(int)index] = Functions.ZSCPosition[(int)index] + Functions.ZSCPosDiff[(int)index];
								}
							}
							if (Functions.ZSCPosition[(int)index] < 0 || Functions.ZSCPosition[(int)index] > position << 1)
							{
								ok = 0U;
							}
						}
						// The single-turn distance is always non-negative and taken the short way.
						// Example with FaktorPos 10 (full turn 3600): position 100 and latch 3550
						// give 100 + 3600 − 3550 = 150. ZSCPosDiff is only updated on linear axes.
						if (this.Check_SingleTurn_Verarbeitung(axis) != 0)
						{
							int halfTurn = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
							int fullTurn = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[(int)axis].FaktorPos;
							if (position <= halfTurn)
							{
								if (position <= Functions.ZSCPosition[(int)index] && Functions.ZSCPosition[(int)index] < position + halfTurn)
								{
									difference = Functions.ZSCPosition[(int)index] - position;
								}
								else if (Functions.ZSCPosition[(int)index] < position)
								{
									difference = position - Functions.ZSCPosition[(int)index];
								}
								else
								{
									difference = position + (fullTurn - Functions.ZSCPosition[(int)index]);
								}
							}
							else if (position > Functions.ZSCPosition[(int)index] && Functions.ZSCPosition[(int)index] >= position - halfTurn)
							{
								difference = position - Functions.ZSCPosition[(int)index];
							}
							else if (Functions.ZSCPosition[(int)index] > position)
							{
								difference = Functions.ZSCPosition[(int)index] - position;
							}
							else
							{
								difference = fullTurn - position + Functions.ZSCPosition[(int)index];
							}
							if (difference == fullTurn || difference == -fullTurn)
							{
								difference = 0;
							}
						}
						else
						{
							// Linear case: the absolute distance between latch and position.
							if (Functions.ZSCPosition[(int)index] >= position)
							{
								difference = Functions.ZSCPosition[(int)index] - position;
							}
							else
							{
								difference = position - Functions.ZSCPosition[(int)index];
							}
							Functions.ZSCPosDiff[(int)index] = difference;
						}
						if (difference > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Limit)
						{
							ok = 0U;
						}
					}
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Mode & 1) != 0)
					{
						if (speed > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Limit)
						{
							ok = 0U;
						}
					}
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Mode & 2) != 0 && acceleration > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)index].Acc)
					{
						ok = 0U;
					}
				}
				else
				{
					// Disabling clears the latch edge and the stored difference, so re-enabling
					// latches afresh.
					Functions.FlankeZSC[(int)index] = 0;
					Functions.ZSCPosDiff[(int)index] = 0;
				}
				if (generalFlags == 0)
				{
					ok = 0U;
				}
				if (ok == 0U)
				{
					// bitMask ^ 3 keeps the other instance's bit.
					Functions.ZSCOutRegister &= (byte)(bitMask ^ 3U);
				}
			}
			Functions.ZSCOutRegister_PA &= Functions.ZSCOutRegister;
			return Functions.ZSCOutRegister;
		}

		public void A_DriveZSC_Init()
		{
			// Sets both result bits and clears latch edges, latched positions and differences.
			Functions.ZSCOutRegister = 3;
			Functions.ZSCOutRegister_PA = 3;
			for (uint index = 0U; index < 2U; index++)
			{
				Functions.FlankeZSC[(int)index] = 0;
				Functions.ZSCPosition[(int)index] = 0;
				Functions.ZSCPosDiff[(int)index] = 0;
			}
		}

		public byte A_Get_ZSC_result()
		{
			return Functions.ZSCOutRegister_PA;
		}

		public void A_DriveZSC_Reset()
		{
			// Sets both latched bits; latch state is kept.
			Functions.ZSCOutRegister_PA = 3;
		}

		/// <summary>
		/// Evaluates four instances, two per axis (axis = index &gt;&gt; 1), each a state machine
		/// per mode: mode 0 always, mode 1 as well when General_flags bit 4 is set. An instance
		/// starts when its bit in signal 104 is set or the axis speed reaches the threshold
		/// DriveSLS published this cycle; it then lowers a limit speed from a trigger speed along a
		/// linear (TypCurve bit 1) or S-shaped (bit 2) profile and fails when the axis is faster
		/// than the limit in mode 0 or slower in mode 1.
		/// </summary>
		internal byte DriveSSX(int offset)
		{
			Functions.ESSOutRegister = 15;
			for (uint index = 0U; index < 4U; index++)
			{
				uint enableSignal = this.EmulatorForm.CoreCycle.getSignalValue(104, true);
				uint bitMask = (uint)Math.Pow(2.0, (double)index);
				enableSignal &= bitMask;
				uint axis = index >> 1;
				// 1 when |speed| reaches the published threshold; with no MSC instance publishing,
				// the threshold is 32767.
				int mscTrigger = this.A_MSC_Schwellenberechnung(index, axis);
				int accMax = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].AccMax;
				byte lastMode = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].General_flags & 16);
				lastMode >>= 4;
				for (uint mode = 0U; mode <= lastMode; mode++)
				{
					// The state is read into a local and stored back after the switch; calls to
					// Statusumschaltung_Profilueberwachung inside a case may override the case's
					// own choice.
					int state = Functions.ess[(int)index, (int)mode].TM_ESSStatus;
					int speed;
					int accLimit;
					int speedProfile;
					switch (state)
					{
					case 1:
						// State 1 (idle) clears the profile. acc_trigger is the current
						// acceleration, replaced by +AccMax/10 (at least 1) when its magnitude
						// exceeds that; example: AccMax 500 caps it at 50, also for an
						// acceleration of −80.
						Functions.ess_basic[(int)index].latenzzeit = 0;
						Functions.ess[(int)index, (int)mode].acc_akt = 0;
						Functions.ess[(int)index, (int)mode].v_von_acc = 0L;
						Functions.ess[(int)index, (int)mode].v_grenze_akt = 0;
						Functions.ess[(int)index, (int)mode].acc_diff_ctr = 0;
						Functions.ess[(int)index, (int)mode].acc_akt_grenze = 0;
						Functions.ess[(int)index, (int)mode].ESS_Schwelle = 32767;
						Functions.ess[(int)index, (int)mode].count = 0;
						Functions.ess_basic[(int)index].acc_trigger = (int)this.EmulatorForm.CoreCycle.getAxisAcc((byte)axis + 1);
						accLimit = accMax / 10;
						if (accLimit == 0)
						{
							accLimit = 1;
						}
						if (Math.Abs(Functions.ess_basic[(int)index].acc_trigger) > accLimit)
						{
							Functions.ess_basic[(int)index].acc_trigger = accLimit;
						}
						if (mscTrigger != 0 || enableSignal != 0U)
						{
							state = 2;
						}
						break;
					case 2:
						// The threshold is 0 when the instance is enabled, otherwise the published
						// MSC threshold; with neither the state returns to 1, but the rest of the
						// case still runs this call.
						if (enableSignal != 0U)
						{
							Functions.ess[(int)index, (int)mode].ESS_Schwelle = 0;
						}
						else if (mscTrigger != 0)
						{
							Functions.ess[(int)index, (int)mode].ESS_Schwelle = Functions.ess_basic[(int)index].ESS_MSC_Schwelle;
						}
						else
						{
							state = 1;
						}
						speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1);
						// Mode 0 waits until latenzzeit, raised by 8 per call, reaches Latenztime,
						// then takes the trigger speed as the current speed pushed away from 0 by
						// SpeedTolerance. Example: Latenztime 24 triggers on the third call.
						// latenzzeit sits in ess_basic, but only mode 0 advances it.
						if (mode == 0U)
						{
							Functions.ess_basic[(int)index].latenzzeit += 8;
							if (Functions.ess_basic[(int)index].latenzzeit >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].Latenztime)
							{
								Functions.ess_basic[(int)index].latenzzeit = 8;
								if (speed >= 0)
								{
									Functions.ess[(int)index, (int)mode].v_trigger = speed + this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].SpeedTolerance;
								}
								else
								{
									Functions.ess[(int)index, (int)mode].v_trigger = speed - this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].SpeedTolerance;
								}
								Functions.ess[(int)index, (int)mode].acc_akt = Functions.ess_basic[(int)index].acc_trigger;
								if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].TypCurve & 1) != 0)
								{
									state = 3;
								}
								else if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].TypCurve & 2) != 0)
								{
									state = 4;
								}
							}
						}
						else
						{
							// Mode 1 triggers at once with the speed pulled toward 0 by
							// SpeedTolerance, stopping at 0. Example: speed 30 and tolerance 50
							// give 0.
							if (speed >= 0)
							{
								Functions.ess[(int)index, (int)mode].v_trigger = speed - this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].SpeedTolerance;
								if (Functions.ess[(int)index, (int)mode].v_trigger < 0)
								{
									Functions.ess[(int)index, (int)mode].v_trigger = 0;
								}
							}
							else
							{
								Functions.ess[(int)index, (int)mode].v_trigger = speed + this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].SpeedTolerance;
								if (Functions.ess[(int)index, (int)mode].v_trigger > 0)
								{
									Functions.ess[(int)index, (int)mode].v_trigger = 0;
								}
							}
							Functions.ess[(int)index, (int)mode].acc_akt = Functions.ess_basic[(int)index].acc_trigger;
							// With neither TypCurve bit set the instance stays in state 2.
							if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].TypCurve & 1) != 0)
							{
								state = 3;
							}
							else if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].TypCurve & 2) != 0)
							{
								state = 4;
							}
						}
						break;
					case 3:
						// Linear profile: v_von_acc gains AccMax per call and a tenth of it is
						// taken off the trigger speed. Example: trigger 1000 and AccMax 50 give a
						// limit of 980 after four calls (v_von_acc 200).
						Functions.ess[(int)index, (int)mode].v_von_acc = Functions.ess[(int)index, (int)mode].v_von_acc + accMax;
						speedProfile = (int)Functions.ess[(int)index, (int)mode].v_von_acc / 10;
						Functions.ess[(int)index, (int)mode].v_grenze_akt = this.Berechne_Grenzgeschwindigkeit(index, mode, speedProfile);
						state = (int)this.Statusumschaltung_Profilueberwachung(index, mode, axis, enableSignal, bitMask, (uint)state, (uint)mscTrigger);
						break;
					case 4:
						// S-profile ramp-up: acc_diff_ctr rises by one per call until it reaches
						// AccDiffMax, then state 5 keeps a constant slope. Once |limit| has
						// dropped below the midpoint between |trigger| and the threshold, state 6
						// starts the ramp-down early.
						if (Functions.ess[(int)index, (int)mode].acc_diff_ctr < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].AccDiffMax)
						{
							Functions.ess[(int)index, (int)mode].acc_diff_ctr++;
						}
						else
						{
							state = 5;
						}
						Functions.ess[(int)index, (int)mode].v_von_acc = this.Berechne_Aktuelle_S_Geschwindigkeitsprofil(index, mode, accMax, (int)Functions.ess[(int)index, (int)mode].v_von_acc);
						speedProfile = (int)Functions.ess[(int)index, (int)mode].v_von_acc / 10;
						Functions.ess[(int)index, (int)mode].v_grenze_akt = this.Berechne_Grenzgeschwindigkeit(index, mode, speedProfile);
						if (Math.Abs(((Math.Abs(Functions.ess[(int)index, (int)mode].v_trigger) - Functions.ess[(int)index, (int)mode].ESS_Schwelle) >> 1) + Functions.ess[(int)index, (int)mode].ESS_Schwelle) > Math.Abs(Functions.ess[(int)index, (int)mode].v_grenze_akt))
						{
							if (Functions.ess[(int)index, (int)mode].acc_diff_ctr >= 1)
							{
								Functions.ess[(int)index, (int)mode].acc_diff_ctr -= 1;
							}
							state = 6;
						}
						state = (int)this.Statusumschaltung_Profilueberwachung(index, mode, axis, enableSignal, bitMask, (uint)state, (uint)mscTrigger);
						break;
					case 5:
						// Constant slope like the linear profile; once the distance still needed
						// for ramp-down, (AccMax·acc_diff_ctr/2)/10, plus the threshold reaches
						// |limit|, state 6 starts.
						Functions.ess[(int)index, (int)mode].v_von_acc = Functions.ess[(int)index, (int)mode].v_von_acc + accMax;
						speedProfile = (int)Functions.ess[(int)index, (int)mode].v_von_acc / 10;
						Functions.ess[(int)index, (int)mode].v_grenze_akt = this.Berechne_Grenzgeschwindigkeit(index, mode, speedProfile);
						if ((accMax * Functions.ess[(int)index, (int)mode].acc_diff_ctr >> 1) / 10 + Functions.ess[(int)index, (int)mode].ESS_Schwelle >= Math.Abs(Functions.ess[(int)index, (int)mode].v_grenze_akt))
						{
							state = 6;
						}
						state = (int)this.Statusumschaltung_Profilueberwachung(index, mode, axis, enableSignal, bitMask, (uint)state, (uint)mscTrigger);
						Functions.ess[(int)index, (int)mode].count++;
						break;
					case 6:
						// Ramp-down lowers acc_diff_ctr by one per call but not below 1, so the
						// profile increment never reaches 0.
						if (Functions.ess[(int)index, (int)mode].acc_diff_ctr > 1)
						{
							Functions.ess[(int)index, (int)mode].acc_diff_ctr -= 1;
						}
						Functions.ess[(int)index, (int)mode].v_von_acc = this.Berechne_Aktuelle_S_Geschwindigkeitsprofil(index, mode, accMax, (int)Functions.ess[(int)index, (int)mode].v_von_acc);
						speedProfile = (int)Functions.ess[(int)index, (int)mode].v_von_acc / 10;
						Functions.ess[(int)index, (int)mode].v_grenze_akt = this.Berechne_Grenzgeschwindigkeit(index, mode, speedProfile);
						state = (int)this.Statusumschaltung_Profilueberwachung(index, mode, axis, enableSignal, bitMask, (uint)state, (uint)mscTrigger);
						break;
					case 8:
						// State 8 in mode 0: a non-zero threshold returns to idle; with threshold
						// 0, Typ 1 clears the output bit on each call until the enable drops,
						// other types just wait for that. Mode 1 copies mode 0's current state.
						if (mode == 0U)
						{
							if (Functions.ess[(int)index, (int)mode].ESS_Schwelle != 0)
							{
								state = 1;
							}
							else if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)index].Typ == 1)
							{
								Functions.ESSOutRegister &= (byte)(bitMask ^ 65535U);
								if (enableSignal == 0U)
								{
									state = 1;
								}
							}
							else if (enableSignal == 0U)
							{
								state = 1;
							}
						}
						else
						{
							state = Functions.ess[(int)index, 0].TM_ESSStatus;
						}
						break;
					case 9:
						// State 9 clears the output bit on each call and returns to idle only when
						// the enable bit drops.
						Functions.ESSOutRegister &= (byte)(bitMask ^ 65535U);
						if (enableSignal == 0U)
						{
							state = 1;
						}
						break;
					}
					// Stored as byte; the states used are 1 to 6, 8 and 9.
					Functions.ess[(int)index, (int)mode].TM_ESSStatus = (byte)state;
				}
			}
			// The latched register keeps cleared bits until A_DriveESS_Reset.
			Functions.ESSOutRegister_PA &= Functions.ESSOutRegister;
			return Functions.ESSOutRegister;
		}

		/// <summary>
		/// Returns 1 when |speed| of the axis reaches the threshold published for this ESS
		/// instance, else 0.
		/// </summary>
		public int A_MSC_Schwellenberechnung(uint ESS_Nummer, uint axis_no)
		{
			int result;
			if ((int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis_no + 1)) >= Functions.ess_basic[(int)ESS_Nummer].ESS_MSC_Schwelle)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// For a trigger ≥ 0 returns trigger − delta_speed, but not below the threshold: trigger
		/// 1000, delta 50 and threshold 300 give 950, delta 800 gives 300. For a negative trigger
		/// delta_speed is added and the result is capped at the threshold value.
		/// </summary>
		public int Berechne_Grenzgeschwindigkeit(uint ii, uint kk, int delta_speed)
		{
			int result;
			if (Functions.ess[(int)ii, (int)kk].v_trigger >= 0)
			{
				result = Functions.ess[(int)ii, (int)kk].v_trigger - delta_speed;
				if (result < Functions.ess[(int)ii, (int)kk].ESS_Schwelle)
				{
					result = Functions.ess[(int)ii, (int)kk].ESS_Schwelle;
				}
			}
			else
			{
				result = Functions.ess[(int)ii, (int)kk].v_trigger + delta_speed;
				if (result > Functions.ess[(int)ii, (int)kk].ESS_Schwelle)
				{
					result = Functions.ess[(int)ii, (int)kk].ESS_Schwelle;
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses the next state after a profile step, then runs the speed test. An enabled
		/// instance forces the threshold to 0. If |limit| has reached the threshold, a threshold
		/// above the MSC one is lowered to it, otherwise the state becomes 8. With threshold 0, Typ
		/// 2 moves to 8 on a speed reversal or, with ZSC Mode bit 4 on the axis, when |limit| is
		/// below half of SpeedTolerance, and a dropped enable returns to 1. A threshold that is
		/// neither 0 nor the MSC one switches to the MSC one and restarts at state 4 when that
		/// triggers, else returns to 1.
		/// </summary>
		public uint Statusumschaltung_Profilueberwachung(uint ii, uint kk, uint axis, uint enable_flag, uint bitmaske, uint aktueller_state, uint MSC_Trigger)
		{
			uint state = aktueller_state;
			if ((enable_flag & bitmaske) != 0U)
			{
				Functions.ess[(int)ii, (int)kk].ESS_Schwelle = 0;
			}
			int speed;
			if (Math.Abs(Functions.ess[(int)ii, (int)kk].v_grenze_akt) <= Functions.ess[(int)ii, (int)kk].ESS_Schwelle)
			{
				if (Functions.ess[(int)ii, (int)kk].ESS_Schwelle > Functions.ess_basic[(int)ii].ESS_MSC_Schwelle)
				{
					Functions.ess[(int)ii, (int)kk].ESS_Schwelle = Functions.ess_basic[(int)ii].ESS_MSC_Schwelle;
				}
				else
				{
					state = 8U;
				}
			}
			else if (Functions.ess[(int)ii, (int)kk].ESS_Schwelle == 0)
			{
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].Typ == 2)
				{
					speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1);
					if ((Functions.ess[(int)ii, (int)kk].v_trigger > 0 && speed < 0) || (Functions.ess[(int)ii, (int)kk].v_trigger < 0 && speed > 0))
					{
						state = 8U;
					}
					int limitSpeed = Math.Abs(Functions.ess[(int)ii, (int)kk].v_grenze_akt);
					if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)axis].Mode & 4) != 0 && limitSpeed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].SpeedTolerance / 2)
					{
						state = 8U;
					}
				}
				if ((enable_flag & bitmaske) == 0U)
				{
					state = 1U;
				}
			}
			else if (Functions.ess[(int)ii, (int)kk].ESS_Schwelle != Functions.ess_basic[(int)ii].ESS_MSC_Schwelle && Functions.ess[(int)ii, (int)kk].ESS_Schwelle != 0)
			{
				if (MSC_Trigger != 0U)
				{
					Functions.ess[(int)ii, (int)kk].ESS_Schwelle = Functions.ess_basic[(int)ii].ESS_MSC_Schwelle;
					state = 4U;
				}
				else
				{
					state = 1U;
				}
			}
			// Mode 0 tests for overspeed, mode 1 for underspeed, and this test runs after the
			// choice above and can override it. A violation on a Typ 2 instance whose axis has ZSC
			// Mode bit 1 and |speed| below the ZSC Limit goes to state 8; otherwise the bit is
			// cleared and the state becomes 9.
			if (kk == 0U)
			{
				if (this.Teste_Overspeed_Anforderung(ii, axis, Functions.ess[(int)ii, (int)kk].v_grenze_akt) != 0U)
				{
					speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1));
					if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].Typ == 2 && (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)axis].Mode & 1) != 0 && speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)axis].Limit)
					{
						state = 8U;
					}
					else
					{
						Functions.ESSOutRegister &= (byte)(bitmaske ^ 65535U);
						state = 9U;
					}
				}
			}
			else if (this.Teste_Underspeed_Anforderung(ii, axis, Functions.ess[(int)ii, (int)kk].v_grenze_akt) != 0U)
			{
				speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1));
				if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].Typ == 2 && (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)axis].Mode & 1) != 0 && speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[(int)axis].Limit)
				{
					state = 8U;
				}
				else
				{
					Functions.ESSOutRegister &= (byte)(bitmaske ^ 65535U);
					state = 9U;
				}
			}
			// Updates the latched register here too, so a fault is latched even before DriveSSX
			// finishes its loop.
			Functions.ESSOutRegister_PA &= Functions.ESSOutRegister;
			return state;
		}

		/// <summary>
		/// Signed comparison in the trigger's direction: with a positive mode-0 trigger, speed
		/// above the limit fails; with a negative one, speed below it. Example: limit 980 and speed
		/// 990 give 10 &gt; 0, so 1.
		/// </summary>
		public uint Teste_Overspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
		{
			uint result = 0U;
			int difference = (int)(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1) - grenzgeschwindigkeit);
			if (Functions.ess[(int)ii, 0].v_trigger >= 0)
			{
				if (difference > 0)
				{
					result = 1U;
				}
			}
			else if (difference < 0)
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Mirrors the overspeed test using mode 1's trigger: with a positive trigger, speed below
		/// the limit fails; with a negative one, speed above it.
		/// </summary>
		public uint Teste_Underspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
		{
			uint result = 0U;
			int difference = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis + 1) - grenzgeschwindigkeit;
			if (Functions.ess[(int)ii, 1].v_trigger >= 0)
			{
				if (difference < 0)
				{
					result = 1U;
				}
			}
			else if (difference > 0)
			{
				result = 1U;
			}
			return result;
		}

		/// <summary>
		/// Returns the previous profile point plus an increment of acc_calc·acc_diff_ctr /
		/// AccDiffMax, at least 1 and at most acc_calc, and stores the uncapped value in acc_akt.
		/// Example: AccMax 50, AccDiffMax 10 and counter 4 give 20; counter 0 gives 1. An
		/// AccDiffMax of 0 can make the long division throw DivideByZeroException, which loop
		/// catches.
		/// </summary>
		public int Berechne_Aktuelle_S_Geschwindigkeitsprofil(uint ii, uint kk, int acc_calc, int profilpunkt_k1)
		{
			long acceleration = acc_calc;
			acceleration *= Functions.ess[(int)ii, (int)kk].acc_diff_ctr;
			if (acceleration >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].AccDiffMax)
			{
				acceleration /= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ii].AccDiffMax;
			}
			else
			{
				acceleration = 1L;
			}
			Functions.ess[(int)ii, (int)kk].acc_akt = (int)acceleration;
			int increment;
			if (Functions.ess[(int)ii, (int)kk].acc_akt > acc_calc)
			{
				increment = acc_calc;
			}
			else
			{
				increment = Functions.ess[(int)ii, (int)kk].acc_akt;
			}
			return profilpunkt_k1 + increment;
		}

		/// <summary>
		/// 32767 marks "no threshold published"; DriveSLS calls this before its instances publish.
		/// </summary>
		public void Reset_ESS_von_MSC_Schwellen()
		{
			for (uint index = 0U; index < 4U; index++)
			{
				Functions.ess_basic[(int)index].ESS_MSC_Schwelle = 32767;
			}
		}

		public uint Get_ESS_State(uint ESS_Nummer, uint ESS_Mode)
		{
			return (uint)Functions.ess[(int)ESS_Nummer, (int)ESS_Mode].TM_ESSStatus;
		}

		/// <summary>
		/// Keeps the lowest threshold offered this cycle: offers of 500 then 300 leave 300, and a
		/// later 400 is ignored.
		/// </summary>
		public void Put_ESS_von_MSC_Schwellen(uint ESS_Nummer, uint Schwelle)
		{
			if (Functions.ess_basic[(int)ESS_Nummer].ESS_MSC_Schwelle >= (long)(ulong)Schwelle)
			{
				Functions.ess_basic[(int)ESS_Nummer].ESS_MSC_Schwelle = (int)Schwelle;
			}
		}

		public void A_DriveESS_Init()
		{
			// Threshold 32767 and state 1 for every instance and mode; all four result bits set.
			for (int i = 0; i < 4; i++)
			{
				Functions.ess_basic[i].ESS_MSC_Schwelle = 32767;
				Functions.ess_basic[i].latenzzeit = 0;
				Functions.ess_basic[i].acc_trigger = 0;
				for (int j = 0; j <= 1; j++)
				{
					Functions.ess[i, j].acc_akt = 0;
					Functions.ess[i, j].v_von_acc = 0L;
					Functions.ess[i, j].v_grenze_akt = 0;
					Functions.ess[i, j].v_trigger = 0;
					Functions.ess[i, j].acc_diff_ctr = 0;
					Functions.ess[i, j].acc_akt_grenze = 0;
					Functions.ess[i, j].ESS_Schwelle = 0;
					Functions.ess[i, j].TM_ESSStatus = 1;
				}
			}
			Functions.ESSOutRegister = 15;
			Functions.ESSOutRegister_PA = 15;
		}

		/// <summary>
		/// Sets all latched bits; instances in state 9 stay there until their enable drops and
		/// clear their live bit again meanwhile.
		/// </summary>
		public void A_DriveESS_Reset()
		{
			Functions.ESSOutRegister_PA = 15;
		}

		public int A_Get_ESS_v_grenze_akt(uint ess_index_anzahl, uint ess_index_mode)
		{
			return Functions.ess[(int)ess_index_anzahl, (int)ess_index_mode].v_grenze_akt;
		}

		/// <summary>
		/// Returns 1 only when the given instance and mode are in state 8 with threshold 0 and Typ
		/// 2.
		/// </summary>
		public uint A_Ask_for_ESS_state_STOPKAT2(uint ESS_nummer, uint ESS_mode)
		{
			uint result = 0U;
			if (Functions.ess[(int)ESS_nummer, (int)ESS_mode].TM_ESSStatus == 8 && this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[(int)ESS_nummer].Typ == 2 && Functions.ess[(int)ESS_nummer, (int)ESS_mode].ESS_Schwelle == 0)
			{
				result = 1U;
			}
			return result;
		}

		public byte A_Get_ESS_result()
		{
			return Functions.ESSOutRegister_PA;
		}

		/// <summary>
		/// Runs one group of eight timers and packs their outputs into a byte, timer t at bit t mod
		/// 8. offset 0 uses signal 115 and timers 0–7, offset 8 signal 100 and timers 8–15, any
		/// other offset signal 177 and timers 16–23. Each PLC_Timer word holds the timer type in
		/// its top four bits and the preset, in calls, in the low 28 bits; types 0, 1, 2 and 4
		/// select the four drivers below.
		/// </summary>
		internal byte ITimer(byte offset)
		{
			byte result = 0;
			byte timerState = 0;
			byte inputs;
			byte firstTimer;
			byte endTimer;
			if (offset == 0)
			{
				inputs = this.EmulatorForm.CoreCycle.getSignalValue(115, true);
				firstTimer = 0;
				endTimer = 8;
			}
			else if (offset == 8)
			{
				inputs = this.EmulatorForm.CoreCycle.getSignalValue(100, true);
				firstTimer = 8;
				endTimer = 16;
			}
			else
			{
				inputs = this.EmulatorForm.CoreCycle.getSignalValue(177, true);
				firstTimer = 16;
				endTimer = 24;
			}
			for (byte timer = firstTimer; timer < endTimer; timer++)
			{
				ushort bitMask = (ushort)(1 << timer % 8);
				bool enabled = (inputs & bitMask) != 0;
				byte timerType = (byte)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)timer] >> 28);
				switch (timerType)
				{
				case 0:
					timerState = this.PLCT_DriveSwitchOn(timer, enabled);
					break;
				case 1:
					timerState = this.PLCT_DriveSwitchOff(timer, enabled);
					break;
				case 2:
					timerState = this.PLCT_DriveImpulse(timer, enabled);
					break;
				case 4:
					timerState = this.PLCT_DriveIntermitting(timer, enabled);
					break;
				}
				result |= (byte)(timerState << timer % 8);
			}
			return result;
		}

		internal byte PLCT_DriveSwitchOn(byte ii, bool enabled)
		{
			// The output comes on once the count has reached the preset while the input is held:
			// with preset 3 the fourth consecutive enabled call returns 1. Dropping the input
			// resets count and output.
			if (enabled)
			{
				if ((long)Functions.tPlcTimer[(int)ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L))
				{
					Functions.tPlcTimer[(int)ii].ulValue += 1U;
					Functions.tPlcTimer[(int)ii].bState = 0;
				}
				else
				{
					Functions.tPlcTimer[(int)ii].bState = 1;
				}
			}
			else
			{
				Functions.tPlcTimer[(int)ii].ulValue = 0U;
				Functions.tPlcTimer[(int)ii].bState = 0;
			}
			return Functions.tPlcTimer[(int)ii].bState;
		}

		internal byte PLCT_DriveSwitchOff(byte ii, bool enabled)
		{
			// Holding the input keeps the output on and the count at the preset; after release the
			// output stays on while the count runs down. Example: preset 3 keeps it on for three
			// calls after release, then off.
			if (enabled)
			{
				Functions.tPlcTimer[(int)ii].ulValue = (uint)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L);
				Functions.tPlcTimer[(int)ii].bState = 1;
			}
			else if (Functions.tPlcTimer[(int)ii].ulValue > 0U)
			{
				Functions.tPlcTimer[(int)ii].ulValue -= 1U;
				Functions.tPlcTimer[(int)ii].bState = 1;
			}
			else
			{
				Functions.tPlcTimer[(int)ii].bState = 0;
			}
			return Functions.tPlcTimer[(int)ii].bState;
		}

		internal byte PLCT_DriveImpulse(byte ii, bool enabled)
		{
			// A pulse of preset calls starts with the input and runs to its end even if the input
			// drops: with preset 3, held or released after one call, the output is on for three
			// calls. A held input then keeps the output off, and the count clears once the input
			// is low.
			if (enabled)
			{
				if ((long)Functions.tPlcTimer[(int)ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L))
				{
					Functions.tPlcTimer[(int)ii].ulValue += 1U;
					Functions.tPlcTimer[(int)ii].bState = 1;
				}
				else
				{
					Functions.tPlcTimer[(int)ii].bState = 0;
				}
			}
			else if (Functions.tPlcTimer[(int)ii].ulValue > 0U && (long)Functions.tPlcTimer[(int)ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L))
			{
				Functions.tPlcTimer[(int)ii].ulValue += 1U;
				Functions.tPlcTimer[(int)ii].bState = 1;
			}
			else
			{
				Functions.tPlcTimer[(int)ii].ulValue = 0U;
				Functions.tPlcTimer[(int)ii].bState = 0;
			}
			return Functions.tPlcTimer[(int)ii].bState;
		}

		/// <summary>
		/// While the input is held the output alternates between phases of preset calls; after a
		/// release has loaded the count with the preset, the first enabled call turns it on.
		/// Example, preset 2: on, on, off, off, on. Releasing turns it off.
		/// </summary>
		internal byte PLCT_DriveIntermitting(byte ii, bool enabled)
		{
			if (enabled)
			{
				if (Functions.tPlcTimer[(int)ii].bState == 1)
				{
					Functions.tPlcTimer[(int)ii].ulValue += 1U;
					if ((long)Functions.tPlcTimer[(int)ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L))
					{
						Functions.tPlcTimer[(int)ii].bState = 1;
					}
					else
					{
						Functions.tPlcTimer[(int)ii].bState = 0;
						Functions.tPlcTimer[(int)ii].ulValue = 0U;
					}
				}
				else
				{
					Functions.tPlcTimer[(int)ii].ulValue += 1U;
					if ((long)Functions.tPlcTimer[(int)ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L))
					{
						Functions.tPlcTimer[(int)ii].bState = 0;
					}
					else
					{
						Functions.tPlcTimer[(int)ii].bState = 1;
						Functions.tPlcTimer[(int)ii].ulValue = 0U;
					}
				}
			}
			else
			{
				Functions.tPlcTimer[(int)ii].ulValue = (uint)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[(int)ii] & 268435455L);
				Functions.tPlcTimer[(int)ii].bState = 0;
			}
			return Functions.tPlcTimer[(int)ii].bState;
		}

		/// <summary>
		/// Keeps the form whose CoreCycle, SMX.Config and StatusAnimation every method uses.
		/// </summary>
		internal Functions(EmulatorForm EmulatorForm)
		{
			this.EmulatorForm = EmulatorForm;
		}

		/// <summary>
		/// Runs one emulator cycle: a reset check, the evaluations inside one try block, then
		/// publishing into CoreCycle's internal buffer. An exception logs its message and skips the
		/// remaining evaluations for this cycle, while publishing still writes the registers as
		/// they stand. The PLC timers are evaluated during publishing, outside the try.
		/// </summary>
		internal void loop()
		{
			this.EmulatorForm.StatusAnimation.getState();
			if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm != 0)
			{
				// The low byte of Reset_Alarm masks signal 16 and the high byte signal 17;
				// example: Reset_Alarm 0x0102 tests bit 1 of signal 16 and bit 0 of signal 17. A
				// matching bit resets on every cycle it stays set, before the evaluations run.
				byte[] resetMask = new byte[]
				{
					(byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm & 255),
					(byte)((this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm & 65280) >> 8)
				};
				if ((this.EmulatorForm.CoreCycle.getSignalValue(16, false) & resetMask[0]) != 0 || (this.EmulatorForm.CoreCycle.getSignalValue(17, false) & resetMask[1]) != 0)
				{
					this.ResetFunction();
				}
			}
			try
			{
				// DriveSCA runs before DriveSEL and DriveSLP and so reads their previous-cycle
				// stop positions; DriveSLS runs before DriveSSX so the thresholds it publishes are
				// current.
				this.DriveSCA(0);
				this.DriveSCA(8);
				this.DriveSDI(0);
				this.DriveSEL(0);
				this.DriveSLI(0);
				this.DriveSLP(0);
				this.DriveSLS(0);
				this.DriveSOS(0);
				this.DriveSSX(0);
				this.A_DriveDEM();
				this.A_EMU_Task();
				this.A_MET_Element();
				this.A_MEA_Element();
				this.A_MEZ_Element();
				this.IEM_MET_F_Element();
			}
			catch (Exception ex)
			{
				Logger.Debug(ex.Message);
			}
			// Buffer indexes are fixed per result; the PSC halves come from the unlatched
			// register, the other supervision groups from their latched registers.
			this.EmulatorForm.CoreCycle.setInternalBuferValue(3, this.A_Get_JSS_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(8, this.A_Get_ESS_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(12, this.A_Get_MSC_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(11, this.A_Get_ELC_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(10, this.A_Get_OLC_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(13, this.A_Get_DMC_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(9, this.A_Get_ZSC_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(6, this.A_Get_PSC_result(0));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(7, this.A_Get_PSC_result(8));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(26, this.ITimer(0));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(20, this.ITimer(8));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(86, this.ITimer(16));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(5, this.A_Get_EMU_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(91, this.A_Get_DEM_result());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(22, this.A_Get_MET_Ergebnis());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(23, this.A_Get_MEZ_Ergebnis());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(25, this.A_Get_MEA_Ergebnis());
			this.EmulatorForm.CoreCycle.setInternalBuferValue(92, this.Get_MET_F_Ergebnis(0));
			this.EmulatorForm.CoreCycle.setInternalBuferValue(93, this.Get_MET_F_Ergebnis(1));
		}

		internal void ResetFunction()
		{
			// Sets the latched registers of the DMC, ESS, OLC, ELC, JSS, MSC, ZSC and DEM groups
			// back to all ones, clears DMC, JSS and OLC enables and returns EMU channels in fault
			// to idle; PSC, input elements and timers are not touched.
			Logger.Info("Reset", true);
			this.A_DriveDMC_Reset();
			this.A_DriveESS_Reset();
			this.A_DriveOLC_Reset();
			this.A_DriveELC_Reset();
			this.A_DriveJSS_Reset();
			this.A_DriveMSC_Reset();
			this.A_DriveZSC_Reset();
			this.A_DriveDEM_Reset();
			this.A_DriveEMU_Reset();
		}

		internal void Init()
		{
			// Brings every group to its start state; it must run before the first loop, since
			// zero-initialised latched registers would otherwise keep most bits at 0.
			this.A_DrivePSC_Init();
			this.A_DriveDEM_Init();
			this.A_DriveDMC_Init();
			this.A_DriveELC_Init();
			this.A_DriveESS_Init();
			this.A_DriveJSS_Init();
			this.A_DriveMSC_Init();
			this.A_DriveOLC_Init();
			this.A_DrivePSC_Init();
			this.A_DriveZSC_Init();
			this.A_IEM_Init();
			this.A_EMU_Init();
		}

		/// <summary>
		/// Live DEM bits for this cycle, one per channel, rebuilt to 3 at the start of each
		/// A_DriveDEM.
		/// </summary>
		private static byte DEMOutRegister;

		/// <summary>
		/// Latched DEM bits published by loop; cleared with the live register and set again by
		/// A_DriveDEM itself or A_DriveDEM_Reset.
		/// </summary>
		private static byte DEMOutRegister_PA;

		/// <summary>
		/// Per channel, 1 when Get_SF_Status found another function active in the last A_DriveDEM
		/// call.
		/// </summary>
		private static byte[] SF_DEM_Aktiv = new byte[2];

		private static uint alarm_code_B_pass2;

		private static uint achs_alarm_B_achse;

		/// <summary>
		/// Stored diagnosis code, copied from Encoder_Diag_Akt during muting and cleared by
		/// A_Encoder_Diagnose_Status when muting ends.
		/// </summary>
		private static uint[] Encoder_Diag_S = new uint[2];

		/// <summary>
		/// Live diagnosis code per channel written by Set_DEM_Encoder_Diag_Akt.
		/// </summary>
		private static uint[] Encoder_Diag_Akt = new uint[2];

		private static byte[] DEM_Out = new byte[2];

		private static byte[] DEM_Muting_Aktiv = new byte[2];

		/// <summary>
		/// Muting flag of the previous A_DriveDEM call, used to detect the cycle in which muting
		/// ends.
		/// </summary>
		private static byte[] DEM_Muting_Aktiv_k_1 = new byte[2];

		private static byte[] Alarmstatus = new byte[2];

		private static byte[] Encoder_Diag_S_Pass2 = new byte[2];

		private static byte[] DEM_Pos_align_request = new byte[2];

		private EmulatorForm EmulatorForm;

		/// <summary>
		/// Per-channel state, output and count-down timer for A_EMU_Task.
		/// </summary>
		private static Functions.EMU_Control_Typ[] emu = new Functions.EMU_Control_Typ[2];

		/// <summary>
		/// 1 while the channel has no fault; both must be 1 for the EMU bit to be set.
		/// </summary>
		private static uint[] EMU_ok = new uint[2];

		private static byte EMUOutRegister;

		private static byte EMUOutRegister_PA;

		/// <summary>
		/// Eight instances for A_MET_Element; MEZ and MEA reuse the same struct.
		/// </summary>
		private static Functions.MET_Typ[] MET = new Functions.MET_Typ[8];

		private static byte MET_result_reg;

		private static Functions.MET_Typ MEZ;

		private static byte MEZ_result_reg;

		private static Functions.MET_Typ[] MEA = new Functions.MET_Typ[2];

		private static byte MEA_result_reg;

		/// <summary>
		/// Eight entries, of which IEM_MET_F_Element and A_IEM_Init use the first four.
		/// </summary>
		private static Functions.MET_Typ[] MET_F = new Functions.MET_Typ[8];

		private static byte[] MET_F_result_reg = new byte[2];

		/// <summary>
		/// Overshoot accumulators for A_Overspeed_Limit_Processing: 0–7 DriveSLS, 8–23 DriveSCA.
		/// </summary>
		private static int[] overspeed_distance_akku = new int[24];

		/// <summary>
		/// Sixteen DriveSCA bits, low byte instances 0–7 and high byte 8–15.
		/// </summary>
		private static ushort PSCOutRegister;

		/// <summary>
		/// Reference positions latched by DriveSDI per instance.
		/// </summary>
		private static int[] DMCPosition = new int[2];

		/// <summary>
		/// Last difference between reference and position, re-applied on alignment change.
		/// </summary>
		private static int[] DMC_PosDif = new int[2];

		/// <summary>
		/// 1 once the reference is latched; cleared when the instance goes inactive.
		/// </summary>
		private static int[] DMC_Lock = new int[2];

		/// <summary>
		/// Two-bit enable value per instance after the Direction swap; 0 when inactive.
		/// </summary>
		private static int[] SMC_DMCEnable = new int[2];

		private static byte DMCOutRegister;

		private static byte DMCOutRegister_PA;

		/// <summary>
		/// Stop positions from DriveSEL per instance, read by DriveSCA.
		/// </summary>
		private static int[] ELC_StopPos = new int[2];

		private static int[] ELC_StopDistanz = new int[2];

		private static byte ELC_OutRegister;

		private static byte ELC_OutRegister_PA;

		private static int[] SMC_JSSEnable = new int[2];

		private static int[] JSS_Lock = new int[2];

		private static int[] JSSPosition = new int[2];

		private static int[] JSSPosDiff = new int[2];

		private static byte JSSOutRegister;

		private static byte JSSOutRegister_PA;

		/// <summary>
		/// Stop positions from DriveSLP per instance, read by DriveSCA.
		/// </summary>
		private static int[] StopPos = new int[2];

		private static int[] StopDistanz = new int[2];

		private static int[] SMC_OLCEnable = new int[2];

		/// <summary>
		/// Teach-in state 0 to 6 per instance.
		/// </summary>
		private static int[] OLCT_State = new int[2];

		private static int[] OLCT_ZSC_Enable = new int[2];

		private static int[] OLCT_Enable = new int[2];

		private static int[] OLCT_Enable_K1 = new int[2];

		private static int[] OLCT_Timer = new int[2];

		/// <summary>
		/// 1 while a teach-in result is valid; selects the moving target in DriveSLP.
		/// </summary>
		private static int[] OLCT_Valid = new int[2];

		/// <summary>
		/// Position captured in teach-in state 4.
		/// </summary>
		private static int[] OLCT_Ziel_Pos = new int[2];

		private static int[] OLCT_VFRAM_count = new int[2];

		/// <summary>
		/// While 1 the instance does not advance its count in state 0 or 5.
		/// </summary>
		private static int[] OLCT_Lock = new int[2];

		private static byte OLCOutRegister;

		private static byte OLCOutRegister_PA;

		private static byte MSCOutRegister;

		private static byte MSCOutRegister_PA;

		/// <summary>
		/// Bit i replaces the result of DriveSLS instance i when its Mode bit 4096 is set.
		/// </summary>
		private static uint uiSlaState;

		/// <summary>
		/// Per MSC instance, phase 1 to 3 of the start-up link to its ESS instance.
		/// </summary>
		private static int[] MSC_state = new int[8];

		/// <summary>
		/// 1 once the standstill position is latched.
		/// </summary>
		private static int[] FlankeZSC = new int[2];

		private static int[] ZSCPosition = new int[2];

		private static int[] ZSCPosDiff = new int[2];

		private static byte ZSCOutRegister;

		private static byte ZSCOutRegister_PA;

		private static byte ESSOutRegister;

		private static byte ESSOutRegister_PA;

		/// <summary>
		/// Per ESS instance data shared by both modes: published MSC threshold, latency counter and
		/// captured acceleration.
		/// </summary>
		private static Functions.ess_Typ_ii[] ess_basic = new Functions.ess_Typ_ii[4];

		/// <summary>
		/// Profile state per ESS instance and mode.
		/// </summary>
		private static Functions.ess_Typ_kk[,] ess = new Functions.ess_Typ_kk[4, 2];

		/// <summary>
		/// Runtime state of the 24 PLC timers, indexed like Config.PLC_Timer.PLC_Timer.
		/// </summary>
		public static Functions.T_PLCT[] tPlcTimer = new Functions.T_PLCT[24];

		/// <summary>
		/// TM_Status holds states 4 to 9, output is 0 or 1, timer counts calls down.
		/// </summary>
		public struct EMU_Control_Typ
		{
			internal uint TM_Status;

			internal uint output;

			internal uint timer;
		}

		/// <summary>
		/// timer counts calls down; result is 0 or 1, except for MET_F, which uses bits 0 and 1.
		/// </summary>
		public struct MET_Typ
		{
			internal int state;

			internal int timer;

			internal int result;
		}

		/// <summary>
		/// bState is the output 0 or 1, ulValue the count compared with the preset.
		/// </summary>
		public struct T_PLCT
		{
			internal byte bState;

			internal uint ulValue;
		}

		public struct ess_Typ_ii
		{
			internal int ESS_MSC_Schwelle;

			internal int latenzzeit;

			internal int acc_trigger;
		}

		public struct ess_Typ_kk
		{
			internal int latenzzeit;

			internal int acc_akt;

			/// <summary>
			/// Profile accumulator; a tenth of it is subtracted from v_trigger to form
			/// v_grenze_akt.
			/// </summary>
			internal long v_von_acc;

			/// <summary>
			/// Current limit speed of the profile, compared with the axis speed.
			/// </summary>
			internal int v_grenze_akt;

			/// <summary>
			/// Trigger speed captured in state 2; its sign sets the direction of the tests.
			/// </summary>
			internal int v_trigger;

			internal int acc_trigger;

			/// <summary>
			/// S-profile step counter, raised up to AccDiffMax in state 4 and lowered to 1 in state
			/// 6.
			/// </summary>
			internal int acc_diff_ctr;

			internal int acc_akt_grenze;

			internal int ESS_MSC_Schwelle;

			/// <summary>
			/// Value the limit stops at: 0 when enabled by signal 104, otherwise the published MSC
			/// threshold; 32767 after idle.
			/// </summary>
			internal int ESS_Schwelle;

			/// <summary>
			/// State 1 to 9 of the instance and mode.
			/// </summary>
			internal byte TM_ESSStatus;

			internal byte free;

			internal int count;
		}
	}
}
