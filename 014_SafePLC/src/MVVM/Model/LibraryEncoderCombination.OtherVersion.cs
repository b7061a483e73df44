/*
 * Holds the data for one encoder combination on an axis: its id, a sequence of string-triple
 * connections, and the ids of the properties used for the true and false values. All of it is set
 * once by the constructor and is read-only from outside.
 */
using System;
using System.Collections.Generic;


namespace SafePLC.MVVM.Model
{
	internal class LibraryEncoderCombination
	{
		public int AxisNumber { get; private set; }
		public string Id { get; private set; }
		public IEnumerable<Tuple<string, string, string>> Connections { get; private set; }
		public string PropertyValueIsTrueId { get; private set; }
		public string PropertyValueIsFalseId { get; private set; }

		public LibraryEncoderCombination(int axisNumber, string id, IEnumerable<Tuple<string, string, string>> connections, string propertyValueIsTrueId, string propertyValueIsFalseId)
		{
			AxisNumber = axisNumber;
			Id = id;
			Connections = connections;
			PropertyValueIsTrueId = propertyValueIsTrueId;
			PropertyValueIsFalseId = propertyValueIsFalseId;
		}
	}
}
