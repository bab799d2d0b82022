// Stand-in for UniRx's UniRx.Unit: the value of streams that carry no data.
namespace UniRx
{
    /// <summary>The only value of a stream that signals without data.</summary>
    public struct Unit
    {
        public static readonly Unit Default = new Unit();

        public override string ToString()
        {
            return "()";
        }
    }
}
