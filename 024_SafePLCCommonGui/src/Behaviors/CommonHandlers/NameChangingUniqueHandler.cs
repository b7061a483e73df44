/*
 * Applies the desired name through the setName callback when no taken name equals it exactly.
 * Otherwise it builds a numbered variant from the taken names and asks the user through the
 * interaction handler whether to use it. It then applies either that variant or the original name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SafePLC.Common.Gui.Interactions;

namespace SafePLC.Common.Gui.Behaviors.CommonHandlers
{
    public class NameChangingUniqueHandler : NameChangingHandler
    {
        private readonly IInteractionHandler _interactionHandler;
        /// <summary>
        /// Called on each change, so the taken names are read at the moment of the request.
        /// </summary>
        private readonly Func<string[]> _getTakenNames;

        public NameChangingUniqueHandler(IInteractionHandler interactionHandler, Func<string[]> getTakenNames)
        {
            _interactionHandler = interactionHandler;
            _getTakenNames = getTakenNames;
        }

        protected override void HandleCore(string originalName, string desiredName, Action<string> setName)
        {
            var takenNames = _getTakenNames();
            if (!takenNames.Any(x => x == desiredName))
            {
                setName(desiredName);
                return;
            }
            var generatedName = GenerateName(desiredName, takenNames);
            var proposeGeneratedName = ProposeGeneratedName(originalName, generatedName);
            setName(proposeGeneratedName ? generatedName : originalName);
        }

        private static string GenerateName(string name, IEnumerable<string> takenNames)
        {
            string FormatName(string n, int d) => $"{n} ({d})";

            // Matches only the name followed by a space and a number in parentheses: for "Motor"
            // it matches "Motor (3)" but not "Motor 3" or "Motor (3) x".
            var existingGeneratedNamePattern = $"^{Regex.Escape(name ?? string.Empty)} \\((?<index>\\d+)\\)$";
            var existingGeneratedNames = takenNames.Select(x => Regex.Match(x, existingGeneratedNamePattern))
                                                   .Where(x => x.Success)
                                                   .ToArray();
            if (!existingGeneratedNames.Any())
            {
                return FormatName(name, 2);
            }
            var generatedNamesIndexes = existingGeneratedNames.Select(x => int.Parse(x.Groups["index"].Value)).ToArray();
            // Example: taken "Motor", "Motor (2)" and "Motor (5)" give indexes 2 and 5, so the
            // result is "Motor (6)" and the gap is not reused.
            var maxIndex = generatedNamesIndexes.Max();
            return FormatName(name, maxIndex + 1);
        }

        private bool ProposeGeneratedName(string originalName, string generatedName) =>
            _interactionHandler.ShowEnquiry("Rename",
                $"Do you want to rename \"{originalName}\" to \"{generatedName}\"?\r\n" +
                $"There is already an item with the same name in this location");
    }
}
