using System.Collections.Generic;
using System.Linq;
using Febucci.UI;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Jobs W15 and W19–W21: the wandering NPC, the voiced dialog, the book scene and its controls.
/// </summary>
public class WorldTests : EngineTest
{
    /// <summary>
    /// The NPC uses its spawn point as the centre unless a centre is given. It walks for 1–2 s,
    /// idles for 0.5–1 s and stays within a radius of 4. The object is activated only after setup
    /// so that its startup reads these values.
    /// </summary>
    private static NPCRandomWanderer Npc(Vector3 at, out Animator animator, Vector3? center = null)
    {
        GameObject go = Node("NPC", null, false);
        go.transform.position = at;
        var npc = go.AddComponent<NPCRandomWanderer>();
        (npc.useSpawnPointAsCenter, npc.customCenterPoint) = (center == null, center ?? Vector3.zero);
        npc.animator = animator = go.AddComponent<Animator>();
        (npc.minWanderTime, npc.maxWanderTime, npc.minIdleTime, npc.maxIdleTime, npc.wanderRadius) = (1f, 2f, 0.5f, 1f, 4f);
        // A mask for layer 8, which is the layer that Box puts restricted zones on.
        npc.restrictedAreaLayer = 1 << 8;
        go.SetActive(true);
        Host.Step(0.02f);
        return npc;
    }

    /// <summary>
    /// Horizontal distance from the origin, which ignores height.
    /// </summary>
    private static float Flat(Vector3 v) => new Vector3(v.x, 0f, v.z).magnitude;

    [Fact]
    public void W15_TheNpcWalksAndIdlesInTurnsWithinItsRadius()
    {
        NPCRandomWanderer npc = Npc(Vector3.zero, out Animator animator);
        Assert.True(animator.GetBool("isWalking"));
        var flags = new List<bool>();
        float farthest = 0f;
        Vector3 last = npc.transform.position;
        bool movedWhileIdle = false, wasWalking = true;
        // 2000 steps of 0.02 s simulate 40 s. Only changes of the walking flag are recorded, so
        // more than six entries means several walk and idle turns.
        for (int frame = 0; frame < 2000; frame++)
        {
            Host.Step(0.02f);
            bool walking = animator.GetBool("isWalking");
            if (flags.Count == 0 || flags[flags.Count - 1] != walking) flags.Add(walking);
            // Counts as moving while idle only when this frame and the previous frame were both
            // idle, so a move on the frame that walking stops isn't counted.
            movedWhileIdle |= !walking && !wasWalking && npc.transform.position != last;
            wasWalking = walking;
            last = npc.transform.position;
            farthest = Mathf.Max(farthest, Flat(npc.transform.position));
        }
        Assert.True(flags.Count > 6);
        Assert.False(movedWhileIdle);
        Assert.True(farthest > 2f);
        // The NPC must get farther than 2 from its spawn but stay within the radius plus a margin
        // of 1, that is below 5.
        Assert.True(farthest < npc.wanderRadius + 1f);
    }

    /// <summary>
    /// A box collider at a point; a restricted zone is a trigger on the NPC's restricted layer (8).
    /// </summary>
    private static GameObject Box(Vector3 at, float size, bool restricted)
    {
        GameObject go = Node(restricted ? "Restricted" : "Wall");
        go.layer = restricted ? 8 : 0;
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider>();
        (box.size, box.isTrigger) = (new Vector3(size, 2f, size), restricted);
        return go;
    }

    [Fact]
    public void W15_TheNpcTurnsAwayFromAWallOrARestrictedZoneAheadAndWalksOutOfAZoneItStandsIn()
    {
        // The same case runs against a solid wall and against a restricted trigger; Host.Reset
        // starts each one fresh.
        foreach (bool restricted in new[] { false, true })
        {
            Host.Reset();
            NPCRandomWanderer npc = Npc(Vector3.zero, out Animator animator);
            Vector3 forward = npc.transform.forward, at = npc.transform.position;
            // A small box 1.2 ahead, raised to body height. After one frame the NPC must stop,
            // turn a right angle (a horizontal dot product of 0) and stay in place.
            Box(at + forward * 1.2f + Vector3.up * 0.5f, 0.5f, restricted);
            Host.Step(0.02f);
            Assert.False(animator.GetBool("isWalking"));
            Vector3 turned = npc.transform.forward;
            Assert.Equal(0f, forward.x * turned.x + forward.z * turned.z, 3);
            Assert.Equal(at, npc.transform.position);
        }

        // Spawned inside a zone (x from -4.5 to -1.5), well within its radius around the origin.
        Host.Reset();
        Box(new Vector3(-3f, 0.5f, 0f), 3f, true);
        // The zone is centred at x = −3 with size 3, so the NPC is spawned in its middle and given
        // the origin as its wander centre.
        NPCRandomWanderer inside = Npc(new Vector3(-3f, 0f, 0f), out Animator walker, Vector3.zero);
        // Within at most 100 frames (2 s) the NPC must keep walking until it passes the zone edge
        // at −1.5. Its z must stay within the zone's width and it must face +x.
        for (int frame = 0; frame < 100 && inside.transform.position.x < -1.5f; frame++)
        {
            Assert.True(walker.GetBool("isWalking"));
            Host.Step(0.02f);
        }
        Assert.True(inside.transform.position.x >= -1.5f);
        Assert.InRange(inside.transform.position.z, -1.5f, 1.5f);
        Assert.True(inside.transform.forward.x > 0.9f);
    }

    /// <summary>
    /// Setting a male clip marks the line as able to change voice, and the voice toggle then picks
    /// between the male and female clips.
    /// </summary>
    private static DialogLine Line(CharacterSide side, string name, string text, AudioClip voice = null, AudioClip male = null, AudioClip female = null) =>
        new DialogLine { speakerSide = side, characterName = name, dialogText = text, voiceClip = voice, canChangeVoice = male != null, maleVoice = male, femaleVoice = female };

    /// <summary>
    /// A one-second mono clip at 44100 Hz.
    /// </summary>
    private static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// Builds an inactive dialog with two character slots, a typewriter on the line text, a voice
    /// source and a Next button. It starts after activation, once the lines and the scene to load
    /// next are set.
    /// </summary>
    private static DialogSystem Dialog(string sceneName, params DialogLine[] lines)
    {
        GameObject go = Node("Dialog", null, false);
        var dialog = go.AddComponent<DialogSystem>();
        dialog.characterLeftObject = Node("Left", go.transform);
        dialog.characterRightObject = Node("Right", go.transform);
        dialog.characterLeftImage = dialog.characterLeftObject.AddComponent<Image>();
        dialog.characterRightImage = dialog.characterRightObject.AddComponent<Image>();
        dialog.leftDefaultSprite = new Sprite { name = "LeftDefault" };
        dialog.nameText = Text("Name", go.transform);
        dialog.dialogText = Text("Line", go.transform);
        Wire(dialog, "typewriter", dialog.dialogText.gameObject.AddComponent<TypewriterByCharacter>());
        dialog.voiceSource = go.AddComponent<AudioSource>();
        dialog.SceneName = sceneName;
        dialog.dialogData = ScriptableObject.CreateInstance<DialogData>();
        dialog.dialogData.dialogLines = lines;
        Wired("Next", go.transform, dialog.OnNextButtonClicked);
        go.SetActive(true);
        return dialog;
    }

    [Fact]
    public void W19_VoicedDialogShowsLinesFollowsTheVoiceChoiceAndLoadsTheNextScene()
    {
        AudioClip guru = Clip("Guru"), male = Clip("Male"), female = Clip("Female");
        DialogSystem dialog = Dialog("Kelas",
            Line(CharacterSide.Left, "Guru", "Selamat pagi, anak-anak.", guru),
            Line(CharacterSide.Right, "Kamu", "Pagi, Bu!", null, male, female),
            Line(CharacterSide.Left, "Guru", "Ayo belajar."));
        var toggle = Node("VoiceToggle").AddComponent<VoiceToggleController>();
        int finished = 0;
        dialog.OnDialogFinished.AddListener(() => finished++);
        GameObject next = dialog.transform.Find("Next").gameObject;
        // After 0.1 s the first line is only partly typed, between 1 and 10 characters, and its
        // voice clip is playing.
        Host.Run(0.1f);
        Assert.Equal("Guru", dialog.nameText.text);
        Assert.True(dialog.characterLeftObject.activeSelf);
        Assert.False(dialog.characterRightObject.activeSelf);
        Assert.Equal("LeftDefault", dialog.characterLeftImage.sprite.name);
        Assert.Same(guru, dialog.voiceSource.clip);
        Assert.True(dialog.voiceSource.isPlaying);
        Assert.InRange(dialog.dialogText.text.Length, 1, 10);

        // The first click while typing completes the line at once. The second click moves on to
        // the next line.
        Host.Click(next);
        Assert.Equal("Selamat pagi, anak-anak.", dialog.dialogText.text);
        Host.Click(next);
        Host.Step(0.02f);
        Assert.Equal("Kamu", dialog.nameText.text);
        Assert.True(dialog.characterRightObject.activeSelf);
        Assert.Same(male, dialog.voiceSource.clip);
        // Toggling switches the current line to the female clip and stores 1 in PlayerPrefs.
        toggle.ToggleVoice();
        Assert.Same(female, dialog.voiceSource.clip);
        Assert.Equal(1, PlayerPrefs.GetInt("Dialog_UseFemaleVoice"));
        Host.Run(1f);
        Assert.Equal("Pagi, Bu!", dialog.dialogText.text);

        Host.Click(next);
        Host.Run(1f);
        // Reaching the last line doesn't finish the dialog; only the click after it does.
        Assert.Equal(0, finished);
        DialogSystem nextScene = null;
        Host.RegisterScene("Kelas", () => nextScene = Dialog("", Line(CharacterSide.Right, "Kamu", "Siap!", null, male, female)));
        Host.Click(next);
        // The finishing click fires the event once and loads the scene named by SceneName. The old
        // dialog is destroyed, so the Unity null check passes.
        Assert.Equal(1, finished);
        Host.Step(0.02f);
        Assert.Equal("Kelas", SceneManager.GetActiveScene().name);
        Assert.True(dialog == null);
        // The new scene's dialog starts with the female clip, taken from the stored preference.
        Assert.Same(female, nextScene.voiceSource.clip);
    }

    [Fact]
    public void W20_TheBookOpensOnTopAndReturnRestoresTheScene()
    {
        GameObject cam = Node("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        AudioListener listener = cam.AddComponent<AudioListener>();
        EventSystem events = Node("EventSystem").AddComponent<EventSystem>();
        var books = Node("BookManager").AddComponent<BookSceneManager>();
        Button open = Wired("OpenBook", null, books.GoToBook);
        Host.RegisterScene("5-Book", () =>
        {
            Node("BookEvents").AddComponent<EventSystem>();
            Node("BookListener").AddComponent<AudioListener>();
            GameObject back = Node("Return");
            Wired("ReturnBtn", back.transform, back.AddComponent<BookReturnButton>().ReturnFromBook);
        });
        (Cursor.visible, Cursor.lockState) = (false, CursorLockMode.Locked);

        // The second click before the transition must not open a second book scene.
        Host.Click(open.gameObject);
        Host.Click(open.gameObject);
        Host.Run(0.1f);
        Assert.Equal("5-Book", SceneManager.GetActiveScene().name);
        // The origin EventSystem is kept but disabled, next to the book's own, and the main camera
        // and listener are off.
        Assert.Equal(2, Object.FindObjectsOfType<EventSystem>(true).Length);
        Assert.False(cam.activeSelf);
        Assert.False(events.enabled);
        Assert.False(listener.enabled);
        // The cursor is freed for the book and is locked and hidden again on return.
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        books.GoToBook();
        Assert.Contains("Warning: [BookSceneManager] Already in book or transitioning.", Host.Logs);

        Host.Click(Object.FindObjectsOfType<BookReturnButton>(false).Single().transform.Find("ReturnBtn").gameObject);
        Host.Run(0.1f);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Empty(Object.FindObjectsOfType<BookReturnButton>(true));
        Assert.True(cam.activeSelf && events.enabled && listener.enabled);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The manager survives the trip to the book and back, and the book scene's return button
        // is gone.
        Assert.True(books != null);
    }

    [Fact]
    public void W20_ListedObjectsAreTurnedOffInsteadOfTheCameraAndTimeCanPause()
    {
        GameObject cam = Node("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        GameObject player = Node("Player");
        GameObject hidden = Node("Hidden", null, false);
        var books = Node("BookManager", null, false).AddComponent<BookSceneManager>();
        // Hidden is already inactive, and the return must leave it inactive instead of turning it
        // on.
        books.objectsToDisableWhileInBook.AddRange(new[] { player, hidden });
        books.pauseTimeWhileInBook = true;
        books.gameObject.SetActive(true);
        GameObject bookCamera = null;
        Host.RegisterScene("Atlas", () =>
        {
            var controls = Node("BookPanel").AddComponent<BookUIController>();
            controls.book = Node("Book").AddComponent<MegaBookBuilder>();
            bookCamera = Node("BookCamera");
            controls.bookCamera = bookCamera.AddComponent<Camera>();
        });
        books.GoToBook("Atlas");
        Host.Run(0.1f);
        Assert.True(cam.activeSelf);
        Assert.False(player.activeSelf);
        // With pauseTimeWhileInBook set, time scale is 0 while in the book and 1 after the return.
        // A disable list is given, so these objects are turned off and the camera stays on.
        Assert.Equal(0f, Time.timeScale);
        // The book's controls keep moving the camera while time is paused.
        Host.Run(2f);
        // After 2 s the book camera has settled at local z of −1.
        Assert.Equal(-1f, bookCamera.transform.localPosition.z, 2);
        books.ReturnFromBook();
        Host.Run(0.1f);
        Assert.True(player.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // A reload of the origin scene brings a new manager and player: the manager kept turns off the new player.
        Host.RegisterScene("Town", () =>
        {
            var copy = Node("BookManager", null, false).AddComponent<BookSceneManager>();
            copy.objectsToDisableWhileInBook.Add(Node("Player"));
            copy.gameObject.SetActive(true);
        });
        SceneManager.LoadScene("Town");
        Host.Step(0.02f);
        books.GoToBook("Atlas");
        Host.Run(0.1f);
        // Single proves the load replaced the old player, leaving one Player, which the kept
        // manager turns off.
        Assert.False(Object.FindObjectsOfType<Transform>(true).Single(t => t.name == "Player").gameObject.activeSelf);
    }

    [Fact]
    public void W21_BookControlsTurnPagesZoomPanAndDriveTheJoystick()
    {
        var book = Node("Book").AddComponent<MegaBookBuilder>();
        GameObject cam = Node("BookCamera");
        cam.transform.position = new Vector3(0f, 0f, -5f);
        GameObject panel = Node("BookPanel", null, false);
        var controls = panel.AddComponent<BookUIController>();
        controls.book = book;
        controls.bookCamera = cam.AddComponent<Camera>();
        controls.joystick = Node("Joystick", panel.transform).AddComponent<UIVirtualJoystick>();
        controls.nextButton = Button("Next", panel.transform);
        controls.prevButton = Button("Prev", panel.transform);
        controls.joystickToggle = Node("JoystickToggle", panel.transform).AddComponent<Toggle>();
        controls.zoomSlider = Node("Zoom", panel.transform).AddComponent<Slider>();
        controls.zoomInButton = Button("ZoomIn", panel.transform);
        controls.zoomOutButton = Button("ZoomOut", panel.transform);
        controls.resetViewButton = Button("Reset", panel.transform);
        panel.SetActive(true);
        Host.Step(0.02f);

        // Two nexts and one prev end on page 1.
        Host.Click(controls.nextButton.gameObject);
        Host.Click(controls.nextButton.gameObject);
        Host.Click(controls.prevButton.gameObject);
        Assert.Equal(1f, book.page);
        // Dragging 100 left turns one page forward. Dragging 500 right goes back and stops at page
        // 0.
        Host.Drag(panel, new Vector2(-100f, 0f));
        Assert.Equal(2f, book.page, 3);
        Host.Drag(panel, new Vector2(500f, 0f));
        Assert.Equal(0f, book.page);
        // Holding the joystick at x = −1 for 1 s advances half a page.
        controls.joystick.joystickOutputEvent.Invoke(new Vector2(-1f, 0f));
        Host.Run(1f);
        controls.joystick.joystickOutputEvent.Invoke(Vector2.zero);
        Assert.Equal(0.5f, book.page, 1);

        // Each zoom-in click adds 0.1, so three clicks give 0.3. The camera then moves 0.2 closer,
        // from −5 to −4.8.
        for (int i = 0; i < 3; i++) Host.Click(controls.zoomInButton.gameObject);
        Host.Run(2f);
        Assert.Equal(0.3f, controls.zoomSlider.value, 3);
        Assert.Equal(-5f + 0.2f, cam.transform.localPosition.z, 2);
        // While zoomed, a drag pans the camera instead of turning the page. A 2000 drag stops at x
        // = −2 and the page stays at 0.5.
        Host.Drag(panel, new Vector2(2000f, 0f));
        Host.Run(2f);
        Assert.Equal(-2f, cam.transform.localPosition.x, 2);
        Assert.Equal(0.5f, book.page, 1);

        controls.zoomSlider.value = 1f;
        Host.Run(2f);
        Assert.Equal(1f, controls.currentZoom);
        // Reset puts the camera back at its start position at once, while the zoom eases back from
        // 1 to 0 over the next 2 s.
        Host.Click(controls.resetViewButton.gameObject);
        Assert.Equal(new Vector3(0f, 0f, -5f), cam.transform.localPosition);
        Host.Run(2f);
        Assert.Equal(0f, controls.currentZoom);

        // The toggle hides and shows the joystick object.
        Host.Click(controls.joystickToggle.gameObject);
        Assert.False(controls.joystick.gameObject.activeSelf);
        Host.Click(controls.joystickToggle.gameObject);
        Assert.True(controls.joystick.gameObject.activeSelf);
    }
}
