using System;

namespace SafePLC.MVVM.Model
{
    // Suspender that blocks any harmonization (nested possible)
    class HarmonizerSuspender : IDisposable
    {
        /// <summary>
        /// Shared across all instances and all connections, so any open suspender blocks every
        /// harmonization until it is disposed. Each constructor must be paired with exactly one
        /// Dispose.
        /// </summary>
        private static int _suspendCount = 0;

        // Constructor
        public HarmonizerSuspender()
        {
            // Nested suspenders stack up, and harmonization resumes only when the count returns to
            // zero.
            _suspendCount++;
        }

        // flag to indicate whether harmonization is suspended
        public static bool IsSuspended => (_suspendCount > 0);

        // Implementation of IDisposable
        public void Dispose()
        {
            _suspendCount--;
        }
    }

    // Class for arranging the layout of colored connections automatically
    class Harmonizer
    {
        /// <summary>
        /// Created lazily; the getter has no locking, so it is meant for use on a single thread.
        /// </summary>
        protected static Harmonizer _singleton;
        protected System.Collections.Generic.List<HarmonizerRule> _rules = new System.Collections.Generic.List<HarmonizerRule>();

        // Singleton pattern
        protected Harmonizer()
        {
            // Fill rules
            _rules.Add(new SegmentValidatorHarmonizerRule(true));
            // The order matters: validation runs first and again last, and the cleanup rules in
            // between run in this sequence on each pass.
            _rules.Add(new InvalidOffsetPointHarmonizerRule());
            _rules.Add(new ZeroLengthHarmonizerRule());
            _rules.Add(new RedundantJunctionHarmonizerRule());
            _rules.Add(new OverlappingSegmentHarmonizerRule());
            _rules.Add(new BlindSegmentHarmonizerRule());
            _rules.Add(new LoopHarmonizerRule());
            _rules.Add(new SegmentValidatorHarmonizerRule(false));
        }

        // Singletone member
        public static Harmonizer Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new Harmonizer();
                }

                return _singleton;
            }
        }

        // Harmonizes the layout of the given connection
        public bool Harmonize(SafePLC.MVVM.Model.ConnectionM connection)
        {
            // Check for a valid model
            if (connection == null || HarmonizerSuspender.IsSuspended)
            {
                return false;
            }

            bool hasFixedSomething = false;

            // Connection updates are held back while the rules restructure the connection.
            using (new ConnectionUpdtSuspender(connection.Owner))
            {
                // Loop until no action occure
                bool hasFixedSomethingInLoop = true;
                // Repeats all the rules until one full pass changes nothing, because one fix can
                // enable another. A rule that keeps reporting a fix would keep this loop running.
                while (hasFixedSomethingInLoop)
                {
                    // Update flags
                    hasFixedSomethingInLoop = false;

                    // Apply each rule for that given connection
                    foreach (var rule in _rules)
                    {
                        hasFixedSomethingInLoop |= rule.Harmonize(connection);
                    }

                    hasFixedSomething |= hasFixedSomethingInLoop;
                }
            }

            return hasFixedSomething;
        }
    }
}
