/*
 * Drives three widgets with Engine time: the pagination dots, the quest banner's two-second
 * display, and the camera pan that EasyTouch swipes drive between two corner points. Each test
 * builds its objects in code and checks their state after a wait long enough for movement to
 * settle.
 */
using System.Linq;
using HedgehogTeam.EasyTouch;
using IdleMarket.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zaltanix.IdleMarket.UI.Pagination;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;

namespace IdleMarket.Tests
{
    public class WidgetTests : GameTest
    {
        [Fact]
        public void PaginationIndicatorActivatesOneNodeAndIgnoresAnIndexOutOfRange()
        {
            var indicator = new GameObject("Pages").AddComponent<PaginationIndicator>();
            PaginationIndicatorNode[] nodes = Enumerable.Range(0, 3).Select(i => Scenes.Create<PaginationIndicatorNode>("Node" + i, indicator.transform)).ToArray();
            nodes[2].gameObject.SetActive(false);
            // Reads how far a node's active indicator is scaled: 1 for the active node and 0 for
            // the others after the 0.5 s wait.
            float Scale(int i) => ((Image)nodes[i].Get("_activeIndicator")).transform.localScale.x;

            indicator.Initialize();
            // Node 2 is inactive, yet it is still counted and made active.
            indicator.ChangeActiveNode(2);
            Engine.Wait(0.5f);
            Assert.Equal(new[] { 0f, 0f, 1f }, Enumerable.Range(0, 3).Select(Scale));

            indicator.ChangeActiveNode(0);
            Engine.Wait(0.5f);
            Assert.Equal(new[] { 1f, 0f, 0f }, Enumerable.Range(0, 3).Select(Scale));
            Assert.Equal(0, indicator.CurrentActiveIndex);

            // Index 3 is past the last node: node 0 shrinks to 0, but CurrentActiveIndex stays 0.
            indicator.ChangeActiveNode(3);
            Engine.Wait(0.5f);
            Assert.Equal(0f, Scale(0));
            Assert.Equal(0, indicator.CurrentActiveIndex);
        }

        [Fact]
        public void QuestInfoWidgetShowsItsTextAndHidesAfterTwoSeconds()
        {
            var widget = Scenes.Create<QuestInfoWidget>("QuestInfo");
            widget.gameObject.SetActive(false);

            widget.ShowInfo("Build the bakery", null);
            // At 1.9 s the banner is still fully shown at y -220, and by 2.5 s it is hidden.
            Engine.Wait(1.9f);
            Assert.True(widget.gameObject.activeSelf);
            Assert.Equal("Build the bakery", widget.label.text);
            Assert.Equal(-220f, widget.rectTransform.anchoredPosition.y, 3);
            Assert.Equal(1f, widget.canvasGroup.alpha, 3);

            Engine.Wait(0.6f);
            Assert.False(widget.gameObject.activeSelf);

            // A message shown while the banner is hiding stays its own 2 s.
            widget.ShowInfo("Build the bakery", null);
            // By 2.1 s the first message is hiding. The second message, shown then, keeps the
            // banner active a second later.
            Engine.Wait(2.1f);
            widget.ShowInfo("Earn 1000 coins", null);
            Engine.Wait(1);
            Assert.True(widget.gameObject.activeSelf);
        }

        [Fact]
        public void CameraInputHandlerPansWithASwipeAndStaysInsideItsCorners()
        {
            var bottomLeft = new GameObject("BottomLeft").transform;
            bottomLeft.position = new Vector3(-10, 0, -10);
            var topRight = new GameObject("TopRight").transform;
            topRight.position = new Vector3(10, 0, 10);
            var camera = new GameObject("Camera");
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 20, 0);
            camera.transform.rotation = Quaternion.Euler(new Vector3(45, 0, 0));
            var handler = camera.AddComponent<CameraInputHandler>();
            handler.BottomLeftPoint = bottomLeft;
            handler.TopRightPoint = topRight;
            // One frame runs so the handler has started before the first swipe arrives.
            Engine.RunFrame(0.1f);

            // A 100-pixel leftward swipe moves the camera more than one unit along +x, while its
            // height and z stay as they were.
            EasyTouch.Swipe(new Vector2(500, 500), new Vector2(400, 500));
            Engine.Wait(1);
            Assert.True(camera.transform.position.x > 1);
            Assert.Equal(0f, camera.transform.position.z, 3);
            Assert.Equal(20f, camera.transform.position.y, 3);

            // A huge swipe toward the lower left pushes past both corners, so x and z clamp to
            // TopRightPoint at 10 while y stays 20. Comparing ToString text ignores float drift
            // below its rounding.
            EasyTouch.Swipe(new Vector2(500, 500), new Vector2(-100000, -100000));
            Engine.Wait(1);
            Assert.Equal(new Vector3(10, 20, 10).ToString(), camera.transform.position.ToString());

            // A destroyed camera no longer follows the swipes.
            Object.Destroy(camera);
            Engine.RunFrame(0.1f);
            EasyTouch.Swipe(new Vector2(500, 500), new Vector2(600, 600));
            Engine.Wait(1);
            Assert.Equal(new Vector3(10, 20, 10).ToString(), camera.transform.position.ToString());
        }
    }
}
