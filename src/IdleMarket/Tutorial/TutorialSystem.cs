/*
 * Keeps each tutorial's progress under its enum name (for example "Welcome") as the last step
 * completed, with int.MaxValue meaning finished; the save loads and stores that dictionary.
 * Completing a step locks input until UnlockInput is called. PlayMaker actions reach the system
 * through the scene's Zenject context, and TutorialsController tweens the main camera.
 */
using System.Collections.Generic;
using DG.Tweening;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Tutorial
{
    public enum ETutorial
    {
        Welcome,
        MoneyVans,
    }

    /// <summary>
    /// Tutorials' progress (the last step completed, or finished) as the save keeps it, and the
    /// input lock a running tutorial holds.
    /// </summary>
    public class TutorialSystem
    {
        /// <summary>
        /// Sentinel for finished; a step number equal to int.MaxValue would read as finished too.
        /// </summary>
        public const int FINISHED = int.MaxValue;

        public Dictionary<string, int> Progress { get; private set; } = new Dictionary<string, int>();

        public bool IsInputLocked { get; private set; }

        /// <summary>
        /// True while any stored tutorial is below FINISHED; tutorials never started are not
        /// stored, so an empty dictionary gives false.
        /// </summary>
        public bool IsAnyTutorialRunning
        {
            get
            {
                foreach (int step in Progress.Values)
                {
                    if (step != FINISHED)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Load(Dictionary<string, int> progress)
        {
            // A missing dictionary in the save becomes an empty one.
            Progress = progress ?? new Dictionary<string, int>();
        }

        public bool IsCompleted(ETutorial tutorial)
        {
            return Progress.TryGetValue(tutorial.ToString(), out int step) && step == FINISHED;
        }

        public void CompleteStep(ETutorial tutorial, int step)
        {
            // Once a tutorial is finished, later steps neither lock input nor rewrite its
            // progress.
            if (!IsCompleted(tutorial))
            {
                IsInputLocked = true;
                Progress[tutorial.ToString()] = step;
            }
        }

        public void FinishTutorial(ETutorial tutorial)
        {
            Progress[tutorial.ToString()] = FINISHED;
        }

        public void UnlockInput()
        {
            IsInputLocked = false;
        }
    }

    /// <summary>A PlayMaker action of a tutorial; it finds the tutorial system in its scene's context.</summary>
    public abstract class TutorialAction : FsmStateAction
    {
        protected TutorialSystem TutorialSystem
        {
            get
            {
                // Searches the root objects of the action owner's scene, inactive children
                // included, and uses the first context found; the result is null when the scene
                // has none, and the search repeats on every access.
                foreach (GameObject root in Owner.scene.GetRootGameObjects())
                {
                    SceneContext context = root.GetComponentInChildren<SceneContext>(true);
                    if (context != null)
                    {
                        return context.Container.Resolve<TutorialSystem>();
                    }
                }
                return null;
            }
        }
    }

    /// <summary>Moves the camera for the tutorials.</summary>
    public class TutorialsController : MonoBehaviour
    {
        public void MoveCameraTo(Vector3 position, float duration)
        {
            Camera.main.transform.DOMove(position, duration);
        }
    }
}
