/*
 * Adjustable text size for terminal input and output view models.
 */
namespace SafePLC.Core.Interfaces
{
    interface IBaseTerminalInOutVM
    {
        double TextSize { get; set; }
    }
}
