/*
 * Base asset type for imported rows; importName is the key under which the lookup classes store
 * and find each row.
 */
using UnityEngine;

namespace TelvaBex
{
    public class ImportableObjectBase : ScriptableObject
    {
        public string importName;
    }
}
