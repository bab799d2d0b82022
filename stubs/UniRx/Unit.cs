// Stand-in for UniRx's UniRx.Unit: the value of streams that carry no data.
using System;

namespace UniRx
{
    /// <summary>The only value of a stream that signals without data.</summary>
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object other)
        {
            return other is Unit;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "()";
        }

        public static bool operator ==(Unit left, Unit right)
        {
            return true;
        }

        public static bool operator !=(Unit left, Unit right)
        {
            return false;
        }
    }
}
