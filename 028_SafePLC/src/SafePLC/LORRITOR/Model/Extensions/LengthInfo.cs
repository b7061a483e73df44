/*
 * Serializable record of a module ident and its input and output lengths.
 */
using System;

namespace SafePLC.LORRITOR.Model.Extensions
{
    [Serializable]
    public class LengthInfo
    {
        public string ModuleIdent;
        public int LengthIn;
        public int LengthOut;
    }
}
