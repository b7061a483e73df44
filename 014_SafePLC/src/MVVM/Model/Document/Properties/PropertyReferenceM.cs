/*
 * Points to one property of an owning element by property id. Its key is built from the prefix,
 * the property id and the owner's id, with each id in braces. Cloning remaps the owner through the
 * clone manager.
 */
using SafePLC.Core;
using System;
using System.Runtime.Serialization;
using SafePLC.Core.Utilities;
namespace SafePLC.MVVM.Model.Document.Properties
{
    [DataContract]
    class PropertyReferenceM : ICloneableObj
    {
        public const string PropReferencePrefix = "PropReference_";
        [DataMember]
        private string _propertyId;
        [DataMember]
        private ElementObjectM _owner;

        public PropertyReferenceM(ElementObjectM owner, String propertyId)
        {
            _owner = owner;
            _propertyId = propertyId;
        }

        public ElementObjectM Owner
        {
            get { return _owner; }
        }

        public String PropertyId
        {
            get { return _propertyId; }
        }

        public string Key
        {
            get { return GetKey(this.Owner, this.PropertyId); }
        }

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            PropertyReferenceM o = (PropertyReferenceM)this.MemberwiseClone();
            mgr.AddMap(this, o);
            o._owner = (ElementObjectM)mgr.Clone(this.Owner);
            return o;
        }

        /// <summary>
        /// A reference counts as valid only while its owner exists and has a parent.
        /// </summary>
        public bool IsValid()
        {
            return Owner != null && Owner.ParentM != null;
        }

        public static string GetKey(ElementObjectM owner, string propertyId) 
        {
            // For property id "P" and owner id 7, the key is "PropReference_{P}{7}"; a null owner
            // throws.
            return PropReferencePrefix + "{" + propertyId + "}" + "{" + owner.Id.ToString() + "}";
        }
    }
}
