/*
 * Tests six stand-alone helpers, each built as a small scene or a plain object: video controls
 * over a VideoPlayer, a four-card swipe menu over a scrollbar, the UI cursor with the starter
 * input component, the quit button, tween shortcut extensions and a clone pool. Buttons are wired
 * with persistent listeners, so Host.Click reaches each component as a built scene would.
 * Time-based behaviour is checked by running the host clock, sometimes in 0.1 s frames.
 */
using System.Collections.Generic;
using System.Linq;
using DentedPixel;
using DG.Tweening;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityHost;
using Watermelon;
using Xunit;

/// <summary>
/// Jobs W22–W27: the video controls, the swipe menu, the UI cursor, quitting, the tween shortcuts and
/// the object pool.
/// </summary>
public class HelperTests : EngineTest
{
    [Fact]
    public void W22_VideoControlsFollowPlaybackSeekOnReleaseAndStop()
    {
        GameObject go = Node("Video", null, false);
        var player = go.AddComponent<VideoPlayer>();
        // The clip is 120 s long, so the duration reads "02:00", and 30 s of play moves the slider
        // to 30 / 120 = 0.25.
        player.clip = new VideoClip { length = 120 };
        var controls = go.AddComponent<VideoPlayerController>();
        controls.videoPlayer = player;
        controls.playObject = Wired("Play", go.transform, controls.Play).gameObject;
        controls.pauseObject = Wired("Pause", go.transform, controls.Pause).gameObject;
        Button stop = Wired("Stop", go.transform, controls.Stop);
        controls.progressSlider = Node("Progress", go.transform).AddComponent<Slider>();
        controls.currentTimeText = Text("Current", go.transform);
        controls.durationText = Text("Duration", go.transform);
        go.SetActive(true);
        Host.Run(0.1f);
        Assert.Equal("02:00", controls.durationText.text);
        Assert.Equal("00:00", controls.currentTimeText.text);
        Assert.True(controls.playObject.activeSelf);
        Assert.False(controls.pauseObject.activeSelf);

        // Play hides the play button and shows pause.
        Host.Click(controls.playObject);
        Assert.True(controls.pauseObject.activeSelf);
        Assert.False(controls.playObject.activeSelf);
        Host.Run(30f, 0.1f);
        Assert.Equal(0.25f, controls.progressSlider.value, 2);
        Assert.Equal("00:30", controls.currentTimeText.text);
        // Pausing holds the time at 00:30 and brings the play button back.
        Host.Click(controls.pauseObject);
        Host.Run(5f, 0.1f);
        Assert.Equal("00:30", controls.currentTimeText.text);
        Assert.True(controls.playObject.activeSelf);

        // While the slider is held, moving it does not seek, so the time stays 30. Release seeks
        // to half the clip, 60 s.
        controls.OnSliderDown();
        controls.progressSlider.value = 0.5f;
        Assert.Equal(30, player.time, 0);
        controls.OnSliderUp();
        Assert.Equal(60, player.time, 3);
        // Playing on from 60 s for about one second shows "01:01".
        Host.Click(controls.playObject);
        Host.Run(1.05f, 0.1f);
        Assert.Equal("01:01", controls.currentTimeText.text);

        // Stop rewinds to zero, empties the slider and shows the play button.
        Host.Click(stop.gameObject);
        Assert.Equal("00:00", controls.currentTimeText.text);
        Assert.Equal(0f, controls.progressSlider.value);
        Assert.True(controls.playObject.activeSelf);

        // Playing past the clip's end, 119.5 + 1 s, ends playback and shows play again.
        Host.Click(controls.playObject);
        player.time = 119.5;
        Host.Run(1f, 0.1f);
        Assert.True(controls.playObject.activeSelf);
        Assert.False(controls.pauseObject.activeSelf);
    }

    [Fact]
    public void W23_TheSwipeMenuStepsAndSnapsBetweenChildrenAndGrowsTheFocusedOne()
    {
        GameObject go = Node("Menu", null, false);
        var menu = go.AddComponent<SwipeMenu>();
        menu.scrollbar = Node("Scrollbar");
        var bar = menu.scrollbar.AddComponent<Scrollbar>();
        // The four children are the cards. After 2 s the first is focused at scale 1.2, and the
        // others shrink to 0.8.
        Transform[] items = Enumerable.Range(0, 4).Select(i => Node("Item" + i, go.transform).transform).ToArray();
        Button next = Wired("NextBtn", null, menu.next);
        Button prev = Wired("PrevBtn", null, menu.prev);
        go.SetActive(true);
        Host.Run(2f);
        Assert.Equal(1.2f, items[0].localScale.x, 2);
        Assert.All(items.Skip(1), t => Assert.Equal(0.8f, t.localScale.x, 2));

        // Prev on the first card stays put, so prev then next lands on card 2. Four cards span the
        // bar in thirds, which puts card 2 at 1/3.
        Host.Click(prev.gameObject);
        Host.Click(next.gameObject);
        Host.Run(2f);
        Assert.Equal(1.2f, items[1].localScale.x, 2);
        Assert.Equal(0.8f, items[0].localScale.x, 2);
        Assert.Equal(1f / 3f, bar.value, 2);

        // Extra next clicks stop at the last card, where the bar is 1.
        for (int i = 0; i < 4; i++) Host.Click(next.gameObject);
        Host.Run(2f);
        Assert.Equal(1.2f, items[3].localScale.x, 2);
        Assert.Equal(1f, bar.value, 2);

        // A swipe: while the mouse is held, dragging the scroll view moves the bar between two cards.
        Host.HoldMouse();
        // While the mouse is held, the menu leaves 0.45 alone. On release it snaps to the nearest
        // card: 0.45 is 0.12 from 1/3 but 0.22 from 2/3, so card 2 wins.
        bar.value = 0.45f;
        Host.Run(1f);
        Assert.Equal(0.45f, bar.value, 3);
        Host.ReleaseMouse();
        Host.Run(2f);
        Assert.Equal(1f / 3f, bar.value, 2);
        Assert.Equal(1.2f, items[1].localScale.x, 2);
        Assert.All(items.Where((t, i) => i != 1), t => Assert.Equal(0.8f, t.localScale.x, 2));

        // Next steps on from the card the swipe left in focus.
        Host.Click(next.gameObject);
        // From card 2, next goes to card 3 at 2/3.
        Host.Run(2f);
        Assert.Equal(2f / 3f, bar.value, 2);
    }

    [Fact]
    public void W24_OpeningUIShowsTheCursorAndSwitchesLookInputOff()
    {
        var inputs = Node("Player").AddComponent<StarterAssetsInputs>();
        var cursor = Node("Cursor").AddComponent<UICursorManager>();
        (Cursor.visible, Cursor.lockState) = (false, CursorLockMode.Locked);
        cursor.EnableCursor(true);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Showing the cursor also turns off look input and cursor locking on the scene's input
        // component.
        Assert.False(inputs.cursorInputForLook);
        Assert.False(inputs.cursorLocked);
        // Hiding restores look input, but the cursor stays visible.
        cursor.EnableCursor(false);
        Assert.True(inputs.cursorInputForLook);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void W25_TheQuitButtonQuits()
    {
        // The quit request is recorded by the host, so the test sees it without the process
        // ending.
        Button quit = Wired("Keluar", null, Node("Menu").AddComponent<QuitGame>().KeluarGame);
        Assert.False(Host.QuitRequested);
        Host.Click(quit.gameObject);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void W26_TweenShortcutsReachTheirValuesOverTimeAndComplete()
    {
        var done = new List<string>();
        var group = Node("Panel").AddComponent<CanvasGroup>();
        Transform box = Node("Box").transform;
        Transform mover = Node("Mover").transform;
        Transform child = Node("Child", Node("Parent").transform).transform;
        child.parent.position = new Vector3(10f, 0f, 0f);
        RectTransform rect = Node("Rect").AddComponent<RectTransform>();
        Transform punched = Node("Punched").transform;
        Transform card = Node("Card").transform;
        group.alpha = 0f;
        // Each shortcut runs for 1 s with a completion callback.
        group.DOFade(1f, 1f).setOnComplete(() => done.Add("fade"));
        box.DOScale(2f, 1f).setOnComplete(() => done.Add("scale"));
        mover.DOMove(new Vector3(2f, 4f, 0f), 1f).setOnComplete(() => done.Add("move"));
        child.DOLocalMove(new Vector3(1f, 2f, 0f), 1f).setOnComplete(() => done.Add("local"));
        rect.DOAnchorPos(new Vector2(50f, -20f), 1f).setOnComplete(() => done.Add("anchor"));
        punched.DOPunchScale(new Vector3(0.2f, 0f, 0f), 1f).setOnComplete(() => done.Add("punch"));
        card.DORotate(new Vector3(0f, 90f, 0f), 1f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => done.Add("rotate"));
        // A null transform gets no tween back.
        Assert.Null(((Transform)null).DOScale(Vector3.one, 1f));

        // At the halfway point, the linear tweens are at half: alpha 0.5, scale 1.5 and position
        // (1, 2, 0). The punch peaks at 1.2, the cubic-eased rotation is already past half at
        // 70–85°, and nothing has completed yet.
        Host.Run(0.5f);
        Assert.Equal(0.5f, group.alpha, 2);
        Assert.Equal(1.5f, box.localScale.x, 2);
        Assert.True(mover.position == new Vector3(1f, 2f, 0f));
        Assert.Equal(1.2f, punched.localScale.x, 2);
        Assert.InRange(card.localEulerAngles.y, 70f, 85f);
        Assert.Empty(done);

        Host.Run(0.55f);
        Assert.Equal(1f, group.alpha);
        Assert.True(box.localScale == new Vector3(2f, 2f, 2f));
        Assert.True(mover.position == new Vector3(2f, 4f, 0f));
        // The local move puts the child at (1, 2, 0) under a parent at (10, 0, 0), which is world
        // position (11, 2, 0).
        Assert.True(child.position == new Vector3(11f, 2f, 0f));
        Assert.True(rect.anchoredPosition == new Vector2(50f, -20f));
        // The punch scale ends back at one.
        Assert.True(punched.localScale == Vector3.one);
        Assert.Equal(90f, card.eulerAngles.y, 2);
        // All seven callbacks have fired once each. They are compared sorted, so the order they
        // fired in does not matter.
        Assert.Equal(new[] { "anchor", "fade", "local", "move", "punch", "rotate", "scale" }, done.OrderBy(d => d));
    }

    [Fact]
    public void W27_ThePoolHandsOutFreeClonesThenTheOldest()
    {
        GameObject prefab = Node("Bullet", Prefabs());
        Transform storage = Node("Storage").transform;
        var pool = new LeanPool();
        // init makes three inactive clones of the prefab under storage.
        GameObject[] clones = pool.init(prefab, 3, storage);
        Assert.Equal(3, storage.childCount);
        Assert.All(clones, c => Assert.False(c.activeSelf));

        // Three retrievals give three different active clones. With none free, retrieve hands out
        // the oldest: first a, then b.
        GameObject a = pool.retrieve(), b = pool.retrieve(), c = pool.retrieve();
        Assert.Equal(3, new[] { a, b, c }.Distinct().Count());
        Assert.All(new[] { a, b, c }, g => Assert.True(g.activeSelf));
        Assert.Same(a, pool.retrieve());
        Assert.Same(b, pool.retrieve());

        // Giving c up deactivates it, so c is handed out next; after that the rotation comes round
        // to a again.
        pool.giveup(c);
        Assert.False(c.activeSelf);
        Assert.Same(c, pool.retrieve());
        Assert.True(c.activeSelf);
        Assert.Same(a, pool.retrieve());

        var fixedPool = new LeanPool();
        GameObject only = Node("Only");
        // Set up from an existing object with false, the pool has nothing to hand out until that
        // object is given up.
        fixedPool.init(new[] { only }, false);
        Assert.Null(fixedPool.retrieve());
        fixedPool.giveup(only);
        Assert.Same(only, fixedPool.retrieve());
    }
}
