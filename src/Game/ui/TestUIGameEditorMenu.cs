/*
 * A sample in-game editor page. It shows the current scene controller's name and exercises the
 * GameEditorUI widgets: toggle, int, float and text fields, separators, and a collapsible section
 * holding two list pickers. It also has a button that pushes the TestUI2 page. One lazily created
 * instance is shared through instance. The widget values live in the _test fields, because the
 * immediate-mode GUI redraws every frame and each widget call returns the value to keep.
 */
using zaltanix.core;
using zaltanix.corebase;
using zaltanix.corebase.consumable;
using zaltanix.corebase.services;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.coreserver.results;
using zaltanix.gameeditor;
using zaltanix.resources;
using System;
using System.Security.Cryptography;
using UnityEngine;
using zaltanix.kernel;
using Zenject;

namespace zaltanix.game.ui
{
	public class TestUIGameEditorMenu : IGameEditorMenu
	{
		private static TestUIGameEditorMenu _instance;
		public static TestUIGameEditorMenu instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TestUIGameEditorMenu();
				}

				return _instance;
			}
			private set
			{
				_instance = value;
			}
		}

		/// <summary>
		/// Filled by [Inject] only if a container injects this object. Because instance builds the
		/// object with new, Enable resolves Kernel from the scene's SceneContext while this field
		/// is still null.
		/// </summary>
		[Inject]
		protected Kernel kernel;

		public string name { get { return "TestUI"; } }
		public bool showInMenuBar { get { return true; } }

		string[] _values = new[] { "Value1", "Value2", "Value3" };

		public void Enable()
		{
			if(kernel == null)
            {
				var container = UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
				kernel = container.Resolve<Kernel>();
			}
            _testScrollViewPos = Vector2.zero;

			// Gives the string picker a starting value of "Value1" the first time; later visits
			// keep whatever was picked.
			if (string.IsNullOrEmpty(_test6))
			{
				_test6 = _values[0];
			}

			// Each Enable closes both pickers and the collapsible section, while the field values
			// themselves are kept.
			_test5Open = false;
			_test6Open = false;
			_collapsibleOpen = false;
		}


		public void Disable()
		{
		}

		public void DrawEditor()
		{
			GUILayout.Box("Current SceneController");
			// Needs kernel set by Enable and a current scene on it, otherwise this line throws.
			GUILayout.Label(kernel.currentScene.sceneControllerName);

			GUILayout.Box("Test Settings");
			TestSettingsInfo();
		}
		public void DrawGizmos()
		{
		}

		private Vector2 _testScrollViewPos = new Vector2(0, 0);
		private bool _test1;
		private int _test2;
		private float _test3;
		private string _test4;
		private int _test5;
		private bool _test5Open;
		private string _test6;
		private bool _test6Open;
		private bool _collapsibleOpen;

		void TestSettingsInfo()
		{
			GameEditorSettings editorSettings = GameEditor.instance.settings;
			// The height is 100 less than the editor setting: menuHeight 600 gives a scroll view
			// 500 high.
			_testScrollViewPos = GUILayout.BeginScrollView(_testScrollViewPos, GUILayout.Width(editorSettings.menuWidth), GUILayout.Height(editorSettings.menuHeight - 100));
			{
				// The label and the PushMenu key are both TestUI2's name, "TestUI2", so the two
				// always agree.
				if (GUILayout.Button(TestUIGameEditorMenu2.instance.name))
				{
					GameEditor.instance.PushMenu(TestUIGameEditorMenu2.instance.name);
				}

				GUILayout.BeginVertical("box");
				{
					_test1 = GameEditorUI.Toggle("Toggle", _test1);
					GameEditorUI.SeparatorThin();
					_test2 = GameEditorUI.IntField("IntField", _test2);
					GameEditorUI.SeparatorMedium();
					_test3 = GameEditorUI.FloatField("FloatField", _test3);
					GameEditorUI.SeparatorWide();
					_test4 = GameEditorUI.TextField("TextField", _test4);
				}
				GUILayout.EndVertical();

				_collapsibleOpen = GameEditorUI.StartCollapse("Collapsible", _collapsibleOpen);
				{
					if (_collapsibleOpen)
					{
						// Both pickers choose from the same _values list, and each writes its ref
						// flag back every frame; Enable resets those flags.
						_test5 = GameEditorUI.ListPicker("ListPickerInt", _test5, _values, ref _test5Open);
						_test6 = GameEditorUI.ListPicker("ListPickerStr", _test6, _values, ref _test6Open);
					}
				}
				GameEditorUI.EndCollapse();
			}
			GUILayout.EndScrollView();
		}
	}
}
