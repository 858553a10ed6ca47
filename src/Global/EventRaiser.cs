/*
 * Extension methods that invoke an event delegate only when it has subscribers, so raising an
 * event that has none does nothing.
 */
namespace PeldeTor.Global
{
    using System;

    public static class EventRaiser
    {
        public static void Raise(this EventHandler handler, object sender)
        {
            if (handler == null)
                return;

            handler.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps value in a new EventArgs&lt;T&gt;; passing an EventArgs&lt;T&gt; instead reuses
        /// that object through the last overload.
        /// </summary>
        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            if (handler == null)
                return;

            handler.Invoke(sender, new EventArgs<T>(value));
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T value)
        where T : System.EventArgs
        {
            if (handler == null)
                return;

            handler.Invoke(sender, value);
        }

        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
        {
            if (handler == null)
                return;

            handler.Invoke(sender, value);
        }
    }
}
