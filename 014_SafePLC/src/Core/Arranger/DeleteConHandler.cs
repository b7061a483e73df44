/*
 * Removes connections between connector sets when they are deleted. `Create` picks a handler type
 * from the scheme type, callers queue sets with `AddConSet`, and `OnHandle` then processes every
 * queued set.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Arranger
{
	class DeleteConHandler
	{
		protected SchemeVM _scheme;

		protected List<ConnectorSet> _conSets = new List<ConnectorSet>();

		protected DeleteConHandler(SchemeVM scheme)
		{
			_scheme = scheme;
		}
		public SchemeVM Scheme { get { return _scheme; } }

		/// <summary>
		/// Returns null for a missing scheme or a functional scheme, so callers must check the
		/// result. Terminal schemes get the `TerminalDeleteConHandler` subclass.
		/// </summary>
		public static DeleteConHandler Create(SchemeVM scheme)
		{
			if (scheme == null)
				return null;
			if (scheme.SchemeType == SchemeTypeM.Functional)
				return null;
			if (scheme.SchemeType == SchemeTypeM.Terminal)
				return new TerminalDeleteConHandler(scheme);
			return new DeleteConHandler(scheme);
		}

		public void AddConSet(ConnectorSet conSet)
		{
			_conSets.Add(conSet);
		}

		public virtual void OnHandle(bool isAutoArrange)
		{
			// Disconnecting logical
			foreach (var iSet in _conSets)
			{
				// logConnection between connectors
				var logCon1 = iSet.ConnectorsVM.Where(obj=>obj.LogicalConnectorVM!=null).Select(obj=>obj.LogicalConnectorVM)
					.FirstOrDefault();
				// The second logical connector must differ from the first. The link is broken only
				// when the first is linked to exactly this second one, so connectors linked
				// outside the set stay connected.
				var logCon2 = iSet.ConnectorsVM.Where(obj => obj.LogicalConnectorVM != null && obj.LogicalConnectorVM != logCon1)
					.Select(obj => obj.LogicalConnectorVM).FirstOrDefault();
				if (logCon1 != null && logCon2 != null && logCon1.LinkedConnectorVM == logCon2)
					logCon1.Disconnect();

				// Terminal logConnection
				if (isAutoArrange)
					iSet.ElementsWithLog.Where(obj => obj.IsTerminal).ToList().ForEach(obj => obj.DoDelete());
			}
		}
	}
}
