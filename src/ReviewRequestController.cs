// Plain stand-in for the maker's in-app store review wrapper: prints "[review] ..." when a review is asked for.
using System;

namespace TelvaBex
{
    /// <summary>
    /// Asks the store to show its review prompt.
    /// </summary>
    public class ReviewRequestController : SingletonMonoBehaviour<ReviewRequestController>
    {
        public void ExecuteReview()
        {
            Console.WriteLine("[review] store review requested");
        }
    }
}
