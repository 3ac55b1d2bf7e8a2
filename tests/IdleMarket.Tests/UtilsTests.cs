/*
 * Checks three utilities on bare GameObjects: prefab lookup by name and level under SuperMarket,
 * the static copy that MovableStatic makes of its children and restores from, and which label
 * CopyToClipboard sends to the system clipboard.
 */
using System.Linq;
using IdleMarket.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zaltanix.Game.Utils;
using Zaltanix.IdleMarket.Utils;

namespace IdleMarket.Tests
{
    public class UtilsTests : GameTest
    {
        [Fact]
        public void ResourcesUtilsFallsBackLevelByLevelToAPlaceholder()
        {
            Assert.Equal("SuperMarket/market/market_a_lvl_3", ResourcesUtils.GenerateMarketPrefabPath("a", 3));
            Assert.Equal("SuperMarket/parking/parking_lvl_2", ResourcesUtils.GenerateParkingPrefabPath(null, 2));

            // An empty name at level 3 returns level 0 after three logged misses, stepping down
            // one level for each missing prefab. A null name loads the same level 0 prefab.
            Assert.Equal("SuperMarket/market/market_lvl_0", ResourcesUtils.FindMarketPrefabPath("", 3));
            Assert.Equal(3, Engine.Logs.Count(l => l.Contains("No market prefab exists")));
            Assert.Equal("market_lvl_0", ResourcesUtils.LoadMarketPrefab(null, 2).name);
            Assert.Equal("parking_lvl_0", ResourcesUtils.LoadParkingPrefab(null, 5).name);

            // An unknown name finds no path at any level and gives an empty string. Loading it, or
            // loading a negative level, gives null.
            Assert.Equal(string.Empty, ResourcesUtils.FindParkingPrefabPath("none", 1));
            Assert.Null(ResourcesUtils.LoadMarketPrefab("none", 1));
            Assert.Null(ResourcesUtils.LoadParkingPrefab(null, -1));
        }

        [Fact]
        public void MovableStaticMakesAStaticCopyAndRestoresTheChildrenOnTheWayBack()
        {
            var movable = new GameObject("Checkouts").AddComponent<MovableStatic>();
            var shown = new GameObject("Checkout1");
            var hidden = new GameObject("Checkout2");
            shown.transform.SetParent(movable.transform);
            hidden.transform.SetParent(movable.transform);
            hidden.SetActive(false);

            // The copy holds a [Static] clone of every child, inactive ones included, and the
            // originals that were shown are hidden.
            movable.MakeStatic();

            Transform copy = movable.transform.Find("[Static Copy]");
            Assert.Equal(new[] { "Checkout1[Static]", "Checkout2[Static]" }, copy.GetAllChildPoints().Select(t => t.name));
            Assert.False(shown.activeSelf);
            Assert.Equal(MovableStatic.EState.Static, movable.State);

            movable.MakeMovable();
            // Running a frame lets removal deferred to the end of a frame finish before the copy
            // is looked up. Each child gets back its earlier active state.
            Engine.RunFrame(0);

            Assert.True(shown.activeSelf);
            Assert.False(hidden.activeSelf);
            Assert.Null(movable.transform.Find("[Static Copy]"));
            Assert.Equal(MovableStatic.EState.Movable, movable.State);
        }

        [Fact]
        public void CopyToClipboardCopiesWhicheverLabelIsSet()
        {
            var copy = new GameObject("Copy").AddComponent<CopyToClipboard>();
            var tmp = new GameObject("Id").AddComponent<TextMeshProUGUI>();
            tmp.text = "user-42";
            copy.Set("_textMeshProLabel", tmp);

            copy.Copy();
            Assert.Equal("user-42", GUIUtility.systemCopyBuffer);

            var text = new GameObject("Legacy").AddComponent<Text>();
            text.text = "legacy";
            // With both labels set, Copy sends the legacy Text, so it takes precedence over the
            // TextMeshPro one.
            copy.Set("_textLabel", text);

            copy.Copy();
            Assert.Equal("legacy", GUIUtility.systemCopyBuffer);
        }
    }
}
