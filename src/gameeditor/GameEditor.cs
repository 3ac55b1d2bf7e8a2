using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using zaltanix.game.ui;

namespace zaltanix.gameeditor
{
    /// <summary>A page of the in-game debug editor.</summary>
    public interface IGameEditorMenu
    {
        string name { get; }

        bool showInMenuBar { get; }

        void Enable();

        void Disable();

        void DrawEditor();

        void DrawGizmos();
    }

    [Serializable]
    public class GameEditorSettings
    {
        public float menuWidth = 400;
        public float menuHeight = 600;
    }

    /// <summary>
    /// The debug overlay: a bar with the menus shown in it and, below, the menu on top of its
    /// stack. A bar button opens its menu, or closes it when it is open; PushMenu opens a menu over
    /// the current one and Back returns to the one below.
    /// </summary>
    public class GameEditor : MonoBehaviour
    {
        public static GameEditor instance { get; private set; }

        public GameEditorSettings settings = new GameEditorSettings();

        private readonly List<IGameEditorMenu> _menus = new List<IGameEditorMenu>();
        private readonly Stack<IGameEditorMenu> _opened = new Stack<IGameEditorMenu>();

        private void Awake()
        {
            instance = this;
            _menus.Add(PlayerInfoGameEditorMenu.instance);
            _menus.Add(TestUIGameEditorMenu.instance);
            _menus.Add(TestUIGameEditorMenu2.instance);
        }

        private void OnGUI()
        {
            GUILayout.BeginHorizontal();
            foreach (IGameEditorMenu menu in _menus)
            {
                if (menu.showInMenuBar && GUILayout.Button(menu.name))
                {
                    bool wasOpen = _opened.Count > 0 && _opened.Peek() == menu;
                    CloseAll();
                    if (!wasOpen)
                    {
                        PushMenu(menu.name);
                    }
                }
            }
            GUILayout.EndHorizontal();

            if (_opened.Count > 0)
            {
                _opened.Peek().DrawEditor();
            }
        }

        private void OnDrawGizmos()
        {
            if (_opened.Count > 0)
            {
                _opened.Peek().DrawGizmos();
            }
        }

        public void PushMenu(string menuName)
        {
            IGameEditorMenu menu = _menus.Find(m => m.name == menuName);
            if (menu == null)
            {
                Debug.LogWarning($"#GameEditor# No menu named {menuName}");
                return;
            }
            if (_opened.Count > 0)
            {
                _opened.Peek().Disable();
            }
            _opened.Push(menu);
            menu.Enable();
        }

        public void Back()
        {
            if (_opened.Count == 0)
            {
                return;
            }
            _opened.Pop().Disable();
            if (_opened.Count > 0)
            {
                _opened.Peek().Enable();
            }
        }

        private void CloseAll()
        {
            if (_opened.Count > 0)
            {
                _opened.Peek().Disable();
            }
            _opened.Clear();
        }
    }

    /// <summary>
    /// The editor's controls on top of GUILayout: each field shows its label and gives back the
    /// edited value (a text field is named after its label, so the player can type into it).
    /// </summary>
    public static class GameEditorUI
    {
        private static readonly Stack<bool> _collapses = new Stack<bool>();

        public static string TextField(string label, string value)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            GUI.SetNextControlName(label);
            value = GUILayout.TextField(value ?? string.Empty);
            GUILayout.EndHorizontal();
            return value;
        }

        public static bool Toggle(string label, bool value)
        {
            return GUILayout.Toggle(value, label);
        }

        public static int IntField(string label, int value)
        {
            return int.TryParse(TextField(label, value.ToString(CultureInfo.InvariantCulture)), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : value;
        }

        public static float FloatField(string label, float value)
        {
            return float.TryParse(TextField(label, value.ToString(CultureInfo.InvariantCulture)), NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : value;
        }

        /// <summary>A button showing the choice opens the list; a value picked closes it.</summary>
        public static int ListPicker(string label, int selectedIndex, string[] values, ref bool open)
        {
            if (GUILayout.Button($"{label}: {values[selectedIndex]}"))
            {
                open = !open;
            }
            if (open)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (GUILayout.Button(values[i]))
                    {
                        selectedIndex = i;
                        open = false;
                    }
                }
            }
            return selectedIndex;
        }

        public static string ListPicker(string label, string selected, string[] values, ref bool open)
        {
            int index = Math.Max(0, Array.IndexOf(values, selected));
            return values[ListPicker(label, index, values, ref open)];
        }

        /// <summary>A foldout: its button flips it; what follows up to EndCollapse is drawn boxed while open.</summary>
        public static bool StartCollapse(string label, bool open)
        {
            if (GUILayout.Button(label))
            {
                open = !open;
            }
            if (open)
            {
                GUILayout.BeginVertical("box");
            }
            _collapses.Push(open);
            return open;
        }

        public static void EndCollapse()
        {
            if (_collapses.Count > 0 && _collapses.Pop())
            {
                GUILayout.EndVertical();
            }
        }

        public static void SeparatorThin()
        {
            GUILayout.Label("-");
        }

        public static void SeparatorMedium()
        {
            GUILayout.Label("--");
        }

        public static void SeparatorWide()
        {
            GUILayout.Label("----");
        }

        public static void BackButton()
        {
            if (GUILayout.Button("Back"))
            {
                GameEditor.instance.Back();
            }
        }
    }
}
