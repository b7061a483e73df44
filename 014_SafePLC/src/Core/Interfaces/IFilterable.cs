/*
 * Filter state of an item: its flag, parameter text, kind, and change notification.
 */
namespace SafePLC.Core.Interfaces
{
    interface IFilterable
    {
        bool IsFiltered { get; set; }
        string FilterParameter { get; }
        FilterKind FilterKind { get; }
        void RaiseIsFiltered();
    }
}
