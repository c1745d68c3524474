using System;

namespace StoCombatLogHUD.Toolkit.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the <see cref="EventHandler"/> class.
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Invokes an <see cref="EventHandler"/> <paramref name="eventHandler"/> if it is non-null.
        /// </summary>
        /// <param name="eventHandler">The <see cref="EventHandler"/> to invoke.</param>
        /// <param name="sender">The <paramref name="sender"/> argument when invoking this event handler.</param>
        public static void InvokeNullSafe(this EventHandler eventHandler, object sender)
        {
            // With no subscribers the event field is null, and calling it directly would throw.
            if (eventHandler != null)
            {
                // Handlers receive EventArgs.Empty, never null, so they can read the argument
                // without a check.
                eventHandler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invokes an <see cref="EventHandler"/> <paramref name="eventHandler"/> if it is non-null.
        /// </summary>
        /// <typeparam name="TEventArgs">The type of event arguments for the event handler.</typeparam>
        /// <param name="eventHandler">The <see cref="EventHandler"/> to invoke.</param>
        /// <param name="sender">The <paramref name="sender"/> argument when invoking the event handler.</param>
        /// <param name="eventArgs">The <paramref name="eventArgs"/> argument when invoking the event handler.</param>
        public static void InvokeNullSafe<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs eventArgs)
            where TEventArgs : EventArgs
        {
            if (eventHandler != null)
            {
                // The handler is read once into the parameter, so a subscriber leaving between the
                // check and the call cannot make it null here.
                eventHandler(sender, eventArgs);
            }
        }
    }
}
