using System;
using System.IO;

namespace SafePLC.LibraryDataProvider.Tests
{
    /// <summary>
    /// A small library folder "Main" in a temporary directory: the structure file with one slave
    /// device folder, a device definition with one encoder combination, and the combination, each
    /// definition in a folder of its own.
    /// </summary>
    public static class TestLibrary
    {
        public static string Create()
        {
            string root = Path.Combine(Path.GetTempPath(), "lib-" + Guid.NewGuid().ToString("N"), "Main");
            Directory.CreateDirectory(Path.Combine(root, "Devices", "DEV1"));
            Directory.CreateDirectory(Path.Combine(root, "Combinations", "EC1"));
            File.WriteAllText(Path.Combine(root, "library_structure.xml"),
                "<Root><Structure Name=\"Slave Devices\"><Folder DisplayName=\"Slave Devices\">" +
                "<Folder DisplayName=\"Vendor A\"><Item>DEV1</Item><Item>UNKNOWN</Item></Folder>" +
                "<Folder DisplayName=\"Empty\" /></Folder></Structure></Root>");
            File.WriteAllText(Path.Combine(root, "Devices", "DEV1", "def_dev1.xml"),
                "<Root Version=\"1\"><LogicalDevice Id=\"DEV1\" DisplayName=\"Device 1\" AllowedChildrenLogTypes=\"Peripheral, ProfileBlock\" " +
                "eCatVendorID=\"0x11\" eCatProductCode=\"0x22\"><EncoderCombinations><Combination Id=\"EC1\" /></EncoderCombinations>" +
                "</LogicalDevice></Root>");
            File.WriteAllText(Path.Combine(root, "Combinations", "EC1", "def_ec1.xml"),
                "<Root Version=\"1\"><LogicalElement Id=\"EC1\" DisplayName=\"Encoder pair 1\" moduleIdent=\"0x0101\" /></Root>");
            return root;
        }
    }
}
