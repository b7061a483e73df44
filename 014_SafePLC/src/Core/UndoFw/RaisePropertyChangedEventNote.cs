namespace SafePLC.Core.UndoFw
{
    /// <summary>
    /// Instance and its propertyName for which RaiseProperty event should be raised
    /// Used to avoid raising RaiseProperty event for BaseChange*Collection changes with small amount of the change for each element
    /// </summary>
    internal class RaisePropertyChangedEventNote
    {
        public object Instance { get; set; }
        public string PropertyName { get; set; }

        public RaisePropertyChangedEventNote(object instance, string propertyName)
        {
            Instance = instance; PropertyName = propertyName;
        }

        #region Equals members
        /// <summary>
        /// Instance is compared by reference and PropertyName by string value, so the HashSet in
        /// ChangeSet keeps one note per object/property pair.
        /// </summary>
        public override bool Equals(object obj)
        {
            RaisePropertyChangedEventNote other = obj as RaisePropertyChangedEventNote;
            if (other == null)
                return false;
            return this.Instance == other.Instance && this.PropertyName == other.PropertyName;
        }

        public override int GetHashCode()
        {
            // Instance and PropertyName must be non-null, or hashing throws.
            return CombineHashCodes(Instance.GetHashCode(), PropertyName.GetHashCode());
        }

        internal static int CombineHashCodes(int h1, int h2)
        {
            // This computes h1 * 33 XOR h2.
            return ((h1 << 5) + h1) ^ h2;
        }
        #endregion
    }
}
