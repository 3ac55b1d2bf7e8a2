/*
 * An in-game editor page that shows and edits the local user id and lists the player's resource
 * amounts. One lazily created instance is shared through instance. Enable must run before drawing,
 * because it finds the scene's Zenject container, resolves the needed services and seeds the
 * editable id from the static model. Register and Relogin both rewrite LocalUserId on the static
 * model and then post a SyncErrorEvent on the message bus.
 */
using Zaltanix.IdleMarket.Game.Services;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.core;
using zaltanix.corebase;
using zaltanix.corebase.consumable;
using zaltanix.corebase.user;
using zaltanix.corebase.services;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.results;
using zaltanix.gameeditor;
using System;
using UnityEngine;
using Zenject;

namespace zaltanix.game.ui
{
	public class PlayerInfoGameEditorMenu : IGameEditorMenu
	{
		IWebCallEngine _webEngine;
		ICallUserController _callUserController;

		Zaltanix.Game.GameStaticModel gameStaticModel;

		private static PlayerInfoGameEditorMenu _instance;
		/// <summary>
		/// The instance is created with new on first access, so nothing is injected into it; Enable
		/// resolves the services by hand instead.
		/// </summary>
		public static PlayerInfoGameEditorMenu instance
		{
			get
			{
				if (_instance == null) {
					_instance = new PlayerInfoGameEditorMenu();
				}
				return _instance;
			}
			private set
			{
				_instance = value;
			}
		}

		private DiContainer _container;
		private UserController _userController;
		private UserView _userView;
		private IMessageBusGlobalSubscriber _messageBus;
		private bool _collapsibleOpen;

		public string name { get { return "Player"; } }
		public bool showInMenuBar { get { return true; } }

		/// <summary>
		/// Resolution runs only while _container is null. Disable nulls it, so each Enable after a
		/// Disable looks up the SceneContext and resolves again, and FindObjectOfType needs a
		/// SceneContext in a loaded scene.
		/// </summary>
		public void Enable()
		{
			_coreServerScrollViewPos = Vector2.zero;

			if (_container == null) {
				_container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
				_webEngine = _container.Resolve<IWebCallEngine>();
				_callUserController = _container.Resolve<ICallUserController>();
				gameStaticModel = _container.Resolve<Zaltanix.Game.GameStaticModel>();

				_userController = _container.Resolve<UserController>();
				_userView = _container.Resolve<UserView>("localUserView");

				_messageBus = _container.Resolve<IMessageBusGlobalSubscriber>();
			}

			// Reseeds the text field from the model on every Enable, which discards anything typed
			// but not applied.
			_newLocalUserId = gameStaticModel.LocalUserId;
		}

		public void Disable()
		{
			_container = null;
			_webEngine = null;
			_callUserController = null;
		}

		public void DrawEditor()
		{
			CoreServerInfo();
		}
		public void DrawGizmos()
		{
		}

		/// <summary>
		/// Kept between frames because BeginScrollView returns the new position, and that position
		/// has to be stored.
		/// </summary>
		private Vector2 _coreServerScrollViewPos = new Vector2(0, 0);
		private string _newLocalUserId = "";

		void CoreServerInfo()
		{
			GameEditorSettings editorSettings = GameEditor.instance.settings;
			_coreServerScrollViewPos = GUILayout.BeginScrollView(_coreServerScrollViewPos, GUILayout.Width(editorSettings.menuWidth), GUILayout.Height(editorSettings.menuHeight));
			{
				PlayerInfo();
			}
			GUILayout.EndScrollView();
		}

		void PlayerInfo()
		{
			GUILayout.BeginHorizontal();
			{
				if (GUILayout.Button("Register"))
				{
					// Empties the id before posting the event, so anything that reads LocalUserId
					// after the event finds it empty.
					gameStaticModel.LocalUserId = "";
					_messageBus.Notify(new SyncErrorEvent());
				}

				if (GUILayout.Button("Relogin"))
				{
					// Applies the typed id as it is, with no check for empty or unchanged text.
					gameStaticModel.LocalUserId = _newLocalUserId;
					_messageBus.Notify(new SyncErrorEvent());
				}
			}
			GUILayout.EndHorizontal();

			_newLocalUserId = GameEditorUI.TextField("LocalUserId", _newLocalUserId);

			_collapsibleOpen = GameEditorUI.StartCollapse("Resources", _collapsibleOpen);
			{
				if (_collapsibleOpen)
				{
					// Queried only while the section is open: one label per key of the static
					// resource table, with the amount taken from UserController.
					foreach (var resourcesKey in gameStaticModel.resources.Keys)
					{
						GUILayout.Label($"{resourcesKey} {_userController.GetResourceAmount(resourcesKey)}");
					}
				}
			}
			GameEditorUI.EndCollapse();
		}
	 }

}
