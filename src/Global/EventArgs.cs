/*
 * Carries a single typed value, fixed at construction, to event handlers.
 */
namespace PeldeTor.Global
{
    using System;

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}
