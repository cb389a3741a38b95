/*
 * Contract for producing a T and reporting failure, cancellation or completion through events.
 */
using System;

namespace Veldalin.Api.Rest.Jobs
{
    public interface IFetchesThing<T> where T: new()
    {
        event EventHandler Failed;
        event EventHandler Cancelled;
        event EventHandler Finished;

        T Result { get; }
    }
}
