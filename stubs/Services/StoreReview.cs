// Stand-in for the store's in-app review flow: each request is counted and reported finished at
// once (no review dialog here).
using System;
using UnityEngine;

namespace Services
{
    public static class StoreReview
    {
        static StoreReview() => Engine.Resetting += () => Requests = 0;

        public static int Requests { get; private set; }

        public static void RequestReview(Action onFinished)
        {
            Requests++;
            onFinished?.Invoke();
        }
    }
}
