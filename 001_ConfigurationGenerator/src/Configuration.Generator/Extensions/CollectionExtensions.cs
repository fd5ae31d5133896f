/*
 * Small helpers over collections: splitting a sequence into fixed-size arrays, adding only
 * elements not already present, and swapping one list entry in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Configuration.Generator.Extensions
{
    public static class CollectionExtensions
    {
        public static System.Collections.Generic.ICollection<T[]> Split<T>(this IEnumerable<T> enumerable, int chunkSize)
        {
            var array = enumerable.ToArray();
            // Ceiling division: 10 items with chunkSize 4 give (10 + 3) / 4 = 3 chunks.
            var chunkCount = (array.Length + chunkSize - 1) / chunkSize;

            var splitted = new Collection<T[]>();

            var count = 0;
            for (var i = 0; i < chunkCount; i++)
            {
                // The last chunk takes only what is left, so the 10-item example yields arrays of
                // 4, 4 and 2.
                var partArray = new T[System.Math.Min(chunkSize, array.Length - count)];
                for (var j = 0; j < partArray.Length; j++)
                {
                    partArray[j] = array[count];
                    count++;
                }
                splitted.Add(partArray);
            }

            return splitted;
        }

        public static void AddIfNew<T>(this System.Collections.Generic.ICollection<T> baseCollection, IEnumerable<T> newCollection)
        {
            foreach (var element in newCollection)
            {
                // Contains uses the collection's own equality, and elements added earlier in this
                // loop count as well, so a value repeated inside newCollection is added once.
                if (!baseCollection.Contains(element))
                {
                    baseCollection.Add(element);
                }
            }
        }

        public static void Replace<T>(this IList<T> list, T objectToReplace, T replacement)
        {
            var index = list.IndexOf(objectToReplace);
            list[index] = replacement;
        }
    }
}
