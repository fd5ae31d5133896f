/*
 * Small string helpers that replace one character by position and collapse sorted integers into
 * compact range labels.
 */
using System;
using System.Collections.Generic;

namespace UI.Core.Helpers.Extensions
{
    public static class StringExtensions
    {
        public static string ReplaceAt(this string input, int index, char newChar)
        {
            if (input is null)
            {
                return null;
            }

            // Works on a copy because strings are immutable, and an index outside the string
            // throws IndexOutOfRangeException.
            var chars = input.ToCharArray();
            chars[index] = newChar;
            return new string(chars);
        }

        /// <summary>
        /// Groups consecutive runs, so 1,2,3,5,7,8 gives "1-3", "5" and "7-8". The input is not
        /// checked for order, and a duplicate breaks a run, so 1,1,2 gives "1" and "1-2". Empty
        /// input gives an empty list.
        /// </summary>
        public static IEnumerable<string> GenerateRanges(this IEnumerable<int> sortedList)
        {
            if (sortedList == null)
                throw new ArgumentNullException(nameof(sortedList));

            var rangesList = new List<string>();
            int? rangeStartValue = null, rangeEndValue = null;

            foreach (var value in sortedList)
            {
                if (!rangeStartValue.HasValue)
                {
                    rangeStartValue = value;
                    rangeEndValue = value;
                    continue;
                }

                if (rangeEndValue + 1 == value)
                {
                    rangeEndValue = value;
                    continue;
                }

                rangesList.Add(FormatRange(rangeStartValue.Value, rangeEndValue.Value));
                rangeStartValue = value; rangeEndValue = value;
            }

            // Emits the run that is still open when the loop ends.
            if (rangeStartValue.HasValue)
                rangesList.Add(FormatRange(rangeStartValue.Value, rangeEndValue.Value));

            return rangesList;
        }

        private static string FormatRange(int rangeStart, int rangeEnd) => rangeStart != rangeEnd ? $"{rangeStart}-{rangeEnd}" : $"{rangeStart}";

    }
}
