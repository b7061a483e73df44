/*
 * Wraps a name change so that IsInProgress reads true while the derived HandleCore decides which
 * name to hand to the setName callback. The Dummy variant passes the desired name on unchanged.
 */
using System;

namespace SafePLC.Common.Gui.Behaviors.CommonHandlers
{
    public abstract class NameChangingHandler
    {
        public bool IsInProgress { get; private set; }

        /// <summary>
        /// Builds a fresh instance on every access.
        /// </summary>
        public static NameChangingHandler Dummy => new NameChangingDummyHandler();

        protected abstract void HandleCore(string originalName, string desiredName, Action<string> setName);

        public void Handle(string originalName, string desiredName, Action<string> setName)
        {
            IsInProgress = true;
            HandleCore(originalName, desiredName, setName);
            IsInProgress = false;
        }

        private class NameChangingDummyHandler : NameChangingHandler
        {
            protected override void HandleCore(string originalName, string desiredName, Action<string> setName)
            {
                setName(desiredName);
            }
        }
    }
}
