/*
 * Shared instances of the resize and item-move thumb commands, exposed as BaseThumbCommand.
 */
namespace SafePLC.Core.Commands.ThumbCommands
{
    internal class ThumbCommands
    {
        internal static readonly BaseThumbCommand ResizeCommand = new ResizeCommand();

        internal static readonly BaseThumbCommand ItemMoveCommand = new ItemMoveCommand();
    }
}
