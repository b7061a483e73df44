/*
 * Maps property names to the command used for that property through one static instance. Register
 * replaces any earlier command for the same name, and CommandOf falls back to
 * Commands.PropChangeCommand for names never registered.
 */
using System.Collections.Generic;

namespace SafePLC.Core.Commands
{
    class PropertyCommandManager
    {
        private static PropertyCommandManager _singleton = new PropertyCommandManager();
        private Dictionary<string, IBaseCommand> _propCmds = new Dictionary<string, IBaseCommand>();
        protected PropertyCommandManager()
        {
        }
        public static void Register(string propertyName, IBaseCommand cmd)
        {
            _singleton._propCmds[propertyName] = cmd;
        }
        public static IBaseCommand CommandOf(string propertyName)
        {   
            if (!_singleton._propCmds.TryGetValue(propertyName, out var cmd))
                cmd = Commands.PropChangeCommand;
            return cmd;
            
        }
    }
}
