/*
 * Read-only bundle of a scheme name and two mode flags, interface and export. All three are set
 * once through the constructor and exposed only through getters.
 */
namespace SafePLC.MVVM.Model.TreeViewScheme
{
    class TreeViewSchemeParameters : ITreeViewSchemeParameters
    {
        private string _name;
        private bool _isInterfaceMode;
        private bool _isExportMode;

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public bool IsExportMode
        {
            get
            {
                return _isExportMode;
            }
        }

        public bool IsInterfaceMode
        {
            get
            {
                return _isInterfaceMode;
            }
        }

        public TreeViewSchemeParameters(string name, bool isInterfaceMode , bool isExportMode)
        {
            _name = name;
            _isInterfaceMode = isInterfaceMode;
            _isExportMode = isExportMode;
        }
    }
}
