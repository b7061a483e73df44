using System.Collections.Generic;

namespace SafePLC.MVVM.ViewModel.Document
{
    public class SpecialComparer : IComparer<string>
    {
        public int Compare(string d1, string d2)
        {
            // Only d1 is checked; d2 never affects the result.
            if(d1 == "PSC1-E-37-14DI-4DO-2RO-RIO") 
            {
                return 1;
            }
            // Zero is never returned, even for equal strings.
            return -1;
        }
    }
}
