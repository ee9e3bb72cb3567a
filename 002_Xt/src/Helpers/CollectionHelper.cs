using System.Collections.Generic;

namespace Xt.Helpers
{
    /// <summary>
    /// Extension methods for collections.
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// Returns the items as one string, separated by spaces.
        /// </summary>
        /// <param name="items">The items.</param>
        public static string ConvertToString<T>(this IEnumerable<T> items)
        {
            return "[" + string.Join(" ", items) + "]";
        }

        /// <summary>
        /// Tells whether <paramref name="pattern"/> stands anywhere in <paramref name="source"/> as a
        /// contiguous run. An empty pattern is never found: it stands for no sequence at all.
        /// </summary>
        /// <param name="source">The bytes to search.</param>
        /// <param name="pattern">The sequence to find.</param>
        public static bool ContainsSequence(this IList<byte> source, byte[] pattern)
        {
            if (pattern.Length == 0) return false;
            for (int start = 0; start + pattern.Length <= source.Count; start++)
            {
                int i = 0;
                while (i < pattern.Length && source[start + i] == pattern[i]) i++;
                if (i == pattern.Length) return true;
            }
            return false;
        }
    }
}
