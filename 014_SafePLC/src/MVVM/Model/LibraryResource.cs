/*
 * Describes a resource with numbered slots that a library element provides: its name, type,
 * default slot count, availability rules, slot-ordering flags and optional slot names. AddSlots
 * grows the count and merges newly supplied slot names after the existing ones. IsAvailableFor
 * filters the resource by logical type. GetNumber works out the slot count for a particular owner:
 * it prefers an evaluated integer property on that owner and otherwise uses the library default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
	class LibraryResource
	{
		#region Properties

		public string Name { get; private set; }

		public string Type { get; private set; }

		public int Number { get; private set; }

		public string NumberPropertyId { get; private set; }

        public string ConditionPropertyId { get; private set; }

		public IEnumerable<string> AvailableForLogicalTypes { get; private set; }

		public bool CheckAvailabilityOnDevice { get; private set; }

		public bool OnlyForRootLogicalTree { get; private set; }

		public bool IsMultiUser { get; private set; }
        
		public bool SlotCanHaveOneUserPerDevice { get; private set; }

		public bool UpdateLocalPropertiesOnChange { get; private set; }

        public IEnumerable<string> CustomSlotNames { get; private set; }

        public bool DefragmentingAllowed { get; private set; }

        public bool DefragSlot { get; private set; }

        public bool OwnerDefrag { get; private set; }

        public bool TiedToLogDevAddr { get; private set; }

        public bool InformUnpromptedRearrangement { get; private set; }

        /// <summary>
        /// Operand code of the blocks whose compilation order orders this resource's slots; null
        /// when the slots keep their order.
        /// </summary>
        public int? TiedToCompilationOrder { get; private set; }

		#endregion

        #region Public methods

        /// <summary>
        /// The checkAvailabilityOnMaster argument ends up in CheckAvailabilityOnDevice. The last
        /// three parameters are optional and default to false, false and null.
        /// </summary>
        public LibraryResource(string name, string type, int number, string numberPropertyId, string conditionPropertyId,
            IEnumerable<string> availableForLogicalTypes, bool checkAvailabilityOnMaster, bool onlyForRootLogicalTree,
			bool isMultiUser, bool slotCanHaveOneUserPerDevice, bool updateLocalPropertiesOnChange, IEnumerable<string> customSlotNames, bool defragmentingAllowed,
            bool defragSlot, bool tiedToLogDevAddr, bool informUnpromptedRearrangement = false, bool ownerDefrag = false, int? tiedToCompilationOrder = null)
        {
            Name = name;
            Type = type;
            Number = number;
            NumberPropertyId = numberPropertyId;
            AvailableForLogicalTypes = availableForLogicalTypes;
            ConditionPropertyId = conditionPropertyId;
            CheckAvailabilityOnDevice = checkAvailabilityOnMaster;
            OnlyForRootLogicalTree = onlyForRootLogicalTree;
			IsMultiUser = isMultiUser;
			SlotCanHaveOneUserPerDevice = slotCanHaveOneUserPerDevice;
			UpdateLocalPropertiesOnChange = updateLocalPropertiesOnChange;
            CustomSlotNames = customSlotNames;
            DefragmentingAllowed = defragmentingAllowed;
            DefragSlot = defragSlot;
            OwnerDefrag = ownerDefrag;
            TiedToLogDevAddr = tiedToLogDevAddr;
            InformUnpromptedRearrangement = informUnpromptedRearrangement;
            TiedToCompilationOrder = tiedToCompilationOrder;
        }

        public void AddSlots(int number, IEnumerable<string> customSlotNames)
        {
            // Keeps the old count, because new names must start at the first added slot.
            int i = Number;
            Number += number;
            // The names array is rebuilt only when new names are supplied. Otherwise
            // CustomSlotNames stays as it was while Number grows, so the names can end up fewer
            // than the slots.
            if (customSlotNames != null && customSlotNames.Any())
            {
                // Sized to the new total; slots without a supplied name stay null.
                string[] names = new string[this.Number];

                if (CustomSlotNames != null && CustomSlotNames.Any())
                {
                    int index = 0;
                    // TakeWhile stops once the array is full, so existing names beyond the new
                    // count are dropped, which happens when number is negative.
                    foreach (string name in CustomSlotNames.TakeWhile(name => index < names.Length))
                    {
                        names[index++] = name;
                    }
                }

                // Example: Number 2 with names [a,b], then AddSlots(2, [c,d,e]) gives Number 4 and
                // names [a,b,c,d]; e is dropped because the array is full.
                int indexNew = i;
                foreach (string name in customSlotNames.TakeWhile(name => indexNew < names.Length))
                {
                    names[indexNew++] = name;
                }

                CustomSlotNames = names;
            }
        }

        #endregion

		#region Publis methods

        public bool IsAvailableFor(string logicalType)
        {
            // A null list means the resource is available to every logical type, while an empty
            // list matches none.
            if (this.AvailableForLogicalTypes == null)
            {
                return true;
            }

            return AvailableForLogicalTypes.Contains(logicalType);
        }

		public static int GetNumber(LibraryResource libResource, LogicalElementVM owner)
		{
			if (libResource == null || owner == null)
			{
				// -1 marks that no count could be resolved.
				return -1;
			}

			int number = libResource.Number;

			// All four checks must pass before the owner's value wins: an id is set, the owner has
			// that dynamic property, the property is evaluated, and its value is a boxed int.
			// Example: Number 8 and an evaluated property holding 4 gives 4; if the value is the
			// string "4", the result is 8.
			if (!string.IsNullOrEmpty(libResource.NumberPropertyId) &&
				owner.HasDynamicProperty(libResource.NumberPropertyId) &&
				owner.ModelAsLogicalElementM.Property(libResource.NumberPropertyId).IsEvaluated &&
				owner[libResource.NumberPropertyId] is int)
			{
				return (int)owner[libResource.NumberPropertyId];
			}

			return number;
		}

		#endregion
	}
}
