// Stand-in for PlayMaker's action API: a state action is entered (OnEnter) and reports when it is
// done (Finish), so its state's FINISHED transition can fire.
using System;

namespace HutongGames.PlayMaker
{
    public class FsmStateAction
    {
        public bool Finished { get; private set; }

        public virtual void OnEnter()
        {
        }

        public void Finish() => Finished = true;
    }

    public class FsmInt
    {
        public int Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string text)
        {
        }
    }
}
