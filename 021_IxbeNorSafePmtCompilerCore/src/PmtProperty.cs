/*
 * Base for a typed parameter of one PmtFileElement. It carries id, name and metadata, holds the
 * current value and passes value changes on to the exportable property it came from. Identity is
 * owner id plus property id, so Owner must be set before instances are compared or hashed.
 */
using System;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.SpecificProperties;
using Microsoft.Extensions.Localization;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public abstract class PmtProperty
{
    private PropertyValueSettable _value;

    public abstract PropertyTypes Type { get; }

    public string Id { get; }

    public string Name { get; }

        public PropertyMetadata Metadata { get; protected set; }

    public PropertyValueSettable Value => _value;

    internal PmtFileElement Owner { get; set; }

        internal void SetLocalizer(IStringLocalizer localizer)
        {
            Loc = localizer;
        }

        readonly PmtExportableProperty _associatedExportableProperty;
    protected IStringLocalizer Loc;

    public override bool Equals(object obj)
    {
        if (!(obj is PmtProperty otherProperty))
        {
            return false;
        }

        // Properties with the same id under different elements are unequal. A null Owner on either
        // side throws.
        return otherProperty.Owner.Id == Owner.Id && otherProperty.Id == Id;
    }

    public override int GetHashCode()
    {
        return (Owner.Id + Id).GetHashCode();
    }

    /// <summary>
    /// Each call replaces the value with a new PropertyValueSettable, which throws for types other
    /// than int, uint, double, bool and string. Only then is the value passed to the associated
    /// exportable property, if there is one.
    /// </summary>
    public virtual void SetValue<T>(T value, bool validate = true)
    {
        _value = new PropertyValueSettable();
        _value.SetValue(value);
        _associatedExportableProperty?.TrySetCustomValue(value);
    }

    protected internal PmtProperty(string id, string name, PropertyMetadata metadata, PmtExportableProperty associatedExportableProperty)
    {
        Id = id;
        Name = name;
        Metadata = metadata;

        _associatedExportableProperty = associatedExportableProperty;
    }
}
}
