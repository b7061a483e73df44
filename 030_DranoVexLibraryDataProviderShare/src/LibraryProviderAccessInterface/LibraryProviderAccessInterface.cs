/*
 * Declares the enums used by the request and response messages: ConfirmationCode in the reply
 * envelope, ExecutionStatus in status replies, and MessageTypes tagging each Request and Response.
 * The numbers are what travels on the wire, and the OriginalName attributes give the names
 * protobuf reflection reports for each value, for example in JSON.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;

namespace LibraryProviderAccessInterface
{
    public enum ConfirmationCode
    {
        /// <summary>
        /// Communication accepts only Ok; any other code makes it throw with the code's name in the
        /// error text.
        /// </summary>
        [Google.Protobuf.Reflection.OriginalName("OK")] Ok = 0,
        [Google.Protobuf.Reflection.OriginalName("ErrorUnknown")] ErrorUnknown = 1,
        [Google.Protobuf.Reflection.OriginalName("ErrorUnexpectedMessage")] ErrorUnexpectedMessage = 2,
    }

    public enum ExecutionStatus
    {
        /// <summary>
        /// The server writes StatusOk for a true provider result and StatusNotOk for false, and the
        /// client turns only StatusOk back into true.
        /// </summary>
        [Google.Protobuf.Reflection.OriginalName("StatusOK")] StatusOk = 0,
        [Google.Protobuf.Reflection.OriginalName("StatusNotOK")] StatusNotOk = 1,
    }

    public enum MessageTypes
    {
        /// <summary>
        /// The server's executor answers None, and any number not listed here such as 13, with a
        /// null Response.
        /// </summary>
        [Google.Protobuf.Reflection.OriginalName("None")] None = 0,
        [Google.Protobuf.Reflection.OriginalName("Register")] Register = 1,
        [Google.Protobuf.Reflection.OriginalName("Unregister")] Unregister = 2,
        [Google.Protobuf.Reflection.OriginalName("GetBinaryData")] GetBinaryData = 3,
        [Google.Protobuf.Reflection.OriginalName("GetStringData")] GetStringData = 4,
        [Google.Protobuf.Reflection.OriginalName("GetFileLastModifiedTime")] GetFileLastModifiedTime = 5,
        [Google.Protobuf.Reflection.OriginalName("CreateFile")] CreateFile = 6,
        [Google.Protobuf.Reflection.OriginalName("SaveLibrary")] SaveLibrary = 7,
        [Google.Protobuf.Reflection.OriginalName("UpdateLibraryRevision")] UpdateLibraryRevision = 8,
        [Google.Protobuf.Reflection.OriginalName("CreateDirectory")] CreateDirectory = 9,
        [Google.Protobuf.Reflection.OriginalName("RemoveDirectory")] RemoveDirectory = 10,
        [Google.Protobuf.Reflection.OriginalName("CopyFile")] CopyFile = 11,
        [Google.Protobuf.Reflection.OriginalName("GetLibraryStructure")] GetLibraryStructure = 12,
    }
}
