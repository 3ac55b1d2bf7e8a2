/*
 * A task-manager task that does no work: starting it marks it complete immediately.
 */
using zaltanix.authentication;
using zaltanix.kernel;
using zaltanix.taskmanager;
using UniRx;

namespace Zaltanix.Game.Scripts.Task
{
    public class TaskTestIronsourceIntegration : zaltanix.taskmanager.Task
    {
        protected override void DoStart()
        {
            Complete();
        }
    }
}
