/*
 * Holds the data for one encoder combination on an axis. It records the id, string-triple
 * connections, string-pair properties, the property ids used for the true and false values, and a
 * module identifier and revision kept as text. The two Int methods parse that text on every call
 * through LORRITORModel.parseModuleIdent. Only ModuleIdent and Revision can be reassigned after
 * construction, and only within the assembly.
 */
using System;
using System.Collections.Generic;

using PrilaVo;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model {
	class LibraryEncoderCombination {
		public int AxisNumber { get; private set; }
		public string Id { get; private set; }
		public IEnumerable<Tuple<string, string, string>> Connections { get; private set; }
		public IEnumerable<Tuple<string, string>> Properties { get; private set; }
		public string PropertyValueIsTrueId { get; private set; }
		public string PropertyValueIsFalseId { get; private set; }
		public string ModuleIdent { get; internal set; }
		public string Revision { get; internal set; }

		/// <summary>
		/// Stores the connections list itself as the Connections sequence.
		/// </summary>
		public LibraryEncoderCombination(int axisNumber, string id, List<Tuple<string, string, string>> connections, IEnumerable<Tuple<string, string>> properties, string propertyValueIsTrueId, string propertyValueIsFalseId, string moduleIdent, string revision) {
			AxisNumber = axisNumber;
			Id = id;
			Connections = connections;
			Properties = properties;
			PropertyValueIsTrueId = propertyValueIsTrueId;
			PropertyValueIsFalseId = propertyValueIsFalseId;
			ModuleIdent = moduleIdent;
			Revision = revision;
		}

		public int ModuleIdentInt() {
			return LORRITORModel.parseModuleIdent(ModuleIdent);
		}

		/// <summary>
		/// Revision is converted with the same parser as ModuleIdent.
		/// </summary>
		public int RevisionInt() {
			return LORRITORModel.parseModuleIdent(Revision);
		}
	}
}
