/*
 * Holds one shared instance whose RunningCommand slot records the command in progress, and
 * SetAborted sets IsAborted on that command when one is stored.
 */
namespace SafePLC.Core.Commands
{
    class ActiveCommand
    {
        /// <summary>
        /// Protected, so only this class and derived classes can create instances; the shared
        /// instance comes from the static field initializer below.
        /// </summary>
        protected ActiveCommand()
        {
        }

        private static ActiveCommand _singleton = new ActiveCommand();

        //Gets the current instance of this singleton
        public static ActiveCommand Singleton
        {
            get
            {
                return _singleton;
            }
        }

        private BaseCommand _activeCmd = null;

        public BaseCommand RunningCommand
        {
            get
            {
                return _activeCmd;
            }

            set
            {
                _activeCmd = value;
            }
        }

        public static void SetAborted()
        {
            if (Singleton.RunningCommand != null)
            {
                Singleton.RunningCommand.IsAborted = true;
            }
        }
    }
}
