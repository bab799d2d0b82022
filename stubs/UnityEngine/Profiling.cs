// Stand-in for Unity's UnityEngine.Profiling.Profiler: memory figures from the .NET runtime.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Figures come from .NET's GC and working set, not Unity's allocators.
        /// </summary>
        public static long GetMonoUsedSizeLong()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSizeLong()
        {
            return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false));
        }

        public static long GetTotalAllocatedMemoryLong()
        {
            return Environment.WorkingSet;
        }

        public static long GetTotalReservedMemoryLong()
        {
            return Math.Max(Environment.WorkingSet, GC.GetGCMemoryInfo().TotalCommittedBytes);
        }
    }
}
