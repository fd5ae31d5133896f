/*
 * Reads an array element without throwing: a negative or too-large index, or a null array caught
 * below, yields the element type's default.
 */
using System;

namespace UI.Core.Helpers.Extensions
{
    public static class EnumerableExtensions
    {
        public static T TryGetValue<T>(this T[] array, int index)
        {
            try
            {
                if (index < 0)
                    return default;

                return index >= array.Length ? default : array[index];
            }
            catch (Exception )
            {
                return default;
            }
        }
    }
}
