/*
 * Change-notifying contract reporting whether a wrapped property still equals its original value
 * and whether the user changed it since construction.
 */
using System.ComponentModel;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.Observable
{
    interface ITreeViewPropertyObservable : INotifyPropertyChanged
    {
        bool HasDefaultValue { get; }
        bool IsUserEdited { get; }
    }
}
