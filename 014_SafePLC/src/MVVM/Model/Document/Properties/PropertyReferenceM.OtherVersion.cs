/*
 * Points at one property of an element by its owner and property id, and derives a string key from
 * both. Cloning goes through the CloneMgr, so the clone's owner is the owner's cloned counterpart,
 * not the original.
 */
namespace SafePLC.MVVM.Model.Document.Properties
{
    using System.Runtime.Serialization;
    using Core;

    [DataContract(IsReference = false)]
    internal class PropertyReferenceM : ICloneableObj
    {
        public const string PropReferencePrefix = "PropReference_";

        [DataMember] private string _propertyId;
        [DataMember] private ElementObjectM _owner;

        public PropertyReferenceM(ElementObjectM owner, string propertyId)
        {
            _owner = owner;
            _propertyId = propertyId;
        }

        public ElementObjectM Owner => _owner;

        public string PropertyId => _propertyId;
        
        public string Key => GetKey(Owner, PropertyId);

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            // MemberwiseClone copies the property id as it is. The map is added before the owner
            // is cloned, so an owner that refers back to this reference can find this clone.
            var clone = (PropertyReferenceM)MemberwiseClone();
            mgr.AddMap(this, clone);
            clone._owner = (ElementObjectM)mgr.Clone(Owner);
            return clone;
        }

        // is valid if owner has a parent
        public bool IsValid()
        {
            return Owner != null && Owner.ParentM != null;
        }

        /// <summary>
        /// For example, property id "Gain" with owner id 7 gives "PropReference_{Gain}{7}". A null
        /// owner throws when Id is read.
        /// </summary>
        public static string GetKey(ElementObjectM owner, string propertyId)
        {
            return PropReferencePrefix + "{" + propertyId + "}" + "{" + owner.Id + "}";
        }
    }
}
