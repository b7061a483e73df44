namespace SafePmt.Application.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Prism.Events;
	using Pmt.Model;

	/// <summary>
	/// Prism pub/sub events; the payload types are the contract between publishers and subscribers.
	/// </summary>
	public class ApplicationCoreModuleEvents
	{
		// Must be triggered after open pmt file command
		public class PmtModelChanged : PubSubEvent<IPmtModel> { }
		// Must be triggered after open pmt file command
		public class PmtFilePathChanged : PubSubEvent<string> { }
		// Must by triggered after platform edit
		public class PmtModelUserEdited : PubSubEvent<(bool isEdited, Guid? propertyOwnerId, string propertyId)> { }

		/// <summary>
		/// PmtService publishes this before it loads a newly chosen file, even if loading then
		/// fails.
		/// </summary>
		public class PmtOpening : PubSubEvent { }
		
		public class PmtMetadataValidation : PubSubEvent<IList<bool>> { }
		
		public class PdfReportSignedChanged : PubSubEvent<bool> { }

		public class PmtReportCreated : PubSubEvent<Stream> { }
	}
}
