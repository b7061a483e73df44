/*
 * Holds an offset, a size and a type string, and returns a shallow copy of itself through
 * MemberwiseClone.
 */
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Configuration
{
    class CfgProperty2
    {
        public int Offset { get; set; }
        public int Size { get; set; }
        public string TypeString { get; set; }

        public CfgProperty2 Clone()
        {
            return (CfgProperty2) this.MemberwiseClone();
        }
    }
}
