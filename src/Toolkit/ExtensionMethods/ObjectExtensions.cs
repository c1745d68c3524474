using System;

namespace StoCombatLogHUD.Toolkit.ExtensionMethods
{
    /// <summary>
    /// Extension methods for arbitrary objects.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Performs an <see cref="Action{TObject}"/> <paramref name="action"/> on an object <paramref name="obj"/> and returns
        /// the object.
        /// </summary>
        /// <typeparam name="TObject">The type of object to perform an action on.</typeparam>
        /// <param name="obj">The object to perform the action on.</param>
        /// <param name="action">The action to perform on the object.</param>
        /// <returns>The resulting object.</returns>
        public static TObject Perform<TObject>(this TObject obj, Action<TObject> action)
        {
            // Returning the same object lets a setup step run inside an expression, such as an
            // initializer chain.
            action(obj);
            return obj;
        }
    }
}
