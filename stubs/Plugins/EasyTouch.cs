// Stand-in for EasyTouch (the touch input plug-in): the swipe events and their gesture. The host
// plays the touch device with Swipe, which moves the finger over the next frames.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        /// <summary>Where the finger is now, in screen pixels.</summary>
        public Vector2 position;

        /// <summary>Where the finger touched down.</summary>
        public Vector2 startPosition;
    }

    public class EasyTouch
    {
        public delegate void SwipeStartHandler(Gesture gesture);

        public delegate void SwipeHandler(Gesture gesture);

        public delegate void SwipeEndHandler(Gesture gesture);

        public static event SwipeStartHandler On_SwipeStart;

        public static event SwipeHandler On_Swipe;

        public static event SwipeEndHandler On_SwipeEnd;

        private static readonly Queue<System.Action> _moves = new Queue<System.Action>();

        static EasyTouch()
        {
            Engine.FrameUpdate += _ =>
            {
                if (_moves.Count > 0) _moves.Dequeue()();
            };
            Engine.Resetting += () =>
            {
                _moves.Clear();
                On_SwipeStart = null;
                On_Swipe = null;
                On_SwipeEnd = null;
            };
        }

        /// <summary>
        /// A finger down at start and moved to end in equal steps, one a frame: SwipeStart on the
        /// first step, Swipe on each one after, SwipeEnd at the end.
        /// </summary>
        public static void Swipe(Vector2 start, Vector2 end, int steps = 4)
        {
            for (int i = 1; i <= steps; i++)
            {
                var gesture = new Gesture
                {
                    startPosition = start,
                    position = new Vector2(start.x + (end.x - start.x) * i / steps, start.y + (end.y - start.y) * i / steps),
                };
                bool first = i == 1;
                _moves.Enqueue(() =>
                {
                    if (first) On_SwipeStart?.Invoke(gesture);
                    else On_Swipe?.Invoke(gesture);
                });
            }
            var last = new Gesture { startPosition = start, position = end };
            _moves.Enqueue(() => On_SwipeEnd?.Invoke(last));
        }
    }
}
