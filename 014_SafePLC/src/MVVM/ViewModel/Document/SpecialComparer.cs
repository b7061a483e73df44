using System.Collections.Generic;

namespace SafePLC.MVVM.ViewModel.Document
{
    public class SpecialComparer : IComparer<string>
    {
        public int Compare(string d1, string d2)
        {
            // The special entry sorts after every other string.
            if(d1 == d2)
            {
                return 0;
            }
            if(d1 == "PSC1-E-37-14DI-4DO-2RO-RIO") 
            {
                return 1;
            }
            if(d2 == "PSC1-E-37-14DI-4DO-2RO-RIO")
            {
                return -1;
            }
            // All other strings compare as equal.
            return 0;
        }
    }
}
