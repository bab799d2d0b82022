/*
 * Maps importName to asset for lookup. Add ignores null assets and assets with an empty name. When
 * two assets share a name, the later one added wins. Find returns null for an unknown name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    public class ImportableObjectDictionary<T> where T : ImportableObjectBase
    {
        Dictionary<string, T> dictionary = new Dictionary<string, T>();
        public void Add(T importableObject)
        {
            if (importableObject == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(importableObject.importName))
            {
                return;
            }

            // The indexer overwrites existing keys, so a duplicate name keeps the last asset
            // added.
            dictionary[importableObject.importName] = importableObject;
        }

        public T Find(string importName)
        {
            T data = default (T);
            // On a miss, data stays default, which is null for these reference types. A null
            // importName makes TryGetValue throw ArgumentNullException.
            dictionary.TryGetValue(importName, out data);
            return data;
        }
    }
}
