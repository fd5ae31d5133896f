/*
 * Runs an action on a non-null reference and returns it, or returns null and skips the action.
 */
using System;

namespace UI.Core.Helpers.Extensions
{
    public static class LinqExtensions
    {
        public static T IfNotNull<T>(this T item, Action<T> action) where T : class
        {
            if (item == null)
                return default;

            action(item);

            return item;
        }
    }
}
