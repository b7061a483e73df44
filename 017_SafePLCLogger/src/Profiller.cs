/*
 * Singleton profiler: callers report the step they are in through IAm, and a repeating timer
 * samples that report every 500 ms. The timer starts when Instance is first accessed. Each tick
 * logs the latest step if it changed since the previous tick. Every 80th tick logs and clears the
 * timestamped history of reported steps, then prints the cumulative number of calls per step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SafePLCLogger
{
    public class Profiller
    {
        private static int UptadeIntervalMS = 500; //lets see each 500MS
        private static int PrintAllInterval = 40000;

        private static Profiller instance;
        public static Profiller Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Profiller();
                }
                return instance;
            }
        }

        System.Timers.Timer aTimer;
        int loopsCount;

        string lastOperation;
        string previousOperation;
        List<string> allOperations;
        Dictionary<string, int> countOfCalls;

        internal Profiller()
        {
            this.allOperations = new List<string>();
            this.countOfCalls = new Dictionary<string, int>();

            this.loopsCount = 0;

            this.aTimer = new System.Timers.Timer(UptadeIntervalMS);
            this.aTimer.Elapsed += snapshot;
            this.aTimer.AutoReset = true;
            this.aTimer.Enabled = true;
        }

        private void snapshot(Object sender, ElapsedEventArgs e)
        {
            // Before any IAm call both fields are null and compare equal, so nothing is logged on
            // early ticks.
            if (this.previousOperation != this.lastOperation)
            {
                Logger.InfoMS(this.lastOperation);
            }
            loopsCount++;

            // Integer division gives the number of ticks per full dump: 40000 / 500 = 80, so the
            // dump runs every 40 s; an interval of 300 would give 133 ticks, about 39.9 s.
            if (loopsCount % (PrintAllInterval/ UptadeIntervalMS) == 0)
            {
                Logger.InfoMS(string.Join(", ", this.allOperations));
                this.allOperations.Clear();

                // countOfCalls is never cleared, so these totals keep growing for as long as the
                // process runs; each one is printed without a timestamp.
                foreach (string key in countOfCalls.Keys)
                {
                    Logger.InfoMS(key + ": " + countOfCalls[key], false);
                }
                
            }

            this.previousOperation = this.lastOperation;
        }

        public void IAm(string operation)
        {
            DateTime CurTime = DateTime.Now;
            this.lastOperation = operation;

            this.allOperations.Add("[" + CurTime.ToString("MM/dd/yyyy hh:mm:ss.fff tt") + "] " + operation);

            // The first report of an operation starts its count at 1; each repeated report adds 1.
            if (this.countOfCalls.ContainsKey(operation))
            {
                this.countOfCalls[operation] = this.countOfCalls[operation] + 1;
            }
            else
            {
                this.countOfCalls.Add(operation, 1);
            }
        }
    }
}
