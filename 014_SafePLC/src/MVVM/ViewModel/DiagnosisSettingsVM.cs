/*
 * Exposes the visibility switches of the diagnosis views as bindable booleans backed directly by
 * static PropertiesProvider settings. Nothing is cached: each getter reads the provider, and each
 * setter writes it and saves the settings at once. Changes made here therefore persist
 * immediately, and any other reader of PropertiesProvider sees them.
 */
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using GalaSoft.MvvmLight;



namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// Wrapper of <see cref="PropertiesProvider.diagnosisProzessabbildVisible"/>, etc.
    /// </summary>
    class DiagnosisSettingsVM : ViewModelBase, IDiagnosisSettings
    {
        private int _selectedTabIdx;

        /// <summary>
        /// Assigns each of the eleven properties its own current provider value. Because every
        /// setter saves, constructing the object writes the values back unchanged and calls
        /// SaveSettings eleven times.
        /// </summary>
        public DiagnosisSettingsVM()
        {
            this.diagnosisProzessabbildVisible = PropertiesProvider.diagnosisProzessabbildVisible;
            this.diagnosisFunktionsbausteinVisible = PropertiesProvider.diagnosisFunktionsbausteinVisible;
            this.diagnosisSysteminfoVisible = PropertiesProvider.diagnosisSysteminfoVisible;
            this.diagnosisSDDCInfoVisible = PropertiesProvider.diagnosisSDDCInfoVisible;
            this.diagnosisAlarmstummschaltungVisible = PropertiesProvider.diagnosisAlarmstummschaltungVisible;
            this.diagnosisBlinkendesGerätVisible = PropertiesProvider.diagnosisBlinkendesGerätVisible;
            this.diagnosisGeberpositionVisible = PropertiesProvider.diagnosisGeberpositionVisible;
            this.diagnosisSMMCInfoVisible = PropertiesProvider.diagnosisSMMCInfoVisible;
            this.diagnosisNetzwerkStatusInfoVisible = PropertiesProvider.diagnosisNetzwerkStatusInfoVisible;
            this.diagnosisGeberschnittstelleVisible = PropertiesProvider.diagnosisGeberschnittstelleVisible;
            this.diagnosisLogBookVisible = PropertiesProvider.diagnosisLogBookVisible;
        }

        #region Properties

        /// <summary>
        /// Every property below follows this pattern: the getter returns the provider value, and
        /// the setter stores it and calls SaveSettings. This class raises no PropertyChanged for
        /// them, so a binding sees a new value only when it reads the property again.
        /// </summary>
        public bool diagnosisProzessabbildVisible
        {
            get
            {
                return PropertiesProvider.diagnosisProzessabbildVisible;
            }
            set
            {
                PropertiesProvider.diagnosisProzessabbildVisible = value;
                // Runs on every set, even when the value equals the stored one, since there is no
                // comparison before it.
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisFunktionsbausteinVisible
        {
            get
            {
                return PropertiesProvider.diagnosisFunktionsbausteinVisible;
            }
            set
            {
                PropertiesProvider.diagnosisFunktionsbausteinVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisSysteminfoVisible
        {
            get
            {
                return PropertiesProvider.diagnosisSysteminfoVisible;
            }
            set
            {
                PropertiesProvider.diagnosisSysteminfoVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisSDDCInfoVisible
        {
            get
            {
                return PropertiesProvider.diagnosisSDDCInfoVisible;
            }
            set
            {
                PropertiesProvider.diagnosisSDDCInfoVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisAlarmstummschaltungVisible
        {
            get
            {
                return PropertiesProvider.diagnosisAlarmstummschaltungVisible;
            }
            set
            {
                PropertiesProvider.diagnosisAlarmstummschaltungVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisBlinkendesGerätVisible
        {
            get
            {
                return PropertiesProvider.diagnosisBlinkendesGerätVisible;
            }
            set
            {
                PropertiesProvider.diagnosisBlinkendesGerätVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisGeberpositionVisible
        {
            get
            {
                return PropertiesProvider.diagnosisGeberpositionVisible;
            }
            set
            {
                PropertiesProvider.diagnosisGeberpositionVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisSMMCInfoVisible
        {
            get
            {
                return PropertiesProvider.diagnosisSMMCInfoVisible;
            }
            set
            {
                PropertiesProvider.diagnosisSMMCInfoVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisNetzwerkStatusInfoVisible
        {
            get
            {
                return PropertiesProvider.diagnosisNetzwerkStatusInfoVisible;
            }
            set
            {
                PropertiesProvider.diagnosisNetzwerkStatusInfoVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisGeberschnittstelleVisible
        {
            get
            {
                return PropertiesProvider.diagnosisGeberschnittstelleVisible;
            }
            set
            {
                PropertiesProvider.diagnosisGeberschnittstelleVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        public bool diagnosisLogBookVisible
        {
            get
            {
                return PropertiesProvider.diagnosisLogBookVisible;
            }
            set
            {
                PropertiesProvider.diagnosisLogBookVisible = value;
                PropertiesProvider.SaveSettings();
            }
        }

        #endregion
    }
}
