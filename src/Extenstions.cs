using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelvaBex
{
    public static class Extenstions
    {
        /// <summary>
        /// Checks whether the specified array is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this System.Array self)
        {
            return self == null || self.Length == 0;
        }

        /// <summary>
        /// Gets a random element.
        /// </summary>
        public static T GetRandom<T>(this IList<T> self)
        {
            // Random.Range with int arguments leaves out the upper bound, so the index covers
            // 0..Count-1; an empty list throws.
            return self[UnityEngine.Random.Range(0, self.Count)];
        }

        /// <summary>
        /// Shuffle the specified data.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> collection)
        {
            // Sorts on a new Guid for each element; this is deferred, so every enumeration gives a
            // different order.
            return collection.OrderBy(i => Guid.NewGuid());
        }

    }
}
