/*
 * Title and description text passed with the Begin event of a wait scope.
 */
namespace SafePLC.Common.Gui.Interactions.WaitIndicator
{
    public struct WaitInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
