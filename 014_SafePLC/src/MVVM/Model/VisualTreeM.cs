using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
	/// <summary>
	/// Part of VisualTree containing VisualItems
	/// Serves also as a hub of Visual Item Tree
	/// </summary>
	[DataContract(IsReference = false)]
	internal class VisualTreeM : ObjectM
	{
		/// <summary>
		/// The child schemes are always created in this fixed order, one for each scheme type.
		/// </summary>
		public VisualTreeM()
		{
			// Need to have the lists in the right order
			// Has to be constructed even if there are no elements with scheme type
			AttachChild(new SchemeM(SchemeTypeM.GlobalNetwork));
            AttachChild(new SchemeM(SchemeTypeM.Network));
            AttachChild(new SchemeM(SchemeTypeM.Terminal));
            AttachChild(new SchemeM(SchemeTypeM.Wiring));
			AttachChild(new SchemeM(SchemeTypeM.Functional));
			AttachChild(new SchemeM(SchemeTypeM.Groups));
            AttachChild(new SchemeM(SchemeTypeM.SDBusGroups));
            AttachChild(new SchemeM(SchemeTypeM.FastChannel));
		}
	}
}
