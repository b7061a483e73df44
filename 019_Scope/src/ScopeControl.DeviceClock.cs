/*
 * Handles one tick of the device clock. Each tick polls the connected device for a single scope
 * record and turns it into plot points, live readouts and output-bit traces. The handler first
 * picks one of three outcomes. It leaves early when there is no connection, when Hold is set, or
 * when the device state is outside Run, RunIntern, Alarm and BusInit. It runs monitor-only when
 * not capturing, so LiveValues and LiveOutputs are refreshed but nothing is plotted. Otherwise it
 * runs a full capture. Elapsed capture time is folded into RecordedMS whenever capture pauses, so
 * TimePoint resumes where the last run ended. Inside a lock on LiveValues, a switch on
 * CurrentSchemaValue reads the matching record, scales it by PFactor and VFactor, relabels
 * channels for Einheit and adds points to MitovScope and Fullscope. Shared code then updates the
 * output traces, the status trigger, the Y extents and the visible X window.
 */
using ConnectionClassLibrary;
using Mitov.PlotLab;
using Mitov.SignalLab;
using AlneZo;
using System;
using System.Windows.Forms;
using static ConnectionClassLibrary.ConnectClass;
using static ConnectionClassLibrary.ConnectionConfig;

namespace Scope
{
	public partial class ScopeControl : UserControl, IDisposable
	{
		/// <summary>
		/// Clock event handler; each call is one sampling tick. It keeps nothing of its own between
		/// calls. State that lasts across ticks lives in fields: TimeSeed, RecordedMS, TimePoint,
		/// PFactor, VFactor, Einheit, CurrentOutputs, FirstCapture, ReferenceTimePoint, MaxYAxis
		/// and the X-window fields. So the order of ticks matters. Several schema cases divide by
		/// PFactor and VFactor, or label by Einheit, without reading them from their own record.
		/// They reuse whatever an earlier tick, possibly of another schema, left there.
		/// </summary>
		private void DeviceClockGen_Clock(object sender, EventArgs e)
		{
			// Start of this tick. After the switch it is subtracted from the current time to give
			// Chronometer, the milliseconds a capturing tick spent from here to the end of the
			// plotting work.
			DateTime startTime = DateTime.Now;
			// Set to true only in the branch where a connection exists and the device is in a
			// running state but Capturing is false. Every schema case still fills LiveValues and
			// outputs. Each wraps its AddXYPoint calls in a !monitorOnly test, so the plots stay
			// unchanged while the live readouts keep moving.
			bool monitorOnly = false;
			// Output bits of the current record. Cases that never assign it leave it 0, which the
			// code after the switch reads as every output off: the TCP, guard, SLSc, SZMc, SOMc,
			// SCUc, SDI_SCP, SEL_SCP, SLP_SCP, SLS_SCP, SCA_SCP and analog cases, among others.
			// Bit i is tested with outputs & (1 << i).
			short outputs = 0;
			// Starts false and is flipped with !dataReceived by the one case that gets a record.
			// At most one case body runs per tick and each flips it once, so a successful read
			// leaves it true. Flipping it twice in one case would turn it back to false.
			bool dataReceived = false;
			// Entered when there is no connection, when capture is off, or when Hold is set. The
			// null check comes first, so the Capturing and Hold tests are not needed to guard
			// ConnectClass here.
			if (ConnectClass == null || !Capturing || Hold)
			{
				// A TimeSeed equal to DateTime(0L) means no capture run is open. On the first
				// paused tick after a run, that run's length is added to RecordedMS and the seed
				// is cleared. Example: seed set 2.5 s ago and RecordedMS 1000 gives RecordedMS
				// 3500, and later ticks skip this block until capture restarts.
				if (TimeSeed != new DateTime(0L))
				{
					RecordedMS += (long)DateTime.Now.Subtract(TimeSeed).TotalMilliseconds;
					TimeSeed = new DateTime(0L);
				}
				// A missing connection or Hold stops the tick here, before any device state is
				// read. Transmit_State goes back to Idle only when it currently reads Scope, so a
				// state set by other code is left as it is.
				if (ConnectClass == null || Hold)
				{
					// The null check must come first. With ConnectClass null the short-circuit
					// keeps this from dereferencing it.
					if (ConnectClass != null && ConnectClass.Transmit_State == DynEnums.ValueOf("Transmit_State.Scope", DeviceId))
					{
						ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					}
					// SetScopeProperties is called on every exit path of this handler: here, in
					// the two other early returns, and at the very end.
					SetScopeProperties();
					// Same pause as on the other early exits and on a tick with no data, before
					// the handler returns.
					ConnectClass.Wait(8);
					return;
				}
				// The four state tests are joined with &&, which binds tighter than ||. So this
				// exits either when the state is none of Run, RunIntern, Alarm and BusInit, or
				// when isEmulatorConnected() is true, whatever the state. Only this not-capturing
				// path checks for the emulator.
				if (ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Run", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.RunIntern", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Alarm", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.BusInit", DeviceId) || ConnectClass.isEmulatorConnected())
				{
					// Leaves the device idle without reading a record. Capturing is already false
					// on this path, so it is not touched.
					SetScopeProperties();
					ConnectClass.Wait(8);
					ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					return;
				}
				// Reaching here means a connection, no Hold, a running state and no emulator while
				// Capturing is false. The device is put into Scope transmit state and the tick
				// continues as monitor-only.
				ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Scope", DeviceId);
				monitorOnly = true;
			}
			else
			{
				// Capturing path. It uses the same four-state test but has no emulator check. A
				// state outside the list ends the capture by clearing Capturing, so the next tick
				// takes the first branch. That branch then folds the open run into RecordedMS,
				// because TimeSeed is still set.
				if (ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Run", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.RunIntern", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Alarm", DeviceId) && ConnectClass.Device_State != DynEnums.ValueOf("Device_State.BusInit", DeviceId))
				{
					SetScopeProperties();
					ConnectClass.Wait(8);
					ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					Capturing = false;
					return;
				}
				ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Scope", DeviceId);
				// First capturing tick of a run. The seed is taken now, and FirstCapture makes the
				// output-change trigger after the switch skip its comparison once. CurrentOutputs
				// may still hold bits from before the pause.
				if (TimeSeed == new DateTime(0L))
				{
					FirstCapture = true;
					TimeSeed = DateTime.Now;
				}
			}
			// Milliseconds of the current run plus all earlier runs. Example: RecordedMS 3500 and
			// a seed 200 ms ago gives TimePoint 3700. On monitor-only ticks TimeSeed is
			// DateTime(0L), so the value is the milliseconds since that zero date. Within this
			// handler every use of TimePoint sits behind a !monitorOnly test.
			TimePoint = (long)DateTime.Now.Subtract(TimeSeed).TotalMilliseconds + RecordedMS;
			// The lock on LiveValues is held for the whole switch. Code that takes the same lock
			// sees all slots written by one record, not a mix of two ticks. The output block after
			// the switch takes a separate lock on LiveOutputs.
			lock (LiveValues)
			{
				// One case per ScopeType, all on the same pattern. Each calls a ConnectClass scope
				// read that fills data by ref and returns success. On success it fills LiveValues
				// in channel order, sets outputs, often renames channels and grid columns, flips
				// dataReceived and plots unless monitorOnly. A failed read, or a ScopeType with no
				// case, leaves dataReceived false.
				switch (CurrentSchemaValue)
				{
				case ScopeType.eEncoderSCP:
				{
					// FillSCPFaktor is called for the same relative axis before the record is
					// read. Once the read succeeds, PFactor and VFactor are overwritten from the
					// record's own FaktorPos and FaktorSpeed anyway.
					FillSCPFaktor(CurrentRelativeAxisSCP);
					Scope_EncoderSCP_Typ data = null;
					// The SCP encoder read is addressed by CurrentRelativeAxisSCP. The cases
					// further down that end in _SCP or _DSMD for safety functions are addressed by
					// CurrentAccessID, and the older encoder, ESS and filter cases by CurrentAxis.
					if (ConnectClass.Scope_ScopeEncoderSCP(ref data, CurrentRelativeAxisSCP))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						// A zero factor is replaced by 1, so the divisions in this case divide by
						// a nonzero value. Example: FaktorPos 0 makes PFactor 1, and the position
						// becomes pos20 + messlen_min.
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						// Only this case replaces a factor of 34464 with 100000, for position and
						// for speed alike. The otherwise identical eEncoderDSMD case keeps 34464
						// as read.
						if (PFactor == 34464L)
						{
							PFactor = 100000L;
						}
						if (VFactor == 34464L)
						{
							VFactor = 100000L;
						}
						// Computed in float, so about seven significant digits survive, and the
						// same float value feeds LiveValues[0] and both plots. Example: pos20
						// 12345, PFactor 100 and messlen_min 10 give 133.45.
						float position = (float)data.pos20 / (float)PFactor + data.messlen_min;
						LiveValues[0] = position;
						LiveValues[1] = (float)data.vel_system / (float)VFactor;
						outputs = (short)data.Outputs;
						// Einheit falls back to 5 when the record reports 0, 15 becomes 6, 51
						// becomes 7, and any other value is used as sent. Einheit - 1 then indexes
						// the Einheit_S, Einheit_V and Einheit_A label arrays, so the value must
						// be a valid 1-based index. The channel-name assignments are not inside
						// the try block.
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						// Channel names are rewritten on every successful tick, not only when
						// Einheit changes, so a unit change in the record shows up on the next
						// tick.
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						// The empty catch swallows any exception from the column-header writes,
						// for example a grid with fewer columns. In that case the plot channel
						// names still update while the grid headers keep their old text.
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						// With a single case running per tick, this flip turns the initial false
						// into true and enables the post-processing after the switch.
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							// Each value goes to MitovScope and to Fullscope at the same
							// TimePoint, and channel i carries LiveValues[i]. Speed is recomputed
							// in double here, while LiveValues[1] used float, so the two can
							// differ in the last digits.
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
						}
					}
					break;
				}
				// This DCS case and the other DCS cases below except the SCP encoder do not read
				// factors or Einheit from their records. They divide by the PFactor and VFactor,
				// and label with the Einheit, left by an earlier tick.
				case ScopeType.dcs_Encoder_data:
				{
					Scope_EncoderDCS_Typ data = null;
					if (ConnectClass.Scope_ScopeEncoderDCS(ref data, CurrentRelativeAxisSCP))
					{
						// Slot order matches channel order: acceleration, position A, position B,
						// then speed. Acceleration and speed are both divided by VFactor.
						LiveValues[0] = (double)data.acc_system / (double)VFactor;
						LiveValues[1] = (double)data.position20A / (double)PFactor;
						LiveValues[2] = (double)data.position20B / (double)PFactor;
						LiveValues[3] = (double)data.vsystemA / (double)VFactor;
						outputs = data.Outputs;
						// The acceleration label comes from Einheit_A, positions from Einheit_S
						// and speed from Einheit_V, all at the shared Einheit - 1 index.
						MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Position B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Position B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.position20A / (double)PFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.position20B / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.position20A / (double)PFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.position20B / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
						}
					}
					break;
				}
				// ESS-1 DCS record. Acceleration, limit speed and current speed are divided by
				// VFactor. The status word is reduced to a single bit for the State channel.
				case ScopeType.dcs_ESS1_data:
				{
					Scope_ESS_1_DCS_Typ data = null;
					if (ConnectClass.Scope_ESS_1_Data_DCS(ref data, CurrentRelativeAxisSCP))
					{
						LiveValues[0] = (double)data.acc_akt / (double)VFactor;
						// Only bit 0 of statusdiagnose counts. Example: statusdiagnose 5 (binary
						// 101) gives 1.0 and 4 (binary 100) gives 0.0, so the State channel plots
						// a 0/1 step.
						if ((1 & data.statusdiagnose) >= 1)
						{
							LiveValues[1] = 1.0;
						}
						else
						{
							LiveValues[1] = 0.0;
						}
						LiveValues[2] = (double)data.v_grenze_akt / (double)VFactor;
						LiveValues[3] = (double)data.vsystem / (double)VFactor;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						// State is a plain flag, so its channel name and column header carry no
						// unit in parentheses.
						MitovScope.Channels[1].Name = FastTranslate.Translate("State", CLanguageID);
						MitovScope.Channels[2].Name = FastTranslate.Translate("Limit Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Act Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("State", CLanguageID);
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Limit Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Act Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_akt / (double)VFactor);
							// The State channel is plotted from LiveValues[1], which already holds
							// the 0.0 or 1.0 computed above.
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.v_grenze_akt / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_akt / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.v_grenze_akt / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
						}
					}
					break;
				}
				// Three speed channels. The difference channel gets no unit suffix in its name or
				// header, and a fourth channel is not written.
				case ScopeType.dcs_Speed_Encoder:
				{
					Scope_Speed_EncoderDCS_Typ data = null;
					if (ConnectClass.Scope_Speed_Encoder_DCS(ref data, CurrentRelativeAxisSCP))
					{
						// All three values divide by the VFactor left by an earlier tick. Example:
						// vsystemA 1500 with VFactor 10 gives 150.
						LiveValues[0] = (double)data.vsystemA / (double)VFactor;
						LiveValues[1] = (double)data.vsystemB / (double)VFactor;
						LiveValues[2] = (double)data.vdiff / (double)VFactor;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID);
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed Difference", CLanguageID);
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemB / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vdiff / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemB / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vdiff / (double)VFactor);
						}
					}
					break;
				}
				// ELC1 and ELC2 in the DCS form share one read, Scope_ELC_1_DCS. Both draw the
				// same four quantities: position, speed, acceleration and stop distance.
				case ScopeType.dcs_ELC1_data:
				case ScopeType.dcs_ELC2_data:
				{
					Scope_ELC_1_DCS_Typ data = null;
					if (ConnectClass.Scope_ELC_1_DCS(ref data, CurrentRelativeAxisSCP))
					{
						LiveValues[0] = (double)data.position20A / (double)PFactor;
						LiveValues[1] = (double)data.vsystemA / (double)VFactor;
						LiveValues[2] = (double)data.acc_system / (double)VFactor;
						// Stop distance is a position-like value, so it divides by PFactor, like
						// position20A, while speed and acceleration divide by VFactor.
						LiveValues[3] = (double)data.stopdistanz / (double)PFactor;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Act. Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Act. Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Stop Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.position20A / (double)PFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.stopdistanz / (double)PFactor);
							// The Fullscope position point is computed in float and then widened,
							// while the MitovScope point next to it uses double. The two plots can
							// differ in the last digits for large positions.
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)((float)data.position20A / (float)PFactor));
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.stopdistanz / (double)PFactor);
						}
					}
					break;
				}
				// The four MSC DCS schemas share one record type and one body. Only the read
				// differs, picked by CurrentSchemaValue, with MSC4 taking the final else.
				case ScopeType.dcs_MSC1_data:
				case ScopeType.dcs_MSC2_data:
				case ScopeType.dcs_MSC3_data:
				case ScopeType.dcs_MSC4_data:
				{
					Scope_MSC_1_DCS_Typ data = null;
					bool received = false;
					if (CurrentSchemaValue == ScopeType.dcs_MSC1_data)
					{
						received = ConnectClass.Scope_MSC_1_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else if (CurrentSchemaValue == ScopeType.dcs_MSC2_data)
					{
						received = ConnectClass.Scope_MSC_2_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else if (CurrentSchemaValue == ScopeType.dcs_MSC3_data)
					{
						received = ConnectClass.Scope_MSC_3_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else
					{
						received = ConnectClass.Scope_MSC_4_DCS(ref data, CurrentRelativeAxisSCP);
					}
					// received stays false when the chosen read fails, and then nothing in this
					// case runs.
					if (received)
					{
						LiveValues[0] = (double)data.Act_Speed / (double)VFactor;
						LiveValues[1] = (double)data.Speed_Schwelle / (double)VFactor;
						// fehlerdistanz is divided by PFactor and then by a further 100 when
						// Einheit is 4, or by 1000 when Einheit is 2. Example: 50000 with PFactor
						// 10 and Einheit 2 gives 5000 and then 5.0. The plot reuses LiveValues[2],
						// so it shows the same scaled number.
						LiveValues[2] = (double)data.fehlerdistanz / (double)PFactor;
						if (Einheit == 4)
						{
							LiveValues[2] /= 100.0;
						}
						if (Einheit == 2)
						{
							LiveValues[2] /= 1000.0;
						}
						// Ergebnis is stored unscaled, and the same raw value is plotted on the
						// State channel.
						LiveValues[3] = data.Ergebnis;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						// The integral channel is named without a unit, although its value is
						// scaled by PFactor and, for Einheit 2 and 4, by the extra divisor above.
						MitovScope.Channels[2].Name = FastTranslate.Translate("Integral Value", CLanguageID);
						MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Integral Value", CLanguageID);
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("State", CLanguageID);
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Act_Speed / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Speed_Schwelle / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Ergebnis);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Act_Speed / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Speed_Schwelle / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Ergebnis);
						}
					}
					break;
				}
				// The four SLA DCS schemas share one record type. The reads are the methods named
				// Scope_SAL_1_DCS to Scope_SAL_4_DCS, picked by CurrentSchemaValue, with SLA4
				// taking the final else.
				case ScopeType.dcs_SLA1_data:
				case ScopeType.dcs_SLA2_data:
				case ScopeType.dcs_SLA3_data:
				case ScopeType.dcs_SLA4_data:
				{
					Scope_SLA_1_DCS_Typ data = null;
					bool received = false;
					if (CurrentSchemaValue == ScopeType.dcs_SLA1_data)
					{
						received = ConnectClass.Scope_SAL_1_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else if (CurrentSchemaValue == ScopeType.dcs_SLA2_data)
					{
						received = ConnectClass.Scope_SAL_2_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else if (CurrentSchemaValue == ScopeType.dcs_SLA3_data)
					{
						received = ConnectClass.Scope_SAL_3_DCS(ref data, CurrentRelativeAxisSCP);
					}
					else
					{
						received = ConnectClass.Scope_SAL_4_DCS(ref data, CurrentRelativeAxisSCP);
					}
					if (received)
					{
						// Actual, forecast, difference and limit speeds all divide by VFactor, and
						// all four channels are labelled with Einheit_V.
						LiveValues[0] = (double)data.SpeedAct / (double)VFactor;
						LiveValues[1] = (double)data.SpeedFc / (double)VFactor;
						LiveValues[2] = (double)data.SpeedDiff / (double)VFactor;
						LiveValues[3] = (double)data.SpeedLimit / (double)VFactor;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Actual Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Forecast Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Speed Difference Limit", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Actual Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Forecast Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed Difference", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Speed Difference Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedAct / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedLimit / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedAct / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedLimit / (double)VFactor);
						}
					}
					break;
				}
				// Same record and read as eEncoderSCP, plus an acceleration slot and channel.
				// Unlike that case, a factor of 34464 is kept as read.
				case ScopeType.eEncoderDSMD:
				{
					FillSCPFaktor(CurrentRelativeAxisSCP);
					Scope_EncoderSCP_Typ data = null;
					if (ConnectClass.Scope_ScopeEncoderSCP(ref data, CurrentRelativeAxisSCP))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						// Same float arithmetic as the SCP encoder: pos20 / PFactor + messlen_min.
						// Example: pos20 -200, PFactor 100 and messlen_min 0 give -2.0.
						float position = (float)data.pos20 / (float)PFactor + data.messlen_min;
						LiveValues[0] = position;
						LiveValues[1] = (float)data.vel_system / (float)VFactor;
						// Acceleration divides by the speed factor, as every acceleration value in
						// this handler does.
						LiveValues[2] = (float)data.acc_system / (float)VFactor;
						outputs = (short)data.Outputs;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
						}
					}
					break;
				}
				// Only VFactor is taken from this record. PFactor is left as it was and is only
				// raised from 0 to 1, so position-based cases that follow on later ticks inherit
				// it.
				case ScopeType.eSpeedEncoderSCP:
				{
					Scope_SpeedEncoderSCP_Typ data = null;
					if (ConnectClass.Scope_SpeedEncoderSCP(ref data, CurrentRelativeAxisSCP))
					{
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						// Speed in float. Example: vel_system 3000 with FaktorSpeed 100 gives
						// 30.0.
						LiveValues[0] = (float)data.vel_system / (float)VFactor;
						outputs = data.Outputs;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						// This case builds the name with "(" and no leading space, unlike the
						// header below it. Only channel 0 and column 1 are relabelled.
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)((float)data.vel_system / (float)VFactor));
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)((float)data.vel_system / (float)VFactor));
						}
					}
					break;
				}
				// The Pass1 record carries both factors. This view uses only VFactor, for the A
				// and B speeds, and PFactor is kept for later ticks.
				case ScopeType.eEncoderSpeedPass1SCP:
				{
					Scope_EncoderPass1_SCP_Typ data = null;
					if (ConnectClass.Scope_EncoderPass1SCP(ref data, CurrentRelativeAxisSCP))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (float)data.SpeedA / (float)VFactor;
						LiveValues[1] = (float)data.SpeedB / (float)VFactor;
						outputs = data.Outputs;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedA / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedB / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedA / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedB / (double)VFactor);
						}
					}
					break;
				}
				// Same Pass1 read as the speed view, reduced to the two positions. Each position
				// is offset by the same messlen_min after dividing by PFactor.
				case ScopeType.eEncoderPositionPass1SCP:
				{
					Scope_EncoderPass1_SCP_Typ data = null;
					if (ConnectClass.Scope_EncoderPass1SCP(ref data, CurrentRelativeAxisSCP))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						// Float arithmetic, as for the SCP encoder. Example: PositionA 5000,
						// PFactor 10 and messlen_min 100 give 600.
						float positionA = (float)data.PositionA / (float)PFactor + data.messlen_min;
						float positionB = (float)data.PositionB / (float)PFactor + data.messlen_min;
						LiveValues[0] = positionA;
						LiveValues[1] = positionB;
						outputs = data.Outputs;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position A", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position B", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position A", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position B", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, positionA);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, positionB);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, positionA);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, positionB);
						}
					}
					break;
				}
				// SDI record addressed by CurrentAccessID rather than an axis. Besides position
				// and speed it carries a threshold, an enable flag and a state, all stored and
				// plotted.
				case ScopeType.eSDI_SCP:
				{
					Scope_SDI_SCP_Typ data = null;
					if (ConnectClass.Scope_SDI_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double threshold = 0.0;
						// The threshold unit depends on mode. Mode 1 scales it as a speed
						// (VFactor, Einheit_V label) and mode 2 as a position (PFactor, Einheit_S
						// label). Any other mode leaves it 0.0 and keeps the previous channel 1
						// name and header.
						if (data.mode == 1)
						{
							threshold = (double)data.threshold / (double)VFactor;
							MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							try
							{
								CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							}
							catch (Exception)
							{
							}
						}
						if (data.mode == 2)
						{
							threshold = (double)data.threshold / (double)PFactor;
							MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							try
							{
								CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							}
							catch (Exception)
							{
							}
						}
						// Five slots: position, threshold, speed, enable and state. This case
						// assigns no outputs, so the output traces read as all off for SDI SCP
						// records.
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = (double)data.vel_system / (double)VFactor;
						LiveValues[3] = data.enable;
						LiveValues[4] = data.state;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// DSMD form of SDI, position view. Its measuring offset arrives in two parts
				// combined as messlen_min1 * 65536 + messlen_min2. Example: 2 and 100 give 131172,
				// which is added after pos20 / PFactor.
				case ScopeType.eSDI_Pos:
				{
					Scope_SDI_DSMD_Typ data = null;
					if (ConnectClass.Scope_SDI_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + ((double)data.messlen_min1 * 65536.0 + data.messlen_min2);
						double threshold = 0.0;
						// In this position view the threshold is always divided by PFactor, with
						// no mode test.
						threshold = (double)data.threshold / (double)PFactor;
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = data.enable;
						LiveValues[3] = data.state;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						// Unlike the SCP form, this record supplies outputs, so the output traces
						// follow the device here. No channel names are set in this case.
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// Speed view of the same SDI DSMD read. Speed and threshold are both divided by
				// VFactor, and enable and state follow in slots 2 and 3.
				case ScopeType.eSDI_Speed:
				{
					Scope_SDI_DSMD_Typ data = null;
					if (ConnectClass.Scope_SDI_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double threshold = 0.0;
						threshold = (double)data.threshold / (double)VFactor;
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = threshold;
						LiveValues[2] = data.enable;
						LiveValues[3] = data.state;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// SLI SCP record. Position, threshold and threshold_ccw all divide by PFactor, and
				// only position gets the messlen_min offset. Example: threshold 2500 with PFactor
				// 100 gives 25.0.
				case ScopeType.eSLI_SCP:
				{
					Scope_SLI_SCP_Typ data = null;
					if (ConnectClass.Scope_SLI_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double threshold = (double)data.threshold / (double)PFactor;
						double thresholdCcw = (double)data.threshold_ccw / (double)PFactor;
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = thresholdCcw;
						LiveValues[3] = data.enable;
						LiveValues[4] = data.state;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						// The channel fed with thresholdCcw is named "Jog Step", and that name is
						// used as it stands.
						MitovScope.Channels[2].Name = FastTranslate.Translate("Jog Step", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Jog Step", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, thresholdCcw);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, thresholdCcw);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// DSMD form of SLI. The measuring offset is combined from two parts as in the SDI
				// DSMD case, and the outputs word comes from the record.
				case ScopeType.eSLI_DSMD:
				{
					Scope_SLI_DSMD_Typ data = null;
					if (ConnectClass.Scope_SLI_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						// Example: pos20 1000, PFactor 10, messlen_min1 0 and messlen_min2 50 give
						// 100 + 50 = 150.
						double position = (double)data.pos20 / (double)PFactor + ((double)data.messlen_min1 * 65536.0 + data.messlen_min2);
						double threshold = (double)data.threshold / (double)PFactor;
						double thresholdCcw = (double)data.threshold_ccw / (double)PFactor;
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = thresholdCcw;
						LiveValues[3] = data.enable;
						LiveValues[4] = data.state;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Jog Step", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Jog Step", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, thresholdCcw);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, thresholdCcw);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// SEL SCP record with six slots: position, brake position, stop distance, speed,
				// acceleration and result. Slot 5 is plotted on channel 5, which this case does
				// not rename.
				case ScopeType.eSEL_SCP:
				{
					Scope_SEL_SCP_Typ data = null;
					if (ConnectClass.Scope_SEL_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						LiveValues[0] = position;
						// Brake position and stop distance divide by PFactor without the
						// messlen_min offset that the position above gets.
						LiveValues[1] = (double)data.pos_break / (double)PFactor;
						LiveValues[2] = (double)data.stop_distance / (double)PFactor;
						LiveValues[3] = (double)data.vel_system / (double)VFactor;
						LiveValues[4] = (double)data.acc_system / (double)VFactor;
						LiveValues[5] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position Brake", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[4].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position Brake", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Stop Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[5].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.pos_break / (double)PFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.stop_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.pos_break / (double)PFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.stop_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of SEL, with the same slots and scaling as the SCP form. It also takes
				// the outputs word from the record.
				case ScopeType.eSEL_DSMD:
				{
					Scope_SEL_DSMD_Typ data = null;
					if (ConnectClass.Scope_SEL_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						LiveValues[0] = position;
						LiveValues[1] = (double)data.pos_break / (double)PFactor;
						LiveValues[2] = (double)data.stop_distance / (double)PFactor;
						LiveValues[3] = (double)data.vel_system / (double)VFactor;
						LiveValues[4] = (double)data.acc_system / (double)VFactor;
						LiveValues[5] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position Brake", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Stop Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[4].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position Brake", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Stop Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[5].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.pos_break / (double)PFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.stop_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.pos_break / (double)PFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.stop_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// SSX SCP record: speed, active speed limit and acceleration scaled by VFactor.
				// The diagnosis state and result follow unscaled, and this form sets no outputs.
				case ScopeType.eSSX_SCP:
				{
					Scope_SSX_SCP_Typ data = null;
					if (ConnectClass.Scope_SSX_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_limit_act / (double)VFactor;
						LiveValues[2] = (double)data.acc_system / (double)VFactor;
						LiveValues[3] = data.state_diagnosis;
						LiveValues[4] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Limit", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of SSX, the same as the SCP form except that the outputs word is taken
				// from the record after dataReceived is flipped.
				case ScopeType.eSSX_DSMD:
				{
					Scope_SSX_DSMD_Typ data = null;
					if (ConnectClass.Scope_SSX_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_limit_act / (double)VFactor;
						LiveValues[2] = (double)data.acc_system / (double)VFactor;
						LiveValues[3] = data.state_diagnosis;
						LiveValues[4] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Limit", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Acceleration", CLanguageID) + " (" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed Limit", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Acceleration", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_A[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						outputs = (short)data.outputs;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// eSAR_DSMD reuses the SSX DSMD read and record. The third slot holds
				// vel_limit_low instead of acceleration, labelled as the low speed limit beside
				// the high limit in slot 1.
				case ScopeType.eSAR_DSMD:
				{
					Scope_SSX_DSMD_Typ data = null;
					if (ConnectClass.Scope_SSX_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_limit_act / (double)VFactor;
						LiveValues[2] = (double)data.vel_limit_low / (double)VFactor;
						LiveValues[3] = data.state_diagnosis;
						LiveValues[4] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Limit High", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Limit Low", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed Limit High", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed Limit Low", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						outputs = (short)data.outputs;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_low / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_act / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_limit_low / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state_diagnosis);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// SLP SCP record. The current position and the configured position both get
				// PFactor scaling and the messlen_min offset, so the two lines share one scale.
				case ScopeType.eSLP_SCP:
				{
					Scope_SLP_SCP_Typ data = null;
					if (ConnectClass.Scope_SLP_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						// Example: pos_conf 40000, PFactor 100 and messlen_min 5 give 405.
						double positionConfig = (double)data.pos_conf / (double)PFactor + data.messlen_min;
						LiveValues[0] = position;
						LiveValues[1] = positionConfig;
						LiveValues[2] = (double)data.vel_system / (double)VFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position Config", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position Config", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, positionConfig);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, positionConfig);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of SLP, with the same two offset positions. The outputs word comes
				// from the record.
				case ScopeType.eSLP_DSMD:
				{
					Scope_SLP_DSMD_Typ data = null;
					if (ConnectClass.Scope_SLP_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double positionConfig = (double)data.pos_conf / (double)PFactor + data.messlen_min;
						LiveValues[0] = position;
						LiveValues[1] = positionConfig;
						LiveValues[2] = (double)data.vel_system / (double)VFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position Config", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position Config", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, positionConfig);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, positionConfig);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// SLS SCP record, a type shared with eSCA_SCP. Speed and threshold divide by
				// VFactor, and fault distance divides by PFactor. Example: fault_distance 750 with
				// PFactor 10 gives 75.
				case ScopeType.eSLS_SCP:
				{
					Scope_SLS_SCA_SCP_Typ data = null;
					if (ConnectClass.Scope_SLS_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_threshold / (double)VFactor;
						LiveValues[2] = (double)data.fault_distance / (double)PFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Fault Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Fault Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of SLS. The distance channel is named "Overspeed Distance Monitoring",
				// and outputs come from the record.
				case ScopeType.eSLS_DSMD:
				{
					Scope_SLS_DSMD_Typ data = null;
					if (ConnectClass.Scope_SLS_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_threshold / (double)VFactor;
						LiveValues[2] = (double)data.fault_distance / (double)PFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Overspeed Distance Monitoring", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Overspeed Distance Monitoring", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// Same record type as eSLS_SCP but read through Scope_SCA_SCP, with identical
				// scaling and labels.
				case ScopeType.eSCA_SCP:
				{
					Scope_SLS_SCA_SCP_Typ data = null;
					if (ConnectClass.Scope_SCA_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_threshold / (double)VFactor;
						LiveValues[2] = (double)data.fault_distance / (double)PFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Fault Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Fault Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of SCA, with the outputs word from the record.
				case ScopeType.eSCA_DSMD:
				{
					Scope_SCA_DSMD_Typ data = null;
					if (ConnectClass.Scope_SCA_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						LiveValues[0] = (double)data.vel_system / (double)VFactor;
						LiveValues[1] = (double)data.vel_threshold / (double)VFactor;
						LiveValues[2] = (double)data.fault_distance / (double)PFactor;
						LiveValues[3] = data.result;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Fault Distance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Fault Distance", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vel_system / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vel_threshold / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.fault_distance / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// Positional SCA view. The position and both thresholds get the same PFactor
				// scaling and messlen_min offset. Einheit is refreshed from this record before any
				// label is built.
				case ScopeType.eSCA_Position:
				{
					Scope_SCAPos_SCP_Typ data = null;
					if (ConnectClass.Scope_SCA_Position_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						// Example: pos20_threshold1 9000, PFactor 100 and messlen_min 10 give 100.
						double threshold1 = (double)data.pos20_threshold1 / (double)PFactor + data.messlen_min;
						double threshold2 = (double)data.pos20_threshold2 / (double)PFactor + data.messlen_min;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = position;
						LiveValues[1] = threshold1;
						LiveValues[2] = threshold2;
						LiveValues[3] = data.result;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold 1", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Threshold 2", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold 1", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Threshold 2", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold1);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, threshold2);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold1);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, threshold2);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// DSMD form of the positional SCA view, the same arithmetic plus outputs from the
				// record.
				case ScopeType.eSCA_Position_DSMD:
				{
					Scope_SCAPos_DSMD_Typ data = null;
					if (ConnectClass.Scope_SCA_Position_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double threshold1 = (double)data.pos20_threshold1 / (double)PFactor + data.messlen_min;
						double threshold2 = (double)data.pos20_threshold2 / (double)PFactor + data.messlen_min;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = position;
						LiveValues[1] = threshold1;
						LiveValues[2] = threshold2;
						LiveValues[3] = data.result;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold 1", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Threshold 2", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold 1", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Threshold 2", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold1);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, threshold2);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold1);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, threshold2);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.result);
						}
					}
					break;
				}
				// SOS SCP record. Mode 1 scales the threshold as a speed and mode 4 as a position.
				// Any other mode leaves it 0.0 and keeps channel 1's earlier name.
				case ScopeType.eSOS_SCP:
				{
					Scope_SOS_SCP_Typ data = null;
					if (ConnectClass.Scope_SOS_SCP(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double speed = (double)data.vel_system / (double)VFactor;
						double threshold = 0.0;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						if (data.mode == 1)
						{
							threshold = (double)data.threshold / (double)VFactor;
							MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							try
							{
								CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
							}
							catch (Exception)
							{
							}
						}
						if (data.mode == 4)
						{
							threshold = (double)data.threshold / (double)PFactor;
							MitovScope.Channels[1].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							try
							{
								CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							}
							catch (Exception)
							{
							}
						}
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						// These two header writes have no try block around them, so the grid must
						// have columns 1 and 3 whenever this case runs.
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						// Five slots: position, threshold, speed, enable and state. No outputs are
						// assigned in this form.
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = speed;
						LiveValues[3] = data.enable;
						LiveValues[4] = data.state;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, speed);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, speed);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// SOS DSMD position view. The threshold is always a position here. Einheit is
				// refreshed but no channel is renamed, and outputs come from the record.
				case ScopeType.eSOS_Pos:
				{
					Scope_SOS_DSMD_Typ data = null;
					if (ConnectClass.Scope_SOS_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double position = (double)data.pos20 / (double)PFactor + data.messlen_min;
						double threshold = 0.0;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						threshold = (double)data.threshold / (double)PFactor;
						LiveValues[0] = position;
						LiveValues[1] = threshold;
						LiveValues[2] = data.enable;
						LiveValues[3] = data.state;
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// SOS DSMD speed view, using the same read as the position view. Speed and
				// threshold divide by VFactor.
				case ScopeType.eSOS_Speed:
				{
					Scope_SOS_DSMD_Typ data = null;
					if (ConnectClass.Scope_SOS_DSMD(ref data, CurrentAccessID))
					{
						PFactor = data.FaktorPos;
						VFactor = data.FaktorSpeed;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						double speed = (double)data.vel_system / (double)VFactor;
						double threshold = 0.0;
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						threshold = (double)data.threshold / (double)VFactor;
						LiveValues[0] = speed;
						LiveValues[1] = threshold;
						LiveValues[2] = data.enable;
						LiveValues[3] = data.state;
						outputs = (short)data.outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, speed);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, speed);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, threshold);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.enable);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// Robot axis read, taking no axis or access argument. It does not change PFactor
				// or VFactor, because it divides by the record's factors directly.
				case ScopeType.eRobotAxis:
				{
					Scope_RobotAxis_Typ data = null;
					if (ConnectClass.Scope_RobotAxis_SCP(ref data))
					{
						// The robot axis divides by the record's own factors, where a factor of 0
						// is taken as 1. Values are rounded to 2 decimals.
						double position = Math.Round((double)((float)data.pos / (float)(data.FaktorPos == 0 ? 1 : data.FaktorPos) + data.messlen_min), 2);
						// Example: vel 1234 with FaktorSpeed 100 gives 12.34.
						double speed = Math.Round((double)((float)data.vel / (float)(data.FaktorSpeed == 0 ? 1 : data.FaktorSpeed)), 2);
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						// This case maps 15 to 2 and 51 to 1, unlike the other cases, which map
						// them to 6 and 7. The default for a reported 0 is still 5.
						if (Einheit == 15)
						{
							Einheit = 2;
						}
						if (Einheit == 51)
						{
							Einheit = 1;
						}
						LiveValues[0] = position;
						LiveValues[1] = speed;
						LiveValues[2] = data.state;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						try
						{
							CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
							// The speed header is built with "(" and no line break, unlike the
							// position header above it.
							CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						}
						catch (Exception)
						{
						}
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, speed);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, position);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, speed);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// TCP position read. Each axis is the raw vector minus 2000000, divided by 10.
				// Example: VectorX 2001234 gives 123.4 and VectorX 1999000 gives -100. No channel
				// names or outputs are set.
				case ScopeType.eTcpPosition:
				{
					Scope_TcpPosition_Typ data = null;
					if (ConnectClass.Scope_TcpPosition_SCP(ref data))
					{
						double positionX = (double)(data.VectorX - 2000000.0) / 10.0;
						double positionY = (double)(data.VectorY - 2000000.0) / 10.0;
						double positionZ = (double)(data.VectorZ - 2000000.0) / 10.0;
						// Path speed is the square root of the value Reversefloat returns for
						// PathSpeedSqr. Example: 4.0 gives 2.0. A negative input gives NaN in the
						// slot and the plot.
						double pathSpeed = Math.Sqrt((double)Reversefloat(data.PathSpeedSqr));
						LiveValues[0] = positionX;
						LiveValues[1] = positionY;
						LiveValues[2] = positionZ;
						LiveValues[3] = pathSpeed;
						LiveValues[4] = data.GuardState;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, positionX);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, positionY);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, positionZ);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, pathSpeed);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.GuardState);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, positionX);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, positionY);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, positionZ);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, pathSpeed);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.GuardState);
						}
					}
					break;
				}
				// TCP orientation. Eight elements of the orientation matrix are turned into three
				// angles in degrees. The angles start at 1.0 radian, so a FrameType other than 15
				// or 51 reports about 57.296 for each.
				case ScopeType.eTcpOrientation:
				{
					Scope_TcpOrientation_Typ data = null;
					if (ConnectClass.Scope_TcpOrientation_SCP(ref data))
					{
						double sinValue = 1.0;
						double cosValue = 1.0;
						double angleA = 1.0;
						double angleB = 1.0;
						double angleC = 1.0;
						double xx = Reversefloat(data.OriVectorXX);
						double xy = Reversefloat(data.OriVectorXY);
						double xz = Reversefloat(data.OriVectorXZ);
						double yx = Reversefloat(data.OriVectorYX);
						double yy = Reversefloat(data.OriVectorYY);
						double zx = Reversefloat(data.OriVectorZX);
						double zy = Reversefloat(data.OriVectorZY);
						double zz = Reversefloat(data.OriVectorZZ);
						// FrameType 15 uses the z column (zx, zy, zz) first. FrameType 51 uses the
						// x row (xx, xy, xz) first. Each has its own near-zero fallback.
						if (data.FrameType == 15)
						{
							// When zx and zy are both within 1.3E-06 of zero, the general formula
							// would be poorly defined. A is then taken from xy and yy, B is 0 or
							// 3.1415926 by the sign of zz, and C is 0.
							if (Math.Abs(zx) < 1.3E-06 && Math.Abs(zy) < 1.3E-06)
							{
								if (zz > 0.0)
								{
									angleA = Math.Atan2(xy, yy);
									angleB = 0.0;
								}
								else
								{
									angleA = -Math.Atan2(xy, yy);
									angleB = 3.1415926;
								}
								angleC = 0.0;
							}
							else
							{
								// General FrameType 15 case. Example: zx 0, zy 1 and zz 0 give A =
								// atan2(1, 0) = pi/2, sin 1 and cos 0, so B = atan2(1, 0) = pi/2.
								// C comes from xx, xy, yx and yy.
								angleA = Math.Atan2(zy, zx);
								sinValue = Math.Sin(angleA);
								cosValue = Math.Cos(angleA);
								angleB = Math.Atan2(cosValue * zx + sinValue * zy, zz);
								angleC = Math.Atan2(-sinValue * xx + cosValue * xy, -sinValue * yx + cosValue * yy);
							}
						}
						else if (data.FrameType == 51)
						{
							// FrameType 51. C is atan2(xy, xx), or 0 when both are near zero. B
							// and A then follow from C. Example: an identity matrix (xx = yy = 1,
							// the rest 0) gives C = 0, B = atan2(0, 1) = 0 and A = atan2(0, 1) =
							// 0.
							if (Math.Abs(xx) < 1.3E-06 && Math.Abs(xy) < 1.3E-06)
							{
								angleC = 0.0;
							}
							else
							{
								angleC = Math.Atan2(xy, xx);
							}
							sinValue = Math.Sin(angleC);
							cosValue = Math.Cos(angleC);
							angleB = Math.Atan2(-xz, cosValue * xx + sinValue * xy);
							angleA = Math.Atan2(sinValue * zx - cosValue * zy, cosValue * yy - sinValue * yx);
						}
						// 57.29578 degrees per radian, rounded to three decimals. Example: pi/2
						// gives 90.0.
						double degreesA = Math.Round(angleA * 57.29578, 3);
						double degreesB = Math.Round(angleB * 57.29578, 3);
						double degreesC = Math.Round(angleC * 57.29578, 3);
						LiveValues[0] = degreesA;
						LiveValues[1] = degreesB;
						LiveValues[2] = degreesC;
						LiveValues[3] = data.GuardState;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, degreesA);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, degreesB);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, degreesC);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.GuardState);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, degreesA);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, degreesB);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, degreesC);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.GuardState);
						}
					}
					break;
				}
				// Guard position read. Each coordinate is the Reversefloat value rounded to two
				// decimals. Path speed is the rounded square root of the squared value, as in the
				// TCP position case.
				case ScopeType.eGuard:
				{
					Scope_Guard_Typ data = null;
					if (ConnectClass.Scope_Guard_SCP(ref data))
					{
						double positionX = Math.Round((double)Reversefloat(data.PosVectorX), 2);
						double positionY = Math.Round((double)Reversefloat(data.PosVectorY), 2);
						double positionZ = Math.Round((double)Reversefloat(data.PosVectorZ), 2);
						double pathSpeed = Math.Round(Math.Sqrt((double)Reversefloat(data.PathSpeedSqr)), 2);
						LiveValues[0] = positionX;
						LiveValues[1] = positionY;
						LiveValues[2] = positionZ;
						LiveValues[3] = pathSpeed;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, positionX);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, positionY);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, positionZ);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, pathSpeed);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, positionX);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, positionY);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, positionZ);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, pathSpeed);
						}
					}
					break;
				}
				// SLSc record: release, violated guard ID and diagnostic code, stored and plotted
				// as raw numbers with no scaling, labels or outputs.
				case ScopeType.eSLSc:
				{
					Scope_SLSc_Typ data = null;
					if (ConnectClass.Scope_SLSc_SCP(ref data))
					{
						LiveValues[0] = data.Release;
						LiveValues[1] = data.ViolatedGuardID;
						LiveValues[2] = data.DiagCode;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedGuardID);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedGuardID);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
						}
					}
					break;
				}
				// SZMc record: the same raw values as SLSc plus the violated basic-zone ID in slot
				// 2, which shifts the diagnostic code to slot 3.
				case ScopeType.eSZMc:
				{
					Scope_SZMc_Typ data = null;
					if (ConnectClass.Scope_SZMc_SCP(ref data))
					{
						LiveValues[0] = data.Release;
						LiveValues[1] = data.ViolatedGuardID;
						LiveValues[2] = data.ViolatedBasicZoneID;
						LiveValues[3] = data.DiagCode;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedGuardID);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedBasicZoneID);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedGuardID);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ViolatedBasicZoneID);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
						}
					}
					break;
				}
				case ScopeType.eSOMc:
				{
					Scope_SOMc_Typ data = null;
					if (ConnectClass.Scope_SOMc_SCP(ref data))
					{
						// Each angle is acos of a cosine value, turned into degrees and rounded to
						// two decimals. Example: 0.5 gives 60.0. A value outside -1 to 1 gives
						// NaN.
						double betaCurrent = Math.Round(Math.Acos((double)Reversefloat(data.CosBetaCur)) * 180.0 / 3.141592653589793, 2);
						double toleranceZ = Math.Round(Math.Acos((double)Reversefloat(data.CosTolAngleZ)) * 180.0 / 3.141592653589793, 2);
						double alphaCurrent = Math.Round(Math.Acos((double)Reversefloat(data.CosAlphaCur)) * 180.0 / 3.141592653589793, 2);
						double toleranceX = Math.Round(Math.Acos((double)Reversefloat(data.CosTolAngleX)) * 180.0 / 3.141592653589793, 2);
						// The slot order differs from the order of computation: release, alpha, Z
						// tolerance, beta, X tolerance, then the diagnostic code in slot 5.
						LiveValues[0] = data.Release;
						LiveValues[1] = alphaCurrent;
						LiveValues[2] = toleranceZ;
						LiveValues[3] = betaCurrent;
						LiveValues[4] = toleranceX;
						LiveValues[5] = data.DiagCode;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, alphaCurrent);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, toleranceZ);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, betaCurrent);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, toleranceX);
							MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, alphaCurrent);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, toleranceZ);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, betaCurrent);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, toleranceX);
							Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
						}
					}
					break;
				}
				// SCUc record: release, active robot tool ID and diagnostic code, all raw.
				case ScopeType.eSCUc:
				{
					Scope_SCUc_Typ data = null;
					if (ConnectClass.Scope_SCUc_SCP(ref data))
					{
						LiveValues[0] = data.Release;
						LiveValues[1] = data.ActRobotToolID;
						LiveValues[2] = data.DiagCode;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ActRobotToolID);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Release);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ActRobotToolID);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.DiagCode);
						}
					}
					break;
				}
				// Encoder read by CurrentAxis. Float division uses the PFactor and VFactor left by
				// earlier ticks, and no labels are changed.
				case ScopeType.eEncoder:
				{
					Scope_Encoder_Typ data = null;
					if (ConnectClass.Scope_ScopeEncoder(ref data, CurrentAxis))
					{
						LiveValues[0] = (float)data.acc_system / (float)VFactor;
						LiveValues[1] = (float)data.position20A / (float)PFactor;
						LiveValues[2] = (float)data.position20B / (float)PFactor;
						LiveValues[3] = (float)data.vsystemA / (float)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)((float)data.acc_system / (float)VFactor));
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)((float)data.position20A / (float)PFactor));
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)((float)data.position20B / (float)PFactor));
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)((float)data.vsystemA / (float)VFactor));
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)((float)data.acc_system / (float)VFactor));
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)((float)data.position20A / (float)PFactor));
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)((float)data.position20B / (float)PFactor));
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)((float)data.vsystemA / (float)VFactor));
						}
					}
					break;
				}
				// Speed-encoder read by CurrentAxis: speeds A and B and their difference, all
				// divided by the inherited VFactor.
				case ScopeType.eSpeedEncoder:
				{
					Scope_SpeedEncoder_Typ data = null;
					if (ConnectClass.Scope_SpeedEncoder(ref data, CurrentAxis))
					{
						LiveValues[0] = (double)data.vsystemA / (double)VFactor;
						LiveValues[1] = (double)data.vsystemB / (double)VFactor;
						LiveValues[2] = (double)data.vdiff / (double)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemB / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vdiff / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemB / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.vdiff / (double)VFactor);
						}
					}
					break;
				}
				// SLA read by CurrentAxis that also passes ExtendedPI. Its four speeds divide by
				// the inherited VFactor.
				case ScopeType.eSLA:
				{
					Scope_SLA_Typ data = null;
					if (ConnectClass.Scope_SLA(ref data, CurrentAxis, ExtendedPI))
					{
						LiveValues[0] = (double)data.SpeedAct / (double)VFactor;
						LiveValues[1] = (double)data.SpeedFc / (double)VFactor;
						LiveValues[2] = (double)data.SpeedDiff / (double)VFactor;
						LiveValues[3] = (double)data.SpeedLimit / (double)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedAct / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedLimit / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.SpeedAct / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedLimit / (double)VFactor);
						}
					}
					break;
				}
				// The four ESS schemas share one body. essTarget is 1 to 4 from the schema and
				// selects both the record and the status bit.
				case ScopeType.eESS1:
				case ScopeType.eESS2:
				case ScopeType.eESS3:
				case ScopeType.eESS4:
				{
					byte essTarget = 0;
					byte essAxis = 0;
					if (CurrentSchemaValue == ScopeType.eESS1)
					{
						essTarget = 1;
					}
					if (CurrentSchemaValue == ScopeType.eESS2)
					{
						essTarget = 2;
					}
					if (CurrentSchemaValue == ScopeType.eESS3)
					{
						essTarget = 3;
					}
					if (CurrentSchemaValue == ScopeType.eESS4)
					{
						essTarget = 4;
					}
					Scope_ESS_Typ data = null;
					// On a Modular device the axis byte is CurrentAxis * 2 + 4 * (CurrentDevice -
					// 1) - (2 - essTarget), clamped at 0. Example: axis 1, device 2 and target 1
					// give 2 + 4 - 1 = 5. Axis 0, device 1 and target 1 give -1, which becomes 0.
					// Other device types pass CurrentAxis unchanged.
					if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
					{
						int axisIndex = CurrentAxis * 2 + 4 * (CurrentDevice - 1) - (2 - essTarget);
						if (axisIndex < 0)
						{
							axisIndex = 0;
						}
						essAxis = (byte)axisIndex;
					}
					else
					{
						essAxis = CurrentAxis;
					}
					if (ConnectClass.Scope_ScopeESS(ref data, essTarget, essAxis))
					{
						// In this case the plot points are added before LiveValues is filled. Both
						// use the same expressions, so the order does not change the values.
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_akt / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.acc_akt / (double)VFactor);
						}
						double state = 0.0;
						// The state is bit essTarget - 1 of statusdiagnose, reduced to 0 or 1 by
						// masking and dividing. Example: statusdiagnose 6 (binary 0110) gives 0
						// for ESS1, 1 for ESS2, 1 for ESS3 and 0 for ESS4.
						switch (CurrentSchemaValue)
						{
						case ScopeType.eESS1:
							state = data.statusdiagnose & 1;
							break;
						case ScopeType.eESS2:
							state = (data.statusdiagnose & 2) / 2;
							break;
						case ScopeType.eESS3:
							state = (data.statusdiagnose & 4) / 4;
							break;
						case ScopeType.eESS4:
							state = (data.statusdiagnose & 8) / 8;
							break;
						}
						if (!monitorOnly)
						{
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, state);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.v_grenze_akt / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, state);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.v_grenze_akt / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
						}
						LiveValues[0] = (double)data.acc_akt / (double)VFactor;
						LiveValues[1] = state;
						LiveValues[2] = (double)data.v_grenze_akt / (double)VFactor;
						LiveValues[3] = (double)data.vsystem / (double)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
					}
					break;
				}
				// ELC read by CurrentAxis for the ELC2 view: position, speed, acceleration and
				// bremspositionA, with the last scaled by PFactor like a position.
				case ScopeType.eELC2:
				{
					Scope_ELC_Typ data = null;
					if (ConnectClass.Scope_ScopeELC(ref data, CurrentAxis))
					{
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.position20A / (double)PFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.bremspositionA / (double)PFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.position20A / (double)PFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.bremspositionA / (double)PFactor);
						}
						LiveValues[0] = (double)data.position20A / (double)PFactor;
						LiveValues[1] = (double)data.vsystemA / (double)VFactor;
						LiveValues[2] = (double)data.acc_system / (double)VFactor;
						LiveValues[3] = (double)data.bremspositionA / (double)PFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
					}
					break;
				}
				// ELC3 adds a reference speed profile computed from the form's text boxes to the
				// measured values. A box that does not parse leaves its value at 0. Double
				// division by 0 then gives infinity or NaN instead of an exception.
				case ScopeType.eELC3:
				{
					Scope_ELC_Typ data = null;
					if (ConnectClass.Scope_ScopeELC(ref data, CurrentAxis))
					{
						double referenceSpeed = 0.0;
						double startSpeed = 0.0;
						double.TryParse(Parameter1.Text, out startSpeed);
						double deceleration = 0.0;
						double.TryParse(Parameter2.Text, out deceleration);
						double jerk = 0.0;
						double.TryParse(Parameter3.Text, out jerk);
						// The third box is turned into a jerk value: deceleration divided by the
						// box value in thousandths. Example: deceleration 2 and box 500 give 2 /
						// 0.5 = 4.
						jerk = deceleration / (jerk / 1000.0);
						double refMax = 0.0;
						double.TryParse(Ref_Max.Text, out refMax);
						double elapsed = 0.0;
						double brakeDistance = 0.0;
						// Braking distance from start speed v, deceleration a and jerk j. Without
						// S-shape it is v² / (2a). With S-shape v·a / (2j) is added. Example: v
						// 10, a 2 and j 4 give 25 without S-shape and 25 + 2.5 = 27.5 with it.
						brakeDistance = ((!SShapeCheck.Checked) ? (Math.Pow(startSpeed, 2.0) / (2.0 * deceleration)) : (startSpeed * startSpeed / (2.0 * deceleration) + startSpeed * deceleration / (2.0 * jerk)));
						double actualPosition = (double)data.position20A / (double)PFactor;
						double stopDistance = (double)data.stopdistanz / (double)PFactor;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, actualPosition);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							// Channel 3 shows the larger of this stop distance and MaxValues[3].
							// Channel 4 shows the smaller of it and MinValues[4], where a
							// MinValues[4] of 0 counts as unset. Example: stop distance 12, max 15
							// and min 0 put 15 on channel 3 and 12 on channel 4.
							if (stopDistance > MaxValues[3])
							{
								MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, stopDistance);
							}
							else
							{
								MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)MaxValues[3]);
							}
							if (stopDistance < MinValues[4] || MinValues[4] == 0.0)
							{
								MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, stopDistance);
							}
							else
							{
								MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)MinValues[4]);
							}
							// Before the braking point, refMax - brakeDistance, the reference is
							// the start speed and ReferenceTimePoint is cleared. Past it, the
							// first tick stores ReferenceTimePoint, and later ticks measure
							// elapsed seconds from it.
							if (SShapeCheck.Checked)
							{
								if (actualPosition < refMax - brakeDistance)
								{
									MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, startSpeed);
									Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, startSpeed);
									LiveValues[5] = startSpeed;
									ReferenceTimePoint = 0L;
								}
								else
								{
									if (ReferenceTimePoint == 0L)
									{
										ReferenceTimePoint = TimePoint;
									}
									// TimePoint is in milliseconds, so dividing by 1000 gives
									// seconds. Example: 750 ms after the braking point gives 0.75.
									elapsed = ((double)TimePoint - (double)ReferenceTimePoint) / 1000.0;
									// Three S-curve phases. Example with v 10, a 2 and j 4, so a/j
									// = 0.5 and v/a = 5. At t = 0.5 the reference is 10 -
									// 0.5·4·0.25 = 9.5. At t = 3 it is 10 - 0.5 - 2·2.5 = 4.5. At
									// t = 5.25 it is 0.5 - 0.5 + 2·0.0625 = 0.125. From t = 5.5 on
									// it is 0, and the joins are continuous.
									if (elapsed <= deceleration / jerk)
									{
										referenceSpeed = startSpeed - 0.5 * jerk * Math.Pow(elapsed, 2.0);
										MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										LiveValues[5] = referenceSpeed;
									}
									else if (elapsed > deceleration / jerk && elapsed <= startSpeed / deceleration)
									{
										elapsed -= deceleration / jerk;
										referenceSpeed = startSpeed - Math.Pow(deceleration, 2.0) / (2.0 * jerk) - deceleration * elapsed;
										MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										LiveValues[5] = referenceSpeed;
									}
									else if (elapsed > startSpeed / deceleration && elapsed < startSpeed / deceleration + deceleration / jerk)
									{
										elapsed -= startSpeed / deceleration;
										referenceSpeed = Math.Pow(deceleration, 2.0) / (2.0 * jerk) - deceleration * elapsed + 0.5 * jerk * Math.Pow(elapsed, 2.0);
										MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
										LiveValues[5] = referenceSpeed;
									}
									else
									{
										MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, 0.0);
										Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, 0.0);
										LiveValues[5] = 0.0;
									}
								}
							}
							else if (actualPosition < refMax - brakeDistance)
							{
								MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, startSpeed);
								Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, startSpeed);
								LiveValues[5] = startSpeed;
								ReferenceTimePoint = 0L;
							}
							else
							{
								// Without S-shape, the speed after the braking point is sqrt(v² -
								// 2a·d), where d is the distance past that point. Example: v 10, a
								// 2, refMax 100 and braking distance 25 put the point at 75, and a
								// position of 91 gives sqrt(100 - 64) = 6. Past the full stop the
								// root is of a negative number, giving NaN.
								referenceSpeed = Math.Sqrt(Math.Pow(startSpeed, 2.0) - 2.0 * deceleration * (actualPosition - (refMax - brakeDistance)));
								MitovScope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
								Fullscope.Channels[5].Data.AddXYPoint((double)TimePoint, referenceSpeed);
								LiveValues[5] = referenceSpeed;
							}
							// Ref_Max and Ref_Min are re-read from their boxes for the two
							// horizontal reference lines on channels 6 and 7, at the current
							// TimePoint.
							double.TryParse(Ref_Max.Text, out refMax);
							MitovScope.Channels[6].Data.AddXYPoint((double)TimePoint, refMax);
							double refMin = 0.0;
							double.TryParse(Ref_Min.Text, out refMin);
							MitovScope.Channels[7].Data.AddXYPoint((double)TimePoint, refMin);
							// In this case Fullscope channels 0 to 4, 6 and 7 are filled after the
							// MitovScope block. Fullscope channel 5 was already written inside the
							// profile branches.
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, actualPosition);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.vsystemA / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.acc_system / (double)VFactor);
							if (stopDistance > MaxValues[3])
							{
								Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, stopDistance);
							}
							else
							{
								Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)MaxValues[3]);
							}
							if (stopDistance < MinValues[4] || MinValues[4] == 0.0)
							{
								Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, stopDistance);
							}
							else
							{
								Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)MinValues[4]);
							}
							refMax = 0.0;
							double.TryParse(Ref_Max.Text, out refMax);
							Fullscope.Channels[6].Data.AddXYPoint((double)TimePoint, refMax);
							refMin = 0.0;
							double.TryParse(Ref_Min.Text, out refMin);
							Fullscope.Channels[7].Data.AddXYPoint((double)TimePoint, refMin);
						}
						// These slots are written even on monitor-only ticks, with the same max
						// and min rules as the plots. LiveValues[5] is written only in the
						// plotting path above, so on monitor-only ticks it keeps its earlier
						// value.
						LiveValues[0] = actualPosition;
						LiveValues[1] = (double)data.vsystemA / (double)VFactor;
						LiveValues[2] = (double)data.acc_system / (double)VFactor;
						if (stopDistance > MaxValues[3])
						{
							LiveValues[3] = stopDistance;
						}
						else
						{
							LiveValues[3] = MaxValues[3];
						}
						if (stopDistance < MinValues[4] || MinValues[4] == 0.0)
						{
							LiveValues[4] = stopDistance;
						}
						else
						{
							LiveValues[4] = MinValues[4];
						}
						double liveRefMax = 0.0;
						double.TryParse(Ref_Max.Text, out liveRefMax);
						LiveValues[6] = liveRefMax;
						double liveRefMin = 0.0;
						double.TryParse(Ref_Min.Text, out liveRefMin);
						LiveValues[7] = liveRefMin;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
					}
					break;
				}
				// MSC filter read by CurrentAxis. The integral is divided by 125, by a further 60
				// when Einheit is 5, and then by VFactor. Example: 15000 with Einheit 5 and
				// VFactor 1 gives 120 and then 2.0.
				case ScopeType.eMsc1Filter:
				{
					Scope_Filter_Typ data = null;
					if (ConnectClass.Scope_ScopeMSCFilter(ref data, CurrentAxis))
					{
						double integral = data.integral / 125.0;
						if (Einheit == 5)
						{
							integral /= 60.0;
						}
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.v_limit / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, integral / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.status);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.v_limit / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, integral / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.status);
						}
						LiveValues[0] = (double)data.vsystem / (double)VFactor;
						LiveValues[1] = (double)data.v_limit / (double)VFactor;
						LiveValues[2] = integral / (double)VFactor;
						LiveValues[3] = data.status;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
					}
					break;
				}
				// PSC filter read, with the same record type and arithmetic as the MSC filter.
				case ScopeType.ePsc1Filter:
				{
					Scope_Filter_Typ data = null;
					if (ConnectClass.Scope_ScopePSCFilter(ref data, CurrentAxis))
					{
						double integral = data.integral / 125.0;
						if (Einheit == 5)
						{
							integral /= 60.0;
						}
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.v_limit / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, integral / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.status);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.vsystem / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.v_limit / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, integral / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.status);
						}
						LiveValues[0] = (double)data.vsystem / (double)VFactor;
						LiveValues[1] = (double)data.v_limit / (double)VFactor;
						LiveValues[2] = integral / (double)VFactor;
						LiveValues[3] = data.status;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
					}
					break;
				}
				// The three analog views share one diagnostic read. Each places the system A and
				// system B values side by side. The adder view fills only two slots, and none of
				// them sets outputs.
				case ScopeType.eSensorPass:
				case ScopeType.eAnalogFilter:
				case ScopeType.eAnalogAdder:
				{
					PicEncoderPass1s_Typ data = null;
					if (ConnectClass.Diag_PicEncoderPass1(ref data))
					{
						switch (CurrentSchemaValue)
						{
						case ScopeType.eSensorPass:
							LiveValues[0] = data.PicEncoderPass1SysA.AnalogPass1;
							LiveValues[1] = data.PicEncoderPass1SysB.AnalogPass1;
							LiveValues[2] = data.PicEncoderPass1SysA.AnalogPass2;
							LiveValues[3] = data.PicEncoderPass1SysB.AnalogPass2;
							if (!monitorOnly)
							{
								MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
								MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
								MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
								Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
								Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
								Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
							}
							break;
						case ScopeType.eAnalogFilter:
							LiveValues[0] = data.PicEncoderPass1SysA.AnalogFilter1;
							LiveValues[1] = data.PicEncoderPass1SysB.AnalogFilter1;
							LiveValues[2] = data.PicEncoderPass1SysA.AnalogFilter2;
							LiveValues[3] = data.PicEncoderPass1SysB.AnalogFilter2;
							if (!monitorOnly)
							{
								MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
								MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
								MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
								Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
								Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
								Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
							}
							break;
						case ScopeType.eAnalogAdder:
							LiveValues[0] = data.PicEncoderPass1SysA.AnalogAddierer;
							LiveValues[1] = data.PicEncoderPass1SysB.AnalogAddierer;
							if (!monitorOnly)
							{
								MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
								Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
								Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							}
							break;
						}
						dataReceived = !dataReceived;
					}
					break;
				}
				// The read depends on the connected device type: Compact, or Modular, Modular200
				// or SCP. Any other type leaves data null, so nothing is recorded. These
				// comparisons pass a null second argument to DynEnums.ValueOf, where the rest of
				// the handler passes DeviceId.
				case ScopeType.eEncoderPosition:
				{
					Scope_SpeedEncoder_Typ data = null;
					if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", (string)null) && !ConnectClass.Scope_SpeedEncoder(ref data, CurrentAxis))
					{
						data = null;
					}
					if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", (string)null) || ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", (string)null) || ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", (string)null))
					{
						if (!ConnectClass.Scope_SpeedEncoder(ref data, CurrentAxis))
						{
							data = null;
						}
					}
					// data is set back to null after any failed read, so this test stands for
					// success. The raw positionOrgA and positionOrgB are used with no factor.
					if (data != null)
					{
						LiveValues[0] = data.positionOrgA;
						LiveValues[1] = data.positionOrgB;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
						}
						dataReceived = !dataReceived;
					}
					break;
				}
				case ScopeType.eAnalog:
				{
					Scope_Analog_Typ data = null;
					// Both the return value and a non-null record are checked before the four raw
					// analog values are used.
					if (ConnectClass.Scope_ScopeAnalog(ref data) && data != null)
					{
						LiveValues[0] = data.analogA;
						LiveValues[1] = data.analogB;
						LiveValues[2] = data.analogDiff;
						LiveValues[3] = data.ausgangGefiltert;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, LiveValues[0]);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, LiveValues[1]);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, LiveValues[2]);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, LiveValues[3]);
						}
						dataReceived = !dataReceived;
					}
					break;
				}
				// Encoder-box records send factors as powers of ten. Example: FaktorPos 3 gives
				// PFactor 1000. A negative exponent gives a fraction that the cast to long turns
				// into 0, and that 0 is then forced to 1. For example, -1 gives 0.1, then 0, then
				// 1.
				case ScopeType.eEncoderPass1_EncoderBox:
				{
					Scope_EncoderPass1_EncoderBox_Typ data = null;
					if (ConnectClass.Scope_EncoderPass1_EncoderBox(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						VFactor = (long)Math.Pow(10.0, data.FaktorSpeed);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						// Positions divide by PFactor and speeds by VFactor. Example: PositionA
						// 12345 with PFactor 1000 gives 12.345.
						LiveValues[0] = (double)data.PositionA / (double)PFactor;
						LiveValues[1] = (double)data.PositionB / (double)PFactor;
						LiveValues[2] = (double)data.SpeedA / (double)VFactor;
						LiveValues[3] = (double)data.SpeedB / (double)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.PositionA / (double)PFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.PositionB / (double)PFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedA / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedB / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.PositionA / (double)PFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.PositionB / (double)PFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedA / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.SpeedB / (double)VFactor);
						}
					}
					break;
				}
				// Second encoder-box view, with the same power-of-ten factors and Einheit rules,
				// reduced to one position and one speed.
				case ScopeType.eEncoderPass2_EncoderBox:
				{
					Scope_EncoderPass2_EncoderBox_Typ data = null;
					if (ConnectClass.Scope_EncoderPass2_EncoderBox(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						VFactor = (long)Math.Pow(10.0, data.FaktorSpeed);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = (double)data.Position / (double)PFactor;
						LiveValues[1] = (double)data.Speed / (double)VFactor;
						outputs = data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Position / (double)PFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Speed / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Position / (double)PFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Speed / (double)VFactor);
						}
					}
					break;
				}
				// SLA on the encoder box, with power-of-ten factors. All four values are speeds,
				// divided by VFactor.
				case ScopeType.eSLA_EncoderBox:
				{
					Scope_SLA_EncoderBox_Typ data = null;
					if (ConnectClass.Scope_SLA_EncoderBox(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						VFactor = (long)Math.Pow(10.0, data.FaktorSpeed);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = (double)data.Speed / (double)VFactor;
						LiveValues[1] = (double)data.SpeedFc / (double)VFactor;
						LiveValues[2] = (double)data.SpeedDiff / (double)VFactor;
						LiveValues[3] = (double)data.Threshold / (double)VFactor;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Speed", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Speed Forecast", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Speed Difference", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Threshold", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						// These header writes are not inside a try block, so columns 1 to 4 must
						// exist in the grid when this case runs.
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Speed", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Speed Forecast", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Speed Difference", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Threshold", CLanguageID) + "\n(" + FastTranslate.Translate(ScopeClass.Einheit_V[Einheit - 1], CLanguageID) + ")";
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Speed / (double)VFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Threshold / (double)VFactor);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Speed / (double)VFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.SpeedFc / (double)VFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.SpeedDiff / (double)VFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Threshold / (double)VFactor);
						}
					}
					break;
				}
				// The factors and Einheit are updated from this record, but the four position
				// values are stored and plotted raw. That matches the fixed "(i)" unit in the
				// labels.
				case ScopeType.eEVCPosition:
				{
					Scope_EVCPosition data = null;
					if (ConnectClass.Scope_EVCPosition(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						VFactor = (long)Math.Pow(10.0, data.FaktorSpeed);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = data.ulPosCommand;
						LiveValues[1] = data.ulPosActual;
						LiveValues[2] = data.ulPosMin;
						LiveValues[3] = data.ulPosMax;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Command", CLanguageID) + "(i)";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Actual Position", CLanguageID) + "(i)";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Minimum", CLanguageID) + "(i)";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Maximum", CLanguageID) + "(i)";
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Command", CLanguageID) + "\n(i)";
						CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Actual Position", CLanguageID) + "\n(i)";
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Minimum", CLanguageID) + "\n(i)";
						CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Maximum", CLanguageID) + "\n(i)";
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.ulPosCommand);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ulPosActual);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ulPosMin);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.ulPosMax);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.ulPosCommand);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ulPosActual);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ulPosMin);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.ulPosMax);
						}
					}
					break;
				}
				// Speed counterpart of the EVC view. The four raw values are shown with the fixed
				// "(i/ms)" unit.
				case ScopeType.eEVCSpeed:
				{
					Scope_EVCSpeed data = null;
					if (ConnectClass.Scope_EVCSpeed(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						VFactor = (long)Math.Pow(10.0, data.FaktorSpeed);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						if (VFactor == 0L)
						{
							VFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						LiveValues[0] = data.ulSpeedCommand;
						LiveValues[1] = data.ulSpeedActual;
						LiveValues[2] = data.ulSpeedMin;
						LiveValues[3] = data.ulSpeedMax;
						outputs = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Command", CLanguageID) + "(i/ms)";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Actual Speed", CLanguageID) + "(i/ms)";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Minimum", CLanguageID) + "(i/ms)";
						MitovScope.Channels[3].Name = FastTranslate.Translate("Maximum", CLanguageID) + "(i/ms)";
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Command", CLanguageID) + "\n(i/ms)";
						CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Actual Speed", CLanguageID) + "\n(i/ms)";
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Minimum", CLanguageID) + "\n(i/ms)";
						CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("Maximum", CLanguageID) + "\n(i/ms)";
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedCommand);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedActual);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedMin);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedMax);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedCommand);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedActual);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedMin);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.ulSpeedMax);
						}
					}
					break;
				}
				// The two MPM schemas share one record type and pick the read by
				// CurrentSchemaValue. Only PFactor is taken from the record.
				case ScopeType.eSCU_MPM1:
				case ScopeType.eSCU_MPM2:
				{
					Scope_MPM_Typ data = null;
					bool received = false;
					if (CurrentSchemaValue == ScopeType.eSCU_MPM1)
					{
						received = ConnectClass.Scope_SCU_MPM1(ref data, CurrentAxis);
					}
					else
					{
						received = ConnectClass.Scope_SCU_MPM2(ref data, CurrentAxis);
					}
					if (received)
					{
						PFactor = data.FaktorPos;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						Einheit = 5;
						if (data.Einheit != 0)
						{
							Einheit = data.Einheit;
						}
						if (Einheit == 15)
						{
							Einheit = 6;
						}
						if (Einheit == 51)
						{
							Einheit = 7;
						}
						// Here messlen_min is subtracted before dividing, unlike the SCP cases,
						// which add it after. Example: MasterPostion 15000, messlen_min 5000 and
						// PFactor 100 give 100.0.
						double masterPosition = ((double)data.MasterPostion - (double)data.messlen_min) / (double)PFactor;
						double slavePosition = ((double)data.SlavePostion_calc - (double)data.messlen_min) / (double)PFactor;
						double tolerance = (double)data.Tolerance / (double)PFactor;
						LiveValues[0] = masterPosition;
						LiveValues[1] = slavePosition;
						LiveValues[2] = tolerance;
						LiveValues[3] = data.state;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Master Postion", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[1].Name = FastTranslate.Translate("Slave Postion calc", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[2].Name = FastTranslate.Translate("Tolerance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Master Postion", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Slave Postion calc", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Tolerance", CLanguageID) + "(" + FastTranslate.Translate(ScopeClass.Einheit_S[Einheit - 1], CLanguageID) + ")";
						CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("State", CLanguageID);
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, masterPosition);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, slavePosition);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, tolerance);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, masterPosition);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, slavePosition);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, tolerance);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.state);
						}
					}
					break;
				}
				// SWM read with a power-of-ten position factor. The same Outputs word fills slot
				// 3, the State channel and the output traces.
				case ScopeType.eSWM:
				{
					Scope_SWM_Typ data = null;
					if (ConnectClass.Scope_SWM(ref data))
					{
						PFactor = (long)Math.Pow(10.0, data.FaktorPos);
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						LiveValues[0] = (double)data.Position_X / (double)PFactor;
						LiveValues[1] = (double)data.Position_Y / (double)PFactor;
						LiveValues[2] = (double)data.Position_Z / (double)PFactor;
						LiveValues[3] = data.Outputs;
						MitovScope.Channels[0].Name = FastTranslate.Translate("Position X", CLanguageID);
						MitovScope.Channels[1].Name = FastTranslate.Translate("Position Y", CLanguageID);
						MitovScope.Channels[2].Name = FastTranslate.Translate("Position Z", CLanguageID);
						MitovScope.Channels[3].Name = FastTranslate.Translate("State", CLanguageID);
						CursordataGridView.Columns[1].HeaderText = FastTranslate.Translate("Position X", CLanguageID);
						CursordataGridView.Columns[2].HeaderText = FastTranslate.Translate("Position Y", CLanguageID);
						CursordataGridView.Columns[3].HeaderText = FastTranslate.Translate("Position Z", CLanguageID);
						CursordataGridView.Columns[4].HeaderText = FastTranslate.Translate("State", CLanguageID);
						outputs = (short)data.Outputs;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Position_X / (double)PFactor);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Position_Y / (double)PFactor);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.Position_Z / (double)PFactor);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Outputs);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, (double)data.Position_X / (double)PFactor);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, (double)data.Position_Y / (double)PFactor);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, (double)data.Position_Z / (double)PFactor);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.Outputs);
						}
					}
					break;
				}
				// SBT read by CurrentAxis with ExtendedPI. The position factor is used directly
				// from FactorPos, not as a power of ten.
				case ScopeType.eSBT:
				{
					Scope_SBT_Typ data = null;
					if (ConnectClass.Scope_SBT(ref data, CurrentAxis, ExtendedPI))
					{
						PFactor = data.FactorPos;
						if (PFactor == 0L)
						{
							PFactor = 1L;
						}
						// Torque values are in tenths. For example, 123 gives 12.3. Only the
						// position difference uses the factor, which is forced to 1 when 0.
						LiveValues[0] = data.CurrentTorque / 10.0;
						LiveValues[1] = data.BrakeTorque / 10.0;
						LiveValues[2] = data.TorqueLimit / 10.0;
						LiveValues[3] = (double)data.PositionDifference / (double)PFactor;
						LiveValues[4] = data.State;
						dataReceived = !dataReceived;
						if (!monitorOnly)
						{
							MitovScope.Channels[0].Data.AddXYPoint((double)TimePoint, data.CurrentTorque / 10.0);
							MitovScope.Channels[1].Data.AddXYPoint((double)TimePoint, data.BrakeTorque / 10.0);
							MitovScope.Channels[2].Data.AddXYPoint((double)TimePoint, data.TorqueLimit / 10.0);
							MitovScope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.PositionDifference / (double)PFactor);
							MitovScope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.State);
							Fullscope.Channels[0].Data.AddXYPoint((double)TimePoint, data.CurrentTorque / 10.0);
							Fullscope.Channels[1].Data.AddXYPoint((double)TimePoint, data.BrakeTorque / 10.0);
							Fullscope.Channels[2].Data.AddXYPoint((double)TimePoint, data.TorqueLimit / 10.0);
							Fullscope.Channels[3].Data.AddXYPoint((double)TimePoint, (double)data.PositionDifference / (double)PFactor);
							Fullscope.Channels[4].Data.AddXYPoint((double)TimePoint, (double)data.State);
						}
					}
					break;
				}
				}
			}
			// The shared post-processing runs only when a case received a record. Otherwise the
			// else branch clears LiveOutputs and pauses before the X-window update.
			if (dataReceived)
			{
				if (!monitorOnly)
				{
					// GetMinMax is given TimePoint only on capturing ticks.
					GetMinMax(TimePoint);
				}
				// When the schema has outputs, each bit of outputs sets LiveOutputs[i]. The output
				// trace is drawn at height count - i when set and at 0 when clear, which stacks
				// the traces. Example: with 4 outputs, output 0 draws at 4 and output 3 at 1.
				if (IsScopeHaveOutputs(CurrentSchemaValue))
				{
					lock (LiveOutputs)
					{
						for (int i = 0; i < GetOutputCount(Device_Type); i++)
						{
							if ((outputs & (1 << i)) != 0)
							{
								LiveOutputs[i] = true;
								if (!monitorOnly)
								{
									Outputsscope.Channels[i].Data.AddXYPoint((double)TimePoint, (double)(GetOutputCount(Device_Type) - i));
								}
							}
							else
							{
								LiveOutputs[i] = false;
								if (!monitorOnly)
								{
									Outputsscope.Channels[i].Data.AddXYPoint((double)TimePoint, 0.0);
								}
							}
						}
					}
				}
				else
				{
					// Schemas without outputs report every output as false, whatever value outputs
					// holds.
					for (int j = 0; j < GetOutputCount(Device_Type); j++)
					{
						LiveOutputs[j] = false;
					}
				}
				// After the first record of a run, an XOR with the previous outputs, masked by
				// Statustrigger, finds changed watched bits, and any such change sets
				// MitovScope.Hold. Example: previous 0101, current 0111 and Statustrigger 0010
				// give 0010, so the hold is set. The first record of a run only clears
				// FirstCapture.
				if (!FirstCapture)
				{
					if (((CurrentOutputs ^ outputs) & Statustrigger) != 0)
					{
						MitovScope.Hold = true;
					}
				}
				else
				{
					FirstCapture = !FirstCapture;
				}
				// Updated on every received record, monitor-only ticks included. A change that
				// occurs while only monitoring therefore does not trigger once capture resumes.
				CurrentOutputs = outputs;
				// MaxYAxis and MaxYAxis_Ori grow to the largest absolute value seen and are not
				// reduced here. Example: values 3 and -7 raise a limit of 5 to 7. The last
				// LiveValues slot is not part of this scan.
				for (int k = 0; k < LiveValues.Length - 1; k++)
				{
					if (LiveValues[k] > MaxYAxis)
					{
						MaxYAxis = LiveValues[k];
					}
					if (LiveValues[k] < 0.0 - MaxYAxis)
					{
						MaxYAxis = 0.0 - LiveValues[k];
					}
					if (LiveValues[k] > MaxYAxis_Ori)
					{
						MaxYAxis_Ori = LiveValues[k];
					}
					if (LiveValues[k] < 0.0 - MaxYAxis_Ori)
					{
						MaxYAxis_Ori = 0.0 - LiveValues[k];
					}
				}
			}
			else
			{
				// No record this tick: all outputs read as off, and the handler pauses as on the
				// early exits.
				for (int l = 0; l < GetOutputCount(Device_Type); l++)
				{
					LiveOutputs[l] = false;
				}
				ConnectClass.Wait(8);
			}
			if (!monitorOnly)
			{
				// While XDistance is below MinXDistance and the summed time is nonzero, the window
				// width follows the summed time up to 1000 and then jumps to MinXDistance.
				// Example: TimePoint 400 and RecordedMS 0 give XDistance 400.
				if (TimePoint + RecordedMS != 0L && XDistance < MinXDistance)
				{
					if (TimePoint + RecordedMS < 1000L)
					{
						XDistance = (int)(TimePoint + RecordedMS);
					}
					else
					{
						XDistance = MinXDistance;
					}
				}
				// While MitovScope is not held, the view ends at the newest sample and spans
				// XDistance back. Example: TimePoint 5000 and XDistance 2000 give 3000 to 5000. A
				// hold set by the trigger above freezes this window.
				if (!MitovScope.Hold)
				{
					CurrentXMax = TimePoint;
					CurrentXMin = CurrentXMax - XDistance;
				}
				// Only capturing ticks update Chronometer, with the milliseconds since startTime
				// at this point.
				Chronometer = (long)DateTime.Now.Subtract(startTime).TotalMilliseconds;
			}
			// Every tick that reaches the end does a short Wait(1) and refreshes the scope
			// properties, whether it captured or only monitored.
			ConnectClass.Wait(1);
			SetScopeProperties();
		}
	}
}
