/*
 * Backs a settings dialog whose values arrive as IPropertyWrapper entries in ProvidedData, keyed
 * by names such as "EMU1", "Output1", "Drive_Timer1" and "Delay". BeforeOpen reads each entry and
 * copies the values, in a fixed order, into the last 43 MethodParameters of a "Function"
 * ObjectDataProvider found in the content's resources. It then seeds the plain Is…Checked,
 * Is…SelectedIndex and Delay properties that the view edits. StoreCommand runs StoreExecute, which
 * writes those properties back through the key-backed properties, turning combo indices into
 * string codes, and then closes the window with true. StoreExecute does nothing unless BeforeOpen
 * has found the provider.
 */
namespace SafePLCDialogs.Dialogs
{
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using SafePLCBase.Core.RelayCommands;
  using SafePLCBase.Interfaces;
  using SafePLCDialogs.Core.Enums;

  /// <summary>
  ///  Dialog that displays and stores the DCS settings.
  /// </summary>
  internal class DcsDialogVM : BaseDialogVM
  {
        /// <summary>
    /// Contains the DataProvider for the method that should be executed.
    /// </summary>
    private ObjectDataProvider _provider;
    /// <summary>
    /// Stores the command to be executed when the store button is pressed.
    /// </summary>
    public ICommand StoreCommand { get; private set; }

    /// <summary>
    /// Stores the command to be executed when the combo button is pressed.
    /// </summary>
    public ICommand CamboCommand { get; set; }
        /// <summary>
    /// Gets the set of buttons to be displayed on the dialog.
    /// </summary>
    public override DialogButtons ButtonsMode
    {
      // Returns _buttonsMode, which starts as DialogButtons.Custom; this class never assigns it
      // again, so the value stays Custom unless the protected setter is called from elsewhere in
      // the hierarchy.
      get
      {
        return this._buttonsMode;
      }

      // Protected, so only the dialog hierarchy can change the mode; the change goes through the
      // base SetProperty with "ButtonsMode" as the property name.
      protected set
      {
        this.SetProperty(ref this._buttonsMode, value, "ButtonsMode");
      }
    }

    /// <summary>
    /// Gets the caption of the OK button.
    /// </summary>
    public override string OkBtnText
    {
      // Looked up on every read from the shared localization manager by resource key, so the
      // caption follows whatever language that manager serves at the moment of the call rather
      // than a value captured at construction.
      get
      {
        return SafePLCBase.SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Resolution_Store_Result");
      }
    }

    /// <summary>
    /// Gets the a string representation of the currently culture.
    /// </summary>
    public string Culture
    {
      // Filled only at the end of BeforeOpen from ProvidedData["Culture"] and lowercased with
      // ToLowerInvariant, so for example "de-DE" becomes "de-de"; it is null when ProvidedData is
      // null or the entry is not a string.
      get;
      private set;
    }

/// <summary>
/// EMU1 is checked or not.
/// </summary>
    public bool IsEMU_1Checked { get; set; }
     /// <summary>
/// PSC1 is checked or not.
/// </summary>
  public bool IsPSC_1Checked { get; set; }
 /// <summary>
/// PSC2 is checked or not.
/// </summary>
  public bool IsPSC_2Checked { get; set; }
  /// <summary>
/// PSC3 is checked or not.
/// </summary>
  public bool IsPSC_3Checked { get; set; }
  /// <summary>
/// PSC4 is checked or not.
/// </summary>
  public bool IsPSC_4Checked { get; set; }
  /// <summary>
/// PSC5 is checked or not.
/// </summary>
  public bool IsPSC_5Checked { get; set; }
  /// <summary>
/// PSC6 is checked or not.
/// </summary>
  public bool IsPSC_6Checked { get; set; }
  /// <summary>
/// PSC7 is checked or not.
/// </summary>
  public bool IsPSC_7Checked { get; set; }
  /// <summary>
/// ESS is checked or not.
/// </summary>
  public bool IsESS_1Checked { get; set; }
  /// <summary>
  /// ELC is checked or not.
  /// </summary>
  public bool IsELC_1Checked { get; set; }
 /// <summary>
/// OLC is checked or not.
/// </summary>
  public bool IsOLC_1Checked { get; set; }
  /// <summary>
/// ZSC is checked or not.
/// </summary>
  public bool IsZSC_1Checked { get; set; }
   /// <summary>
/// MSC1 is checked or not.
/// </summary>
  public bool IsMSC_1Checked { get; set; }
   /// <summary>
/// MSC2 is checked or not.
/// </summary>
  public bool IsMSC_2Checked { get; set; }
   /// <summary>
/// MSC3 is checked or not.
/// </summary>
  public bool IsMSC_3Checked { get; set; }
   /// <summary>
/// MSC4 is checked or not.
/// </summary>
  public bool IsMSC_4Checked { get; set; }
  /// <summary>
  /// DMC is checked or not.
  /// </summary>
  public bool IsDMC_1Checked { get; set; }
  /// <summary>
  /// JSS is checked or not.
  /// </summary>
  public bool IsJSS_1Checked { get; set; }
  /// <summary>
  /// DriveLock1 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_1Checked { get; set; }
  /// <summary>
  /// DriveRunning1 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_1Checked { get; set; }
  /// <summary>
  /// DriveLock2 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_2Checked { get; set; }
  /// <summary>
  /// DriveRunning2 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_2Checked { get; set; }
  /// <summary>
  /// DriveLock3 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_3Checked { get; set; }
  /// <summary>
  /// DriveRunning3 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_3Checked { get; set; }
  /// <summary>
  /// DriveLock4 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_4Checked { get; set; }
  /// <summary>
  /// DriveRunning4 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_4Checked { get; set; }
  /// <summary>
  /// DriveLock5 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_5Checked { get; set; }
  /// <summary>
  /// DriveRunning5 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_5Checked { get; set; }
  /// <summary>
  /// DriveLock6 is checked or not.
  /// </summary>
  public bool IsDriveBase_Lock_6Checked { get; set; }
  /// <summary>
  /// DriveRunning6 is checked or not.
  /// </summary>
  public bool IsDriveBase_Running_6Checked { get; set; }
  /// <summary>
  /// Output1 inputValue
  /// </summary>
  public int IsOutput_1SelectedIndex { get; set; }
  /// <summary>
  /// Output2 inputValue
  /// </summary>
  public int IsOutput_2SelectedIndex { get; set; }
  /// <summary>
  /// Output3 inputValue
  /// </summary>
  public int IsOutput_3SelectedIndex { get; set; }
  /// <summary>
  /// Output4 inputValue
  /// </summary>
  public int IsOutput_4SelectedIndex { get; set; }
  /// <summary>
  /// Output5 inputValue
  /// </summary>
  public int IsOutput_5SelectedIndex { get; set; }
  /// <summary>
  /// Output6 inputValue
  /// </summary>
  public int IsOutput_6SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer1 inputValue
  /// </summary>
  public int IsDrive_Timer_1SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer2 inputValue
  /// </summary>
  public int IsDrive_Timer_2SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer3 inputValue
  /// </summary>
  public int IsDrive_Timer_3SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer4 inputValue
  /// </summary>
  public int IsDrive_Timer_4SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer5 inputValue
  /// </summary>
  public int IsDrive_Timer_5SelectedIndex { get; set; }
  /// <summary>
  /// Drive_Timer6 inputValue
  /// </summary>
  public int IsDrive_Timer_6SelectedIndex { get; set; }
  /// <summary>
  /// Delay inputValue
  /// </summary>
  public double Delay { get; set; }
  /// <summary>
  /// Gets or sets EMU1 status.
  /// </summary>
  public bool EMU1
  {
    // Looks up "EMU1" on every read and yields false when the lookup gives no IPropertyWrapper or
    // the wrapped Value is not a bool, so this getter never throws on a type mismatch, whereas
    // BeforeOpen unboxes the same entry directly.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["EMU1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    // Only updates an existing wrapper; if none is found the value is dropped and nothing is added
    // to ProvidedData. StoreExecute feeds this from IsEMU_1Checked, and at open the same entry
    // fills slot Count - 1 - 42, the first of the trailing 43.
    set
    {
     IPropertyWrapper entry = this.ProvidedData["EMU1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC1 status.
  /// </summary>
  public bool PSC1
  {
    // Same lookup keyed "PSC1"; at open its raw value fills MethodParameters[Count - 1 - 41], the
    // second of the trailing slots.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    // Target of IsPSC_1Checked when store is pressed; the wrapper object itself is kept, and only
    // its Value is replaced.
    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC2 status.
  /// </summary>
  public bool PSC2
  {
    // Keyed "PSC2". In the provider order Delay sits between PSC1 and PSC2, so this value goes to
    // Count - 1 - 39, the fourth trailing slot, not the third.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC2"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    // Written from IsPSC_2Checked in StoreExecute and silently ignored if "PSC2" yields no
    // wrapper.
    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC2"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }

  /// <summary>
  /// Gets or sets PSC3 status.
  /// </summary>
  public bool PSC3
  {
    // Keyed "PSC3", slot Count - 1 - 38; returns false on a missing wrapper or a non-bool value.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC3"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC3"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC4 status.
  /// </summary>
  public bool PSC4
  {
    // Keyed "PSC4", slot Count - 1 - 37; mirrored into IsPSC_4Checked at open and read back from
    // it on store.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC4"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC4"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC5 status.
  /// </summary>
  public bool PSC5
  {
    // Keyed "PSC5", slot Count - 1 - 36; with exactly 43 parameters that is index 6.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC5"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC5"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC6 status.
  /// </summary>
  public bool PSC6
  {
    // Keyed "PSC6", slot Count - 1 - 35. BeforeOpen does not use this getter; it reads the wrapper
    // itself.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC6"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC6"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets PSC7 status.
  /// </summary>
  public bool PSC7
  {
    // Keyed "PSC7", slot Count - 1 - 34, the last of the seven PSC flags in the provider order.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["PSC7"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["PSC7"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets ESS1 status.
  /// </summary>
  public bool ESS1
  {
    // Keyed "ESS1", slot Count - 1 - 33; its view-side copy is IsESS_1Checked.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["ESS1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["ESS1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets ELC1 status.
  /// </summary>
  public bool ELC1
  {
    // Keyed "ELC1", slot Count - 1 - 32. Inside BeforeOpen a local named ELC1 shadows this
    // property, so the assignments there use the local, not this getter.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["ELC1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["ELC1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets OLC1 status.
  /// </summary>
  public bool OLC1
  {
    // Keyed "OLC1", slot Count - 1 - 31; as with ELC1, BeforeOpen works with a same-named local
    // rather than this property.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["OLC1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["OLC1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets ZSC1 status.
  /// </summary>
  public bool ZSC1
  {
    // Keyed "ZSC1", slot Count - 1 - 30; returns false when the wrapper is missing or holds a
    // non-bool.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["ZSC1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["ZSC1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets MSC1 status.
  /// </summary>
  public bool MSC1
  {
    // Keyed "MSC1", the first of four MSC flags, which occupy consecutive slots from Count - 1 -
    // 29 down to Count - 1 - 26.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["MSC1"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["MSC1"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets MSC2 status.
  /// </summary>
  public bool MSC2
  {
    // Keyed "MSC2", slot Count - 1 - 28; written back from IsMSC_2Checked.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["MSC2"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["MSC2"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets MSC3 status.
  /// </summary>
  public bool MSC3
  {
    // Keyed "MSC3", slot Count - 1 - 27; written back from IsMSC_3Checked.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["MSC3"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["MSC3"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   }
  /// <summary>
  /// Gets or sets MSC4 status.
  /// </summary>
  public bool MSC4
  {
    // Keyed "MSC4", slot Count - 1 - 26, closing the MSC block.
    get
        {
      IPropertyWrapper entry = this.ProvidedData["MSC4"] as IPropertyWrapper;
        return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
     IPropertyWrapper entry = this.ProvidedData["MSC4"] as IPropertyWrapper;

      if (entry != null)
      { 
          entry.Value = value;
       }
    }
   } 
  /// <summary>
  /// Gets or sets DMC1 status.
  /// </summary>
  public bool DMC1
  {
    // Keyed "DMC1", slot Count - 1 - 25; returns false if the entry is absent or not a bool.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DMC1"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DMC1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets JSS1 status.
  /// </summary>
  public bool JSS1
  {
    // Keyed "JSS1", slot Count - 1 - 24, the last flag before the drive entries begin.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["JSS1"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["JSS1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_1 status.
  /// </summary>
  public bool DriveBase_Lock_1
  {
    // Keyed "DriveBase_Lock_1" with underscores, while the matching BeforeOpen local is named
    // entryDriveBaseLock1; slot Count - 1 - 23.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_1"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Running_1 status.
  /// </summary>
  public bool DriveBase_Running_1
  {
    // Keyed "DriveBase_Running_1", slot Count - 1 - 22. In the provider order this first drive
    // pair is followed by Output1 and Drive_Timer1, not by the second pair.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_1"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_2 status.
  /// </summary>
  public bool DriveBase_Lock_2
  {
    // Keyed "DriveBase_Lock_2". Drive pairs 2 to 6 sit together at the very end of the parameter
    // list, starting here at Count - 1 - 9.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_2"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_2"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Running_2 status.
  /// </summary>
  public bool DriveBase_Running_2
  {
    // Keyed "DriveBase_Running_2", slot Count - 1 - 8.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_2"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_2"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_3 status.
  /// </summary>
  public bool DriveBase_Lock_3
  {
    // Keyed "DriveBase_Lock_3", slot Count - 1 - 7.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_3"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_3"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Running_3 status.
  /// </summary>
  public bool DriveBase_Running_3
  {
    // Keyed "DriveBase_Running_3", slot Count - 1 - 6.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_3"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_3"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_4 status.
  /// </summary>
  public bool DriveBase_Lock_4
  {
    // Keyed "DriveBase_Lock_4", slot Count - 1 - 5.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_4"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_4"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Running_4 status.
  /// </summary>
  public bool DriveBase_Running_4
  {
    // Keyed "DriveBase_Running_4", slot Count - 1 - 4.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_4"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_4"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_5 status.
  /// </summary>
  public bool DriveBase_Lock_5
  {
    // Keyed "DriveBase_Lock_5", slot Count - 1 - 3.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_5"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_5"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Running_5 status.
  /// </summary>
  public bool DriveBase_Running_5
  {
    // Keyed "DriveBase_Running_5", slot Count - 1 - 2.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_5"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_5"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveBase_Lock_6 status.
  /// </summary>
  public bool DriveBase_Lock_6
  {
    // Keyed "DriveBase_Lock_6", slot Count - 1 - 1, the second to last parameter.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_6"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Lock_6"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
   /// <summary>
  /// Gets or sets DriveBase_Running_6 status.
  /// </summary>
  public bool DriveBase_Running_6
  {
    // Keyed "DriveBase_Running_6", the very last parameter at Count - 1 - 0; with 43 parameters
    // that is index 42.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_6"] as IPropertyWrapper;
      return entry != null && entry.Value is bool ? (bool)entry.Value : false;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["DriveBase_Running_6"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }

   /// <summary>
  /// Gets or sets output1 inputValue
  /// </summary>
  public string Output1
  {
    // String-valued, so it returns null rather than false when no wrapper or a non-string value is
    // found. The raw code, for example "0" or "256", goes to slot Count - 1 - 21, right after the
    // first drive pair.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output1"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    // StoreExecute only ever assigns "0" or "256" here, never the combo index itself unless it is
    // 0.
    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }

  /// <summary>
  /// Gets or sets  output2 inputValue
  ///</summary>
  public string Output2
  {
    // Keyed "Output2", slot Count - 1 - 19; Output2 to Output6 fill slots 19 down to 15 in a row.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output2"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output2"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets output3 inputValue
  /// </summary>
  public string Output3
  {
    // Keyed "Output3", slot Count - 1 - 18; returns null when no string is wrapped.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output3"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output3"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets output4 inputValue
  ///</summary>
  public string Output4
  {
    // Keyed "Output4", slot Count - 1 - 17.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output4"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output4"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets output5 inputValue
  ///</summary>
  public string Output5
  {
    // Keyed "Output5", slot Count - 1 - 16.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output5"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output5"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets output6 inputValue
  ///</summary>
  public string Output6
  {
    // Keyed "Output6", slot Count - 1 - 15, the last output before timers 2 to 6.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Output6"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Output6"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
 /// <summary>
  /// Gets or sets DriveTimer1  Value
  ///</summary>
  public string Drive_Timer1
  {
    // Keyed "Drive_Timer1", slot Count - 1 - 20, between Output1 and Output2. It holds the string
    // code that BeforeOpen maps to a three-entry combo index.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer1"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    // StoreExecute only writes "0", "8" or "16" here.
    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer1"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }

  /// <summary>
  /// Gets or sets DriveTimer2  Value
  ///</summary>
  public string Drive_Timer2
  {
    // Keyed "Drive_Timer2"; timers 2 to 6 fill slots Count - 1 - 14 down to Count - 1 - 10.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer2"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer2"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Gets or sets DriveTimer3  Value
  ///</summary>
  public string Drive_Timer3
  {
    // Keyed "Drive_Timer3", slot Count - 1 - 13.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer3"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer3"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
    /// <summary>
  /// Gets or sets DriveTimer4  Value
  ///</summary>
  public string Drive_Timer4
  {
    // Keyed "Drive_Timer4", slot Count - 1 - 12.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer4"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer4"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
    /// <summary>
  /// Gets or sets DriveTimer5  Value
  ///</summary>
  public string Drive_Timer5
  {
    // Keyed "Drive_Timer5", slot Count - 1 - 11.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer5"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer5"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
     /// <summary>
  /// Gets or sets DriveTimer6  Value
  ///</summary>
  public string Drive_Timer6
  {
    // Keyed "Drive_Timer6", slot Count - 1 - 10, the last string slot before drive pairs 2 to 6.
    get
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer6"] as IPropertyWrapper;
      return entry != null && entry.Value is string ? (string)entry.Value : null;
    }

    set
    {
      IPropertyWrapper entry = this.ProvidedData["Drive_Timer6"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
      /// <summary>
  /// Gets or sets Delay  Value
  ///</summary>
  public double DELLAY
  {
    // Reads the "Delay" key, although the property name differs, and returns 0.0 through
    // default(double) when no wrapper or no boxed double is found. The separate plain Delay
    // property holds the value being edited.
    get
    {
     IPropertyWrapper entry = this.ProvidedData["Delay"] as IPropertyWrapper;
     return entry != null && entry.Value is double ? (double)entry.Value : default(double);
    }

    // Boxes the double into the wrapper; StoreExecute copies the plain Delay property here as its
    // last write before closing.
    set
    {
      IPropertyWrapper entry = this.ProvidedData["Delay"] as IPropertyWrapper;

      if (entry != null)
      {
        entry.Value = value;
      }
    }
  }
  /// <summary>
  /// Stores the type of the buttons to be displayed.
  /// </summary>
  private DialogButtons _buttonsMode = DialogButtons.Custom;
      /// <summary>
    ///  Constructor
    /// </summary>
    public DcsDialogVM()
    {
      // Creates StoreCommand once per instance around StoreExecute; it has an effect only after
      // BeforeOpen has set _provider.
      this.StoreCommand = new SafePlcRelayCommand(this.StoreExecute);
         
    }
  
  /// <summary>
    /// Creates and returns the content of the dialog.
    /// </summary>
    /// <returns>Created content. Must not be null.</returns>
    protected override ContentControl GetContent()
    {
      // Fetches the "dcs_dialog" resource through SafePlcDialogsAdapter. A missing resource, or
      // one that is not a FrameworkElement, ends in the exception below, which keeps the non-null
      // return contract.
      FrameworkElement content = SafePlcDialogsAdapter.GetResource("dcs_dialog") as FrameworkElement;
      if (content == null)
      {
        throw new System.NullReferenceException("Content must not be null!");
      }

      // Wraps the element in a ContentControl styled with "PropertyDialogStyle" and stretched both
      // ways. BeforeOpen's provider lookup expects this shape: a ContentControl whose Content is
      // the FrameworkElement holding the "Function" resource.
      var dialogContent = new ContentControl()
      {
        Content = content,
        Style = SafePlcDialogsAdapter.GetStyle("PropertyDialogStyle"),
        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
        VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch
      };
      return dialogContent;
    }
   /// <summary>
    /// BeforeOpen(IDictionary{string,object}) is invoked when the dialogs is about to be opened.
    /// Overload this method to perform specific tasks before opening a dialog.
    /// </summary>
    /// <param name="providedData">Data supplied by the program.</param>
    /// <returns>true, if the dialog shall be opened.</returns>
    protected override bool BeforeOpen(IDictionary<string, object> providedData)
    {
      // Lets the base class veto first; on false the method returns before touching the window,
      // the provider or any property.
      if (base.BeforeOpen(providedData) == false)
      {
          return false;
      }

      // The dialog was implemented without being resizable.
      this.Window.ResizeMode = ResizeMode.NoResize;

      // Finds the "Function" ObjectDataProvider in the resources of the element inside the
      // window's ContentControl. The cast chain requires Window.Content to be a ContentControl
      // whose Content is a FrameworkElement. If the resource is missing or of another type,
      // _provider stays null, and both the seeding below and StoreExecute are skipped.
      this._provider = (this.Window != null && this.Window.Content is FrameworkElement) ? (((FrameworkElement)((ContentControl)this.Window.Content).Content)).Resources["Function"] as ObjectDataProvider : null;
      // Fetches every wrapper up front. When a provider is found, each of these 43 keys must yield
      // a wrapper, because the values are dereferenced below without a null check.
      IPropertyWrapper entryEMU1 = this.ProvidedData["EMU1"] as IPropertyWrapper;
      IPropertyWrapper entryPSC1 = this.ProvidedData["PSC1"] as IPropertyWrapper;
      IPropertyWrapper entryDelay = this.ProvidedData["Delay"] as IPropertyWrapper;
      IPropertyWrapper entryPSC2 = this.ProvidedData["PSC2"] as IPropertyWrapper;
      IPropertyWrapper entryPSC3 = this.ProvidedData["PSC3"] as IPropertyWrapper;
      IPropertyWrapper entryPSC4 = this.ProvidedData["PSC4"] as IPropertyWrapper;
      IPropertyWrapper entryPSC5 = this.ProvidedData["PSC5"] as IPropertyWrapper;
      IPropertyWrapper entryPSC6 = this.ProvidedData["PSC6"] as IPropertyWrapper;
      IPropertyWrapper entryPSC7 = this.ProvidedData["PSC7"] as IPropertyWrapper;
      IPropertyWrapper entryESS1 = this.ProvidedData["ESS1"] as IPropertyWrapper;
      IPropertyWrapper entryELC1 = this.ProvidedData["ELC1"] as IPropertyWrapper;
      IPropertyWrapper entryOLC1 = this.ProvidedData["OLC1"] as IPropertyWrapper;
      IPropertyWrapper entryZSC1 = this.ProvidedData["ZSC1"] as IPropertyWrapper;
      IPropertyWrapper entryMSC1 = this.ProvidedData["MSC1"] as IPropertyWrapper;
      IPropertyWrapper entryMSC2 = this.ProvidedData["MSC2"] as IPropertyWrapper;
      IPropertyWrapper entryMSC3 = this.ProvidedData["MSC3"] as IPropertyWrapper;
      IPropertyWrapper entryMSC4 = this.ProvidedData["MSC4"] as IPropertyWrapper;
      IPropertyWrapper entryDMC1 = this.ProvidedData["DMC1"] as IPropertyWrapper;
      IPropertyWrapper entryJSS1 = this.ProvidedData["JSS1"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock1 = this.ProvidedData["DriveBase_Lock_1"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning1 = this.ProvidedData["DriveBase_Running_1"] as IPropertyWrapper;
        IPropertyWrapper entryOutput1 = this.ProvidedData["Output1"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer1 = this.ProvidedData["Drive_Timer1"] as IPropertyWrapper;
        IPropertyWrapper entryOutput2 = this.ProvidedData["Output2"] as IPropertyWrapper;
        IPropertyWrapper entryOutput3 = this.ProvidedData["Output3"] as IPropertyWrapper;
        IPropertyWrapper entryOutput4 = this.ProvidedData["Output4"] as IPropertyWrapper;
        IPropertyWrapper entryOutput5 = this.ProvidedData["Output5"] as IPropertyWrapper;
        IPropertyWrapper entryOutput6 = this.ProvidedData["Output6"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer2 = this.ProvidedData["Drive_Timer2"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer3 = this.ProvidedData["Drive_Timer3"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer4 = this.ProvidedData["Drive_Timer4"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer5 = this.ProvidedData["Drive_Timer5"] as IPropertyWrapper;
        IPropertyWrapper entryDrive_Timer6 = this.ProvidedData["Drive_Timer6"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock2 = this.ProvidedData["DriveBase_Lock_2"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning2 = this.ProvidedData["DriveBase_Running_2"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock3 = this.ProvidedData["DriveBase_Lock_3"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning3 = this.ProvidedData["DriveBase_Running_3"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock4 = this.ProvidedData["DriveBase_Lock_4"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning4 = this.ProvidedData["DriveBase_Running_4"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock5 = this.ProvidedData["DriveBase_Lock_5"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning5 = this.ProvidedData["DriveBase_Running_5"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseLock6 = this.ProvidedData["DriveBase_Lock_6"] as IPropertyWrapper;
        IPropertyWrapper entryDriveBaseRunning6 = this.ProvidedData["DriveBase_Running_6"] as IPropertyWrapper;


      // Seeding happens only when the provider exists; without it the view properties keep their
      // defaults of false, 0 and 0.0.
      if (this._provider != null)
      {
        // Unboxing casts: each bool key must hold a boxed bool, and Delay must hold a boxed
        // double, so a boxed int would throw InvalidCastException. The string keys may hold a
        // string or null; any mismatch throws out of BeforeOpen.
        bool emu1 = (bool)entryEMU1.Value;
        bool psc1 = (bool)entryPSC1.Value;
        double delay = (double)entryDelay.Value;
        bool psc2 = (bool)entryPSC2.Value;
        bool psc3 = (bool)entryPSC3.Value;
        bool psc4 = (bool)entryPSC4.Value;
        bool psc5 = (bool)entryPSC5.Value;
        bool psc6 = (bool)entryPSC6.Value;
        bool psc7 = (bool)entryPSC7.Value;
        bool ess1 = (bool)entryESS1.Value;
        bool ELC1 = (bool)entryELC1.Value;
        bool OLC1 = (bool)entryOLC1.Value;
        bool ZSC1 = (bool)entryZSC1.Value;
        bool MSC1 = (bool)entryMSC1.Value;
        bool MSC2 = (bool)entryMSC2.Value;
        bool MSC3 = (bool)entryMSC3.Value;
        bool MSC4 = (bool)entryMSC4.Value;
        bool DMC1 = (bool)entryDMC1.Value;
        bool JSS1 = (bool)entryJSS1.Value;
        bool DriveBase_Lock1 = (bool)entryDriveBaseLock1.Value;
        bool DriveBase_Running1 = (bool)entryDriveBaseRunning1.Value;
        string output1 = (string)entryOutput1.Value;
        string Drive_Timer1 = (string)entryDrive_Timer1.Value;
        string output2 = (string)entryOutput2.Value;
        string output3 = (string)entryOutput3.Value;
        string output4 = (string)entryOutput4.Value;
        string output5 = (string)entryOutput5.Value;
        string output6 = (string)entryOutput6.Value;
        string Drive_Timer2 = (string)entryDrive_Timer2.Value;
        string Drive_Timer3 = (string)entryDrive_Timer3.Value;
        string Drive_Timer4 = (string)entryDrive_Timer4.Value;
        string Drive_Timer5 = (string)entryDrive_Timer5.Value;
        string Drive_Timer6 = (string)entryDrive_Timer6.Value;
        bool DriveBase_Lock2 = (bool)entryDriveBaseLock2.Value;
        bool DriveBase_Running2 = (bool)entryDriveBaseRunning2.Value;
        bool DriveBase_Lock3 = (bool)entryDriveBaseLock3.Value;
        bool DriveBase_Running3 = (bool)entryDriveBaseRunning3.Value;
        bool DriveBase_Lock4 = (bool)entryDriveBaseLock4.Value;
        bool DriveBase_Running4 = (bool)entryDriveBaseRunning4.Value;
        bool DriveBase_Lock5 = (bool)entryDriveBaseLock5.Value;
        bool DriveBase_Running5 = (bool)entryDriveBaseRunning5.Value;
        bool DriveBase_Lock6 = (bool)entryDriveBaseLock6.Value;
        bool DriveBase_Running6 = (bool)entryDriveBaseRunning6.Value;

        // Writes the 43 values into the last 43 parameters, counting back from the end, so offset
        // 42 is the first trailing slot and offset 0 the very last. With Count = 45, EMU1 lands at
        // index 2 and DriveBase_Running_6 at index 44. The list needs at least 43 entries, and
        // this order must match the argument order of the method the provider invokes.
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 42] = emu1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 41] = psc1;
        // Delay goes third, between PSC1 and PSC2, as a double; all the other slots take bools
        // except the Output and Drive_Timer ones.
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 40] = delay;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 39] = psc2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 38] = psc3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 37] = psc4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 36] = psc5;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 35] = psc6;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 34] = psc7;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 33] = ess1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 32] = ELC1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 31] = OLC1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 30] = ZSC1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 29] = MSC1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 28] = MSC2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 27] = MSC3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 26] = MSC4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 25] = DMC1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 24] = JSS1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 23] = DriveBase_Lock1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 22] = DriveBase_Running1;
        // Output and timer slots receive the original strings from ProvidedData, such as "0" or
        // "8", not the combo indices computed further down.
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 21] = output1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 20] = Drive_Timer1;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 19] = output2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 18] = output3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 17] = output4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 16] = output5;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 15] = output6;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 14] = Drive_Timer2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 13] = Drive_Timer3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 12] = Drive_Timer4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 11] = Drive_Timer5;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 10] = Drive_Timer6;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 9] = DriveBase_Lock2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 8] = DriveBase_Running2;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 7] = DriveBase_Lock3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 6] = DriveBase_Running3;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 5] = DriveBase_Lock4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 4] = DriveBase_Running4;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 3] = DriveBase_Lock5;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 2] = DriveBase_Running5;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 1] = DriveBase_Lock6;
        this._provider.MethodParameters[this._provider.MethodParameters.Count - 1 - 0] = DriveBase_Running6;
        // Mirrors the same values into the plain properties the view edits. StoreExecute later
        // writes exactly these properties back, so anything not seeded here is stored as its
        // default.
        this.IsEMU_1Checked = emu1;
        this.Delay = delay;
        this.IsPSC_1Checked = psc1;
        this.IsPSC_2Checked = psc2;
        this.IsPSC_3Checked = psc3;
        this.IsPSC_4Checked = psc4;
        this.IsPSC_5Checked = psc5;
        this.IsPSC_6Checked = psc6;
        this.IsPSC_7Checked = psc7;
        this.IsESS_1Checked = ess1;
        this.IsELC_1Checked = ELC1;
        this.IsOLC_1Checked = OLC1;
        this.IsZSC_1Checked = ZSC1;
        this.IsJSS_1Checked = JSS1;
        this.IsMSC_1Checked = MSC1;
        this.IsMSC_2Checked = MSC2;
        this.IsMSC_3Checked = MSC3;
        this.IsMSC_4Checked = MSC4;
        this.IsDMC_1Checked = DMC1;
        this.IsJSS_1Checked = JSS1;
        this.IsDriveBase_Lock_1Checked = DriveBase_Lock1;
        this.IsDriveBase_Running_1Checked = DriveBase_Running1;
        this.IsDriveBase_Lock_2Checked = DriveBase_Lock2;
        this.IsDriveBase_Running_2Checked = DriveBase_Running2;
        this.IsDriveBase_Lock_3Checked = DriveBase_Lock3;
        this.IsDriveBase_Running_3Checked = DriveBase_Running3;
        this.IsDriveBase_Lock_4Checked = DriveBase_Lock4;
        this.IsDriveBase_Running_4Checked = DriveBase_Running4;
        this.IsDriveBase_Lock_5Checked = DriveBase_Lock5;
        this.IsDriveBase_Running_5Checked = DriveBase_Running5;
        this.IsDriveBase_Lock_6Checked = DriveBase_Lock6;
        this.IsDriveBase_Running_6Checked = DriveBase_Running6;
        // Output combo: the code "0" selects index 0, and any other string, including null,
        // selects index 1; "256" and "1" both show as index 1.
        if (output1 == "0")
        {
            this.IsOutput_1SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_1SelectedIndex = 1;
        }
        // Same two-way output mapping for Output2, using ordinal string equality, so " 0" or "00"
        // also select index 1.
        if (output2 == "0")
        {
            this.IsOutput_2SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_2SelectedIndex = 1;
        }
        if (output3 == "0")
        {
            this.IsOutput_3SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_3SelectedIndex = 1;
        }
        if (output4 == "0")
        {
            this.IsOutput_4SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_4SelectedIndex = 1;
        }
        if (output5 == "0")
        {
            this.IsOutput_5SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_5SelectedIndex = 1;
        }
        if (output6 == "0")
        {
            this.IsOutput_6SelectedIndex = 0;
        }
        else
        {
            this.IsOutput_6SelectedIndex = 1;
        }
        // The timer combo has three entries: "0" gives index 0, "8" gives index 1, and every other
        // string, null included, falls to index 2; for example "16" maps to 2.
        if (Drive_Timer1 == "0")
        {
            this.IsDrive_Timer_1SelectedIndex = 0;
        }
        else if (Drive_Timer1 == "8")
        {
            this.IsDrive_Timer_1SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_1SelectedIndex = 2;
        }
        // Same three-way mapping for the second timer; the branches are checked in order, so only
        // exact "0" or "8" avoid index 2.
        if (Drive_Timer2 == "0")
        {
            this.IsDrive_Timer_2SelectedIndex = 0;
        }
        else if (Drive_Timer2 == "8")
        {
            this.IsDrive_Timer_2SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_2SelectedIndex = 2;
        }
        if (Drive_Timer3 == "0")
        {
            this.IsDrive_Timer_3SelectedIndex = 0;
        }
        else if (Drive_Timer3 == "8")
        {
            this.IsDrive_Timer_3SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_3SelectedIndex = 2;
        }
        if (Drive_Timer4 == "0")
        {
            this.IsDrive_Timer_4SelectedIndex = 0;
        }
        else if (Drive_Timer4 == "8")
        {
            this.IsDrive_Timer_4SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_4SelectedIndex = 2;
        }
        if (Drive_Timer5 == "0")
        {
            this.IsDrive_Timer_5SelectedIndex = 0;
        }
        else if (Drive_Timer5 == "8")
        {
            this.IsDrive_Timer_5SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_5SelectedIndex = 2;
        }
        if (Drive_Timer6 == "0")
        {
            this.IsDrive_Timer_6SelectedIndex = 0;
        }
        else if (Drive_Timer6 == "8")
        {
            this.IsDrive_Timer_6SelectedIndex = 1;
        }
        else
        {
            this.IsDrive_Timer_6SelectedIndex = 2;
        }
      }


      // Runs after the provider block and independently of it, so Culture is filled even when no
      // provider was found.
      string culture = this.ProvidedData != null ? this.ProvidedData["Culture"] as string : null;
      this.Culture = (culture != null) ? culture.ToLowerInvariant() : null;

      // Returning true lets the dialog open; failures above surface as exceptions rather than as a
      // false result.
      return true;
    }
     /// <summary>
    /// Executed when the store button has been pressed.
    /// </summary>
    private void StoreExecute()
    {
      // Does nothing, and leaves the window open, when BeforeOpen found no "Function" provider.
      // The provider's parameter list is not updated here; only the wrappers in ProvidedData
      // change.
      if (this._provider != null)
      {
        // Pushes each checkbox state back through the key-backed setters, so every value lands in
        // the wrapper object the caller supplied; those setters skip keys that yield no wrapper.
        this.EMU1 = this.IsEMU_1Checked;
        this.PSC1 = this.IsPSC_1Checked;
        this.PSC2 = this.IsPSC_2Checked;
        this.PSC3 = this.IsPSC_3Checked;
        this.PSC4 = this.IsPSC_4Checked;
        this.PSC5 = this.IsPSC_5Checked;
        this.PSC6 = this.IsPSC_6Checked;
        this.PSC7 = this.IsPSC_7Checked;
        this.ESS1 = this.IsESS_1Checked;
        this.ELC1 = this.IsELC_1Checked;
        this.OLC1 = this.IsOLC_1Checked;
        this.ZSC1 = this.IsZSC_1Checked;
        this.MSC1 = this.IsMSC_1Checked;
        this.MSC2 = this.IsMSC_2Checked;
        this.MSC3 = this.IsMSC_3Checked;
        this.MSC4 = this.IsMSC_4Checked;
        this.DMC1 = this.IsDMC_1Checked;
        this.JSS1 = this.IsJSS_1Checked;
        this.DriveBase_Lock_1 = this.IsDriveBase_Lock_1Checked;
        this.DriveBase_Running_1 = this.IsDriveBase_Running_1Checked;
        this.DriveBase_Lock_2 = this.IsDriveBase_Lock_2Checked;
        this.DriveBase_Running_2 = this.IsDriveBase_Running_2Checked;
        this.DriveBase_Lock_3 = this.IsDriveBase_Lock_3Checked;
        this.DriveBase_Running_3 = this.IsDriveBase_Running_3Checked;
        this.DriveBase_Lock_4 = this.IsDriveBase_Lock_4Checked;
        this.DriveBase_Running_4 = this.IsDriveBase_Running_4Checked;
        this.DriveBase_Lock_5 = this.IsDriveBase_Lock_5Checked;
        this.DriveBase_Running_5 = this.IsDriveBase_Running_5Checked;
        this.DriveBase_Lock_6 = this.IsDriveBase_Lock_6Checked;
        this.DriveBase_Running_6 = this.IsDriveBase_Running_6Checked;

        // Index 0 is written as "0", the ToString of 0, and any other index, such as 1, as "256";
        // so an output read as "1" at open comes back as "256" after store.
        if (this.IsOutput_1SelectedIndex.ToString() == "0")
        {
            this.Output1 = this.IsOutput_1SelectedIndex.ToString();
        }
        else
        {
             this.Output1 = "256";
        }
        // Same rule for Output2: only index 0 keeps "0", and everything else becomes "256".
        if (this.IsOutput_2SelectedIndex.ToString() == "0")
        {
            this.Output2 = this.IsOutput_2SelectedIndex.ToString();
        }
        else
        {
            this.Output2 = "256";
        }
        if (this.IsOutput_3SelectedIndex.ToString() == "0")
        {
            this.Output3 = this.IsOutput_3SelectedIndex.ToString();
        }
        else
        {
            this.Output3 = "256";
        }
        if (this.IsOutput_4SelectedIndex.ToString() == "0")
        {
            this.Output4 = this.IsOutput_4SelectedIndex.ToString();
        }
        else
        {
            this.Output4 = "256";
        }
        if (this.IsOutput_5SelectedIndex.ToString() == "0")
        {
            this.Output5 = this.IsOutput_5SelectedIndex.ToString();
        }
        else
        {
            this.Output5 = "256";
        }
        if (this.IsOutput_6SelectedIndex.ToString() == "0")
        {
            this.Output6 = this.IsOutput_6SelectedIndex.ToString();
        }
        else
        {
            this.Output6 = "256";
        }
        // Inverse of the open-time timer mapping: 0 becomes "0", 1 becomes "8", and every other
        // index becomes "16", so a stored "16" passes through index 2 unchanged.
        if (this.IsDrive_Timer_1SelectedIndex == 0)
        {
            this.Drive_Timer1 = "0";
        }
        else if (this.IsDrive_Timer_1SelectedIndex == 1)
        {
            this.Drive_Timer1 = "8";
        }
        else
        {
            this.Drive_Timer1 = "16";
        }
        // Same three-way inverse for the second timer.
        if (this.IsDrive_Timer_2SelectedIndex == 0)
        {
            this.Drive_Timer2= "0";
        }
        else if (this.IsDrive_Timer_2SelectedIndex == 1)
        {
            this.Drive_Timer2 = "8";
        }
        else
        {
            this.Drive_Timer2 = "16";
        }
        if (this.IsDrive_Timer_3SelectedIndex == 0)
        {
            this.Drive_Timer3 = "0";
        }
        else if (this.IsDrive_Timer_3SelectedIndex == 1)
        {
            this.Drive_Timer3 = "8";
        }
        else
        {
            this.Drive_Timer3 = "16";
        }
        if (this.IsDrive_Timer_4SelectedIndex == 0)
        {
            this.Drive_Timer4 = "0";
        }
        else if (this.IsDrive_Timer_4SelectedIndex == 1)
        {
            this.Drive_Timer4 = "8";
        }
        else
        {
            this.Drive_Timer4 = "16";
        }
        if (this.IsDrive_Timer_5SelectedIndex == 0)
        {
            this.Drive_Timer5 = "0";
        }
        else if (this.IsDrive_Timer_5SelectedIndex == 1)
        {
            this.Drive_Timer5 = "8";
        }
        else
        {
            this.Drive_Timer5 = "16";
        }
        if (this.IsDrive_Timer_6SelectedIndex == 0)
        {
            this.Drive_Timer6 = "0";
        }
        else if (this.IsDrive_Timer_6SelectedIndex == 1)
        {
            this.Drive_Timer6 = "8";
        }
        else
        {
            this.Drive_Timer6 = "16";
        }
        // Delay is copied last, from the plain Delay property into the "Delay" wrapper through
        // DELLAY, as a double.
        this.DELLAY = this.Delay;
        // Closes the window with true only after every wrapper has been updated, so whoever reads
        // ProvidedData after the close sees the edited values.
        this.CloseWindow(true);
      }
    }
  }
}
