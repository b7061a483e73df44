namespace UserManagementAPI
{
    /// <summary>
    /// A user group and its rights; like UserDefinition, the values are fixed at construction.
    /// </summary>
    public class GroupDefinition
    {
        public GroupDefinition(string name, bool canRead, bool canWrite, bool canLink)
        {
            Name = name;
            CanRead = canRead;
            CanWrite = canWrite;
            CanLink = canLink;
        }

        public string Name { get; private set; }

        public bool CanRead { get; private set; }
        public bool CanWrite { get; private set; }
        public bool CanLink { get; private set; }
    }
}
