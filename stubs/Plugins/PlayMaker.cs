// Stand-in for PlayMaker: a state machine component whose start state's actions are entered
// when it starts; a state action is entered (OnEnter) and reports when it is done (Finish), so
// its state's FINISHED transition can fire.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class PlayMakerFSM : MonoBehaviour
    {
        /// <summary>The actions of the start state, set in the scene.</summary>
        public List<FsmStateAction> startStateActions = new List<FsmStateAction>();

        private void Start()
        {
            foreach (FsmStateAction action in startStateActions)
            {
                action.Owner = gameObject;
                action.OnEnter();
            }
        }
    }

    public class FsmStateAction
    {
        public GameObject Owner { get; internal set; }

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
