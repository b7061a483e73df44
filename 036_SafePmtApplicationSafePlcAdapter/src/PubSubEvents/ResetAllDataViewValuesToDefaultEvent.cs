/*
 * A Prism event with no payload, so subscribers are notified without data.
 */
using Prism.Events;

namespace SafePmt.Application.SafePlcAdapter.PubSubEvents
{
    public class ResetAllDataViewValuesToDefaultEvent : PubSubEvent
    {
    }
}
