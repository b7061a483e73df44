namespace Emulator
{
    partial class FunctionsModular
    {
        /// <summary>
        /// Enabling switches (8 elements). The low three bits of an element's enable nibble are
        /// the switch contacts; meisterschalter_funktion turns them into the result: 1 released,
        /// 2 enabled, 4 pressed through, 10 for any other pattern. A valid pattern is the result
        /// at once. An invalid one is tolerated for 500 ms of switching over, then the element
        /// goes to state 0 with result 0 until a valid pattern returns.
        /// </summary>
        public void Meisterschalter()
        {
            uint limit = 500 / EmulatorForm.CoreCycle.getCfgCycleTime();

            for (int ii = 0; ii < 8; ii++)
            {
                byte funktion = meisterschalter_funktion[Get_Meisterschalter_Enable(ii) & 0x07];

                if (funktion != 10)
                {
                    meisterschalter_state[ii] = 1;
                    meisterschalter_count[ii] = 0;
                    meisterschalter_ergebnis[ii] = funktion;
                }
                else if (meisterschalter_count[ii] < limit)
                {
                    meisterschalter_count[ii]++;
                }
                else
                {
                    meisterschalter_state[ii] = 0;
                    meisterschalter_ergebnis[ii] = 0;
                }
            }
        }
    }
}
