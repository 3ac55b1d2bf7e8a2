/*
 * A second sample editor page, reached through the button on the TestUI page, which calls PushMenu
 * with this page's name. It shows one text field, whose value is kept in _test1 across frames, and
 * a GameEditorUI back button.
 */
using zaltanix.gameeditor;
using UnityEngine;

namespace zaltanix.game.ui
{
	public class TestUIGameEditorMenu2 : IGameEditorMenu
	{
		private static TestUIGameEditorMenu2 _instance;
		public static TestUIGameEditorMenu2 instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TestUIGameEditorMenu2();
				}

				return _instance;
			}
			private set
			{
				_instance = value;
			}
		}

		public string name { get { return "TestUI2"; } }
		/// <summary>
		/// Hidden from the menu bar, so the PushMenu button is the way in. Enable resets only the
		/// scroll position, and because the one shared instance keeps _test1, the typed text
		/// survives between visits.
		/// </summary>
		public bool showInMenuBar { get { return false; } }

		public void Enable()
		{
			_testScrollViewPos = Vector2.zero;
		}

		public void Disable()
		{

		}

		public void DrawEditor()
		{
			GUILayout.Box("Test Settings 2");

			TestSettingsInfo();
		}
		public void DrawGizmos()
		{
		}

		private Vector2 _testScrollViewPos = new Vector2(0, 0);
		private string _test1;

		void TestSettingsInfo()
		{
			GameEditorSettings editorSettings = GameEditor.instance.settings;
			_testScrollViewPos = GUILayout.BeginScrollView(_testScrollViewPos, GUILayout.Width(editorSettings.menuWidth), GUILayout.Height(editorSettings.menuHeight - 100));
			{

				_test1 = GameEditorUI.TextField("IntField", _test1);
				GameEditorUI.BackButton();
			}
			GUILayout.EndScrollView();
		}
	}
}
