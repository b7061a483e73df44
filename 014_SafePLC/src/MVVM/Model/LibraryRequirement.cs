/*
 * Holds one requirement of a library element as a set of values fixed by the constructor. Every
 * property has a private setter, so after construction only AddNewSlots changes anything, and it
 * only raises or lowers Number. TranslatedName picks the text to show for the requirement. Clone
 * returns a shallow MemberwiseClone copy, so each copy has its own Number but shares the
 * OnlyForMasterLogTypes sequence with the original.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
	class LibraryRequirement : ICloneable
	{
        #region Properties

        public string ResourceName { get; private set; }

        public string DisplayName { get; private set; }

        public string Type { get; private set; }

        public int Number { get; private set; }

        public string NumberPropertyId { get; private set; }

        public string DefinedByConnectionId { get; private set; }

        public bool CheckConnectionResOnAxisDevice { get; private set; }

        public string EnabledPropertyId { get; private set; }

        public bool OnlyForLibraryFiltering { get; private set; }

        public bool IgnoreInLibraryFiltering { get; private set; }

        public bool OnlyConsume { get; private set; }

        public IEnumerable<string> OnlyForMasterLogTypes { get; private set; }

        public bool OnlyIfResourceExists { get; private set; }

        public bool CheckOnRootLogicalTree { get; private set; }

        public bool TryToAutoConnect { get; private set; }

        public bool AllowConnectOnlyToParentSlot { get; private set; }

        public string AllowConnectOnlyToSameOwnerAsRequirement { get; private set; }

        public bool ShowRelativeSlotPosInOwner { get; private set; }

        public bool UpdateLocalPropertiesOnChange { get; private set; }

        public bool IsDevGroupRequirement { get; private set; }

        public bool MustBeConnectedAtDrop { get; private set; }

        #endregion

        /// <summary>
        /// Most parameters are bools or strings passed by position, so callers must follow this
        /// parameter order exactly. It differs from the order of the assignments below; for
        /// example, numberPropertyId comes fifth and enabledPropertyId sixth.
        /// </summary>
        public LibraryRequirement(string resourceName, string displayName,
            string type, int number, string numberPropertyId, string enabledPropertyId, string definedByConnectionId, bool onlyForLibraryFiltering, bool ignoreInLibraryFiltering, 
            bool onlyConsume, IEnumerable<string> onlyForMasterLogTypes, bool onlyIfResourceExists, bool checkOnRootLogicalTree, bool tryToAutoConnect, bool allowConnectOnlyToParentSlot,
            string allowConnectOnlyToSameOwnerAsRequirement, bool showRelativeSlotPosInOwner, bool checkConnectionResOnAxisDevice, bool updateLocalPropertiesOnChange,
            bool isDevGroupRequirement, bool mustBeConnectedAtDrop)
        {
            ResourceName = resourceName;
            DisplayName = displayName;
            Type = type;
            Number = number;
            EnabledPropertyId = enabledPropertyId;
            DefinedByConnectionId = definedByConnectionId;
            OnlyForLibraryFiltering = onlyForLibraryFiltering;
            OnlyConsume = onlyConsume;
            // The sequence reference is stored as given, so later changes to the caller's
            // collection show through this property.
            OnlyForMasterLogTypes = onlyForMasterLogTypes;
            NumberPropertyId = numberPropertyId;
            OnlyIfResourceExists = onlyIfResourceExists;
            IgnoreInLibraryFiltering = ignoreInLibraryFiltering;
            CheckOnRootLogicalTree = checkOnRootLogicalTree;
            TryToAutoConnect = tryToAutoConnect;
            AllowConnectOnlyToParentSlot = allowConnectOnlyToParentSlot;
            AllowConnectOnlyToSameOwnerAsRequirement = allowConnectOnlyToSameOwnerAsRequirement;
            ShowRelativeSlotPosInOwner = showRelativeSlotPosInOwner;
            CheckConnectionResOnAxisDevice = checkConnectionResOnAxisDevice;
            UpdateLocalPropertiesOnChange = updateLocalPropertiesOnChange;
            IsDevGroupRequirement = isDevGroupRequirement;
            MustBeConnectedAtDrop = mustBeConnectedAtDrop;
        }

        #region Public methods

        public string TranslatedName
        {
            get
            {
				// A null or empty DisplayName falls back to ResourceName, which is returned
				// untranslated.
				if (string.IsNullOrEmpty(DisplayName))
				{
					return ResourceName;
				}
				
				// Otherwise DisplayName is used as the lookup key for LocalizationMgr.
				return LocalizationMgr.GetString(DisplayName, true);
            }
        }

        /// <summary>
        /// Adds to the current count; a negative argument lowers it. For example, Number 2 with
        /// AddNewSlots(3) gives 5.
        /// </summary>
        public void AddNewSlots(int number)
        {
            Number += number;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The copy's Number is a separate int, so AddNewSlots on a clone leaves the original's
        /// count unchanged. Reference-typed members such as OnlyForMasterLogTypes still point to
        /// the same objects.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
