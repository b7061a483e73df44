using System;
using System.Linq;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;

namespace IxbeNor.SafePmt.Compiler.Core
{
    /// <summary>
    /// Holds one value of int, uint, double, bool or string, or null; each cast yields null unless
    /// the stored type matches exactly.
    /// </summary>
    public class PropertyValue
{
    readonly Type[] _expectedTypes = new[]{typeof(int), typeof(uint), typeof(double), typeof(bool), typeof(string)};

    private object _value;

    /// <summary>
    /// Casts the object to int. Value is not null when the value was an int when it had been set and null otherwise.
    /// </summary>
    /// <param name="v">The value.</param>
    public static explicit operator int?(PropertyValue v)
    {
        return v._value as int?;
    }

    /// <summary>
    /// Casts the Object to uint. Value is not null when the value was an uint when it had been set and null otherwise.
    /// </summary>
    /// <param name="v">The value.</param>
    public static explicit operator uint?(PropertyValue v)
    {
        return v._value as uint?;
    }

        /// <summary>
        /// Casts the Object to double. Value is not null when the value was a double when it had been set and null otherwise.
        /// </summary>
        /// <param name="v">The value.</param>
        public static explicit operator double?(PropertyValue v)
        {
            return v._value as double?;
        }

        /// <summary>
        /// Casts the Object to bool. Value is not null when the value was a bool when it had been set and null otherwise.
        /// </summary>
        /// <param name="v">The value.</param>
        public static explicit operator bool?(PropertyValue v)
        {
            return v._value as bool?;
        }

        /// <summary>
        /// Casts the Object to string. Value is not null when the value is a string and had not been set to null; null otherwise.
        /// </summary>
        /// <param name="v">The value.</param>

        public static explicit operator string(PropertyValue v)
        {
            return v._value is string ? v._value.ToString() : null;
        }

        protected internal void SetReadonlyValue<T>(T value)
        {
            // The exact runtime type must match, so long, float or byte are rejected rather than
            // converted.
            if (value != null && _expectedTypes.All(t => t != value.GetType()))
            {
                throw new SetValueException("Invalid property value type.");
            }

            _value = value;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PropertyValue otherPropertyValue))
                return false;

            // Values compare only within the same stored type: int 1 does not equal uint 1 or
            // double 1.0, and two nulls are unequal.
            if (((int?) this).HasValue)
                if (((int?) otherPropertyValue).HasValue)
                    return (int?) this == (int?) otherPropertyValue;

            if (((uint?) this).HasValue)
                if (((uint?) otherPropertyValue).HasValue)
                    return (uint?) this == (uint?) otherPropertyValue;

            if (((double?) this).HasValue)
                if (((double?) otherPropertyValue).HasValue)
                    return ((double?) this).Value.CompareTo(((double?) otherPropertyValue).Value) == 0;

            if (((bool?) this).HasValue)
                if (((bool?) otherPropertyValue).HasValue)
                    return (bool?) this == (bool?) otherPropertyValue;

            if ((string) this != null && (string) otherPropertyValue != null)
                return (string) this == (string) otherPropertyValue;

            return false;
        }

        public override int GetHashCode()
        {
            // Reference-based hash, so equal values can hash differently.
            return base.GetHashCode();
        }
    }
}
