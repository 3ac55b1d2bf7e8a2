/*
 * PlayMaker action that unlocks input before finishing the chosen tutorial, then ends itself
 * within the same state entry.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Tutorial {
    [Title("Finish Tutorial")]
    public class FinishTutorial : TutorialAction {

        public ETutorial Tutorial;

        public override void OnEnter() {
            TutorialSystem.UnlockInput();

            TutorialSystem.FinishTutorial(Tutorial);

            Finish();
        }

    }
}
