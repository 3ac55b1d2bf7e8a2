/*
 * Task with injected save and user dependencies that reports completion immediately when started.
 */
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zenject;
using zaltanix.corebase.user;

namespace Zaltanix.IdleMarket.Saves
{
	public class TaskLoadSave : Task
	{
		[Inject]
		private SaveSystem _saveSystem;
		/// <summary>
		/// Zenject resolves the UserModel bound under the "localplayer" id, not an unnamed binding.
		/// </summary>
		[Inject(Id = "localplayer")]
		private UserModel _userModel;
		[Inject]
		private IMessageBusGlobalSubscriber _messageBus;

		private void CreateStartSave()
		{
		}

		protected override void DoStart()
		{
			Complete();
		}
	}
}
