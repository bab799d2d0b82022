/*
 * Serialized list asset of imported rows that can produce a name-keyed ImportableObjectDictionary,
 * skipping empty list slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelvaBex
{
    public class ImportableObjectList<T> : ImportableObjectListBase where T : ImportableObjectBase
    {
        public List<T> list = new List<T>();

        /// <summary>
        /// Each call allocates a new dictionary from the list's current contents, so the result
        /// does not follow later list edits.
        /// </summary>
        public ImportableObjectDictionary<T> MakeDictionary()
        {
            ImportableObjectDictionary<T> dictionary = new ImportableObjectDictionary<T>();
            foreach (T data in list)
            {
                if (data == null)
                {
                    continue;
                }
                dictionary.Add(data);
            }

            return dictionary;
        }
    }
}
