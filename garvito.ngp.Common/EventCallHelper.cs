/*
 * Raises events only when the delegate is non-null, so a handler with no subscribers becomes a
 * no-op instead of a NullReferenceException. The sender-first and argument-free overloads forward
 * to the EventHandler overload, passing EventArgs.Empty where no argument is given.
 */
using System;
using System.ComponentModel;

namespace garvito.ngp.Common
{
    public static class EventCallHelper
    {
        public static void Call(this EventHandler handler, object sender)
        {
            Call(handler, sender, EventArgs.Empty);
        }

        public static void Call(this EventHandler handler, object sender, EventArgs argument)
        {
            if (handler != null)
            {
                handler(sender, argument);
            }
        }

        /// <summary>
        /// Unlike the others, this one has no this modifier, so it must be called as
        /// EventCallHelper.Call(handler, sender, name).
        /// </summary>
        public static void Call(PropertyChangedEventHandler handler, object sender, string name)
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(name));
            }
        }

        public static void Call<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs args) where TEventArgs : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Extends object, so it is offered on every value and takes the sender as the receiver.
        /// </summary>
        public static void Call(this object sender, EventHandler handler)
        {
            EventCallHelper.Call(handler, sender, EventArgs.Empty);
        }

        public static void Call(this object sender, EventHandler handler, System.EventArgs argument)
        {
            EventCallHelper.Call(handler, sender, argument);
        }
    }
}
