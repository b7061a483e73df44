using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;

namespace SafePLC.Core
{
    /// <summary>
    /// Full clipboard record of a copy or cut: clones of the copied logical elements, the sheets of
    /// copied masters, the visual items, the connections copied whole and the connectors whose
    /// connection was cut (with "partner item\partner connector" to reconnect them). It goes to the
    /// clipboard as bytes, serialized like a document.
    /// </summary>
    [DataContract]
    internal class ClipboardFullData
    {
        public const string CBFormat = "SafePLCClipboardFull";

        [DataMember]
        private List<LogicalElementM> _logElements = new List<LogicalElementM>();
        [DataMember]
        private List<Tuple<SheetM, SchemeTypeM>> _masterSheets = new List<Tuple<SheetM, SchemeTypeM>>();
        [DataMember]
        private List<VisualCanvasItemM> _visualItems = new List<VisualCanvasItemM>();
        [DataMember]
        private List<ConnectionM> _fullConnections = new List<ConnectionM>();
        [DataMember]
        private Dictionary<VisualConnectorM, string> _partialConnections = new Dictionary<VisualConnectorM, string>();

        public List<LogicalElementM> LogElements { get { return _logElements; } }
        public List<Tuple<SheetM, SchemeTypeM>> MasterSheets { get { return _masterSheets; } }
        public List<VisualCanvasItemM> VisualItems { get { return _visualItems; } }
        public List<ConnectionM> FullConnections { get { return _fullConnections; } }
        public Dictionary<VisualConnectorM, string> PartialConnections { get { return _partialConnections; } }

        public void AddFullConnections(IEnumerable<ConnectionM> connections)
        {
            _fullConnections.AddRange(connections);
        }

        /// <summary>
        /// Null when the data cannot be serialized.
        /// </summary>
        public byte[] SaveToByteArray()
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = System.Text.Encoding.UTF8 }))
                    {
                        CreateSerializer().WriteObject(writer, this);
                    }
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null when there are no bytes or they are not clipboard data of this kind.
        /// </summary>
        public static ClipboardFullData LoadFromByteArray(byte[] data)
        {
            if (data == null)
                return null;

            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    return CreateSerializer().ReadObject(stream) as ClipboardFullData;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static DataContractSerializer CreateSerializer()
        {
            // As for documents: no object quota and shared objects written once.
            return new DataContractSerializer(typeof(ClipboardFullData), null, int.MaxValue, false, true, null);
        }
    }
}
