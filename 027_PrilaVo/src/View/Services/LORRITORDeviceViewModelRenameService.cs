/*
 * Decides whether a device's custom name clashes with another device in the same structure and, on
 * a clash, builds a numbered alternative and asks the user through the structure's interaction
 * handler whether to take it. IsDeviceNameValid does the clash check. TryGetProposedName is meant
 * to follow a failed check, and it does not test whether its own proposal is free.
 */
using System.Text.RegularExpressions;
using PrilaVo.View.ViewModels.LORRITORStructureViewModels;
using SafePLC.Common.Gui.Interactions;

namespace PrilaVo.View.Services
{
    public class LORRITORDeviceViewModelRenameService
    {
        private readonly LORRITORDeviceViewModel _device;
        private readonly LORRITORStructureViewModel _structure;
        /// <summary>
        /// Matches names that end in a parenthesised number, such as "Drive(3)", and captures that
        /// number as counter.
        /// </summary>
        private readonly Regex _generatedNameRegex = new Regex(@"^.+\((?<counter>\d+)\)$");

        public LORRITORDeviceViewModelRenameService(LORRITORDeviceViewModel device, LORRITORStructureViewModel structure)
        {
            _device = device;
            _structure = structure;
        }

        /// <summary>
        /// A clash needs the product code, the revision number and the custom name all to match
        /// another device. The device being renamed is skipped, so keeping its own name passes. The
        /// same name on a different revision is allowed.
        /// </summary>
        public bool IsDeviceNameValid(string name)
        {
            foreach (var device in _structure.Devices)
            {
                if (device == _device)
                {
                    continue;
                }

                if (device.ProductCode != _device.ProductCode 
                    || device.RevisionNo != _device.RevisionNo
                    || device.CustomName != name)
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: "Drive" gives the proposal "Drive(2)". A name already ending in "(n)" gets
        /// "(n+1)" appended to the whole name.
        /// </summary>
        public bool TryGetProposedName(string name, out string proposedName)
        {
            proposedName = string.Empty;
            var handler = _structure.InteractionHandler;
            // Without a handler no question can be asked, so the rename is refused with an empty
            // proposal.
            if (handler == null)
            {
                return false;
            }

            var match = _generatedNameRegex.Match(name);
            proposedName = match.Success
                ? $"{name}({int.Parse(match.Groups["counter"].Value) + 1})"
                : $"{name}(2)";

            var requestData = new RequestData
            {
                Title = "Rename slave device",
                Message = $"Do you want to rename \"{name}\" to \"{proposedName}\"?\r\n\r\nThere is already a slave device with the same name in this list.",
                Options = RequestOptions.Yes | RequestOptions.No
            };

            // Only an explicit No refuses. Any other result from the handler counts as consent.
            if (handler.PerformRequest(requestData) == ResultOptions.No)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Minimal request carrying the title, the message and the Yes/No choice for the question.
        /// </summary>
        private class RequestData : IRequestData
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public RequestOptions Options { get; set; }
        }
    }
}
