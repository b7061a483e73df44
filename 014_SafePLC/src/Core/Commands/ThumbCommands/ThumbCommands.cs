/*
 * One shared resize and one shared item-move command, both typed as BaseThumbCommand.
 */
namespace SafePLC.Core.Commands.ThumbCommands
{
    class ThumbCommands
    {
        internal static readonly BaseThumbCommand ResizeCommand = new ResizeCommand();
        internal static readonly BaseThumbCommand ItemMoveCommand = new ItemMoveCommand();
    }
}
