namespace Emulator
{
  using System;

  /// <summary>
  /// Class with all functions of the microprocessor XPU3S.
  /// </summary>
  internal class Functions
  {
    /// <summary>
    /// DEM out register.
    /// </summary>
    private static byte DEMOutRegister;

    /// <summary>
    /// DEM post async out register.
    /// </summary>
    private static byte DEMOutRegister_PA;

    /// <summary>
    /// Alarmcode to be sent to badstate management.
    /// </summary>
    private static uint alarm_code_B_pass2;

    /// <summary>
    /// Axis that initiated the alarm for the badstate management.
    /// </summary>
    private static uint achs_alarm_B_achse;

    /// <summary>
    /// EMU out register.
    /// </summary>
    private static byte EMUOutRegister;

    /// <summary>
    /// EMU post async out register.
    /// </summary>
    private static byte EMUOutRegister_PA;

    /// <summary>
    /// MET result register.
    /// </summary>
    private static byte MET_result_reg;

    /// <summary>
    /// MEZ control structure.
    /// </summary>
    private static ElementState MEZ;

    /// <summary>
    /// MEZ result register.
    /// </summary>
    private static byte MEZ_result_reg;

    /// <summary>
    /// MEA result register.
    /// </summary>
    private static byte MEA_result_reg;

    /// <summary>
    /// Current PSC out register.
    /// </summary>
    private static ushort PSCOutRegister;

    /// <summary>
    /// Current DMC out register.
    /// </summary>
    private static byte DMCOutRegister;

    /// <summary>
    /// Current DMC post async out register.
    /// </summary>
    private static byte DMCOutRegister_PA;

    /// <summary>
    /// Current ELC out registre.
    /// </summary>
    private static byte ELC_OutRegister;

    /// <summary>
    /// Current ELC post async out register.
    /// </summary>
    private static byte ELC_OutRegister_PA;

    /// <summary>
    /// Current JSS out register.
    /// </summary>
    private static byte JSSOutRegister;

    /// <summary>
    /// Current JSS post async out register.
    /// </summary>
    private static byte JSSOutRegister_PA;

    /// <summary>
    /// Overall OLC out register.
    /// </summary>
    private static byte OLCOutRegister;

    /// <summary>
    /// Overall OLC post async out register.
    /// </summary>
    private static byte OLCOutRegister_PA;

    /// <summary>
    /// Stored DMC position.
    /// </summary>
    private static int[] DMCPosition = new int[2];

    /// <summary>
    /// Current position difference.
    /// </summary>
    private static int[] DMC_PosDif = new int[2];

    /// <summary>
    /// Position has been measured.
    /// </summary>
    private static int[] DMC_Lock = new int[2];

    /// <summary>
    /// Activation, deactivation of DMC.
    /// </summary>
    private static int[] SMC_DMCEnable = new int[2];

    /// <summary>
    /// Calculated ELC stop position.
    /// </summary>
    private static int[] ELC_StopPos = new int[2];

    /// <summary>
    /// Switch off distance.
    /// </summary>
    private static int[] ELC_StopDistanz = new int[2];

    /// <summary>
    /// Current MSC out register.
    /// </summary>
    private static byte MSCOutRegister;

    /// <summary>
    /// Current MSC post async out register.
    /// </summary>
    private static byte MSCOutRegister_PA;

    /// <summary>
    /// Activation, deactivation of JSS.
    /// </summary>
    private static int[] SMC_JSSEnable = new int[2];

    /// <summary>
    /// Teach-in result.
    /// </summary>
    private static int[] JSS_Lock = new int[2];

    /// <summary>
    /// Position stored at the teach-in of the JSS.
    /// </summary>
    private static int[] JSSPosition = new int[2];

    /// <summary>
    /// Difference between the current and the stored teach-in position.
    /// </summary>
    private static int[] JSSPosDiff = new int[2];

    /// <summary>
    /// Calculated OLC stop position.
    /// </summary>
    private static int[] StopPos = new int[2];

    /// <summary>
    /// Switch off distance.
    /// </summary>
    private static int[] StopDistanz = new int[2];

    /// <summary>
    /// Activation signal for the ELC/OLC functions. Bit 0: Activation of the OLC_n function (1 = enabled). Bit 1: Activation of the ELC_n function (1 = enabled).
    /// </summary>
    private static int[] SMC_OLCEnable = new int[2];

    /// <summary>
    /// Current teach-in status.
    /// </summary>
    private static int[] OLCT_State = new int[2];

    /// <summary>
    /// Activation signal for the ZSC function
    /// </summary>
    private static int[] OLCT_ZSC_Enable = new int[2];

    /// <summary>
    /// Activation of the teach-in process (0 = not enabled).
    /// </summary>
    private static int[] OLCT_Enable = new int[2];

    /// <summary>
    /// Activation of the teach-in process of the previous run (0 = not enabled).
    /// </summary>
    private static int[] OLCT_Enable_K1 = new int[2];

    /// <summary>
    /// Timeout value (0 = not enabled).
    /// </summary>
    private static int[] OLCT_Timer = new int[2];

    /// <summary>
    /// Result of position detection (0 = error).
    /// </summary>
    private static int[] OLCT_Valid = new int[2];

    /// <summary>
    /// Learnt target position.
    /// </summary>
    private static int[] OLCT_Ziel_Pos = new int[2];

    /// <summary>
    /// Speed stop counter.
    /// </summary>
    private static int[] OLCT_VFRAM_count = new int[2];

    /// <summary>
    /// Lock for teaching one OLC.
    /// </summary>
    private static int[] OLCT_Lock = new int[2];

    /// <summary>
    /// Current states of the MSC.
    /// </summary>
    private static int[] MSC_state = new int[8];

    /// <summary>
    /// SLA state bits.
    /// </summary>
    private static uint uiSlaState;

    /// <summary>
    /// Edge detection ZSC.
    /// </summary>
    private static int[] FlankeZSC = new int[2];

    /// <summary>
    /// Storage position.
    /// </summary>
    private static int[] ZSCPosition = new int[2];

    /// <summary>
    /// Current Difference.
    /// </summary>
    private static int[] ZSCPosDiff = new int[2];

    /// <summary>
    /// Current ZSC out register.
    /// </summary>
    private static byte ZSCOutRegister;

    /// <summary>
    /// Current ZSC post async out register.
    /// </summary>
    private static byte ZSCOutRegister_PA;

    /// <summary>
    /// Current ESS out register.
    /// </summary>
    private static byte ESSOutRegister;

    /// <summary>
    /// Current ESS post async out register.
    /// </summary>
    private static byte ESSOutRegister_PA;

    /// <summary>
    /// Access to the form.
    /// </summary>
    private Emulator.EmulatorForm EmulatorForm;

    private static byte[] SF_DEM_Aktiv = new byte[2];
    private static uint[] Encoder_Diag_S = new uint[2];
    private static uint[] Encoder_Diag_Akt = new uint[2];
    private static byte[] DEM_Out = new byte[2];
    private static byte[] DEM_Muting_Aktiv = new byte[2];
    private static byte[] DEM_Muting_Aktiv_k_1 = new byte[2];
    private static byte[] Alarmstatus = new byte[2];
    private static byte[] Encoder_Diag_S_Pass2 = new byte[2];
    private static byte[] DEM_Pos_align_request = new byte[2];
    private static EMU_Control_Typ[] emu = new EMU_Control_Typ[2]; /* EMU-Kanäle */
    private static uint[] EMU_ok = new uint[2];   /* EMU-Kanäle */
    private static ElementState[] MET = new ElementState[8];     /* MET-Kanäle */
    private static ElementState[] MEA = new ElementState[2];     /* MEA-Kanäle */
    private static int[] overspeed_distance_akku = new int[24]; /* Übergeschwindigkeitsweg */

    /// <summary>
    /// Structure for the EMU controlling.
    /// </summary>
    public struct EMU_Control_Typ
    {
      internal uint TM_Status;
      internal uint output;
      internal uint timer;
    }

    /// <summary>
    /// Structure for the MET controlling.
    /// </summary>
    public struct ElementState
    {
      internal int state;

      /// <summary>
      /// Timer for the debouncing. 
      /// </summary>
      internal int timer;
      internal int result;
    }

    /// <summary>
    /// Structure for basic informations of the ESS.
    /// </summary>
    public struct EssBasicState
    {
      internal int ESS_MSC_Schwelle;
      internal int latenzzeit;
      internal int acc_trigger;
    }

    /// <summary>
    /// Structure for the working ESS-informations for each MSC.
    /// </summary>
    public struct EssChannelState
    {
      internal int latenzzeit;

      /// <summary>
      /// Aktuelle Beschleunigung.
      /// </summary>
      internal int acc_akt;

      /// <summary>
      /// Aufsummierte Beschleunigung.
      /// </summary>
      internal long v_von_acc;

      /// <summary>
      /// Aktuelle Grenzgeschwindigkeit.
      /// </summary>
      internal int v_grenze_akt;

      /// <summary>
      /// Geschwindigkeit beim Auslösen.
      /// </summary>
      internal int v_trigger;
      internal int acc_trigger;

      /// <summary>
      /// Counter für Änderungen der Beschleunigung.
      /// </summary>
      internal int acc_diff_ctr;
      internal int acc_akt_grenze;
      internal int ESS_MSC_Schwelle;

      /// <summary>
      /// Geschwindigkeitsschwelle des ESS.
      /// </summary>
      internal int ESS_Schwelle;

      /// <summary>
      /// TM_ESS-Status.
      /// </summary>
      internal byte TM_ESSStatus;

      /// <summary>
      /// Für den Datenalignment freigehalten.
      /// </summary>
      internal byte free;
      internal int count;
    }

    /// <summary>
    /// Array of the basic ESS informations.
    /// </summary>
    private static EssBasicState[] ess_basic = new EssBasicState[4];

    /// <summary>
    /// Array of the working ESS informations.
    /// </summary>
    private static EssChannelState[,] ess = new EssChannelState[4, 2];

    /// <summary>
    /// Activate the discrepancy supervision.
    /// </summary>
    public void A_DriveDEM_Init()
    {
      // Both axis bits start at 1, which means released. A bit cleared to 0 reports a trip for
      // that axis.
      DEMOutRegister = 0x3;
      // The _PA copy is the latched result. It is only ever ANDed during the cycle, so a cleared
      // bit stays cleared until A_DriveDEM_Reset sets it back to 0x3.
      DEMOutRegister_PA = 0x3;
      for (uint axis_no = 0; axis_no < 2; axis_no++)
      {
        SF_DEM_Aktiv[axis_no] = 0;
        Encoder_Diag_S[axis_no] = 0;
        Encoder_Diag_S_Pass2[axis_no] = 0;
        Encoder_Diag_Akt[axis_no] = 0;
        DEM_Out[axis_no] = 0;
        DEM_Muting_Aktiv[axis_no] = 0;
        DEM_Muting_Aktiv_k_1[axis_no] = 0;
        Alarmstatus[axis_no] = 0;
        DEM_Pos_align_request[axis_no] = 0;
      }
      // Clearing the pass-2 alarm code also makes the complement path in Process_Encoder_Diag_Akt
      // write 0 until a code is stored here.
      alarm_code_B_pass2 = 0;
      achs_alarm_B_achse = 0;
    }

    /// <summary>
    /// Quasi-Static-Output (QSO) for DEM-Functions.
    /// </summary>
    public void A_DriveDEM()
    {
      // Runs once per cycle. It rebuilds the live DEM register from 0x3 and can only clear bits in
      // the latched _PA copy. The one exception is an axis with no encoder diagnosis and no
      // muting, whose _PA bit is set again at the end.
      uint bitmask;
      uint alarm_code;
      uint delta_speed_max;
      int akt_speed_abs;
      uint axis_nr;
      uint axis_modes;
      uint Demmodi;

      /* Abschaltweg-Monitoring löschen (aktiv sichere Parameter) */
      DEMOutRegister = 0x3;

      for (uint axis_no = 0; axis_no < 2; axis_no++)
      {
        // Keep last cycle's muting state before it changes. A_Encoder_Diagnose_Status and
        // Process_Muting_B use it to see the falling edge.
        DEM_Muting_Aktiv_k_1[axis_no] = DEM_Muting_Aktiv[axis_no];
        axis_nr = this.EmulatorForm.SMX.Config.DEM[axis_no].Axis;
        // Bit 0 of the axis mode must be 0 for DEM to run on that axis.
        axis_modes = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].Modes & 0x1);
        Demmodi = (uint)(this.EmulatorForm.SMX.Config.DEM[axis_no].General_flags & 0x1);
        // Gives 1 for axis 0 and 2 for axis 1. This is the axis bit in the enable signal and in
        // both DEM registers.
        bitmask = (uint)Math.Pow(2, axis_no);
        byte enableFlag = this.EmulatorForm.CoreCycle.getSignalValue(179, true);
        // DEM is only allowed while no other safety function assigned to this axis is active. See
        // Get_SF_Status.
        SF_DEM_Aktiv[axis_no] = (byte)Get_SF_Status(axis_no);
        // All four conditions must hold. If any one fails, muting is forced off in the else
        // branch.
        if (((enableFlag & bitmask) != 0) && (SF_DEM_Aktiv[axis_no] == 0) && (axis_modes == 0) && (Demmodi != 0))
        { /* DEM Funktion aktiv? (nächste Stoppkategorie aktiv?) */
          /* DEM aktiv */
          akt_speed_abs = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis_nr + 1)));
          delta_speed_max = (uint)this.EmulatorForm.SMX.Config.DEM[axis_no].Muting_speed;
          /* TM_DEM_Aktiv = EIN */
          if (DEM_Muting_Aktiv[axis_no] == 0)
          { /* DEM_Muting_Aktiv ist ausgeschaltet */
            // Switching on needs speed above Muting_speed plus the hysteresis, but switching off
            // only needs speed below Muting_speed. With speed 100 and hysteresis 10, muting turns
            // on above 110 and off below 100, so it does not chatter between the two.
            if (akt_speed_abs > (delta_speed_max + (uint)this.EmulatorForm.SMX.Config.DEM[axis_no].Muting_hysterese))
            { /* Ist die akt. Geschwindigkeit größer als Muting_sp + Muting_hyst dann schalte Muting ein */
              DEM_Muting_Aktiv[axis_no] = 1;
            }
          }
          else
          { /* DEM_Muting_Aktiv ist eingeschaltet */
            if (akt_speed_abs >= delta_speed_max)
            { /* Ist die aktuelle Geschwindigkeit größer als Muting_Sp dann halte Muting im eingeschaltenen Zustand */
              DEM_Muting_Aktiv[axis_no] = 1;
            }
            else if (akt_speed_abs < delta_speed_max)
            { /* Wird die aktuelle Geschwindigkeit kleiner als Muting-Sp dann schalte Muting aus */
              // Leaving muting asks for a position alignment.
              DEM_Pos_align_request[axis_no] = 1; /* Anforderung Positionsangleich */
              DEM_Muting_Aktiv[axis_no] = 0;
            }
          }
          /* Sofern ein Diagnosefehler vorhanden ist und das Muting (Entkopplung) an ist wird die Abschaltung
          * freigeschaltet
          */         
          alarm_code = Encoder_Diag_S_Pass2[axis_no];
          if ((alarm_code !=  0) && (DEM_Muting_Aktiv[axis_no] == 1))
          {
            // XOR with 3 gives the other axis bit. For axis 0, 1 ^ 3 = 2, so only this axis bit is
            // cleared and the other axis keeps its state.
            DEMOutRegister &= (byte)(bitmask ^ 3);
            // ANDing copies the new 0 into the latched register. Nothing else in this method sets
            // a latched bit back except the release at the end.
            DEMOutRegister_PA &= DEMOutRegister;
          }
        }
        else
        {
          DEM_Muting_Aktiv[axis_no] = 0;
        }
        // With no latched diagnosis and no muting, the axis bit in the latched register is set
        // again every cycle. A trip therefore only holds while a diagnosis or muting remains.
        if (Encoder_Diag_S_Pass2[axis_no] == 0 && DEM_Muting_Aktiv[axis_no] == 0)
        { /* Wird die Abschaltung nicht durch die Entkopplung freigeschaltet, so ist sofort eine Abschaltung bei Encoderfehler erforderlich */
          /* Freigabe für Abschaltung ist gegeben */
          DEMOutRegister_PA |= (byte)(bitmask);
        }
      }
    }

    /// <summary>
    /// Function should prove that no SF failure has occoured (Safety functions).
    /// </summary>
    /// <param name="axis_no">axis number</param>
    /// <returns></returns>
    public uint Get_SF_Status(uint axis_no)
    {
      // Returns 1 as soon as any ZSC, MSC, OLC/ELC, DMC, PSC or ESS instance assigned to this axis
      // is active. Each loop stops early once a hit is found.
      uint SF_SDI_Status = 0;
      uint i;
      uint SF_status;
      /* Abfrage des Sicherheitsstatus ZSC - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(105, true);
      for (i = 0; (i < 2) && (SF_SDI_Status == 0); i++)
      {
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Axis == axis_no) { /* Ist die relevante Achse vorhanden */
          /* Testen des Status ZSC - erweiternd _n dazuschreiben (_1 und _2) */
          uint bitmask = (uint)Math.Pow(2, i);
          if ((SF_status & (bitmask)) != 0)
          { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
            SF_SDI_Status = 1;
          }
        }
      }
      /* Abfrage des Sicherheitsstatus MSC - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(108, true);
      for (i = 0; (i < 8) && (SF_SDI_Status == 0); i++)
      {
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[i].Axis == axis_no)
        {
          uint bitmask = (uint)Math.Pow(2, i);
          if ((SF_status & (bitmask)) != 0)
          { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
            SF_SDI_Status = 1;
          }
        }
      }
      /* Abfrage des Sicherheitsstatus OLC-ELC - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(99, true);
      // OLC/ELC and DMC status carry two bits per axis. Axis 1 is shifted down by 2, and the mask
      // keeps just that pair.
      SF_status >>= (int)axis_no * 2;
      SF_status &= 0x3;
      if (SF_status != 0)
      { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
        SF_SDI_Status = 1;
      }
      /* Abfrage des Sicherheitsstatus DMC - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(109, true);
      SF_status >>= (int)axis_no * 2;
      SF_status &= 0x3;
      if (SF_status != 0)
      { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
        SF_SDI_Status = 1;
      }
      /* Abfrage des Sicherheitsstatus PSC - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(103, true) * 256u +
          this.EmulatorForm.CoreCycle.getSignalValue(102, true);
      for (i = 0; (i < 16) && (SF_SDI_Status == 0); i++)
      {
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[i].Axis == axis_no)
        { /* Ist die relevante Achse vorhanden */
          /* Testen des Status PSC */
          uint bitmask = (uint)Math.Pow(2, i);
          if ((SF_status & (bitmask)) != 0)
          { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
            SF_SDI_Status = 1;
          }
        }
      }
      /* Abfrage des Sicherheitsstatus ESS - für Achsen und Instanzen */
      SF_status = this.EmulatorForm.CoreCycle.getSignalValue(104, true);
      for (i = 0; i < 4 && (SF_SDI_Status == 0); i++)
      {
        uint bitmask = (uint)Math.Pow(2, i);
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[i].Axis == axis_no)
        {
          if ((SF_status & bitmask) != 0)
          { /* Statusbit gesetzt, somit SF-Status aktiv ist gegeben */
            SF_SDI_Status = 1;
          }
        }
      }
      return SF_SDI_Status;
    }

    /// <summary>
    /// Returns the actual DEM out.
    /// </summary>
    /// <returns>Returns the actual DEM out.</returns>
    public byte A_Get_DEM_result()
    {
      return DEMOutRegister_PA;
    }

    /// <summary>
    /// Resets the DEMOutRegister.
    /// </summary>
    public void A_DriveDEM_Reset()
    {
      // Only the latched register is released. The live register and the muting state are rebuilt
      // on the next A_DriveDEM call.
      DEMOutRegister_PA = 0x3;
    }

    /// <summary>
    /// Analyzes the encoder diagnosis status of all axes.
    /// </summary>
    public void A_Encoder_Diagnose_Status()
    {
      // While muting, a nonzero live diagnosis is latched into Encoder_Diag_S. The latch is
      // cleared only on the cycle muting falls and no other safety function is active.
      for (uint axis_no = 0; axis_no < 2; axis_no++)
      {
        if (DEM_Muting_Aktiv[axis_no] != 0 && Encoder_Diag_Akt[axis_no] != 0)
        {
          Encoder_Diag_S[axis_no] = Encoder_Diag_Akt[axis_no];
        }
        else if (DEM_Muting_Aktiv[axis_no] == 0 && DEM_Muting_Aktiv_k_1[axis_no] == 1 && SF_DEM_Aktiv[axis_no] == 0)
        {
          Encoder_Diag_S[axis_no] = 0;
        }
      }
    }

    /// <summary>
    /// Evaulates the alarm state.
    /// </summary>
    public void A_Alarmstatus_DEM()
    {
      for (uint axis_no = 0; axis_no < 2; axis_no++)
      {
        // Sets the alarm status only. Nothing in this class clears it again.
        if (DEM_Muting_Aktiv[axis_no] != 0 && SF_DEM_Aktiv[axis_no] == 0)
        { /* Ist Muting = 1 so Überprüfung Alarmcode vorhanden */
          int code_alarm_cross = 0; /* Überprüfung für S und B Kode */
          uint alarm_code = alarm_code_B_pass2;
          if (code_alarm_cross == Encoder_Diag_S[axis_no] || alarm_code == Encoder_Diag_S[axis_no])
          {
            Alarmstatus[axis_no] = 1;
          }
        }
      }
    }

    /// <summary>
    /// Evaluates output state for every axis.
    /// </summary>
    public void A_DEM_Out_Status()
    {
      for (uint axis_no = 0; axis_no < 2; axis_no++)
      {
        // While muting, the live diagnosis decides the output. Outside muting, the latched one
        // decides. 0 means DEM engages and 1 means no intervention.
        if (DEM_Muting_Aktiv[axis_no] == 1)
        { /* Muting ist aktiv */
          if (Encoder_Diag_Akt[axis_no] > 0)
          { /* Encoder-Diag S ist größer 0, somit DEM einschalten (Ausbremsen wirkt) */
            DEM_Out[axis_no] = 0;
          }
          else
          {
            DEM_Out[axis_no] = 1;
          }
        }
        else
        { /* Muting ist nicht akiv */
          if (Encoder_Diag_S[axis_no] > 0)
          {
            DEM_Out[axis_no] = 0;
          }
          else { DEM_Out[axis_no] = 1; }
        }
      }
    }

    /// <summary>
    /// Write the actual encoder diag to the array.
    /// </summary>
    /// <param name="value">actual encoder diag.</param>
    /// <param name="axis_no">axis number.</param>
    public void Set_DEM_Encoder_Diag_Akt(uint value, uint axis_no)
    {
      Encoder_Diag_Akt[axis_no] = value;
    }

    /// <summary>
    /// Function should provide the muting status for an axis (overspeed detection for encodercontrolled powerdown paths).
    /// </summary>
    /// <param name="axis_no">The axis number for which the muting status is requested.</param>
    public uint Get_DEM_Muting_Status(uint axis_no)
    {
      return DEM_Muting_Aktiv[axis_no];
    }

    /// <summary>
    /// Function should retrieve the information, whether cross alarm processing is considered.
    /// </summary>
    /// <param name="axis_no">The axis number for which the muting status is requested.</param>
    /// <returns>Shows if the muting is on.</returns>
    public uint Process_Muting(uint axis_no)
    {
      uint Muting = 0;
      if (DEM_Muting_Aktiv[axis_no] == 1 && Encoder_Diag_Akt[axis_no] != 0)
      {
        Muting = 1;
      }
      return Muting;
    }

    /// <summary>
    /// Get the alarm status.
    /// </summary>
    /// <param name="axis_no">axis number.</param>
    /// <returns>alarm status.</returns>
    public uint Get_Alarm_Status(uint axis_no)
    {
      return Alarmstatus[axis_no];
    }

    /// <summary>
    /// Pending states for calling of PROC-BG20MS
    /// </summary>
    /// <param name="axis_no">axis number.</param>
    /// <returns>Status if the muting is on.</returns>
    public uint Process_Muting_B(uint axis_no)
    {
      uint Muting = 0;
      // Also reports muting for one cycle after it ends, because last cycle's state is included.
      if (DEM_Muting_Aktiv[axis_no] == 1 || DEM_Muting_Aktiv_k_1[axis_no] == 1)
      { 
        Muting = 1;
      }
      return Muting;
    }

    /// <summary>
    /// Function should return the actual diagnosis.
    /// </summary>
    /// <param name="axis_no">axis number.</param>
    /// <returns></returns>
    public uint Get_Encoder_Diag_Akt(uint axis_no)
    {
      uint Encoder_Diag_Alarm = 0;
      uint SSIe_Alarm = 0;
      uint SSIe2_Alarm = 0;
      /* Diagnose vorhanden */
      if (axis_no == 0 && SSIe2_Alarm != 0 && SSIe_Alarm != 0)
      {
        /* Encoder-Diag-Alarm ist vorhanden: auf Code überprüfen */
        for (uint n = 0; n < 34 && Encoder_Diag_Alarm == 0; n++)
        {
          if (SSIe_Alarm == 0x0CDD)
          {
            Encoder_Diag_Alarm = 1;
          }
        }
      }
      else if (axis_no == 2 && SSIe2_Alarm != 0 && SSIe_Alarm != 0)
      {
        for (uint n = 0; n < 34 && Encoder_Diag_Alarm == 0; n++)
        {
          if (SSIe_Alarm == 0x0CDD)
          {
            Encoder_Diag_Alarm = 1;
          }
        }
      }
      return Encoder_Diag_Alarm;
    }

    /// <summary>
    /// Function to evaluate the actual complement diag of the encoder diagnosis.
    /// </summary>
    /// <param name="axis_no"></param>
    public uint Get_Encoder_Diag_Akt_Compl(uint axis_no)
    {
      uint Encoder_Diag_Alarm_Compl = 0;
      uint SSIe_Alarm = 0;
      if (axis_no == 0 && SSIe_Alarm != 0)
      {
        Encoder_Diag_Alarm_Compl = 1;
      }
      else if (axis_no == 1 && SSIe_Alarm != 0)
      {
        Encoder_Diag_Alarm_Compl = 1;
      }
      return Encoder_Diag_Alarm_Compl;
    }

    /// <summary>
    /// Function should evaluate weather a encoder fault has occoured.
    /// </summary>
    public void Process_Encoder_Diag_Akt()
    {
      uint i;
      uint[] Encoder_Diag_Akt_gs = new uint[2];
      uint[] Encoder_Diag_Akt_cp_gs = new uint[2];

      /* Test Diagnose Element fehlerhaft Achse 1 und Achse 2 */
      for (i = 0; i < 2; i++)
      {
        Encoder_Diag_Akt_gs[i] = Get_Encoder_Diag_Akt(i);
        Encoder_Diag_Akt_cp_gs[i] = Get_Encoder_Diag_Akt_Compl(i);

        uint Alarm_Achse;
        // A fault on the main diagnosis element writes code 0. A fault on the complement element
        // writes the stored pass-2 code instead.
        if (Encoder_Diag_Akt_gs[i] == 1)
        { /* Diag Element fehlerhaft */
          Alarm_Achse = 0;
          Set_DEM_Encoder_Diag_Akt(Alarm_Achse, i);
        }
        else if (Encoder_Diag_Akt_cp_gs[i] == 1)
        { /* Diag Element Komplement fehlerhaft */
          Alarm_Achse = alarm_code_B_pass2;
          Set_DEM_Encoder_Diag_Akt(Alarm_Achse, i);
        }
        else
        { /* Diag Element in Ordnung */
          Set_DEM_Encoder_Diag_Akt(0, i);
        }
      }
    }

    /* Default-State denotes the off-state of every EMU output. */
    /// <summary>
    /// Initiates the EMU.
    /// </summary>
    public void A_EMU_Init()
    {
      // 1 is the released state of the single EMU output bit. Both contactor channels must report
      // OK to keep it.
      EMUOutRegister = 1;
      EMUOutRegister_PA = 1;
      for (uint channel = 0; channel < 2; channel++)
      {
        // State 4 is the starting state. On the first task call it checks the feedback and moves
        // to 5 if the contactor is off, or to 9 on a fault.
        emu[channel].TM_Status = 4; /* EMU Status Aus */
        emu[channel].output = 0;
        emu[channel].timer = 0;
        EMU_ok[channel] = 1;
      }
    }
    
    /// <summary>
    /// Tests if the contactor is switched off.
    /// </summary>
    /// <param name="EMU_ID">The ID of the EMU.</param>
    /// <param name="powerstatus">End switching element to be queried.</param>
    /// <returns>Powerup status.</returns>
    public uint A_TesteRueckmeldung(uint EMU_ID, uint powerstatus)
    {
      // Returns 0 when the feedback contradicts the expected state and 1 otherwise: for powerstatus
      // 0 at least one configured feedback input must be set, for 1 none may be. A result of 0
      // leads to the fault state 9 in A_EMU_Task.
      uint ret = 1;
      uint rein_1,rein_2;
      byte newPAC_2 = this.EmulatorForm.CoreCycle.getSignalValue(16, false);
      byte newPAC_1 = this.EmulatorForm.CoreCycle.getSignalValue(17, false);
      byte newPAC_0 = this.EmulatorForm.CoreCycle.getSignalValue(18, false);
      // Signal 16 is the low byte and 18 the high byte of a 24-bit input image. For example, 0x01,
      // 0x02 and 0x00 give 0x000201.
      rein_2 = (uint)(newPAC_2 + (newPAC_1 << 8) + (newPAC_0 << 16));
      rein_1 = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[EMU_ID].Rueckmeldung;
      // Only the inputs configured as feedback for this EMU channel are kept.
      rein_2 &= rein_1;
      switch (EMU_ID)
      { /* EMU Rückmelde Task */
        case 0: /* Test für EMU_On */
          if (powerstatus == 0)
          { /* testen, ob Abschaltung -> alle Rückmeldung soll 0 sein */
            // With the contactor expected off, a result of 0 comes from all configured feedback
            // inputs being 0.
            if (rein_2 == 0)
            { /* Abschaltung überprüfen */
              ret = 0; /* Abschaltung vorhanden */
            }
          }
          else
          { /* Test ob Einschaltung */
            if (powerstatus == 1)
            { /* testen, ob Einschaltung -> Rückmeldung soll 1 sein */
              if (rein_2 != 0)
              {
                ret = 0;
              }
            }
          }
          break;
        case 1: /* Test für EMU_Fail (Sicherheitsbezogen) */
          if (powerstatus == 0)
          { /* testen, ob Abschaltung -> alle Rückmeldung soll 0 sein */
            if (rein_2 == 0)
            { /* Abschaltung überprüfen */
              ret = 0; /* Abschaltung vorhanden */
            }
          }
          else
          { /* Test ob Einschaltung */
            if (powerstatus == 1)
            { /* testen, ob Einschaltung -> Rückmeldung soll 1 sein */
              if (rein_2 != 0)
              {
                ret = 0;
              }
            }
          }
          break;
      }
      return ret;
    }

    /// <summary>
    /// Teask for updating the EMU outputs
    /// </summary>
    public void A_EMU_Task()
    {
      // The live register starts released every cycle and is only cleared below when a channel is
      // not OK.
      EMUOutRegister = 1;
      uint tm_new_emu;
      {
        uint channel, AktivEMU;
        for (channel = 0; channel < 2; channel++)
        {
          ushort param_activation = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[(byte)channel].Aktivierung;
          AktivEMU = A_GetEMUAktivCommand(channel);
          // Channels with no activation parameter keep their state and EMU_ok value unchanged.
          if (param_activation != 0)
          {
            // The next state is written back once after the switch. Each case only has to set
            // tm_new_emu when it changes state.
            tm_new_emu = emu[channel].TM_Status;
            switch (emu[channel].TM_Status)
            { /* Switch für Temporal Mehtods */
              case 4: /* EMU Status Aus */
                {
                  if (A_TesteRueckmeldung(channel, 0) == 0)
                  {
                    tm_new_emu = 9;
                  }
                  else
                  {
                    tm_new_emu = 5;
                  }
                  break;
                }
              case 5: /* EMU Status Aus wait */
                {
                  emu[channel].output = 0;
                  if (A_TesteRueckmeldung(channel, 0) == 0)
                  { /* Test ob Einschaltung vorhanden */
                    tm_new_emu = 9;
                  }
                  else
                  {
                    EMU_ok[channel] = 1;
                  }
                  /* Test ob Einschaltbefehl vorhanden ist */
                  if (AktivEMU != 0)
                  {
                    // The pull-in time is divided by 8 to give a count of task calls. For example,
                    // 200 gives 25 calls in state 6.
                    emu[channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[channel].Anzugszeit / 8);
                    emu[channel].output = 1;
                    tm_new_emu = 6;
                  }
                  break;
                }
              case 6: /* EMU Status Ein wait */
                // Pull-in wait. When the count reaches 0 the task moves to the on state. Dropping
                // the command earlier goes straight to the release delay.
                emu[channel].timer--;
                if (emu[channel].timer == 0)
                { /* wenn timer_emu = 0, dann warten auf Rückmeldung */
                  tm_new_emu = 7;
                }
                else
                { /* Test ob Einschaltbefehl wegnehmen */
                  if (AktivEMU == 0)
                  {
                    // Dropping the command during pull-in starts the release delay, Abfallzeit / 8
                    // calls, with the output already off.
                    emu[channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[channel].Abfallzeit / 8);
                    emu[channel].output = 0;
                    tm_new_emu = 8;
                  }
                } /* end ifelse */
                break;
              case 7: /* EMU Status Ein */
                if (AktivEMU == 0)
                {
                  emu[channel].timer = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[channel].Abfallzeit / 8);
                  emu[channel].output = 0;
                  tm_new_emu = 8;
                }
                else
                {
                  if (A_TesteRueckmeldung(channel, 1) == 0)
                  { /* Test ob Abschaltung vorhanden */
                    tm_new_emu = 9;
                  }
                  else
                  {
                    EMU_ok[channel] = 1;
                  }
                }
                break;
              case 8: /* EMU Status Aus verzögert */
                emu[channel].timer--;
                if (emu[channel].timer == 0)
                {
                  tm_new_emu = 5;
                }
                break;
              // State 9 is only left through A_DriveEMU_Reset, so EMU_ok stays 0 until then.
              case 9: /* EMU Fehler hat eingeschlagen */
                EMU_ok[channel] = 0;
                break;
            }
            emu[channel].TM_Status = tm_new_emu;
          } /* end if Test ob Aktivierung vorhanden */
        } /* end for Kanäle des EMUs */
      } /* end TM_EMU (Muss Funktion) */

      // Both channels must be OK. A channel with no activation parameter keeps its last EMU_ok,
      // which A_EMU_Init sets to 1.
      if ((EMU_ok[0] != 0) && (EMU_ok[1] != 0))
      { 
        EMUOutRegister_PA = 1; 
      }
      else
      { 
        EMUOutRegister = 0; 
      }
      // The latched output is cleared together with the live one and is only set to 1 again on a
      // cycle where both channels are OK.
      EMUOutRegister_PA &= EMUOutRegister;
    }

    /// <summary>
    /// Accesses sicherheitsbezogene an EMU out and returns the outputs which are mapped to the safety functions.
    /// </summary>
    /// <param name="Kanalnummer">The EMU ID.</param>
    /// <returns>POUT not zero proof.</returns>
    public uint A_GetEMUAktivCommand(uint Kanalnummer)
    {
      // Returns 1 only if the channel has an activation parameter and at least one bit of the
      // combined command word is set.
      uint param_where_to_check, in_value1, in_value2;
      uint set_aktiv = 0;
      param_where_to_check = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.EMU[Kanalnummer].Aktivierung; 
      // The command word is built from 16 bits. The top two bits of signal 112 become bits 14–15,
      // signal 168 fills bits 6–13, and the low six bits of 112 fill bits 0–5. For example, 112 =
      // 0xC1 and 168 = 0x00 give 0xC001.
      in_value1 = (uint)((this.EmulatorForm.CoreCycle.getSignalValue(112, true) & 0xC0) << 8);
      in_value2 = this.EmulatorForm.CoreCycle.getSignalValue(168, true);
      in_value2 <<= 6;
      uint e;
      e = this.EmulatorForm.CoreCycle.getSignalValue(112, true) & 0x3Fu;
      uint ss, m, h;
      ss = in_value1;
      m = in_value2;
      h = e;
      ss |= m;
      ss |= h;
      if ((ss != 0) && (param_where_to_check != 0))
      { /* Ausgang wird angesteuert */
        set_aktiv = 1;
      }
      return set_aktiv;
    }
    
    /// <summary>
    /// Returns the actual EMU out.
    /// </summary>
    /// <returns>Returns the actual EMU out.</returns>
    public byte A_Get_EMU_result()
    {
      return EMUOutRegister_PA;
    }

    /// <summary>
    /// Resets the EMUOutRegister.
    /// </summary>
    public void A_DriveEMU_Reset()
    {
      for (uint i = 0; i < 2; i++)
      { /* EMU-Kanäle */
        if (EMU_ok[i] == 0)
        {
          // Only failed channels go back to the off-wait state. Healthy channels keep their
          // current state and timer.
          emu[i].TM_Status = 5; /* EMU Status Aus wait */
          emu[i].output = 0;
        }
      }
    }

    /// <summary>
    /// Initiates the measuring and plausibilizing.
    /// </summary>
    public void A_IEM_Init()
    {
      uint i;
      for (i = 0; i < 8; i++)
      {
        MET[i].state = 1;
        // Each MET channel gets 375 task calls to reach its on state after the first input goes
        // high, before it drops back through state 4.
        MET[i].timer = 375;
        MET[i].result = 0;
      }
      MET_result_reg = 0;
      MEZ.state = 1;
      // MEZ uses a shorter window of 62 calls.
      MEZ.timer = 62;
      MEZ.result = 0;
      MEZ_result_reg = 0;
      for (i = 0; i < 2; i++)
      {
        MEA[i].state = 1;
        // MEA has no time window. Its timer is never read.
        MEA[i].timer = 0;
        MEA[i].result = 0;
      }
      MEA_result_reg = 0;
    }

    /// <summary>
    /// Begins the input components.
    /// </summary>
    public void A_Eingangselemente()
    {
      A_MET_Element();
      A_MEZ_Element();
      A_MEA_Element();
    }

    /// <summary>
    /// Runs the MET element.
    /// </summary>
    public void A_MET_Element()
    {
      uint i, k;
      uint PAD;
      // The 16-bit input word holds two bits per MET channel. Signal 175 is the high byte and 164
      // the low byte.
      PAD = this.EmulatorForm.CoreCycle.getSignalValue(175, true); /* Access to the defined input register for the MET */
      PAD = (PAD << 8) | this.EmulatorForm.CoreCycle.getSignalValue(164, true); /* Access to the defined input register for the MET */
      MET_result_reg = 0;
      k = 1;
      // Each pass reads the lowest two bits, then shifts PAD by 2. Channel i therefore sees bits
      // 2i and 2i+1, and its result goes to bit i of the result register.
      for (i = 0; i < 8; i++)
      {
        switch (MET[i].state)
        {
          case 1: /* und MET wird ausgeschaltet */
            MET[i].timer = 375;
            MET[i].result = 0;
            if (i == 0)
            {
              MET[i].result = 0;
            }
            // Bit 0 of the pair starts the window.
            if ((PAD & 0x1) != 0)
            {
              MET[i].state = 2;
            }
            break;
          case 2: /* und MET wird vorgeschaltet */
            MET[i].result = 0;
            // The timer count and the input checks both run on the same call. If bit 1 goes high
            // on the call where the timer reaches 0, the channel still goes to the on state.
            MET[i].timer -= 1;
            if (MET[i].timer == 0)
            {
              MET[i].state = 4;
            }
            // Both bits low cancels the window and restarts from the off state.
            if ((PAD & 0x3) == 0)
            {
              MET[i].state = 1;
            }
            else
            {
              if ((PAD & 0x2) != 0)
              {
                MET[i].state = 3;
              }
            }
            break;
          case 3: /* Status von MET ist auf ein */
            // While on, the timer is held at full length. Losing bit 1 goes back to the window
            // state with a fresh 375 calls.
            MET[i].timer = 375;
            if ((PAD & 0x2) == 0)
            {
              MET[i].state = 2;
            }
            MET[i].result = 1;
            break;
          case 4: /* wenn MET ausgeschaltet wird, dann Reset MET-state */
            MET[i].result = 0;
            MET[i].state = 1;
            break;
          default:
            break;
        }
        if (MET[i].result == 1)
        { 
          MET_result_reg |= (byte)k; 
        }
        k <<= 1;
        PAD >>= 2;
      }
    }

    /// <summary>
    /// Accesses the MET result register and returns a 1 if PAD of one value is unequal to 0xFFFF.
    /// </summary>
    /// <returns></returns>
    public byte A_Get_MET_Ergebnis()
    {
      if (MET_result_reg == 1)
      { 
        MET_result_reg = 1; 
      }
      return MET_result_reg;
    }

    /// <summary>
    /// The MEZ element is run here.
    /// </summary>
    public void A_MEZ_Element()
    {
      uint PAD;
      // Bit 1 arms MEZ, bit 0 starts the timed window, and bit 2 within the window switches it on.
      PAD = this.EmulatorForm.CoreCycle.getSignalValue(165, true); /* Access to the defined input register for the MEZ */
      MEZ_result_reg = 0;
      switch (MEZ.state)
      {
        case 1: /* und MEZ wird ausgeschaltet */
          MEZ.timer = 62;
          MEZ.result = 0;
          if ((PAD & 0x2) != 0)
          {
            MEZ.state = 2;
          }
          break;
        case 2: /* und MEZ wird vorgeschaltet */
          MEZ.result = 0;
          if ((PAD & 0x1) != 0)
          {
            MEZ.state = 3;
          }
          break;
        case 3: /* und MEZ wird vorgeschaltet */
          MEZ.result = 0;
          MEZ.timer -= 1;
          if (MEZ.timer == 0)
          {
            MEZ.state = 5;
          }
          // If bit 0 drops inside the window the sequence falls back to state 2, but the timer
          // keeps its remaining count.
          if ((PAD & 0x1) == 0)
          {
            MEZ.state = 2;
          }
          if ((PAD & 0x4) != 0)
          {
            MEZ.state = 4;
          }
          break;
        case 4: /* Status von MEZ ist auf ein */
          MEZ.timer = 62;
          // Losing bit 2 goes straight back to off, unlike MET, which goes back to its window
          // state.
          if ((PAD & 0x4) == 0)
          {
            MEZ.state = 1;
          }
          MEZ.result = 1;
          break;
        case 5: /* wenn MEZ ausgeschaltet wird, dann Reset MEZ-state */
          MEZ.result = 0;
          MEZ.state = 1;
          break;
        default:
          break;
      }
      if (MEZ.result == 1)
      { 
        MEZ_result_reg |= 0x1; 
      }
    }

    /// <summary>
    /// Get the actual MEZ result
    /// </summary>
    /// <returns>Returns the actual MEZ result</returns>
    public byte A_Get_MEZ_Ergebnis()
    {
      return MEZ_result_reg;
    }

    /// <summary>
    /// The MEA element is run here.  
    /// </summary>
    public void A_MEA_Element()
    {
      uint i, k;
      uint PAD;
      // The two MEA channels read input bits 0–1 and 2–3.
      PAD = this.EmulatorForm.CoreCycle.getSignalValue(167, true); /* Zugriff auf den definierten Eingangsreigster für MEA */
      MEA_result_reg = 0;
      k = 1;
      for (i = 0; i < 2; i++)
      {
        switch (MEA[i].state)
        {
          case 1: /* und MEA wird ausgeschaltet */
            MEA[i].result = 0;
            if ((PAD & 0x2) != 0)
            {
              MEA[i].state = 2;
            }
            break;
          case 2: /* und MEA wird vorgeschaltet */
            MEA[i].result = 0;
            if ((PAD & 0x1) != 0)
            {
              MEA[i].state = 3;
            }
            break;
          case 3: /* und MEA wird vorgeschaltet */
            if ((PAD & 0x2) != 0)
            {
              MEA[i].state = 4;
            }
            break;
          // State 4 has no exit here. The result stays 1 until A_IEM_Init.
          case 4: /* Status von MEA ist auf ein */
            MEA[i].result = 1;
            break;
          default:
            break;
        }
        if (MEA[i].result == 1)
        { 
          MEA_result_reg |= (byte)k; 
        }
        k <<= 1;
        PAD >>= 2;
      }
    }

    /// <summary>
    /// Gets the MEA result.
    /// </summary>
    /// <returns>Returns the MEA result.</returns>
    public byte A_Get_MEA_Ergebnis()
    {
      return MEA_result_reg;
    }

    /// <summary>
    /// Drives the Safety Cam Axle
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <returns>PSC-out-register.</returns>
    internal byte DriveSCA(int offset)
    {
      // The eight PSC bits from offset (0 or 8) start at 1 each cycle. A channel that fails any
      // enabled check clears its own bit.
      PSCOutRegister |= (ushort)(0xFF << offset);
      uint mask, bitmaske;
      int derzeitige_position;
      int akt_speed;
      int akt_acc;
      int signed_speed;
      int n, p;
      uint bit_and;
      uint axis_no;
      uint position_pruefung;
      // The set of active PSC channels. A channel whose bit is 0 is not checked, keeps its output
      // bit at 1, and has its overspeed buffer cleared.
      mask = this.EmulatorForm.CoreCycle.getSignalValue(103, true) * 256u + this.EmulatorForm.CoreCycle.getSignalValue(102, true);
      for (uint PSC_channel_number = (uint)offset; PSC_channel_number < offset + 8; PSC_channel_number++)
      {
        // CoreCycle axis numbers are 1-based, so configuration axis 0 is read as axis 1.
        axis_no = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Axis + 1);
        derzeitige_position = (int)this.EmulatorForm.CoreCycle.getAxisRelPosition((byte)axis_no);
        akt_speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis_no));
        akt_acc = (int)this.EmulatorForm.CoreCycle.getAxisAcc((byte)axis_no);
        signed_speed = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis_no);
        /* Auslesen der Stopppositionen von OLC und ELC */
        p = A_GetStopPositionOLC((int)(axis_no - 1));
        n = A_GetStopPositionELC((int)(axis_no - 1));
        // From here on, axis_no is the 0-based configuration axis again, as used by
        // Check_SingleTurn_Verarbeitung.
        axis_no = (byte)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Axis;
        bit_and = 0x1;
        position_pruefung = 1;
        bitmaske = (uint)(0x1 << (int)PSC_channel_number);
        uint config_par;

        if ((mask & bitmaske) != 0) //PSC abzufragendes Element vorhanden
        {
          config_par = (uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Mode;
          // Mode 0x04 checks the current position against Minposval and Maxposval. Mode 0x40
          // selects inside-the-window, and its absence selects outside.
          if ((config_par & 0x04) != 0) /* Wenn Bitmaske gesetzt ist, dann Position überwachen (aktuelle Position) */
          {/* Teste auf aktuelle Position*/
            if ((config_par & 0x40) != 0) /* Auswertung innerhalb des Positionsfensters (Mode 1a) */
            {
              if (Check_SingleTurn_Verarbeitung(axis_no) != 0)
              {
                // On a single-turn axis, Min greater than Max means the window crosses the wrap
                // point. With Min 350 and Max 10, a position above 350 or below 10 counts as
                // inside.
                if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
                { /* Überlauf liegt im betrachteten Bereich */
                  if ((derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                      (derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
                else
                {
                  // In this mode a channel trips when the position is inside the window.
                  if ((derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                      (derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
              }
              else
              {
                if ((derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                    (derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
              if (bit_and == 0)
              {
                position_pruefung = 0;
              }
            }
            else if (Check_SingleTurn_Verarbeitung(axis_no) != 0) /* Auswertung außerhalb des Positionsfensters (Mode 1b) */
            {
              if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
              { /* Überlauf liegt im betrachteten Bereich */
                if ((derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                    (derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
              else
              {
                // Outside-window evaluation trips when the position leaves the Min–Max range.
                if ((derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                    (derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
            }
            else
            {
              if ((derzeitige_position < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                  (derzeitige_position > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
              {
                position_pruefung = 0;
              }
            }
            if (bit_and == 0)
            {
              position_pruefung = 0;
            }
          }
          // Mode 0x10 applies the same window test to the ELC stop position n. Without 0x40, the
          // direction of motion picks which limit applies on a multi-turn axis.
          if ((config_par & 0x10) != 0) /* Stoppposition des ELC überwachen (Mode 3a) */
          {
            if ((config_par & 0x40) != 0) /* Auswertung innerhalb des Positionsfensters (Mode 3a1) */
            {
              if (Check_SingleTurn_Verarbeitung(axis_no) != 0)
              {
                if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
                { /* Überlauf liegt im betrachteten Bereich */
                  if ((n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                      (n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
                else
                {
                  if ((n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                      (n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
              }
              else
              {
                if ((n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                    (n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
            }
            else if (signed_speed > 0) /* Auswertung außerhalb des Positionsfensters, positive Bewegung (Mode 3a2) */
            {
              if (Check_SingleTurn_Verarbeitung(axis_no) != 0)
              {
                if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
                {
                  if ((n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                      (n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
                else
                {
                  if ((n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                      (n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                  {
                    position_pruefung = 0;
                  }
                }
              }
              else
              { /* Ist der Stoppweg größer als Maxposwert, dann außerhalb der zulässigen Zone */
                // For positive motion, only Maxposval is checked against the stop position.
                if (n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
                {
                  position_pruefung = 0;
                }
              }
            }
            else if (Check_SingleTurn_Verarbeitung(axis_no) != 0) /* Auswertung außerhalb des Positionsfensters, negative Bewegung */
            {
              if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
              {
                if ((n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) &&
                    (n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
              else
              {
                if ((n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval) ||
                    (n > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval))
                {
                  position_pruefung = 0;
                }
              }
            }
            else
            { /* Ist der Stoppweg kleiner als Minposwert, dann außerhalb der zulässigen Zone */
              // For negative or zero motion, only Minposval is checked.
              if (n < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval)
              {
                position_pruefung = 0;
              }
            }
            if (bit_and == 0)
            {
              position_pruefung = 0;
            }
          }
          else if ((config_par & 0x20) != 0) /* Stoppposition des OLC überwachen (Mode 3b) */
          {
            // Mode 0x20 checks the OLC stop position p. Moving positive compares against Max, and
            // otherwise against Min.
            if (signed_speed > 0)
            {
              if (p > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Maxposval)
              {
                position_pruefung = 0;
              }
            }
            else
            {
              if (p < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Minposval)
              {
                position_pruefung = 0;
              }
            }
            if (bit_and == 0)
            {
              position_pruefung = 0;
            }
          }
          // Mode 0x01 checks speed. With 0x100 set, a tolerated overspeed distance is used instead
          // of an instant limit.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Mode & 0x01) != 0) /* Hier ist die Geschwindigkeit überprüfbar (Mode 2) */
          {
            if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Mode & 0x100) != 0) /* Überschleiftaktik ist aktiviert */
            {
              // The overspeed buffer instance is 8 + channel. Slots 0–7 belong to MSC, so PSC uses
              // slots 8–23 of the 24-entry buffer.
              if (A_Overspeed_Limit_Processing((char)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Axis,
                  this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Speed, 
                  this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].AccMax, 
                  8u + PSC_channel_number) != 0)
              {
                position_pruefung = 0;
              }
            }
            else
            {
              // Without the overspeed tolerance the check uses absolute speed. Equal to Speed
              // still passes.
              if (akt_speed > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Speed)
              {
                position_pruefung = 0;
              }
            }
          }
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Mode & 0x02) != 0) /* Hier ist die Beschleunigung überprüfbar */
          {
            if (akt_acc > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].AccMax)
            {
              position_pruefung = 0;
            }
          }
          // Mode 0x08 requires movement in one direction at least at Speed. Direction not 0 needs
          // signed speed ≥ Speed, and direction 0 needs signed speed ≤ −Speed.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Mode & 0x08) != 0)
          {/* Teste auf Geschwindigkeit in Richtung */
            if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Direction != 0)
            {
              if (signed_speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Speed)
              {
                position_pruefung = 0;
              }
            }
            else
            {
              if (signed_speed > -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.PSC[PSC_channel_number].Speed)
              {
                position_pruefung = 0;
              }
            }
          }
          if (position_pruefung == 0)
          {
            PSCOutRegister &= (ushort)~bitmaske; /* Clear PSC output */
          }
        }
        else
        {
          A_Clear_FilterBuffer(8u + PSC_channel_number); /* Overspeed Speicher löschen */
        }
      }
      uint array_return;
      // Offset 0 returns the low byte, channels 0–7. Any other value returns the high byte,
      // channels 8–15.
      if (offset == 0)
      {
        array_return = (uint)(PSCOutRegister & 0xFF);
      }
      else
      {
        array_return = (uint)((PSCOutRegister & 0xFF00) >> 8);
      }
      return (byte)array_return;
    }

    /// <summary>
    /// Check if the single turn process enabled.
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    /// <returns>
    /// Status of the single turn process 1 or 0.
    /// </returns>
    public int Check_SingleTurn_Verarbeitung(uint axis_no)
    {
      int enabled = 0;
      // Bit 2 of the axis mode marks a single-turn axis. The position-difference code then treats
      // positions as wrapping at 360 × FaktorPos.
      if ((this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].Modes & 0x04) != 0)
      {
        enabled = 1;
      }
      return enabled;
    }

    /// <summary>
    /// Overspeed limit processing for safety functions (SSX, MSC, OLC, ELC...).
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    /// <param name="vlimit">The v limit.</param>
    /// <param name="overspeed_distance">The overspeed distance (Übergeschwindigkeitsweg)</param>
    /// <param name="Instanz">The instance.</param>
    /// <returns>Returns 1, if the overspeed distance is greater than the allowed distance.</returns>
    public int A_Overspeed_Limit_Processing(char axis_no, short vlimit, short overspeed_distance, uint Instanz)
    {
      int buf;
      int erg_overspeed;
      int dist_temp;
      int resolution_factor;
      uint iii;

      // The speed excess over the limit is added each call and may be negative. Running below the
      // limit therefore drains the accumulator.
      resolution_factor = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis_no + 1))) - vlimit;

      /* Aufsummieren des überschleiften Weges -> Überschleifweg(overspeed_distance_akku) */
      dist_temp = resolution_factor;
      overspeed_distance_akku[Instanz] += dist_temp;
      // The accumulator never goes below 0. A long stretch under the limit cannot build up credit
      // for later overspeed.
      if (overspeed_distance_akku[Instanz] < 0)
      {
        overspeed_distance_akku[Instanz] = 0;
      }

      /* Weg = overspeed_distance_akku * faktor_pos / (faktor_speed * 125) */
      if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorPos >= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorSpeed)
      {
        buf = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorPos / this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorSpeed;
        resolution_factor = 1;
      }
      else
      {
        resolution_factor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorSpeed / this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorPos;
        buf = 1;
      }
      erg_overspeed = overspeed_distance_akku[Instanz];
      erg_overspeed *= buf;
      // Worked example: accumulator 2500 with factor 2 gives 2500 × 2 / 125 = 40. This is compared
      // against overspeed_distance, which callers fill with their AccMax parameter.
      erg_overspeed /= 125;
      if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].Einheit == 5) /*/min*/
      {
        // For speeds configured per minute (unit 5), the distance is divided by 60 as well.
        erg_overspeed /= 60;
      }
      erg_overspeed /= resolution_factor;
      if (erg_overspeed > overspeed_distance) /*Überschleifweg > Abbremsweg */
      {
        iii = 1;
      }
      else
      {
        iii = 0;
      }
      return (int)iii;
    }

    /// <summary>
    /// Clears the filter buffer.
    /// </summary>
    /// <param name="Instanz">The instance.</param>
    public void A_Clear_FilterBuffer(uint Instanz)
    {
      // Called whenever the owning function is inactive, so a new activation starts with no
      // accumulated overspeed.
      overspeed_distance_akku[Instanz] = 0;
    }

    /// <summary>
    /// Gets the actual PSC result for the given half.
    /// </summary>
    /// <param name="index">index for the upper or lower half.</param>
    /// <returns>Returns the actual PSC result.</returns>
    public byte A_Get_PSC_result(int index)
    {
      if (index == 0)
      {
        return (byte)(PSCOutRegister & 0xFF);
      }
      else
      {
        return (byte)((PSCOutRegister & 0xFF00) >> 8);
      }
    }

    /// <summary>
    /// Initiate the PSC out register with the default values.
    /// </summary>
    public void A_DrivePSC_Init()
    {
      PSCOutRegister = 0xFFFF;
    }

    /// <summary>
    /// Drives the safety discrepance
    /// </summary>
    /// <param name="offset">The offset.</param>
    /// <returns>DMC-out-register.</returns>
    internal byte DriveSDI(int offset)
    {
      // Both DMC bits start released each cycle. Bit 0 is instance 0 and bit 1 is instance 1.
      DMCOutRegister = 0x3;
      long position_minus_stopweg;
      long distanz_plus_stopweg, position;
      int n;
      bool h;
      int m;
      uint position_pruefung;
      uint e = 1;
      bool bit_and;

      for (n = 0; n < 2; n++)
      {
        bit_and = true;
        position_pruefung = 1;
        uint axis;
        // Two enable bits per instance from signal 109. Value 1 is forward and 2 is backward.
        // Values 0 and 3 both count as disabled.
        SMC_DMCEnable[n] = this.EmulatorForm.CoreCycle.getSignalValue(109, true);
        SMC_DMCEnable[n] = SMC_DMCEnable[n] >> n * 2;
        SMC_DMCEnable[n] &= 0x3;
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Axis == 0)
        {
          h = this.EmulatorForm.CoreCycle.getAxisAlignChange(1);
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(1);
          m = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(1);
          axis = 0;
        }
        else
        {
          h = this.EmulatorForm.CoreCycle.getAxisAlignChange(2);
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(2);
          m = (int)this.EmulatorForm.CoreCycle.getAxisSpeed(2);
          axis = 1;
        }
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Direction != 0)
        {
          // XOR 3 swaps 1 and 2, reversing the direction. Values 0 and 3 are unchanged, so they
          // stay disabled.
          SMC_DMCEnable[n] ^= 0x3;
        }
        if ((SMC_DMCEnable[n] == 0x1) || (SMC_DMCEnable[n] == 0x2))
        {
          // The start position is taught on the first enabled cycle, and again whenever the axis
          // reports an alignment change.
          if (DMC_Lock[n] == 0
              || h != false)
          {/* Teach-In */
            DMC_Lock[n] = 1;
            DMCPosition[n] = (int)position;
            // On alignment, the last distance moved against the allowed direction is carried over.
            // The stored position is shifted by DMC_PosDif so the distance already used is kept
            // rather than reset.
            if (h != false) 
            {
              if (SMC_DMCEnable[n] == 0x1) 
              {
                DMCPosition[n] += DMC_PosDif[n];
              }
              else
              {
                DMCPosition[n] -= DMC_PosDif[n];
              }
            } /* Position anpassen*/
            // A taught position below 0 or beyond twice the current position is treated as
            // implausible, and the instance trips on this cycle.
            if ((DMCPosition[n] < 0) || (DMCPosition[n] > (position << 1)))
            {
              position_pruefung = 0;       /* normaler Achsdurchlauf? */
            }
          } /* end teach in */
          // Mode 0x02 watches position. The stored position follows the furthest point reached in
          // the allowed direction, and DMC_PosDif is how far the axis has since moved back.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Mode & 0x02) != 0) /* Teste auf aktuelle Position */
          {
            if (SMC_DMCEnable[n] == 0x1) /* DMC1 (vorwaerts) */
            {
              if (Check_SingleTurn_Verarbeitung(axis) != 0) /* SSI-Encoder?? */
              {
                // Half and full circumference in position units. With FaktorPos 10 these are 1800
                // and 3600.
                position_minus_stopweg = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang/2 */
                distanz_plus_stopweg = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang */
                // On a single-turn axis, "furthest forward" has to allow for the wrap. A stored
                // value more than half a turn ahead is read as lying behind the wrap point.
                if (position <= position_minus_stopweg) /* Achse im positiven Positionsbereich */
                {
                  if ((DMCPosition[n] <= distanz_plus_stopweg) && (DMCPosition[n] >= (position + position_minus_stopweg)))
                  {
                    DMCPosition[n] = (int)position;
                  }
                  else
                  {
                    if ((DMCPosition[n] < position))
                    {
                      DMCPosition[n] = (int)position;
                    }
                  }
                }
                else
                { /* Achse im negativen Positionsbereich */
                  if ((DMCPosition[n] < 0) || (DMCPosition[n] > (position - position_minus_stopweg)))
                  {
                    if ((position > DMCPosition[n]))
                    {
                      DMCPosition[n] = (int)position;
                    }
                  }
                }
                /* Berechne PosDif (Differenz der Position im SSI') */
                DMC_PosDif[n] = (int)A_Berechne_Singleturn_Differenz((int)axis, n, position);
              }/* Ende SSI */
              else /* nicht SSI */
              {
                // On a multi-turn axis, forward tracking keeps the maximum position seen. For
                // example, a maximum of 500 and a position of 480 give a difference of 20.
                if ((position > DMCPosition[n])) 
                {
                  DMCPosition[n] = (int)position;
                }
                if (position >= DMCPosition[n]) 
                {
                  DMC_PosDif[n] = (int)position - DMCPosition[n];
                }
                else 
                {
                  DMC_PosDif[n] = DMCPosition[n] - (int)position;
                }
              }
              // Trips once the backward travel exceeds Limit. A difference equal to Limit still
              // passes.
              if (DMC_PosDif[n] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Limit)
              {
                position_pruefung = 0;
              }
            } /* end DMC1 (vorwaerts) */
            if (SMC_DMCEnable[n] == 0x2)  /* DMC2 (rückwaerts) */
            {
              if (Check_SingleTurn_Verarbeitung(axis) != 0) /* SSI-Encoder?? */
              {
                position_minus_stopweg = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang/2 */
                distanz_plus_stopweg = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang */
                if (position <= position_minus_stopweg)  /* Achse im positiven Positionsbereich */
                {
                  if (((DMCPosition[n] > distanz_plus_stopweg) || (DMCPosition[n] < (position + position_minus_stopweg)))
                      && (position < DMCPosition[n]))
                  {
                    DMCPosition[n] = (int)position;
                  }
                }
                else
                { /* Achse im negativen Positionsbereich */
                  if ((DMCPosition[n] >= 0) && (DMCPosition[n] <= (position - position_minus_stopweg)))
                  {
                    DMCPosition[n] = (int)position;
                  }
                  else
                  {
                    if (position < DMCPosition[n])
                    {
                      DMCPosition[n] = (int)position;
                    }
                  }
                }
                /* Berechne PosDif (Differenz der Position im SSI') */
                DMC_PosDif[n] = (int)A_Berechne_Singleturn_Differenz((int)axis, n, position);
                // In backward mode the single-turn difference has its sign flipped, so travel
                // against the allowed direction comes out positive as in forward mode.
                DMC_PosDif[n] = -DMC_PosDif[n];
              }/* Ende SSI */
              else
              {
                // Backward tracking on a multi-turn axis keeps the minimum position seen.
                if (position < DMCPosition[n])
                {
                  DMCPosition[n] = (int)position;
                }
                if (position >= DMCPosition[n])
                {
                  DMC_PosDif[n] = (int)position - DMCPosition[n];
                }
                else
                {
                  DMC_PosDif[n] = DMCPosition[n] - (int)position;
                }
              }
              if (DMC_PosDif[n] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Limit)
              {
                position_pruefung = 0; 
              }
            } /* end DMC2 (rückwaerts) */
          }
          // Mode 0x01 checks speed direction instead. The difference is zeroed, so an alignment
          // teaches no carried-over offset. Forward trips below −Limit, and backward trips above
          // +Limit.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Mode & 0x01) != 0) /* Teste auf Geschwindigkeit */
          {
            DMC_PosDif[n] = 0; 
            if (SMC_DMCEnable[n] == 0x1) 
            {
              if (m < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Limit) 
              { /* DMC1 (vorwaerts) */
                position_pruefung = 0;
              }
            }
            else
            {
              if (m > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.DMC[n].Limit) 
              {/* DMC2 (rückwaerts) */
                position_pruefung = 0;
              }
            }
          }
        }
        else
        {
          // While disabled the instance is unlocked, so the next enable teaches a fresh start
          // position.
          DMC_Lock[n] = 0;
          SMC_DMCEnable[n] = 0; 
        }
        if (!bit_and) 
        {
          position_pruefung = 0;
        }
        if (position_pruefung == 0) 
        { 
          // Clears this instance bit only. For instance 0, e ^ 3 = 2.
          DMCOutRegister &= (byte)(e ^ 0x3); 
        }
        e <<= 1;
      }
      /* asynchronen Ausgang anlegen */
      DMCOutRegister_PA &= DMCOutRegister;
      // DMCOutRegister_PA was ANDed with this result just above. A trip stays latched until
      // A_DriveDMC_Reset.
      return DMCOutRegister;
    }

    /// <summary>
    /// Function calculates the distance difference in single turn mode at the transition.
    /// </summary>
    /// <param name="achse">The axis.</param>
    /// <param name="DMC_instance">(0..1).</param>
    /// <param name="akt_position">Position array for the relative DMC.</param>
    public long A_Berechne_Singleturn_Differenz(int achse, int DMC_instance, long akt_position)
    {
      // Returns the signed distance from akt_position to the stored DMC position along the shorter
      // way round the circle. Half a turn decides which way is shorter.
      long position_minus_stopweg, distanz_plus_stopweg, pos_diff_temp;
      int dmc;
      dmc = DMC_instance;
      position_minus_stopweg = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos; /* Achsumfang/2 */
      distanz_plus_stopweg = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos; /* Achsumfang */
      /* Berechne PosDif (Differenz der Position im SSI') */
      if (akt_position <= position_minus_stopweg) /* Achse im positiven Positionsbereich */
      {
        if (akt_position <= DMCPosition[dmc] && (DMCPosition[dmc] < (akt_position + position_minus_stopweg)))
        {
          pos_diff_temp = DMCPosition[dmc] - akt_position;
        }
        else
        {
          if (DMCPosition[dmc] < akt_position)
          {
            pos_diff_temp = DMCPosition[dmc] - akt_position;
          }
          else
          {
            // Example with a full turn of 3600: stored 3500 and current 100 give −(100 + 100) =
            // −200, read as lying 200 behind across the wrap point.
            pos_diff_temp = -(akt_position + (distanz_plus_stopweg - DMCPosition[dmc]));
          }
        }
      }
      else
      {
        if ((akt_position > DMCPosition[dmc]) && DMCPosition[dmc] >= (akt_position - position_minus_stopweg))
        {
          pos_diff_temp = DMCPosition[dmc] - akt_position;
        }
        else
        {
          if (DMCPosition[dmc] > akt_position)
          {
            pos_diff_temp = DMCPosition[dmc] - akt_position;
          }
          else
          {
            // Example with a full turn of 3600: current 3500 and stored 100 give 3600 − 3500 + 100
            // = 200.
            pos_diff_temp = distanz_plus_stopweg - akt_position + DMCPosition[dmc];
          }
        }
      } 
      /* Korrigiere pos_dif_temp, wenn der Überlauf übersprungen wird */
      if ((pos_diff_temp == distanz_plus_stopweg)
        || (pos_diff_temp == -distanz_plus_stopweg)
      ) {
        // A difference of exactly one full turn is the same point, so it counts as 0.
        pos_diff_temp = 0;
      }
      return pos_diff_temp;
    }

    /// <summary>
    /// Initiate the safety discrepance.
    /// </summary>
    public void A_DriveDMC_Init()
    {
      DMCOutRegister = 0x3;
      DMCOutRegister_PA = 0x3;
      DMC_PosDif[0] = 0;
      DMC_PosDif[1] = 0;
      DMC_Lock[0] = 0;
      DMC_Lock[1] = 0;
      SMC_DMCEnable[0] = 0;
      SMC_DMCEnable[1] = 0;
      DMCPosition[0] = 0;
      DMCPosition[1] = 0;
    }

    /// <summary>
    /// Gets the actual DMC result.
    /// </summary>
    /// <returns>Returns the actual DMC result.</returns>
    public byte A_Get_DMC_result()
    {
      return DMCOutRegister_PA;
    }

    /// <summary>
    /// Resets the actual DMC result.
    /// </summary>
    public void A_DriveDMC_Reset()
    {
      DMCOutRegister_PA = 0x3;
      SMC_DMCEnable[0] = 0;
      SMC_DMCEnable[1] = 0;
    }

    /// <summary>
    /// Functions determines the activation status.
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    public uint B_Get_SMC_DMCEnable(uint axis_no)
    {
      uint ret = 0;
      // Reports 1 while the instance has a positive backward travel recorded.
      if (DMC_PosDif[axis_no] > 0)
      {
        ret = 1;
      }
      return ret;
    }

    /// <summary>
    /// Safety overtravel supervision.
    /// </summary>
    /// <param name="offset">The offset.</param>
    internal byte DriveSEL(int offset)
    {
      // Both ELC bits start released. An instance trips when its predicted stop position leaves
      // PosMin..PosMax while its bit in signal 107 is set.
      ELC_OutRegister = 0x3;
      int position, n, p, t, b, a_diff_temp, v_ende;
      float v, g, a1, a2;
      int resolution_factor, v_0, v_n, i2;
      uint i, position_pruefung;
      uint e = 1;

      for (i = 0; i < 2; i++)
      {
        int h_In_status = 1;
        position_pruefung = 1;
        float buf_1, buf_2;
        int a_Konstante;
        uint axis_no;
        byte axis;
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].Axis == 0)
        {
          axis = 1;
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
          p = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axis));
          t = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axis);
          n = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].AccMax;
          a_diff_temp = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].AccDiffMax;
          // Integer ratio of position to speed units. Any remainder is dropped.
          resolution_factor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorPos;
          resolution_factor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorSpeed;
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].Einheit == 5) /*/min*/
          {
            b = 60;
          }
          else
          {
            b = 1;
          }
          axis_no = 0;
        }
        else
        {
          axis = 2;
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
          p = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axis));
          t = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axis);
          n = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].AccMax;
          a_diff_temp = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].AccDiffMax;
          resolution_factor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorPos;
          resolution_factor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorSpeed;
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].Einheit == 5) /*/min*/
          {
            b = 60;
          }
          else
          {
            b = 1;
          }
          axis_no = 1;
        }
        // Linear braking gives a stop distance of v² / (2 · AccMax), scaled to position units. For
        // example, speed 100 and AccMax 10 give 10000 / 20 = 500. Resolution factor 2 makes that
        // 1000, and unit 5 would then divide by 60.
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].TypCurve == 1) /* Teste auf linearer Anhalteverlauf */
        {
          ELC_StopDistanz[i] = p * p;
          // The division comes before the scaling, so its integer remainder is lost. Reordering
          // these steps changes the result.
          ELC_StopDistanz[i] /= (2 * n);
          ELC_StopDistanz[i] *= resolution_factor;
          ELC_StopDistanz[i] /= b;
        } /* Teste auf countinous Anhalteverlauf */
        else
        {
          // Curve type 2 uses a jerk-limited profile built from AccMax and AccDiffMax. Mixed float
          // and integer steps make the result depend on the exact order of these divisions.
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].TypCurve == 2)
          {
            v_0 = (p >= 0 ? p : -p);
            a_Konstante = (t >= 0 ? t : -t);
            if (a_Konstante >= n) { a_Konstante = n; }
            v_n = a_Konstante * b;
            buf_1 = (long)v_n * v_n;
            buf_2 = buf_1 / a_diff_temp;
            buf_2 /= (2 * b * b);
            v_ende = v_0 + (int)buf_2;
            buf_1 = n;
            v = (buf_1 * buf_1 * buf_1) * b * b * b / (6 * a_diff_temp);
            v /= a_diff_temp;
            v /= (b * b * b * b);
            buf_1 = (long)v_ende * n;
            buf_2 = buf_1 * b / (a_diff_temp * b * b);
            a1 = buf_2 - v;
            buf_1 = (long)v_ende * v_ende;
            buf_1 /= n;
            buf_1 /= (2 * b);
            g = buf_1 - (buf_2 / 2);
            // The final term depends on whether the current acceleration has the same sign as the
            // speed.
            if (t >= 0 && p >= 0 || t <= 0 && p <= 0)
            { /* Beschleunigung und Geschwindigkeit haben dasselbe Vorzeichen  */
              buf_1 = (long)v_0 * v_n;
              buf_1 /= a_diff_temp;
              buf_1 /= (b * b);
              buf_2 = v_n;
              buf_2 = buf_2 * buf_2 * buf_2 / a_diff_temp;
              buf_2 /= a_diff_temp;
              buf_2 /= 4.0f;
              buf_2 /= (b * b);
              buf_2 /= (b * b);
              a2 = buf_1 + buf_2;
            }
            else
            {/* Beschleunigung und Geschwindigkeit haben unterschiedliche Vorzeichen */
              buf_1 = (long)v_0 * v_n;
              buf_1 /= a_diff_temp;
              buf_1 /= (b * b); 
              buf_2 = v_n;
              buf_2 = buf_2 * buf_2 * buf_2 / (6 * a_diff_temp);
              buf_2 /= a_diff_temp;
              buf_2 /= (b * b);
              buf_2 /= (b * b);
              a2 = buf_2 - buf_1;
            }
            ELC_StopDistanz[i] = (int)(a1 + v + g + a2); /*Anhalteweg */
            /* Weg in [mm] || [°] umrechnen */
            ELC_StopDistanz[i] *= resolution_factor;
          }
        } /* Ende von continous */
        // p holds an absolute speed, so a moving axis always takes this branch and adds the stop
        // distance in the positive direction.
        if (p > 0)
        {
          /* Teste ob single turn */
          if (Check_SingleTurn_Verarbeitung(axis_no) != 0)
          {
            i2 = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorPos; //Singleturnbereich Überlaufüberbrückende Überprüfung
            ELC_StopPos[i] = position + ELC_StopDistanz[i];
            // On a single-turn axis, the predicted stop position wraps by one full turn of 360 ×
            // FaktorPos.
            if (ELC_StopPos[i] >= i2) 
            {
              ELC_StopPos[i] = ELC_StopPos[i] - i2;
            }
            if ((ELC_StopPos[i] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMax
                  || ELC_StopPos[i] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMin)
                && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & e) != 0)
            {
              position_pruefung = 0;
            }
          }
          else
          { /* Prüfen bzwgl. Multiturn */
            ELC_StopPos[i] = position + ELC_StopDistanz[i]; /* Gehe von größerem Betrag aus */
            // A multi-turn axis is only checked against PosMax here.
            if (ELC_StopPos[i] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMax)
            {
              if ((this.EmulatorForm.CoreCycle.getSignalValue(107, true) & e) != 0)
              {
                position_pruefung = 0;
              }
            }
          }
        }
        else
        {
          if (p < 0)
          {
            if (Check_SingleTurn_Verarbeitung(axis_no) != 0) /*Singleturnbereich Überlaufüberbrückende Überprüfung */
            {
              i2 = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis_no].FaktorPos;
              ELC_StopPos[i] = position - ELC_StopDistanz[i];
              if (ELC_StopPos[i] < 0)
              {
                ELC_StopPos[i] = ELC_StopPos[i] + i2;
              }
              if ((ELC_StopPos[i] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMin
                  || ELC_StopPos[i] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMax)
                && (this.EmulatorForm.CoreCycle.getSignalValue(107, true) & e) != 0)
              {
                position_pruefung = 0;
              }
            }
            else
            { /* Prüfen bzwgl. Multiturn */
              ELC_StopPos[i] = position - ELC_StopDistanz[i]; /*Gehe von größerem Betrag aus */
              if (ELC_StopPos[i] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMin)
              {
                if ((this.EmulatorForm.CoreCycle.getSignalValue(107, true) & e) != 0)
                {
                  position_pruefung = 0;
                }
              }
            }
          }
          else
          { /* geschwindigkeit = 0 */
            // At standstill the stop distance is subtracted and both limits are checked.
            ELC_StopPos[i] = position - ELC_StopDistanz[i]; /* Gehe von größerem Betrag aus */
            if (ELC_StopPos[i] < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMin
                || ELC_StopPos[i] > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ELC[i].PosMax)
            {
              if ((this.EmulatorForm.CoreCycle.getSignalValue(107, true) & e) != 0)
              {
                position_pruefung = 0;
              }
            }
          }
        } /* end else abbremssituation */
        if (h_In_status == 0) 
        { 
          position_pruefung = 0; 
        }
        if (position_pruefung == 0) 
        { 
          // Clears only this instance bit. The latched copy is ANDed after the loop.
          ELC_OutRegister &= (byte)(e ^ 0x3); 
        }
        e <<= 1;
      }

      /* asynchronen Ausgang anlegen */
      ELC_OutRegister_PA &= ELC_OutRegister;
      return ELC_OutRegister;
    }

    /// <summary>
    /// Gets the stop position in mm or °.
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    public static int A_GetStopPositionELC(int axis_no)
    {
      return ELC_StopPos[axis_no];
    }

    /// <summary>
    /// Initiate the safety overrange.
    /// </summary>
    public void A_DriveELC_Init()
    {
      ELC_OutRegister = 0x3;
      ELC_OutRegister_PA = 0x3;
      ELC_StopPos[0] = 0;
      ELC_StopPos[1] = 0;
      ELC_StopDistanz[0] = 0;
      ELC_StopDistanz[1] = 0;
    }

    /// <summary>
    /// Gets the actual ELC result.
    /// </summary>
    /// <returns>Returns the actual ELC result.</returns>
    public byte A_Get_ELC_result()
    {
      return ELC_OutRegister_PA;
    }

    /// <summary>
    /// Get the stop distance for the given axis.
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    /// <returns>Returns the stop distance for the given axis.</returns>
    public long A_GetStopDistanzELC(uint axis_no)
    {
      return ELC_StopDistanz[axis_no];
    }

    /// <summary>
    /// Resets the ELCOutRegister
    /// </summary>
    public void A_DriveELC_Reset()
    {
      ELC_OutRegister_PA = 0x3;
    }

    /// <summary>
    /// Safe additional limit switch.
    /// </summary>
    /// <param name="offset">Offset.</param>
    internal byte DriveSLI(int offset)
    {
      // Both JSS bits start released. The enable pair comes from signal 99, two bits per instance,
      // in the same layout as DMC.
      JSSOutRegister = 0x3;
      uint JSS_Loop_counter;
      uint bitmask = 1;
      uint bx;
      for (JSS_Loop_counter = 0; JSS_Loop_counter < 2; JSS_Loop_counter++)
      {
        int bitmaske = 0x1;
        bx = 0x1;
        SMC_JSSEnable[JSS_Loop_counter] = this.EmulatorForm.CoreCycle.getSignalValue(99, true);
        SMC_JSSEnable[JSS_Loop_counter] = SMC_JSSEnable[JSS_Loop_counter] >> (int)JSS_Loop_counter * 2;
        SMC_JSSEnable[JSS_Loop_counter] &= 0x3;
        int position;
        uint axis;
        bool h;
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].Axis == 0)
        {
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(1);
          axis = 0;
          h = this.EmulatorForm.CoreCycle.getAxisAlignChange(1);
        }
        else
        {
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(2);
          axis = 1;
          h = this.EmulatorForm.CoreCycle.getAxisAlignChange(2);
        }
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].Direction != 0)
        {
          SMC_JSSEnable[JSS_Loop_counter] ^= 0x3;
        }
        if ((SMC_JSSEnable[JSS_Loop_counter] == 0x1) || (SMC_JSSEnable[JSS_Loop_counter] == 0x2))
        {
          // Teaching follows the DMC scheme: on first enable and on every alignment change. On
          // alignment, the last multi-turn difference is added back.
          if (JSS_Lock[JSS_Loop_counter] == 0 || h != false)
          {       /* Teach-In */
            JSS_Lock[JSS_Loop_counter] = 1;
            JSSPosition[JSS_Loop_counter] = position;
            if (h != false)
            {
              JSSPosition[JSS_Loop_counter] = JSSPosition[JSS_Loop_counter] + JSSPosDiff[JSS_Loop_counter];
            }                  /* Position anpassen*/
            if ((JSSPosition[JSS_Loop_counter] < 0) || (JSSPosition[JSS_Loop_counter] > (position << 1)))
            {
              bx = 0;       /* normaler Achsdurchlauf? */
            }
          }                                      /* end if teach in */
          // ActivationSource bit 1 enables the position check. The difference is taught position
          // minus current position.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].ActivationSource & 0x2) != 0)
          {/* Teste auf Überschreitung der Position */
            int jsl_diff;
            if (Check_SingleTurn_Verarbeitung(axis) != 0)
            {
              jsl_diff = (int)A_Berechne_Singleturn_DifferenzJSS((int)axis, (int)JSS_Loop_counter, position);
            }
            else
            {
              jsl_diff = (int)JSSPosition[JSS_Loop_counter] - position;
              // Only the multi-turn difference is stored for reuse at the next alignment.
              JSSPosDiff[JSS_Loop_counter] = jsl_diff;
            }
            if (SMC_JSSEnable[JSS_Loop_counter] == 0x1) /* Teste ob JSS = vorwaerts */
            {
              // Forward allows the difference to range from −StepMeasure up to Limit. Backward
              // mirrors this. Values on the bounds pass.
              if ((jsl_diff < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].StepMeasure)
                  || (jsl_diff > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].Limit))
              {
                bx = 0;
              }
            }
            else
            { /* Test ob JSS = Rückwärts */
              if ((jsl_diff > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].StepMeasure)
                  || (jsl_diff < -this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.JSS[JSS_Loop_counter].Limit))
              {
                bx = 0;
              }
            }
          }
        }
        else
        {         /* Achse nicht ausgewählt / SMC_JSSEnable = 0*/
          // Disabling unlocks the instance and forgets the carried difference, so the next enable
          // starts from the current position.
          JSS_Lock[JSS_Loop_counter] = 0;
          JSSPosDiff[JSS_Loop_counter] = 0;
          SMC_JSSEnable[JSS_Loop_counter] = 0;
        }
        if (bitmaske == 0) bx = 0;
        /* Setzen von JSSOutRegister */
        if (bx == 0)
        {
          JSSOutRegister &= (byte)(bitmask ^ 0x3);
        }
        bitmask <<= 1;
      }
      /* asynchronen Ausgang anlegen */
      JSSOutRegister_PA &= JSSOutRegister;
      return JSSOutRegister;
    }

    /// <summary>
    /// Diference between singleturn.
    /// </summary>
    /// <param name="achse">The axis.</param>
    /// <param name="DMC_instance">The dmc instance.</param>
    /// <param name="akt_position">The akt position.</param>
    /// <returns></returns>
    public long A_Berechne_Singleturn_DifferenzJSS(int achse, int DMC_instance, long akt_position)
    {
      // Same shorter-way difference as A_Berechne_Singleturn_Differenz, but against the JSS taught
      // positions.
      long position_minus_stopweg, distanz_plus_stopweg, pos_diff_temp;
      int jss_dmc;
      jss_dmc = DMC_instance;
      position_minus_stopweg = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos; /* Achsumfang/2 */
      distanz_plus_stopweg = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[achse].FaktorPos; /* Achsumfang */
      /* Berechne PosDif (Differenz der Position im SSI') */
      if (akt_position <= position_minus_stopweg) /* Achse im positiven Positionsbereich */
      {
        if (akt_position <= JSSPosition[jss_dmc] && (JSSPosition[jss_dmc] < (akt_position + position_minus_stopweg)))
        {
          pos_diff_temp = JSSPosition[jss_dmc] - akt_position;
        }
        else
        {
          if (JSSPosition[jss_dmc] < akt_position)
          {
            pos_diff_temp = JSSPosition[jss_dmc] - akt_position;
          }
          else
          {
            pos_diff_temp = -(akt_position + (distanz_plus_stopweg - JSSPosition[jss_dmc]));
          }
        }
      }
      else
      {
        if ((akt_position > JSSPosition[jss_dmc]) && JSSPosition[jss_dmc] >= (akt_position - position_minus_stopweg))
        {
          pos_diff_temp = JSSPosition[jss_dmc] - akt_position;
        }
        else
        {
          if (JSSPosition[jss_dmc] > akt_position)
          {
            pos_diff_temp = JSSPosition[jss_dmc] - akt_position;
          }
          else
          {
            pos_diff_temp = distanz_plus_stopweg - akt_position + JSSPosition[jss_dmc];
          }
        }
      }
      /* Korrigiere pos_dif_temp, wenn der Überlauf übersprungen wird */
      if (pos_diff_temp == distanz_plus_stopweg || pos_diff_temp == -distanz_plus_stopweg)
      {
        pos_diff_temp = 0;
      }
      return pos_diff_temp;
    }

    /// <summary>
    /// Calls the class to initiate the inputs.
    /// </summary>
    public void A_DriveJSS_Init()
    {
      JSSOutRegister = 0x3;
      JSSOutRegister_PA = 0x3;
      JSS_Lock[0] = 0;
      JSS_Lock[1] = 0;
      JSSPosition[0] = 0;
      JSSPosition[1] = 0;
      JSSPosDiff[0] = 0;
      JSSPosDiff[1] = 0;
      SMC_JSSEnable[0] = 0;
      SMC_JSSEnable[1] = 0;
    }

    /// <summary>
    /// Gets the actual JSS result.
    /// </summary>
    /// <returns>Returns the actual JSS result.</returns>
    public byte A_Get_JSS_result()
    {
      return JSSOutRegister_PA;
    }

    /// <summary>
    /// Resets the JSSOutRegister
    /// </summary>
    public void A_DriveJSS_Reset()
    {
      JSSOutRegister_PA = 0x3;
      SMC_JSSEnable[0] = 0;
      SMC_JSSEnable[1] = 0;
    }

    /// <summary>
    /// Safely limit speed.
    /// </summary>
    /// <param name="offset">The offset.</param>
    internal byte DriveSLP(int offset)
    {
      // Both OLC bits start released. Signal 106 carries the enable pair for each instance in bits
      // 0–3, and teach-in inputs from bit 4 on.
      OLCOutRegister = 0x3;
      int n, p, j, a_Konstante, a_diff_temp, v_ende, position, grenz_position;
      float a1, v, g, a2, buf_1, buf_2;
      int resolution_factor, v_0, v_n, b;
      uint OLCT_inputs1, OLCT_inputs2;
      int OLC_loop;
      int bitmask;
      int bitmaske = 0x1;
      for (OLC_loop = 0; OLC_loop < 2; OLC_loop++)
      {
        int h_In_ACTSpeed = 1;                         /* aktive Geschwindigkeit */
        bitmask = 1;
        SMC_OLCEnable[OLC_loop] = this.EmulatorForm.CoreCycle.getSignalValue(106, false);
        OLCT_Enable[OLC_loop] = SMC_OLCEnable[OLC_loop];
        // Instance 0 teach bits are read from bits 4–5 and instance 1 from bits 6–7. Bit 0 of the
        // result is the measure input and bit 1 the step input.
        OLCT_Enable[OLC_loop] = OLCT_Enable[OLC_loop] >> (4 + OLC_loop * 2);     /* Bits 5-8 enthalten Teach-In Informationen */
        SMC_OLCEnable[OLC_loop] = SMC_OLCEnable[OLC_loop] >> OLC_loop * 2;
        SMC_OLCEnable[OLC_loop] &= 0x3;
        byte axis;
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Axis == 0)
        {/* default position */
          axis = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Axis + 1);
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
          p = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axis));
          j = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axis);
          n = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].AccMax;
          a_diff_temp = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].AccDiffMax;
          resolution_factor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorPos;
          resolution_factor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].FaktorSpeed;
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[0].Einheit == 5) /*/min*/
          {
            b = 60;
          }
          else
          {
            b = 1;
          }
        }
        else
        { /* ansonsten Achse2 der x-ten Instanz */
          axis = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Axis + 1);
          position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
          p = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed(axis));
          j = (int)this.EmulatorForm.CoreCycle.getAxisAcc(axis);
          n = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].AccMax;
          a_diff_temp = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].AccDiffMax;
          resolution_factor = this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorPos;
          resolution_factor /= this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].FaktorSpeed;
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[1].Einheit == 5) /*/min*/
          {
            b = 60;
          }
          else
          {
            b = 1;
          }
        }/* end if, berechne Eigenschaften der (aktuellen) Instanz*/
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Direction != 0)
        {
          SMC_OLCEnable[OLC_loop] ^= 0x3;
        }
        // The stop distance uses the same linear and continuous formulas as ELC.
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].TypCurve == 1) /* segmented */
        {
          StopDistanz[OLC_loop] = (p * p);
          StopDistanz[OLC_loop] /= (2 * n);
          StopDistanz[OLC_loop] *= resolution_factor;
          StopDistanz[OLC_loop] /= b;
        }
        else
        {
          if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].TypCurve == 2) /* continuous */
          {
            v_0 = (p >= 0 ? p : -p);
            a_Konstante = (j >= 0 ? j : -j);
            if (a_Konstante >= n)
            {
              a_Konstante = n;
            }
            v_n = a_Konstante * b;
            buf_1 = (long)v_n * v_n;
            buf_2 = buf_1 / a_diff_temp;
            buf_2 /= (2 * b * b);
            v_ende = v_0 + (int)buf_2;
            buf_1 = n;
            v = (buf_1 * buf_1 * buf_1) * b * b * b / (6 * a_diff_temp);
            v /= a_diff_temp;
            v /= (b * b * b * b);
            buf_1 = (long)v_ende * n;
            buf_2 = buf_1 * b / (a_diff_temp * b * b);
            a1 = buf_2 - v;
            buf_1 = (long)v_ende * v_ende;
            buf_1 /= n;
            buf_1 /= (2 * b);
            g = buf_1 - (buf_2 / 2);
            if ((j >= 0 && p >= 0) || (j <= 0 && p <= 0))
            {/* Beschleunigung und Geschwindigkeit haben dasselbe Vorzeichen  */
              buf_1 = (long)v_0 * v_n;
              buf_1 /= a_diff_temp;
              buf_1 /= (b * b);
              buf_2 = v_n;
              buf_2 = buf_2 * buf_2 * buf_2 / a_diff_temp;
              buf_2 /= a_diff_temp;
              buf_2 /= 4.0f;
              buf_2 /= (b * b);
              buf_2 /= (b * b);
              a2 = buf_1 + buf_2;
            }
            else
            {
              /* Beschleunigung und Geschwindigkeit haben unterschiedliche Vorzeichen */
              buf_1 = (long)v_0 * v_n;
              buf_1 /= a_diff_temp;
              buf_1 /= (b * b);
              buf_2 = v_n;
              buf_2 = buf_2 * buf_2 * buf_2 / (6 * a_diff_temp);
              buf_2 /= a_diff_temp;
              buf_2 /= (b * b);
              buf_2 /= (b * b);
              a2 = buf_2 - buf_1;
            }
            StopDistanz[OLC_loop] = (int)(a1 + v + g + a2);
            StopDistanz[OLC_loop] *= resolution_factor;
          }
        }
        // Mode 0x1 takes the limit from the current position plus or minus Pos once teach-in is
        // valid. Without a valid teach-in the limit equals the current position. Without Mode 0x1,
        // Pos is a fixed limit.
        if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Mode & 0x1) != 0)
        {/* Bestimme die Grenzposition abhängig vom Teach-In */
          if ((SMC_OLCEnable[OLC_loop] & 0x1) != 0 && OLCT_Valid[OLC_loop] == 1)
          { /* OLC + SMC und OLCT_Valid */
            grenz_position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
            grenz_position += this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos;
          }
          else
          {
            if ((SMC_OLCEnable[OLC_loop] & 0x2) != 0 && OLCT_Valid[OLC_loop] == 1)
            { /* OLC - SMC und OLCT_Valid */
              grenz_position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
              grenz_position -= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos;
            }
            else
            {
              /* Default-Setting*/
              grenz_position = (int)this.EmulatorForm.CoreCycle.getAxisPos(axis);
            }
          }
        }
        else
        {                           /* OLC1 */
          grenz_position = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos;
        }
        // p is an absolute speed, so any motion adds the stop distance. Only standstill subtracts
        // it.
        if (p > 0)
        {
          StopPos[OLC_loop] = position + StopDistanz[OLC_loop]; /* gehe von dem größeren Betrag aus */
        }
        else
        {
          StopPos[OLC_loop] = position - StopDistanz[OLC_loop];
        }
        // Enable bit 0 guards the upper side and bit 1 the lower side. With both set, both
        // comparisons apply.
        if (StopPos[OLC_loop] > grenz_position && ((SMC_OLCEnable[OLC_loop] & 0x1) != 0))
        { /* Grenzposition wird überschritten */
          bitmask = 0;
        }
        if (StopPos[OLC_loop] < grenz_position && ((SMC_OLCEnable[OLC_loop] & 0x2) != 0))
        { /* Grenzposition wird unterschritten */
          bitmask = 0;
        }
        if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Mode & 0x1) != 0)
        { /* OLC Teach-In */
          switch (OLCT_State[OLC_loop])
          {
            case 0:                       /* Anfangszustand */
              {
                // Only one instance may run its start-up sequence at a time. Instance 1 starts
                // locked and is released when instance 0 finishes this step.
                if (OLCT_Lock[OLC_loop] != 0)                    /* this instance executed on the other half */
                {
                  break;
                }
                int akt_stop_pos = 1;
                int akt_stop_neg = ~akt_stop_pos;
                OLCT_VFRAM_count[OLC_loop]++;
                // The initial wait lasts 12 calls before the instance is marked valid and moves to
                // waiting.
                if (OLCT_VFRAM_count[OLC_loop] >= 12)
                {
                  if (akt_stop_pos == ~akt_stop_neg)
                  {
                    OLCT_Ziel_Pos[OLC_loop] = akt_stop_pos;
                    OLCT_Valid[OLC_loop] = 1;
                  }
                  else
                  {
                    OLCT_Ziel_Pos[OLC_loop] = 0;
                    OLCT_Valid[OLC_loop] = 0;
                  }
                  if (OLC_loop == 0)
                  {
                    OLCT_Lock[1] = 0;
                  }                        /* Schalte TI1 frei */
                  OLCT_Lock[OLC_loop] = 1;                       /* Schalte TI0 ab */
                  OLCT_State[OLC_loop] = 1;
                }
                break;
              }
            case 1:                    /* Warten auf Start des Teach-In */
              {
                OLCT_ZSC_Enable[OLC_loop] = 0;
                OLCT_Timer[OLC_loop] = 0;                          /* Bedingung: Rücksetzung des Timeouts */
                OLCT_inputs2 = (uint)(OLCT_Enable[OLC_loop] & 0x2);            /* abzuwartetender Schrittmodus */
                OLCT_inputs1 = (uint)(OLCT_Enable[OLC_loop] & 0x1);             /* zu erfassender Messmodus */
                // A falling edge of the measure input while the step input is held starts
                // teach-in. The edge is found against last call's copy in OLCT_Enable_K1.
                if (OLCT_inputs1 == 0 && (OLCT_Enable_K1[OLC_loop] & 0x1) != 0 && OLCT_inputs2 != 0)
                {
                  OLCT_State[OLC_loop] = 2;
                }
                // The previous-input copy has to be updated on every call of these states, or the
                // next edge is missed or found twice.
                OLCT_Enable_K1[OLC_loop] = OLCT_Enable[OLC_loop];                  /* SMC_OLC[_k-1] = SMC_OLC[_k] */
                break;
              }
            case 2:
              {
                OLCT_ZSC_Enable[OLC_loop] = 1;                    /* Übergabe Aktivierung ZSC */
                OLCT_Valid[OLC_loop] = 0;
                OLCT_inputs2 = (uint)(OLCT_Enable[OLC_loop] & 0x2);
                OLCT_inputs1 = (uint)(OLCT_Enable[OLC_loop] & 0x1);
                if (OLCT_inputs1 != 0 && (OLCT_Enable_K1[OLC_loop] & 0x1) == 0 && OLCT_inputs2 != 0)
                {
                  OLCT_Timer[OLC_loop] = 0;
                  OLCT_State[OLC_loop] = 3;
                }
                OLCT_Enable_K1[OLC_loop] = OLCT_Enable[OLC_loop];
                // Each waiting state allows 375 calls. After that, state 6 is held until
                // A_DriveOLC_Reset or init.
                if (OLCT_Timer[OLC_loop] >= 375) OLCT_State[OLC_loop] = 6;       /* Timeout */
                OLCT_Timer[OLC_loop]++;
                // Releasing the step input in state 2 aborts teach-in.
                if (OLCT_inputs2 == 0) OLCT_State[OLC_loop] = 6;
                break;
              }
            case 3:
              {
                OLCT_ZSC_Enable[OLC_loop] = 1;                    /* Übergabe Aktivierung ZSC */
                OLCT_inputs2 = (uint)(OLCT_Enable[OLC_loop] & 0x2);
                OLCT_inputs1 = (uint)(OLCT_Enable[OLC_loop] & 0x1);
                // A falling edge of the step input, with measure held, moves on to capturing the
                // position.
                if (OLCT_inputs2 == 0 && (OLCT_Enable_K1[OLC_loop] & 0x2) != 0 && OLCT_inputs1 != 0)
                {
                  OLCT_Timer[OLC_loop] = 0;
                  OLCT_State[OLC_loop] = 4;
                }
                OLCT_Enable_K1[OLC_loop] = OLCT_Enable[OLC_loop];
                if (OLCT_Timer[OLC_loop] >= 375) OLCT_State[OLC_loop] = 6;       /* Timeout */
                OLCT_Timer[OLC_loop]++;
                break;
              }
            case 4:                           /* Zielposition erfassen */
              {
                OLCT_ZSC_Enable[OLC_loop] = 1;
                // Positions are accepted only on the side that the enable bits select, relative to
                // Pos.
                if ((SMC_OLCEnable[OLC_loop] & 0x2) != 0)
                {
                  if (position >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos)
                  {
                    OLCT_Ziel_Pos[OLC_loop] = position;
                  }
                }
                else if ((SMC_OLCEnable[OLC_loop] & 0x1) != 0)
                {
                  if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis - 1].Messlaenge * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis - 1].FaktorPos >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos)
                  {
                    OLCT_Ziel_Pos[OLC_loop] = position;
                  }
                }
                else if (position >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos
                    && this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis - 1].Messlaenge * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis - 1].FaktorPos >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.OLC[OLC_loop].Pos)
                {
                  OLCT_Ziel_Pos[OLC_loop] = position;
                }
                OLCT_inputs2 = (uint)(OLCT_Enable[OLC_loop] & 0x2);
                OLCT_inputs1 = (uint)(OLCT_Enable[OLC_loop] & 0x1);
                // A rising edge of the step input ends capture. This instance is unlocked, and
                // instance 0 finishing locks instance 1.
                if (OLCT_inputs2 != 0 && (OLCT_Enable_K1[OLC_loop] & 0x2) == 0 && OLCT_inputs1 != 0)
                {
                  OLCT_Timer[OLC_loop] = 0;
                  OLCT_VFRAM_count[OLC_loop] = 0;
                  OLCT_Lock[OLC_loop] = 0;                     /* Sperrung dieser Instanz */
                  if (OLC_loop == 0)
                  {
                    OLCT_Lock[1] = 1;
                  }
                  OLCT_State[OLC_loop] = 5;            /* Setze OLC_Status = Fertig */
                }
                OLCT_Enable_K1[OLC_loop] = OLCT_Enable[OLC_loop];                  /* SMC_OLC[_k-1] = SMC_OLC[_k] */
                if (OLCT_Timer[OLC_loop] >= 375) OLCT_State[OLC_loop] = 6;       /* Timeout */
                OLCT_Timer[OLC_loop]++;
                break;
              }
            case 5: /* OLC_Status == Fertig? */
              {
                OLCT_ZSC_Enable[OLC_loop] = 0;
                if (OLCT_Lock[OLC_loop] == 0)
                { /* if this instance executed on the other half */
                  OLCT_VFRAM_count[OLC_loop]++;
                  // After 3 more calls the result becomes valid and the state machine waits for
                  // the next teach-in.
                  if (OLCT_VFRAM_count[OLC_loop] >= 3)
                  {
                    OLCT_Valid[OLC_loop] = 1;
                    OLCT_State[OLC_loop] = 1;
                  }
                }
                break;
              }
            case 6: /* Teach-In fehlgeschlagen */
              break;
            default:
              break;
          }
        }
        if (h_In_ACTSpeed == 0) bitmask = 0;
        if (bitmask == 0)
        {
          OLCOutRegister &= (byte)(bitmaske ^ 0x3);
        }
        bitmaske <<= 1;
      }
      /* asynchronen Ausgang anlegen */
      OLCOutRegister_PA &= OLCOutRegister;
      return OLCOutRegister;
    }

    /// <summary>
    /// Gets the stop position in mm or °.
    /// </summary>
    /// <param name="axis_no">The axis number.</param>
    public int A_GetStopPositionOLC(int axis_no)
    {
      return StopPos[axis_no];
    }

    /// <summary>
    /// Resets the OLCOutRegister
    /// </summary>
    public void A_DriveOLC_Reset()
    {
      OLCOutRegister_PA = 0x3;
      SMC_OLCEnable[0] = 0;
      SMC_OLCEnable[1] = 0;
      // Reset returns teach-in to waiting (state 1), not to the start-up state 0, so valid results
      // and locks are kept.
      OLCT_State[0] = 1;
      OLCT_State[1] = 1;
      OLCT_Enable[0] = 0;
      OLCT_Enable[1] = 0;
      OLCT_Enable_K1[0] = 0;
      OLCT_Enable_K1[1] = 0;
      OLCT_ZSC_Enable[0] = 0;
      OLCT_ZSC_Enable[1] = 0;
    }

    /// <summary>
    /// Initiates the overrange limit switch.
    /// </summary>
    public void A_DriveOLC_Init()
    {
      OLCOutRegister = 0x3;
      OLCOutRegister_PA = 0x3;
      StopPos[0] = 0;
      StopPos[1] = 0;
      StopDistanz[0] = 0;
      StopDistanz[1] = 0;
      SMC_OLCEnable[0] = 0;
      SMC_OLCEnable[1] = 0;
      A_DriveOLC_TeachIn_Init();
    }

    /// <summary>
    /// Initiates the teach-in.
    /// </summary>
    public void A_DriveOLC_TeachIn_Init()
    {
      OLCT_State[0] = 0;
      OLCT_State[1] = 0;
      OLCT_ZSC_Enable[0] = 0;
      OLCT_ZSC_Enable[1] = 0;
      OLCT_Enable[0] = 0;
      OLCT_Enable[1] = 0;
      OLCT_Enable_K1[0] = 0;
      OLCT_Enable_K1[1] = 0;
      OLCT_Timer[0] = 0;
      OLCT_Timer[1] = 0;
      OLCT_Valid[0] = 0;
      OLCT_Valid[1] = 0;
      OLCT_VFRAM_count[0] = 0;
      OLCT_VFRAM_count[1] = 0;
      OLCT_Lock[0] = 0;
      // Instance 1 starts locked, so instance 0 runs its start-up sequence first.
      OLCT_Lock[1] = 1;		             /* OLC_Teach_Priority = 1 */
    }

    /// <summary>
    /// Get the actual OLC result.
    /// </summary>
    /// <returns>Returns the actual OLC result.</returns>
    private byte A_Get_OLC_result()
    {
      return OLCOutRegister_PA;
    }

    /// <summary>
    /// Safely limited speed.
    /// </summary>
    /// <param name="offset">The position offset.</param>
    internal byte DriveSLS(int offset)
    {
      // All eight MSC bits start released. Bit i belongs to MSC instance i.
      MSCOutRegister = 0xFF;
      uint mask, bitmaske;
      int akt_speed;
      int akt_acc;
      int n;
      uint ESS_index;
      int axis_no;
      uint y;
      // MSC thresholds handed to ESS are rebuilt from 0x7FFF each cycle. Only instances active in
      // this cycle lower them, and DriveSSX reads them later in the same loop.
      Reset_ESS_von_MSC_Schwellen();
      for (axis_no = 0; axis_no < 8; axis_no++)
      {
        mask = this.EmulatorForm.CoreCycle.getSignalValue(108, true);
        bitmaske = (uint)Math.Pow(2.0d, (double)axis_no);

        if ((mask & bitmaske) != 0) //MSC-Bit aktiv
        {
          int Direction;
          byte axis = (byte)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Axis;
          Direction = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].General_flags & 0x1;
          /* aktuelle Geschwindigkeit/Beschleunigung auffüllen */
          int position_test = 1;
          akt_speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)));
          akt_acc = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc((byte)(axis + 1)));
          y = 1;
          n = 1;
          // Each axis owns two ESS slots, 2 × axis and 2 × axis + 1. Mode selects the second slot
          // through the wrapper's bit 3.
          ESS_index = (uint)axis << 1;
          uint wrapper = Wrapper_SSX_Mode((uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Mode);
          if ((wrapper & 0x8) != 0) /* zweites Element übergeben */
            ESS_index++;
          // With an ESS link, the instance first passes through states 1 and 2 without its own
          // speed checks (n = 0). It offers SpeedMax as the ESS threshold while its bit in signal
          // 12 is set.
          if ((wrapper & 0xC) != 0) /* TM ESS gesetzt */
          { /* Reset MSC-ESS-State */
            uint ess_state = Get_ESS_State(ESS_index, 0);
            // An ESS in override (state 9) always trips the linked MSC.
            if (ess_state == 9) /* Override-Mode */
            {
              y = 0;
            }
            if (MSC_state[(axis_no)] == 1) /* Zustand auf MSC_AUS */
            {
              n = 0;
              if ((mask & bitmaske & this.EmulatorForm.CoreCycle.getSignalValue(12, false)) != 0)
              {
                // Put_ESS_von_MSC_Schwellen keeps the lowest threshold offered, so with several
                // linked MSCs the smallest SpeedMax wins.
                Put_ESS_von_MSC_Schwellen(ESS_index, (uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].SpeedMax);
              }
              MSC_state[axis_no] = 2;
            }
            else
            {
              if (MSC_state[(axis_no)] == 2)
              {  /* Zustand auf MSC_VOR */
                n = 0;
                if ((mask & bitmaske & this.EmulatorForm.CoreCycle.getSignalValue(12, false)) != 0)
                {
                  Put_ESS_von_MSC_Schwellen(ESS_index, (uint)this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].SpeedMax);
                }
                // MSC state 3 is reached when the ESS drops back to state 1. From then on this
                // instance runs its own speed checks.
                if (ess_state == 1) /* ESS out */
                {
                  MSC_state[axis_no] = 3;
                }
              }
            }
          } /* Ende TM ESS*/
          if (n == 1)
          {
            if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Mode & 0x1) != 0) /* Teste ob Geschwindigkeit überwacht wird */
            {
              if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Mode & 0x40) != 0) /* Überschleiftaktik ist aktiviert */
              {
                // Overspeed buffer slot equals the MSC index, 0–7.
                if (A_Overspeed_Limit_Processing(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Axis,
                    this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].SpeedMax,
                    this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].AccMax,
                    (uint)axis_no) != 0)
                {
                  y = 0;
                }
              }
              else
              {
                // Unlike PSC, reaching SpeedMax exactly already trips.
                if (akt_speed >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].SpeedMax)
                {
                  y = 0;
                }
              }
            }
            /* Teste auf Beschleunigung (Mode 2) */
            if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Mode & 0x2) != 0 && akt_acc >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].AccMax)
            {
              y = 0;
            }
          } /* end if n == 1 */
          /* Teste SLA-Status */
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.MSC[axis_no].Mode & 0x1000) != 0)
          {
            // Mode 0x1000 replaces all earlier results with the SLA bit for this index. This
            // includes a trip from ESS override.
            y = SLA_GetStatus((uint)axis_no);
          }
          // A Direction flag of 0 always trips this instance, whatever the speed.
          if (position_test == 0 || Direction == 0)
          {
            y = 0;
          }
          /* Entscheidungswand für Geschwindigkeitsgrenzrichtigkeit */
          if (y == 0)
          {
            MSCOutRegister &= (byte)(bitmaske ^ 0xFF);
          }
        }
        else
        {
          // An inactive instance restarts from MSC state 1 and an empty overspeed buffer when it
          // becomes active again.
          MSC_state[axis_no] = 1;                  /* auf MSC-Status aus setzen */
          A_Clear_FilterBuffer((uint)axis_no);             /* Overspeed-Puffer auf 0 setzen */
        }                                       /* end if MSC gesetzt */
      }
      /* Asynchronen Ausgang anlegen */
      MSCOutRegister_PA &= MSCOutRegister;
      return MSCOutRegister;
    }

    /// <summary>
    /// Gets the wrapper ssx mode.
    /// </summary>
    /// <param name="Mode_Config">The mode config.</param>
    /// <returns></returns>
    public uint Wrapper_SSX_Mode(uint Mode_Config)
    {
      uint enabled = 0;
      // Mode bits 0x14 select the first ESS slot (0x4). Bits 0x28 select the second (0x8). If both
      // groups are set, the first wins.
      if ((Mode_Config & 0x14) != 0)
      {
        enabled = 0x4;
      }
      else if ((Mode_Config & 0x28) != 0)
      {
        enabled = 0x8;
      }
      return enabled;
    }

    /// <summary>
    /// _SLA_GetStatus
    /// </summary>
    /// <param name="uiIndex"></param>
    public uint SLA_GetStatus(uint uiIndex)
    {
      // Returns bit uiIndex of the SLA state word.
      return (uint)(((uiSlaState) / (uint)Math.Pow(2, uiIndex)) & 1);
    }

    /// <summary>
    /// Called to init the channels.
    /// </summary>
    public void A_DriveMSC_Init()
    {
      MSCOutRegister = 0xFF;
      MSCOutRegister_PA = 0xFF;
      for (uint i = 0; i < 8; i++)
      {
        MSC_state[i] = 1;
      }
    }

    /// <summary>
    /// Gets the actual MSC result.
    /// </summary>
    /// <returns>Returns the actual MSC result.</returns>
    public byte A_Get_MSC_result()
    {
      return MSCOutRegister_PA;
    }

    /// <summary>
    /// Resets the MSCOutRegister.
    /// </summary>
    public void A_DriveMSC_Reset()
    {
      MSCOutRegister_PA = 0xFF;
    }

    /* 
     * Speed Zero Range monitors whether motor stall.
     */
    /// <summary>
    /// Safely targeted speed.
    /// </summary>
    /// <param name="offset">The axis offset.</param>
    internal byte DriveSOS(int offset)
    {
      // Both ZSC bits start released. Bit i belongs to instance i, and a Direction flag of 0 trips
      // the instance every cycle.
      ZSCOutRegister = 0x3;
      uint i, Richtung, bitmaske;
      int p, derzeitige_position, akt_speed, akt_acc, distance_moved, position_differenz, i2;
      uint z, steuerung_channel, bitand, axis;

      for (i = 0; i < 2; i++)
      {
        axis = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Axis;
        z = 1;
        Richtung = (uint)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].General_flags & 0x1);
        bitmaske = (uint)Math.Pow(2.0d, (double)i);
        steuerung_channel = this.EmulatorForm.CoreCycle.getSignalValue(105, true);
        bitand = 1;
        if ((steuerung_channel & bitmaske) != 0)
        {                                       /* aktuelle Geschwindigkeit/Beschleunigung/Position auffüllen */
          derzeitige_position = (int)this.EmulatorForm.CoreCycle.getAxisRelPosition((byte)(axis + 1));
          akt_speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)));
          akt_acc = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisAcc((byte)(axis + 1)));
          bool status_axis_change = this.EmulatorForm.CoreCycle.getAxisAlignChange((byte)(axis + 1));
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Mode & 0x4) != 0) /* Hier wird die Position überprüft */
          {
            /* Position wird beim ersten Mal eingelesen */
            if ((FlankeZSC[i] == 0 || status_axis_change != false))
            {
              FlankeZSC[i] = 1;
              p = ZSCPosition[i];
              ZSCPosition[i] = derzeitige_position;
              if (status_axis_change != false)
              {
                if (derzeitige_position < p)   /* kleinere Positions schwelle aktiv*/
                {
                  ZSCPosition[i] = ZSCPosition[i] - ZSCPosDiff[i];    /* immer Differenz abziehen! */
                }
                else
                {              /* oder größere Positionsschwelle aktiv */
                  ZSCPosition[i] = ZSCPosition[i] + ZSCPosDiff[i];    /* immer Differenz addiert */
                }
              }                    /* Position anpassen*/
              // Same plausibility rule as DMC: a reference below 0 or above twice the current
              // position trips.
              if ((ZSCPosition[i] < 0) || (ZSCPosition[i] > (derzeitige_position << 1)))
              {
                z = 0;     /* normaler Achsdurchlauf? */
              }
            }
            /* Berechne die Veränderung in Abhängigkeit von SSI-Encoder */
            if (Check_SingleTurn_Verarbeitung(axis) != 0) //SSI Encoder
            {
              // Half and full turn in position units. The distance is measured along the shorter
              // way round, and a full turn counts as 0.
              position_differenz = 180 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang/2 */
              i2 = 360 * this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Axis[axis].FaktorPos; /* Achsumfang */
              /* Überprüfung der aktuellen Position im SSI */
              if (derzeitige_position <= position_differenz) /* Achse im positiven Positionsbereich */
              {
                if ((derzeitige_position <= ZSCPosition[i]) && (ZSCPosition[i] < (derzeitige_position + position_differenz)))
                {
                  distance_moved = ZSCPosition[i] - derzeitige_position;
                }
                else
                {
                  if (ZSCPosition[i] < derzeitige_position)
                  {
                    distance_moved = derzeitige_position - ZSCPosition[i];
                  }
                  else
                  {
                    distance_moved = derzeitige_position + (i2 - ZSCPosition[i]);
                  }
                }
              }
              else
              { /* derzeitige_position > position_differenz */
                if ((derzeitige_position > ZSCPosition[i]) && (ZSCPosition[i] >= (derzeitige_position - position_differenz)))
                {
                  distance_moved = derzeitige_position - ZSCPosition[i];
                }
                else
                {
                  if (ZSCPosition[i] > derzeitige_position)
                  {
                    distance_moved = ZSCPosition[i] - derzeitige_position;
                  }
                  else
                  {
                    distance_moved = i2 - derzeitige_position + ZSCPosition[i];
                  }
                }
              }
              /* distance_moved auf 0 setzen wenn Überlauf übersprungen wird */
              if (distance_moved == i2 || distance_moved == -i2)
              {
                distance_moved = 0;
              }
            } /* Ende Achs_Einlesemodus */
            else
            {
              if (ZSCPosition[i] >= derzeitige_position)
              {
                distance_moved = ZSCPosition[i] - derzeitige_position;
              }
              else
              {
                distance_moved = derzeitige_position - ZSCPosition[i];
              }
              /*Sicherung der berechneten Positionsdifferenz bei einem Achssynchronisationslauf */
              ZSCPosDiff[i] = distance_moved;
            }
            // Limit serves as both the distance bound here and the speed bound below. Equal values
            // pass.
            if (distance_moved > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Limit)
            {
              z = 0;
            }
            if (bitand == 0)
            {
              z = 0;
            }
          }
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Mode & 0x1) != 0) /* Hier ist die Geschwindigkeit überprüfbar */
          {
            if (akt_speed > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Limit)
            {
              z = 0;
            }
          }
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Mode & 0x2) != 0) /* Hier ist die Beschleunigung überprüfbar */
          {
            if (akt_acc > this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[i].Acc)
            {
              z = 0;
            }
          }
        }
        else
        { /* ZSC nicht gewählt / SMx_ZSC = 0 */
          // Leaving ZSC clears the teach flag, so the next activation takes a fresh reference.
          FlankeZSC[i] = 0;
          ZSCPosDiff[i] = 0;
        }
        if (Richtung == 0)
        {
          z = 0;
        }
        if (z == 0)
        {
          ZSCOutRegister &= (byte)(bitmaske ^ 0x3);
        }
      }
      /* asynchronen Ausgang anlegen */
      ZSCOutRegister_PA &= ZSCOutRegister;
      return ZSCOutRegister;
    }

    /// <summary>
    /// Initiates the ZSC.
    /// </summary>
    public void A_DriveZSC_Init()
    {
      ZSCOutRegister = 0x3;
      ZSCOutRegister_PA = 0x3;
      for (uint i = 0; i < 2; i++)
      {
        FlankeZSC[i] = 0;
        ZSCPosition[i] = 0;
        ZSCPosDiff[i] = 0;
      }
    }

    /// <summary>
    /// Gets the actual ZSC result.
    /// </summary>
    /// <returns>Returns the actual ZSC result.</returns>
    public byte A_Get_ZSC_result()
    {
      return ZSCOutRegister_PA;
    }

    /// <summary>
    /// Resets the ZSCOutRegister.
    /// </summary>
    public void A_DriveZSC_Reset()
    {
      ZSCOutRegister_PA = 0x3;
    }

    /// <summary>
    /// Safe speed operation.
    /// </summary>
    /// <param name="offset">The axis offset.</param>
    internal byte DriveSSX(int offset)
    {
      // Four ESS bits start released. The latched copy is only updated inside
      // Statusumschaltung_Profilueberwachung.
      ESSOutRegister = 0xF;
      int n, LSH_Wert, buf, p, i, axis_no;
      uint ess_bitmaske, mode, ESS_M;
      uint SMC_ESSEnable = 0, position_check;
      position_check = 1;
      for (ESS_M = 0; ESS_M < 4; ESS_M++)
      {
        SMC_ESSEnable = this.EmulatorForm.CoreCycle.getSignalValue(104, true);
        ess_bitmaske = (uint)Math.Pow(2.0d, (double)ESS_M);
        SMC_ESSEnable &= ess_bitmaske;
        // ESS 0 and 1 belong to axis 0, and ESS 2 and 3 to axis 1.
        axis_no = (int)(ESS_M >> 1);
        position_check = 1;
        // Nonzero when the axis speed is at or above the lowest MSC threshold offered to this ESS
        // in this cycle.
        LSH_Wert = A_MSC_Schwellenberechnung(ESS_M, (uint)axis_no);
        buf = this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].AccMax;
        // General_flags bit 4 adds a second pass with mode 1, which monitors underspeed. Without
        // it only mode 0, overspeed, runs.
        byte index = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].General_flags & 0x10);
        index >>= 4;
        for (mode = 0; mode <= index; mode++) /* ESS_Mode = Vorwaerts/Rueckwaerts als 2. Durchlauf */
        {
          int TM_ESSStatus = ess[ESS_M, mode].TM_ESSStatus;
          switch (TM_ESSStatus)
          { /* Switch für Temporal Mehtods*/
            case 1:                      /*TM_ESSStatus = OUT? */
              {
                ess_basic[ESS_M].latenzzeit = 0;
                ess[ESS_M, mode].acc_akt = 0;
                ess[ESS_M, mode].v_von_acc = 0;
                ess[ESS_M, mode].v_grenze_akt = 0;
                ess[ESS_M, mode].acc_diff_ctr = 0;
                ess[ESS_M, mode].acc_akt_grenze = 0;
                // A threshold of 0x7FFF means no request. 0 marks an explicit request through the
                // enable input, and values in between come from MSC.
                ess[ESS_M, mode].ESS_Schwelle = 0x7FFF; /* Anforderungslevel auf maximalen Wert */
                ess[ESS_M, mode].count = 0;
                ess_basic[ESS_M].acc_trigger = (int)this.EmulatorForm.CoreCycle.getAxisAcc((byte)(axis_no + 1));
                // The accepted starting acceleration is limited to a tenth of AccMax, and to at
                // least 1. For example, AccMax 55 gives 5. Any value over the limit is replaced by
                // the positive limit.
                i = buf / 10;
                if (i == 0) i++;
                if (Math.Abs(ess_basic[ESS_M].acc_trigger) > i)
                {
                  ess_basic[ESS_M].acc_trigger = i;
                }                                   /* begrenzen der Übernahmebeschleunigung*/
                // Either an MSC threshold exceeded or the ESS enable bit starts supervision.
                if (LSH_Wert != 0 || SMC_ESSEnable != 0)     /* ist LSH soft oder hard überschritten? */
                {
                  TM_ESSStatus = 2;                     /* Setze Status MSC_ESS on */
                }
                break;
              }
            case 2:                  /* TM_ESSStatus = TM_INIT */
              {
                if (SMC_ESSEnable != 0)
                {
                  ess[ESS_M, mode].ESS_Schwelle = 0;
                }
                else if (LSH_Wert != 0)
                {
                  ess[ESS_M, mode].ESS_Schwelle = ess_basic[ESS_M].ESS_MSC_Schwelle;
                }
                else
                {
                  TM_ESSStatus = 1;                 /* Status auf OUT setzen */
                }
                n = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis_no + 1));
                if (mode == 0)
                {
                  // Latency is counted in steps of 8 per cycle. Once it reaches Latenztime it is
                  // held at 8, so later passes in state 2 fire on the next cycle.
                  ess_basic[ESS_M].latenzzeit += 8;
                  if (ess_basic[ESS_M].latenzzeit >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].Latenztime) /* ESS-Reaktionszeit */
                  { /* Erzeugung des Geschwindigkeit-Beschleunigungs-Verlaufes */
                    ess_basic[ESS_M].latenzzeit = 8; /* hold the latency time endless */
                    if (n >= 0)
                    {
                      // The starting limit is current speed plus tolerance, away from zero. Speed
                      // 1000 with tolerance 50 gives 1050, and −1000 gives −1050.
                      ess[ESS_M, mode].v_trigger = n + this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].SpeedTolerance;
                    }
                    else
                    {
                      ess[ESS_M, mode].v_trigger = n - this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].SpeedTolerance;
                    }
                    ess[ESS_M, mode].acc_akt = ess_basic[ESS_M].acc_trigger;
                    /* Auswerten des Typs - linear oder continous */
                    if (((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].TypCurve & 1) != 0))
                    { TM_ESSStatus = 3; } /* linear*/
                    else if (((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].TypCurve & 2) != 0))
                    { TM_ESSStatus = 4; } /* continous profil */
                  }
                }
                else
                { /* ESS Unterschreitung */
                  // The underspeed pass starts at speed minus tolerance toward zero. It is clamped
                  // at 0 so the limit cannot change sign.
                  if (n >= 0)
                  {
                    ess[ESS_M, mode].v_trigger = n - this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].SpeedTolerance;
                    if (ess[ESS_M, mode].v_trigger < 0)
                    {
                      ess[ESS_M, mode].v_trigger = 0;
                    }
                  }
                  else
                  {
                    ess[ESS_M, mode].v_trigger = n + this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].SpeedTolerance;
                    if (ess[ESS_M, mode].v_trigger > 0)
                    {
                      ess[ESS_M, mode].v_trigger = 0;
                    }
                  }
                  ess[ESS_M, mode].acc_akt = ess_basic[ESS_M].acc_trigger;
                  /* Auswerten des Typs - linear oder continous */
                  if (((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].TypCurve & 1) != 0))
                  { TM_ESSStatus = 3; } /* linear Profilverlauf */
                  else if (((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].TypCurve & 2) != 0))
                  { TM_ESSStatus = 4; } /* continous Profilverlauf */
                }
                break;
              }
            case 3:                                   /* lineare Absenkung der Grenzgeschwindigkeit */
              {
                // The limit drops by AccMax / 10 per cycle on average. v_von_acc keeps the tenths,
                // so AccMax 50 lowers it by 5 per cycle and after 4 cycles the drop is 200 / 10 =
                // 20.
                ess[ESS_M, mode].v_von_acc = ess[ESS_M, mode].v_von_acc + buf;
                p = (int)ess[ESS_M, mode].v_von_acc / 10;
                ess[ESS_M, mode].v_grenze_akt = Berechne_Grenzgeschwindigkeit(ESS_M, mode, p);
                TM_ESSStatus = (int)Statusumschaltung_Profilueberwachung(ESS_M, mode, (uint)axis_no, SMC_ESSEnable, ess_bitmaske, (uint)TM_ESSStatus, (uint)LSH_Wert);
                break;
              }
            case 4:                             /* continous Erhöhung der Beschleunigung */
              {
                // The jerk phase raises acceleration over AccDiffMax cycles before switching to a
                // constant slope in state 5.
                if (ess[ESS_M, mode].acc_diff_ctr < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].AccDiffMax)
                {
                  ess[ESS_M, mode].acc_diff_ctr++;
                }
                else
                {
                  TM_ESSStatus = 5;
                }
                /* Anlegen der Grenzwerte */
                ess[ESS_M, mode].v_von_acc = Berechne_Aktuelle_S_Geschwindigkeitsprofil(ESS_M, mode, buf, (int)ess[ESS_M, mode].v_von_acc);
                p = (int)ess[ESS_M, mode].v_von_acc / 10;
                ess[ESS_M, mode].v_grenze_akt = Berechne_Grenzgeschwindigkeit(ESS_M, mode, p);
                // When the limit falls below the midpoint between trigger speed and threshold, the
                // acceleration ramps down. Trigger 1000 and threshold 200 give a midpoint of 600.
                if (Math.Abs(((Math.Abs(ess[ESS_M, mode].v_trigger) - ess[ESS_M, mode].ESS_Schwelle) >> 1) + ess[ESS_M, mode].ESS_Schwelle) > Math.Abs(ess[ESS_M, mode].v_grenze_akt))
                {
                  if (ess[ESS_M, mode].acc_diff_ctr >= 1)
                  {
                    ess[ESS_M, mode].acc_diff_ctr--;
                  }
                  TM_ESSStatus = 6; /* Wechsel zum Abbau der Beschleunigung */
                }
                // The state transition check runs after the state's own change and may override
                // it, for example to override (9) or hold (8).
                TM_ESSStatus = (int)Statusumschaltung_Profilueberwachung(ESS_M, mode, (uint)axis_no, SMC_ESSEnable, ess_bitmaske, (uint)TM_ESSStatus, (uint)LSH_Wert);
                break;
              }
            case 5:                            /* Absenkung mit fixer Beschleunigung */
              {
                ess[ESS_M, mode].v_von_acc = ess[ESS_M, mode].v_von_acc + buf;
                p = (int)ess[ESS_M, mode].v_von_acc / 10;
                ess[ESS_M, mode].v_grenze_akt = Berechne_Grenzgeschwindigkeit(ESS_M, mode, p);
                // Starts ramping the acceleration down once the remaining speed margin is no more
                // than the speed the ramp-down would still remove. For example, AccMax 50 with
                // counter 4 gives (200 >> 1) / 10 = 10 above the threshold.
                if ((((buf * ess[ESS_M, mode].acc_diff_ctr) >> 1) / 10) + ess[ESS_M, mode].ESS_Schwelle >= Math.Abs(ess[ESS_M, mode].v_grenze_akt))
                {
                  TM_ESSStatus = 6;
                }
                TM_ESSStatus = (int)Statusumschaltung_Profilueberwachung(ESS_M, mode, (uint)axis_no, SMC_ESSEnable, ess_bitmaske, (uint)TM_ESSStatus, (uint)LSH_Wert);
                ess[ESS_M, mode].count++;
                break;
              }
            case 6:                            /* Abbau der Beschleunigung */
              {
                if (ess[ESS_M, mode].acc_diff_ctr > 1)
                {
                  ess[ESS_M, mode].acc_diff_ctr--;
                }
                ess[ESS_M, mode].v_von_acc = Berechne_Aktuelle_S_Geschwindigkeitsprofil(ESS_M, mode, buf, (int)ess[ESS_M, mode].v_von_acc);
                p = (int)ess[ESS_M, mode].v_von_acc / 10;
                ess[ESS_M, mode].v_grenze_akt = Berechne_Grenzgeschwindigkeit(ESS_M, mode, p);
                TM_ESSStatus = (int)Statusumschaltung_Profilueberwachung(ESS_M, mode, (uint)axis_no, SMC_ESSEnable, ess_bitmaske, (uint)TM_ESSStatus, (uint)LSH_Wert);
                break;
              }
            case 8:  // MSC wird erst zurückgenommen wenn der ESS zurückgesetzt wird
              {
                // Only the overspeed pass decides how to leave the hold state. The underspeed pass
                // copies its state from pass 0.
                if (mode == 0)
                {
                  if (ess[ESS_M, mode].ESS_Schwelle != 0)  /* Test ob jemand den Process beendet hat */
                  {
                    TM_ESSStatus = 1;
                  }
                  else if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_M].Typ == 1)
                  {			/* erzwinge einen "override" für ESS-Typ 1 */
                    ESSOutRegister &= (byte)(ess_bitmaske ^ 0xFFFF);
                    if (SMC_ESSEnable == 0)
                    {
                      TM_ESSStatus = 1;                      /* falls der Schalter losgelassen wurde, wechselt der Status auf OUT */
                    }
                  }
                  else if (SMC_ESSEnable == 0)
                  {
                    TM_ESSStatus = 1;                      /* falls der Schalter losgelassen wurde, wechselt der Status auf OUT */
                  }
                }
                else
                {
                  // Pass 0 has already been processed this cycle, so pass 1 takes its new state.
                  TM_ESSStatus = ess[ESS_M, 0].TM_ESSStatus;
                }
                break;
              }
            case 9:  /* Override */
              {
                // Override keeps this ESS bit cleared until the enable input is released.
                ESSOutRegister &= (byte)(ess_bitmaske ^ 0xFFFF);
                if (SMC_ESSEnable == 0)
                {
                  TM_ESSStatus = 1;						/* falls der Schalter losgelassen wurde, wechselt der Status auf OUT */
                }
                break;
              }
          } /* end switch */
          // Stored as a byte. All state values used here are below 10.
          ess[ESS_M, mode].TM_ESSStatus = (byte)TM_ESSStatus;
        } /* end for */

        /* aktuelle Anhalteposition */
        if (position_check == 0)
        {
          ESSOutRegister &= (byte)(ess_bitmaske ^ 0xFFFF);
        }
      } /* end state machine Überschreitungsflag*/

      return ESSOutRegister;
    }

    /// <summary>
    /// Parameterset for MSC.
    /// </summary>
    /// <param name="ESS_Nummer">The element Number.</param>
    /// <param name="axis_no">The axis number.</param>
    public int A_MSC_Schwellenberechnung(uint ESS_Nummer, uint axis_no)
    {
      int tm_position_status;
      // The axis index is 0-based and converted to the 1-based CoreCycle axis here.
      if ((int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)axis_no + 1)) >= ess_basic[ESS_Nummer].ESS_MSC_Schwelle)
      {
        tm_position_status = 1; /*MSC-Trigger = Ein */
      }
      else
      {
        tm_position_status = 0;  /* MSC-Trigger =  Aus */
      }
      return tm_position_status;
    }

    /// <summary>
    /// Calculates the actual boundary speed.
    /// </summary>
    /// <param name="ii">The instance.</param>
    /// <param name="kk">The channel.</param>
    /// <param name="delta_speed">The delta speed.</param>
    /// <returns>Returns the actual boundary speed.</returns>
    public int Berechne_Grenzgeschwindigkeit(uint ii, uint kk, int delta_speed)
    {
      // The limit moves from the trigger speed toward zero by delta_speed but never passes the
      // threshold. Trigger 1000, delta 300 and threshold 800 give 800.
      int tempo_limit;
      if (ess[ii, kk].v_trigger >= 0) /* positive Bewegung */
      {
        tempo_limit = ess[ii, kk].v_trigger - delta_speed;
        if (tempo_limit < ess[ii, kk].ESS_Schwelle)
        {
          tempo_limit = ess[ii, kk].ESS_Schwelle;
        }
      }
      else
      { /* Negative Bewegung */
        tempo_limit = ess[ii, kk].v_trigger + delta_speed;
        if (tempo_limit > ess[ii, kk].ESS_Schwelle)
        {
          tempo_limit = ess[ii, kk].ESS_Schwelle;
        }
      }
      return tempo_limit;
    }

    /// <summary>
    /// Switches from one mode to another.
    /// </summary>
    /// <param name="ii">The instance.</param>
    /// <param name="kk">The channel.</param>
    /// <param name="axis">The axis.</param>
    /// <param name="enable_flag">The enable flag.</param>
    /// <param name="bitmaske">The bit mask.</param>
    /// <param name="aktueller_state">The aktueller state.</param>
    /// <param name="MSC_Trigger">0..1.</param>
    public uint Statusumschaltung_Profilueberwachung(uint ii, uint kk, uint axis, uint enable_flag, uint bitmaske,
        uint aktueller_state, uint MSC_Trigger)
    {
      uint next_state = aktueller_state;
      int tempo;
      // An active enable input forces the threshold to 0, so the limit runs all the way down to
      // standstill.
      if ((enable_flag & bitmaske) != 0) { ess[ii, kk].ESS_Schwelle = 0; }      /*Test/Diss-Abfrage TRUE*/
      if (Math.Abs(ess[ii, kk].v_grenze_akt) <= ess[ii, kk].ESS_Schwelle)
      { /* limit ist erreicht */
        // On reaching a threshold above the MSC threshold, ramping continues to the MSC threshold.
        // Only at the final threshold does the ESS hold in state 8.
        if (ess[ii, kk].ESS_Schwelle > ess_basic[ii].ESS_MSC_Schwelle)  /* Auf MSC-Schwelle tasten */
        {
          ess[ii, kk].ESS_Schwelle = ess_basic[ii].ESS_MSC_Schwelle; /* Resetting to MSC speed*/
        }
        else
        {
          next_state = 8;
        }
      }
      else if (ess[ii, kk].ESS_Schwelle == 0) /*Test/Diss-Abfrage TRUE*/
      {
        if (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].Typ == 2)
        {/* Type = StopKat2? */
          tempo = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)); /* wirkliche Geschwindigkeit */
          // For type 2, a reversal against the trigger direction, or a limit below half the speed
          // tolerance while ZSC position monitoring is set, ends ramping in hold.
          if ((ess[ii, kk].v_trigger > 0 && tempo < 0) || (ess[ii, kk].v_trigger < 0 && tempo > 0))
          { /* Richtungsumkehr gegenüber dem Trigger */
            next_state = 8;
          }
          if (((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[axis].Mode & 0x4) != 0) &&
             (Math.Abs(ess[ii, kk].v_grenze_akt) < (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].SpeedTolerance / 2)))
          { /* Ist Zero-Speed gesetzt und der Grenzwert des ESS kleiner dann die halbe Overspeedtoleranz ? */
            next_state = 8;
          }
        }
        if ((enable_flag & bitmaske) == 0)
        {
          next_state = 1;
        }
      }
      else if ((ess[ii, kk].ESS_Schwelle != ess_basic[ii].ESS_MSC_Schwelle) && (ess[ii, kk].ESS_Schwelle != 0)) /*Test/Diss-Abfrage TRUE*/
      { /* override */
        if (MSC_Trigger != 0) /* Teste ob MSC aktiv wird */
        { /* Die Schwelle wird auf die MSC-Schwelle geändert, bis die ESS-Umschaltung ausgelöst wird. */
          ess[ii, kk].ESS_Schwelle = ess_basic[ii].ESS_MSC_Schwelle;
          next_state = 4;
        }
        else
        {
          next_state = 1;
        }
      }
      // Pass 0 tests for overspeed and pass 1 for underspeed against the current limit.
      if (kk == 0)
      { /* Hier ist der obere Bereich überprüfbar */
        if (Teste_Overspeed_Anforderung(ii, axis, ess[ii, kk].v_grenze_akt) != 0)
        {
          int akt_speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)));
          // For type 2, an axis already below the ZSC speed limit goes to hold instead of
          // override.
          if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].Typ == 2) &&
              (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[axis].Mode & 0x1) != 0 && akt_speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[axis].Limit)
          {
            next_state = 8;
          }
          else
          {
            ESSOutRegister &= (byte)(bitmaske ^ 0xFFFF); /* Override */
            next_state = 9;                             /* Override-Modus aktivieren */
          }
        }
      }
      else if (Teste_Underspeed_Anforderung(ii, axis, ess[ii, kk].v_grenze_akt) != 0)
      { /* Hier ist der untere Bereich überprüfbar */
        int akt_speed = (int)Math.Abs(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)));
        if ((this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].Typ == 2) &&
          (this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[axis].Mode & 0x1) != 0 && akt_speed < this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ZSC[axis].Limit)
        {
          next_state = 8;
        }
        else
        {
          ESSOutRegister &= (byte)(bitmaske ^ 0xFFFF); /* Override */
          next_state = 9;
        }
      }
      // This is the only place the ESS latched register is updated from the live one.
      ESSOutRegister_PA &= ESSOutRegister;
      return next_state;
    }

    /// <summary>
    /// Test if requested overspeed or not.
    /// </summary>
    /// <param name="ii">The instance.</param>
    /// <param name="axis">The axis.</param>
    /// <param name="grenzgeschwindigkeit">The grenzgeschwindigkeit.</param>
    public uint Teste_Overspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
    {
      int akt_zero_EKAB;
      uint y = 0;
      // The signed speed is compared with a signed limit. The trigger sign picks which side counts
      // as exceeding.
      akt_zero_EKAB = (int)(this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)) - grenzgeschwindigkeit);
      if (ess[ii, 0].v_trigger >= 0)
      {
        if (akt_zero_EKAB > 0) /* Überschreitung des Limits? */
        {
          y = 1;
        }
        else
        {
          y = 0;
        }
        return y;
      }
      if (akt_zero_EKAB < 0)  /* Überschreitung des Limits? */
      {
        y = 1;
      }
      else
      {
        y = 0;
      }
      return y;
    }

    /// <summary>
    /// Test if requested underspeed or not.
    /// </summary>
    /// <param name="ii">The instance.</param>
    /// <param name="axis">The axis number.</param>
    /// <param name="grenzgeschwindigkeit">The grenzgeschwindigkeit.</param>
    public uint Teste_Underspeed_Anforderung(uint ii, uint axis, int grenzgeschwindigkeit)
    {
      int akt_zero_EKAB;
      uint y = 0;
      akt_zero_EKAB = (int)this.EmulatorForm.CoreCycle.getAxisSpeed((byte)(axis + 1)) - grenzgeschwindigkeit;
      if (ess[ii, 1].v_trigger >= 0)
      {
        if (akt_zero_EKAB < 0)  /* Unterschreitung des Limits? */
        {
          y = 1;
        }
        else
        {
          y = 0;
        }
        return y;
      }
      if (akt_zero_EKAB > 0)  /* Unterschreitung des Limits? */
      {
        y = 1;
      }
      else
      {
        y = 0;
      }
      return y;
    }

    /// <summary>
    /// Evaluates the acutal acceleration for a continous time profile in order to reach the limits for OLC/ELC.
    /// </summary>
    /// <param name="ii">instance.</param>
    /// <param name="kk">channel.</param>
    /// <param name="acc_calc">acceleration.</param>
    /// <param name="profilpunkt_k1">actual profil point.</param>
    public int Berechne_Aktuelle_S_Geschwindigkeitsprofil(uint ii, uint kk, int acc_calc, int profilpunkt_k1)
    {
      long acc_plus_test;
      int v;
      /* Anlegen der Grenzwert*/
      acc_plus_test = acc_calc;
      // Acceleration grows with the jerk counter: acc_calc · counter / AccDiffMax. It is at least
      // 1 and at most acc_calc. For example, 50 · 3 / 10 = 15.
      acc_plus_test *= ess[ii, kk].acc_diff_ctr;
      if (acc_plus_test >= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].AccDiffMax)
      {
        acc_plus_test /= this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ii].AccDiffMax;
      }
      else
      {
        acc_plus_test = 1;
      }
      ess[ii, kk].acc_akt = (int)acc_plus_test;                                        /* Berechnung der aktuellen Beschleunigung */
      if (ess[ii, kk].acc_akt > acc_calc)
      { /* applying steep slope*/
        v = acc_calc;
      }
      else
      {
        v = ess[ii, kk].acc_akt;
      } /* weniger steile flache*/
      return (int)profilpunkt_k1 + v;
    }

    /// <summary>
    /// Resets the MSC thresholds of all ESS elements.
    /// </summary>
    public void Reset_ESS_von_MSC_Schwellen()
    {
      for (uint i = 0; i < 4; i++)
      {
        ess_basic[i].ESS_MSC_Schwelle = 0x7FFF;
      }
    }

    /// <summary>
    /// Get the TM_ESSStatus.
    /// </summary>
    /// <param name="ESS_Nummer">ESS_Nummer.</param>
    /// <param name="ESS_Mode">ESS_Mode.</param>
    public uint Get_ESS_State(uint ESS_Nummer, uint ESS_Mode)
    {
      return ess[ESS_Nummer, ESS_Mode].TM_ESSStatus;
    }

    /// <summary>
    /// Replace the parameters of the MSC element only when it is lower then appropriate one.
    /// </summary>
    /// <param name="ESS_Nummer">The element.</param>
    /// <param name="Schwelle">The schwelle.</param>
    public void Put_ESS_von_MSC_Schwellen(uint ESS_Nummer, uint Schwelle)
    {
      // Keeps the lowest threshold offered since the last reset. Equal values also overwrite.
      if (ess_basic[ESS_Nummer].ESS_MSC_Schwelle >= Schwelle)
      {
        ess_basic[ESS_Nummer].ESS_MSC_Schwelle = (int)Schwelle;
      }
    }

    /// <summary>
    /// Init the ESS.
    /// </summary>
    public void A_DriveESS_Init()
    {
      for (int i = 0; i < 4; i++)
      {
        ess_basic[i].ESS_MSC_Schwelle = 0x7FFF;
        ess_basic[i].latenzzeit = 0;
        ess_basic[i].acc_trigger = 0;
        for (int j = 0; j <= 1; j++)
        {
          ess[i, j].acc_akt = 0;
          ess[i, j].v_von_acc = 0;
          ess[i, j].v_grenze_akt = 0;
          ess[i, j].v_trigger = 0;
          ess[i, j].acc_diff_ctr = 0;
          ess[i, j].acc_akt_grenze = 0;
          ess[i, j].ESS_Schwelle = 0;
          // ESS instances start in state 1 (OUT) with both passes released.
          ess[i, j].TM_ESSStatus = 1;
        }
      }
      ESSOutRegister = 15;
      ESSOutRegister_PA = 15;
    }

    /// <summary>
    /// Resets the ESSOutRegister.
    /// </summary>
    public void A_DriveESS_Reset()
    {
      ESSOutRegister_PA = 15;
    }

    /// <summary>
    /// Get the v_grenze_akt.
    /// </summary>
    /// <param name="ess_index_anzahl"></param>
    /// <param name="ess_index_mode"></param>
    public int A_Get_ESS_v_grenze_akt(uint ess_index_anzahl, uint ess_index_mode)
    {
      return ess[ess_index_anzahl, ess_index_mode].v_grenze_akt;
    }

    /// <summary>
    /// Querying to detect whether an ESS is active or not in order to access specific functions.
    /// </summary>
    /// <param name="ESS_nummer">ess number.</param>
    /// <param name="ESS_mode">ess mode (0,1).</param>
    public uint A_Ask_for_ESS_state_STOPKAT2(uint ESS_nummer, uint ESS_mode)
    {
      uint tm_position_status = 0;
      // Reports 1 only while a type 2 ESS holds after a request through the enable input, that is,
      // with threshold 0.
      if (ess[ESS_nummer, ESS_mode].TM_ESSStatus == 8 && this.EmulatorForm.SMX.Config.AchsBG[0].Supervision.ESS[ESS_nummer].Typ == 2
          && ess[ESS_nummer, ESS_mode].ESS_Schwelle == 0)
      {
        tm_position_status = 1;   /* Stopkategorie 2 aktiv */
      }
      return tm_position_status;
    }

    /// <summary>
    /// Accesses the ESSOut to check and returns ESSReguAusIst. Otherwise a 0 will be returned.
    /// </summary>
    public byte A_Get_ESS_result()
    {
      return ESSOutRegister_PA;
    }

    /// <summary>
    /// The async pre-process step to compute all 1ms interval timers.
    /// </summary>
    /// <param name="offset">The offset.</param>
    internal byte ITimer(byte offset)
    {
      byte offset_buf;
      ushort bitmaske;
      byte GET_SimData2 = 0;
      byte tm_ergebnis = 0;
      byte timer_state = 0;
      byte PLCT_Nr_von, PLCT_Nr_bis;
      // Timers are handled in banks of 8. Offset 0 covers timers 0–7 from signal 115, 8 covers
      // 8–15 from signal 100, and any other value covers 16–23 from signal 177.
      if (offset == 0)
      {
        GET_SimData2 = this.EmulatorForm.CoreCycle.getSignalValue(115, true);
        PLCT_Nr_von = 0;
        PLCT_Nr_bis = 8;
      }
      else if (offset == 8)
      {
        GET_SimData2 = this.EmulatorForm.CoreCycle.getSignalValue(100, true);
        PLCT_Nr_von = 8;
        PLCT_Nr_bis = 16;
      }
      else
      {
        GET_SimData2 = this.EmulatorForm.CoreCycle.getSignalValue(177, true);
        PLCT_Nr_von = 16;
        PLCT_Nr_bis = 24;
      }
      for (offset_buf = PLCT_Nr_von; offset_buf < PLCT_Nr_bis; offset_buf++)
      {
        // Timer n uses bit n % 8 of its bank's enable byte, and its result goes to the same bit of
        // the return byte.
        bitmaske = (ushort)(1 << (offset_buf % 8));
        bool enabled_fifo = (GET_SimData2 & bitmaske) != 0;
        // The top 4 bits of the timer word select the type. The low 28 bits are the preset,
        // counted in calls.
        byte aktuelleKonfig = (byte)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[offset_buf] >> 28);
        switch (aktuelleKonfig)
        {
          case 0: /* Einschaltverzögerung */
            timer_state = PLCT_DriveSwitchOn(offset_buf, enabled_fifo);
            break;
          case 1: /* Ausschaltverzögerung */
            timer_state = PLCT_DriveSwitchOff(offset_buf, enabled_fifo);
            break;
          case 2: /* Impuls */
            timer_state = PLCT_DriveImpulse(offset_buf, enabled_fifo);
            break;
          case 4: /* Taktgeber */
            timer_state = PLCT_DriveIntermitting(offset_buf, enabled_fifo);
            break;
          default: /* nothing to do */
            break;
        }
        tm_ergebnis |= (byte)(timer_state << (offset_buf % 8));
      }
      return tm_ergebnis;
    }
    
    /// <summary>
    /// Drives the switch on timer of the PLC.
    /// </summary>
    /// <param name="ii">The ID of the timer.</param>
    /// <param name="enabled">If true the timer is enabled.</param>
    internal byte PLCT_DriveSwitchOn(byte ii, bool enabled)
    {
      if (enabled)
      { /* Aktiv */
        // On-delay: the output goes to 1 once the enable has been held for the preset number of
        // calls. Releasing restarts the count.
        if (tPlcTimer[ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
        { /* Einschaltverzug aktiv */
          tPlcTimer[ii].ulValue++;
          tPlcTimer[ii].bState = 0;
        }
        else
        { /* Einschaltverzug vorbei*/
          tPlcTimer[ii].bState = 1;
        }
      }
      else
      { /* nicht Aktiv */
        tPlcTimer[ii].ulValue = 0;
        tPlcTimer[ii].bState = 0;
      }
      return tPlcTimer[ii].bState;
    }

    /// <summary>
    /// Drives the switch off timer of the PLC.
    /// </summary>
    /// <param name="ii">The ID of the timer.</param>
    /// <param name="enabled">If true the timer is enabled.</param>
    internal byte PLCT_DriveSwitchOff(byte ii, bool enabled)
    {
      if (enabled)
      { /* Aktiv */
        // Off-delay: the output follows the enable immediately and stays 1 for the preset number
        // of calls after release.
        tPlcTimer[ii].ulValue = (uint)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF);
        tPlcTimer[ii].bState = 1;
      }
      else
      { /* nicht Aktiv */
        if (tPlcTimer[ii].ulValue > 0)
        { /* Ausschaltverzug aktiv */
          tPlcTimer[ii].ulValue--;
          tPlcTimer[ii].bState = 1;
        }
        else
        { /* Ausschaltverzug vorbei*/
          tPlcTimer[ii].bState = 0;
        }
      }
      return tPlcTimer[ii].bState;
    }

    /// <summary>
    /// Drives the impulse timer of the PLC.
    /// </summary>
    /// <param name="ii">The ID of the timer.</param>
    /// <param name="enabled">If true the timer is enabled.</param>
    internal byte PLCT_DriveImpulse(byte ii, bool enabled)
    {
      if (!enabled)
      { /* nicht Aktiv */
        // Impulse: once started, the pulse runs to the preset even if the enable drops. With the
        // enable held after the pulse, the output stays 0 until the enable is released.
        if ((tPlcTimer[ii].ulValue > 0) && (tPlcTimer[ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF)))
        { /* Impulsdauer aktiv */
          tPlcTimer[ii].ulValue += 1;
          tPlcTimer[ii].bState = 1;
        }
        else
        { /* Impulsverzug beendet */
          tPlcTimer[ii].ulValue = 0;
          tPlcTimer[ii].bState = 0;
        }
      }
      else
      { /* Aktiv */
        if (tPlcTimer[ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
        { /* Impulsdauer aktiv */
          tPlcTimer[ii].ulValue += 1;
          tPlcTimer[ii].bState = 1;
        }
        else
        { /* Impulszeit wird geschlossen */
          tPlcTimer[ii].bState = 0;
        }
      }
      return tPlcTimer[ii].bState;
    }

    /// <summary>
    /// Drives the intermittent timer of the PLC.
    /// </summary>
    /// <param name="ii">The ID of the timer.</param>
    /// <param name="enabled">If true the timer is enabled.</param>
    internal byte PLCT_DriveIntermitting(byte ii, bool enabled)
    {
      // Clock: the output toggles every preset calls while enabled.
      if (enabled)
      { /* Aktiv */
        if (tPlcTimer[ii].bState == 1)
        { /* Intervallausgang eingeschaltet */
          tPlcTimer[ii].ulValue++;  	 /* Intervallzeit setzen */
          if (tPlcTimer[ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
          { /* Intervallzeit noch nicht erreicht */
            tPlcTimer[ii].bState = 1;
          }
          else
          { /* Intervallzeit erreicht */
            tPlcTimer[ii].bState = 0;
            tPlcTimer[ii].ulValue = 0;
          }
        }
        else
        { /* Intervallausgang ausgeschaltet */
          tPlcTimer[ii].ulValue++;  		/* Intervallzeit setzen */
          if (tPlcTimer[ii].ulValue < (this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF))
          { /* Intervallzeit noch nicht erreicht */
            tPlcTimer[ii].bState = 0;
          }
          else
          { /* Intervallzeit erreicht */
            tPlcTimer[ii].bState = 1;
            tPlcTimer[ii].ulValue = 0;
          }
        }
      }
      else
      { /* nicht Aktiv */
        // Preloading the preset while disabled makes the output switch to 1 on the first call
        // after enable.
        tPlcTimer[ii].ulValue = (uint)(this.EmulatorForm.SMX.Config.PLC_Timer.PLC_Timer[ii] & 0x0FFFFFFF);
        tPlcTimer[ii].bState = 0;
      }
      return tPlcTimer[ii].bState;
    }

    /// <summary>
    /// The PLC structure.
    /// </summary>
    public struct PlcTimerState
    {
      /// <summary>
      /// bState is the output (0 or 1). ulValue is the elapsed or remaining count, depending on the
      /// timer type.
      /// </summary>
      internal byte bState;
      internal uint ulValue;
    }

    /// <summary>
    /// The PLC timer array.
    /// </summary>
    public static PlcTimerState[] tPlcTimer = new PlcTimerState[24];

    internal Functions(EmulatorForm EmulatorForm)
    {
      this.EmulatorForm = EmulatorForm;
    }

    /// <summary>
    /// Main loop of the function processing.
    /// </summary>
    internal void loop()
    {
      this.EmulatorForm.StatusAnimation.getState();
      // Reset_Alarm is a 16-bit input mask. The low byte is tested against signal 16 and the high
      // byte against 17, and any matching bit resets the latched outputs before this cycle is
      // evaluated.
      if (this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm != 0)
      {
        byte[] b = new byte[2];
        b[0] = (byte)(this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm & 0xFF);
        b[1] = (byte)((this.EmulatorForm.SMX.Config.AchsBG[0].Peripherie.Digital.Reset_Alarm & 0xFF00) >> 8);
        if ((this.EmulatorForm.CoreCycle.getSignalValue(16, false) & b[0]) != 0 || (this.EmulatorForm.CoreCycle.getSignalValue(17, false) & b[1]) != 0)
        {
          ResetFunction();
        }
      }

      try
      {
        // Order matters. DriveSCA reads stop positions from the previous DriveSLP and DriveSEL
        // calls, and DriveSLS must set the MSC thresholds before DriveSSX reads them.
        DriveSCA(0);
        DriveSCA(8);

        DriveSDI(0);

        DriveSEL(0);

        DriveSLI(0);

        DriveSLP(0);

        DriveSLS(0);

        DriveSOS(0);

        DriveSSX(0);

        A_DriveDEM();

        A_EMU_Task();

        A_MET_Element();
        A_MEA_Element();
        A_MEZ_Element();
      } catch(Exception ex)
      {
        Logger.Debug(ex.Message);
      }


      this.EmulatorForm.CoreCycle.setInternalBuferValue(3, A_Get_JSS_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(8,A_Get_ESS_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(12, A_Get_MSC_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(11, A_Get_ELC_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(10, A_Get_OLC_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(13, A_Get_DMC_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(9, A_Get_ZSC_result());
      
      this.EmulatorForm.CoreCycle.setInternalBuferValue(6, A_Get_PSC_result(0));
      this.EmulatorForm.CoreCycle.setInternalBuferValue(7, A_Get_PSC_result(8));

      // The three timer banks are published in three separate buffers.
      this.EmulatorForm.CoreCycle.setInternalBuferValue(26, ITimer(0));
      this.EmulatorForm.CoreCycle.setInternalBuferValue(20, ITimer(8));
      this.EmulatorForm.CoreCycle.setInternalBuferValue(86, ITimer(16));

      this.EmulatorForm.CoreCycle.setInternalBuferValue(5, A_Get_EMU_result());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(91, A_Get_DEM_result());

      this.EmulatorForm.CoreCycle.setInternalBuferValue(22, A_Get_MET_Ergebnis());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(23, A_Get_MEZ_Ergebnis());
      this.EmulatorForm.CoreCycle.setInternalBuferValue(25, A_Get_MEA_Ergebnis());
    }

    /// <summary>
    /// Resets the quasi static out.
    /// </summary>
    internal void ResetFunction()
    {
      // Only the latched outputs are released here. Failed EMU channels go back to the off-wait
      // state. Every live check runs again next cycle, so a condition that is still failing clears
      // its bit at once.
      Logger.Info("Reset", true);
      A_DriveDMC_Reset();
      A_DriveESS_Reset();
      A_DriveOLC_Reset();
      A_DriveELC_Reset();
      A_DriveJSS_Reset();
      A_DriveMSC_Reset();
      A_DriveZSC_Reset();
      A_DriveDEM_Reset();
      A_DriveEMU_Reset();
    }

    /// <summary>
    /// Inits all functions.
    /// </summary>
    internal void Init()
    {
      // Initialises the supervision registers, the input elements and the EMU state. PLC timer
      // states are not touched here.
      A_DrivePSC_Init();
      A_DriveDEM_Init();
      A_DriveDMC_Init();
      A_DriveELC_Init();
      A_DriveESS_Init();
      A_DriveJSS_Init();
      A_DriveMSC_Init();
      A_DriveOLC_Init();
      A_DrivePSC_Init();
      A_DriveZSC_Init();
      A_IEM_Init();
      A_EMU_Init();
    }
  }
}
