/*
 * Provides localization helpers and converts exported model properties into the compiler's own
 * property objects. The two L methods look up a key and return a fixed "Localization not found"
 * message when the resource is missing; the second also fills the found text with arguments.
 * ToPmtProperty picks the concrete property class by the exported property's runtime type. It
 * wraps the original value as read-only metadata with the export description and offset table,
 * attaches the localizer and then applies the exported custom value.
 */
using Microsoft.Extensions.Localization;
using System.Collections.Generic;
using SM = SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.Extensions
{
	static class PmtExtensionsInternal
	{
		/// <summary>
		/// Returns the resource text, or a message naming the key when the localizer reports the
		/// resource as not found.
		/// </summary>
		public static string L(this IStringLocalizer localizer, string key)
		{
			LocalizedString item = localizer[key];
			if (item.ResourceNotFound)
				return "Localization not found for \"" + key + "\"";

			return item.Value;
		}

		/// <summary>
		/// The found text is used as a composite format string, so a placeholder beyond the given
		/// parameters makes string.Format throw FormatException; the not-found message is returned
		/// unformatted and the parameters are dropped.
		/// </summary>
		public static string L(this IStringLocalizer localizer, string key, params object[] parameters)
		{
			LocalizedString item = localizer[key];
			if (item.ResourceNotFound)
				return "Localization not found for \"" + key + "\"";

			return string.Format(item.Value, parameters);
		}

		/// <summary>
		/// Returns null for any exported type not matched below, so callers must handle a null
		/// result.
		/// </summary>
		public static PmtProperty ToPmtProperty(this SM.PmtExportableProperty exProperty, IStringLocalizer localizer)
		{
			// One PropertyValue holds the original value and goes into the metadata of whichever
			// case matches.
			PropertyValue originalReadOnlyValue = new PropertyValue();

			switch (exProperty)
			{
				case SM.PmtExportablePropertyBoolean exPmtPropertyBool:
					originalReadOnlyValue.SetReadonlyValue<bool>(exPmtPropertyBool.ValueBool);

					// Boolean and string properties use plain PropertyMetadata, with no unit and
					// no user limits.
					PropertyMetadata metadataBool = new PropertyMetadata(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyBool.PMTOffsetTable);
					var pmtPropertyBool = new SpecificProperties.PmtPropertyBool(exPmtPropertyBool.Id, exPmtPropertyBool.ExportableName, metadataBool, exProperty);
					pmtPropertyBool.SetLocalizer(localizer);
					//set custom value
					pmtPropertyBool.SetValue<bool>(exPmtPropertyBool.CustomValue, false);

					return pmtPropertyBool;
				case SM.PmtExportablePropertyString exPmtPropertyString:
					originalReadOnlyValue.SetReadonlyValue<string>(exPmtPropertyString.ValueString);

					PropertyMetadata metadata = new PropertyMetadata(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyString.PMTOffsetTable);
					var pmtProperty = new SpecificProperties.PmtPropertyString(exPmtPropertyString.Id, exPmtPropertyString.ExportableName, metadata, exProperty);
					pmtProperty.SetLocalizer(localizer);
					//set custom value
					pmtProperty.SetValue<string>(exPmtPropertyString.CustomValue, false);

					return pmtProperty;
				// The numeric cases match the closed generic type, so a numeric export with any
				// other type argument reaches the default case and yields null.
				case SM.PmtExportablePropertyNumeric<int?> exPmtPropertyInt:
					originalReadOnlyValue.SetReadonlyValue<int?>(exPmtPropertyInt.OriginalValue);

					// User minimum and maximum are wrapped as read-only values, which may be null,
					// and go with the unit into PropertyMetadataNumeric.
					PropertyValue userMinValue = new PropertyValue();
					userMinValue.SetReadonlyValue<int?>(exPmtPropertyInt.UserMinValue);
					PropertyValue userMaxValue = new PropertyValue();
					userMaxValue.SetReadonlyValue<int?>(exPmtPropertyInt.UserMaxValue);

					PropertyMetadataNumeric metadataInt = new PropertyMetadataNumeric(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyInt.PMTOffsetTable, exPmtPropertyInt.Unit, userMinValue, userMaxValue);
					var pmtPropertyInt = new SpecificProperties.PmtPropertyInt(exPmtPropertyInt.Id, exPmtPropertyInt.ExportableName, metadataInt, exProperty);
					pmtPropertyInt.SetLocalizer(localizer);
					//set custom value
					pmtPropertyInt.SetValue<int?>(exPmtPropertyInt.CustomValue, false);

					return pmtPropertyInt;
				case SM.PmtExportablePropertyNumeric<uint?> exPmtPropertyUint:
					originalReadOnlyValue.SetReadonlyValue<uint?>(exPmtPropertyUint.OriginalValue);

					PropertyValue userMinValueUint = new PropertyValue();
					userMinValueUint.SetReadonlyValue<uint?>(exPmtPropertyUint.UserMinValue);
					PropertyValue userMaxValueUint = new PropertyValue();
					userMaxValueUint.SetReadonlyValue<uint?>(exPmtPropertyUint.UserMaxValue);

					PropertyMetadataNumeric metadataUint = new PropertyMetadataNumeric(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyUint.PMTOffsetTable, exPmtPropertyUint.Unit, userMinValueUint, userMaxValueUint);
					var pmtPropertyUint = new SpecificProperties.PmtPropertyUInt(exPmtPropertyUint.Id, exPmtPropertyUint.ExportableName, metadataUint, exProperty);
					pmtPropertyUint.SetLocalizer(localizer);
					//set custom value
					pmtPropertyUint.SetValue<uint?>(exPmtPropertyUint.CustomValue, false);

					return pmtPropertyUint;
				// For double properties this Unit is what PutMetadata reads to scale delay values
				// given in seconds or minutes.
				case SM.PmtExportablePropertyNumeric<double?> exPmtPropertyDouble:
					originalReadOnlyValue.SetReadonlyValue<double?>(exPmtPropertyDouble.OriginalValue);

					PropertyValue userMinValueDouble = new PropertyValue();
					userMinValueDouble.SetReadonlyValue<double?>(exPmtPropertyDouble.UserMinValue);
					PropertyValue userMaxValueDouble = new PropertyValue();
					userMaxValueDouble.SetReadonlyValue<double?>(exPmtPropertyDouble.UserMaxValue);

					PropertyMetadataNumeric metadataDouble = new PropertyMetadataNumeric(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyDouble.PMTOffsetTable, exPmtPropertyDouble.Unit, userMinValueDouble, userMaxValueDouble);
					var pmtPropertyDouble = new SpecificProperties.PmtPropertyDouble(exPmtPropertyDouble.Id, exPmtPropertyDouble.ExportableName, metadataDouble, exProperty);
					pmtPropertyDouble.SetLocalizer(localizer);
					//set custom value
					pmtPropertyDouble.SetValue<double?>(exPmtPropertyDouble.CustomValue, false);

					return pmtPropertyDouble;
				// The original enum value is a string, which PutMetadata later parses as an
				// integer.
				case SM.PmtExportablePropertyEnum exPmtPropertyEnum:
					originalReadOnlyValue.SetReadonlyValue<string>(exPmtPropertyEnum.ValueEnum);

					// The sequence is lazy, so Values is only read when the metadata enumerates
					// it, not here.
					var displayedValuesList = CreateDisplayedValuesList(exPmtPropertyEnum.Values);
					PropertyMetadataEnum metadataEnum = new PropertyMetadataEnum(originalReadOnlyValue, exProperty.ExportDescription, exPmtPropertyEnum.PMTOffsetTable, displayedValuesList);
					var pmtPropertyEnum = new SpecificProperties.PmtPropertyEnum(exPmtPropertyEnum.Id, exPmtPropertyEnum.ExportableName, metadataEnum, exProperty);
					pmtPropertyEnum.SetLocalizer(localizer);
					//set custom value
					pmtPropertyEnum.SetValue<string>(exPmtPropertyEnum.CustomValue, false);

					return pmtPropertyEnum;
				default:
					return null;
			}
		}
		/// <summary>
		/// Each enumeration walks displayValues again and yields new PropertyValue objects, so two
		/// passes give different instances; a null list throws NullReferenceException on the first
		/// MoveNext rather than at this call.
		/// </summary>
		internal static IEnumerable<PropertyValue> CreateDisplayedValuesList(List<string> displayValues)
		{
			foreach (var displayValue in displayValues)
			{
				PropertyValue temp = new PropertyValue();
				temp.SetReadonlyValue<string>(displayValue);
				yield return temp;
			}
		}
	}
}
