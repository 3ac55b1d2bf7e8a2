/*
 * PlayMaker action that, on entering its state, marks one step of the chosen tutorial complete,
 * then finishes straight away.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial {
    [Tooltip("Completes a step of the tutorial")]
    public class CompleteTutorialStep : TutorialAction {

        public ETutorial Tutorial;
        public FsmInt Step;

        public override void OnEnter() {
            TutorialSystem.CompleteStep(Tutorial, Step.Value);
            Finish();
        }

    }
}
