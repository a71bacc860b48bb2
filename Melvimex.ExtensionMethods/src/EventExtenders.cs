namespace Melvimex.ExtensionMethods
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Extends .NET event handler functionality.
    /// </summary>
    public static class EventExtenders
    {
        /// <summary>
        /// Raises an event given the provided event handler object and arguments..
        /// </summary>
        /// <typeparam name="TEventArgs">The arguments class type of the event.</typeparam>
        /// <param name="eventHandler">The event handler object.</param>
        /// <param name="sender">The object which is sending the event.</param>
        /// <param name="e">The event arguments being passed.</param>
        public static void RaiseEvent<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs e) where TEventArgs : EventArgs
        {
            // Calling an extension method on a null delegate is legal, so a handler with no
            // subscribers does nothing instead of throwing NullReferenceException.
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        /// <summary>
        /// Raises an event on the UI thread.
        /// </summary>
        /// <typeparam name="TEventArgs">The arguments class type of the event.</typeparam>
        /// <param name="eventHandler">The event handler object.</param>
        /// <param name="sender">The object which is sending the event.</param>
        /// <param name="e">The event arguments being passed.</param>
        public static void RaiseEventOnUIThread<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs e) where TEventArgs : EventArgs
        {
            if (eventHandler != null)
            {
                // Each subscriber is invoked on its own so it can be marshalled to its own
                // target's thread. Invoking the whole multicast delegate would run every
                // subscriber on the caller's thread.
                Delegate[] delegates = eventHandler.GetInvocationList();

                foreach (EventHandler<TEventArgs> handler in delegates)
                {
                    // Static handlers have a null Target. They, and targets not implementing
                    // ISynchronizeInvoke, run directly on the current thread.
                    ISynchronizeInvoke synch = handler.Target as ISynchronizeInvoke;

                    if (synch != null && synch.InvokeRequired)
                    {
                        // Invoke blocks until the handler returns, so subscribers still run one
                        // after another in subscription order.
                        synch.Invoke(handler, new object[] { sender, e });
                    }
                    else
                    {
                        handler(sender, e);
                    }
                }
            }
        }
    }
}
