/*
 * Turns the properties of compiled elements into table entries on a compilation helper. For each
 * property it first registers the offset-table position and encoding with AddStruct. It then works
 * out one numeric value and passes it, with the same position, encoding and normalization, to
 * AddTocValue. The value is the user's value when one is set, otherwise the original metadata
 * value.
 */
using IxbeNor.SafePmt.Compiler.Core.Services;
using System;
using System.Linq;

namespace IxbeNor.SafePmt.Compiler.Core.Extensions
{
	static class CompilationExtensions
	{
		public static void PutMetadata(this PmtCompilationHelper compilationHelper, System.Collections.Generic.IEnumerable<PmtFileElement> elements)
		{
			if (compilationHelper == null)
				throw new ArgumentNullException("compilationHelper");
			if (elements == null)
				throw new ArgumentNullException("elements");

			var allProperties = elements.SelectMany(d => d.Properties);

			foreach (var p in allProperties)
			{
				var pmtTable = p.Metadata.OffsetTable;
				var tocIndex = pmtTable.TOCIndex;
				var entryClassId = pmtTable.EntryClassID;
				var entryIndex = pmtTable.EntryIndex;
				var byteOffset = pmtTable.ByteOffset;
				var valueFormat = pmtTable.Encoding;
				var normaliation = pmtTable.Normalization;

				compilationHelper.AddStruct(tocIndex, entryClassId, entryIndex, byteOffset, valueFormat);

				// Properties of none of the listed types, such as text properties, keep 0 here and
				// are still written.
				double value = 0;
				if (p is SpecificProperties.PmtPropertyDouble d)
				{
					// A null user value falls back to the original value; if that is null too,
					// reading Value throws InvalidOperationException.
					value = (double?)(PropertyValue)d.Value ?? ((double?)d.Metadata.OriginalValue).Value;
					value = CalcValueByUnit(d, value);
				}
				else if (p is SpecificProperties.PmtPropertyInt i)
				{
					value = (int?)(PropertyValue)i.Value ?? ((int?)i.Metadata.OriginalValue).Value;
				}
				else if (p is SpecificProperties.PmtPropertyUInt ui)
				{
					value = (uint?)(PropertyValue)ui.Value ?? ((uint?)ui.Metadata.OriginalValue).Value;
				}
				else if (p is SpecificProperties.PmtPropertyBool b)
				{
					// true becomes 1 and false becomes 0.
					value = ((bool?)(PropertyValue)b.Value ?? ((bool?)b.Metadata.OriginalValue).Value) == true ? 1 : 0;
				}
				else if (p is SpecificProperties.PmtPropertyEnum e)
				{
					// Enum values are held as strings, so "3" gives 3; a non-numeric string makes
					// Convert.ToInt32 throw FormatException.
					value = (string)(PropertyValue)e.Value != null ? Convert.ToInt32((string)(PropertyValue)e.Value) : Convert.ToInt32((string)e.Metadata.OriginalValue);
				}

				compilationHelper.AddTocValue(tocIndex, entryClassId, entryIndex, byteOffset, valueFormat, normaliation, value);
			}

			// Only ids containing "IDP_Delay" are scaled: unit "s" turns 2.5 into 2500, "min"
			// turns 2 into 120000, and any other unit passes through unchanged.
			double CalcValueByUnit(SpecificProperties.PmtPropertyDouble PmtDouble,double doubleValue)
			{
				if (!PmtDouble.Id.Contains("IDP_Delay"))
					return doubleValue;
				switch (((PropertyMetadataNumeric)(object)PmtDouble.Metadata).Unit)
				{
					case ("s"):
						return doubleValue * 1000;
					case ("min"):
						return doubleValue * 1000*60;
					default:
						return doubleValue;
				}
			}

		}
	}
}
