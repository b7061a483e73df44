using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SafePLC.Core.UndoFw
{
    /// <summary>
    /// Setter helper for properties backed by a field named after them (VisualData -> _visualData):
    /// the change is recorded for undo before the field is written.
    /// </summary>
    internal static class UndoableSetFieldExtension
    {
        /// <summary>
        /// Writes value into field and records the change for undo; an equal value changes nothing
        /// and returns false. The change is recorded on the backing field "_" + property name with
        /// a lower-case first letter, so undo restores the field without running the setter again;
        /// when the type has no such field, the property itself is recorded.
        /// </summary>
        public static bool Undoable_SetField<T>(this object instance, ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            string fieldName = BackingFieldName(propertyName);
            if (HasField(instance.GetType(), fieldName))
                Undo.OnChangingField(instance, fieldName, field, value);
            else
                Undo.OnChangingProperty(instance, propertyName, field, value);

            field = value;
            return true;
        }

        private static string BackingFieldName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Undoable_SetField must be called from a property setter.", nameof(propertyName));
            return "_" + char.ToLowerInvariant(propertyName[0]) + propertyName.Substring(1);
        }

        private static bool HasField(Type type, string fieldName)
        {
            // Private fields of base types are only found on the type that declares them.
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null)
                    return true;
            }
            return false;
        }
    }
}
