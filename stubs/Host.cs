// The host's part, used by example/ and tests/ and never by src/: it stands in for the Unity player that
// runs the frames and for the EventSystem and input that deliver a player's clicks, drags and typing.
// UnityEditor.Events.UnityEventTools stands in for wiring a UnityEvent in the Inspector.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityHost
{
    public static class Host
    {
        /// <summary>
        /// One frame: scene loads, trigger contacts, Start, Update, coroutines, tweens, then the
        /// destroys that are due.
        /// </summary>
        public static void Step(float deltaTime) => Engine.Step(deltaTime);

        /// <summary>
        /// Steps frames of deltaTime until the given seconds have passed.
        /// </summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Engine.Step(deltaTime);
        }

        /// <summary>
        /// Tears everything down (each object, DontDestroyOnLoad ones too, with OnDisable and
        /// OnDestroy), forgets the scene builders, tweens, time and in-memory PlayerPrefs, and opens an
        /// empty active scene.
        /// </summary>
        public static void Reset(string sceneName = "SampleScene") => Engine.Reset(sceneName);

        /// <summary>
        /// The file PlayerPrefs.Save writes and a new run reads.
        /// </summary>
        public static string PrefsPath { get => Engine.prefsPath; set => Engine.prefsPath = value; }

        public static bool QuitRequested => Engine.quitRequested;

        /// <summary>
        /// Each Debug line as "Log: …", "Warning: …" or "Error: …".
        /// </summary>
        public static IReadOnlyList<string> Logs => Engine.logs;

        /// <summary>
        /// What a scene holds: build runs when the scene is loaded, and the objects it makes join it.
        /// </summary>
        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders[name] = build;

        public static IReadOnlyList<AudioClip> OneShots(AudioSource source) => source.oneShots;

        /// <summary>
        /// A click at the target: the mouse counts as pressed for the next frame, and the nearest
        /// pointer-click handler at or above the target gets the click if the pointer can reach it.
        /// A null target is a click on empty space.
        /// </summary>
        public static bool Click(GameObject target)
        {
            Engine.mousePressed = true;
            if (!Reachable(target)) return false;
            GameObject handler = HandlerOf<IPointerClickHandler>(target);
            if (handler == null) return false;
            var data = new PointerEventData { position = target.transform.position };
            Send<IPointerClickHandler>(handler, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>
        /// Presses the left mouse button and holds it down across frames until ReleaseMouse.
        /// </summary>
        public static void HoldMouse() => Engine.mousePressed = Engine.mouseHeld = true;

        public static void ReleaseMouse() => Engine.mouseHeld = false;

        /// <summary>
        /// Drags item onto target: begin drag, one drag of the distance between them, a drop on the
        /// target or its nearest parent that takes drops, then end drag with the pointer over the target.
        /// </summary>
        public static bool Drag(GameObject item, GameObject target) =>
            Drag(item, target, target == null ? Vector2.zero : (Vector2)(target.transform.position - item.transform.position));

        /// <summary>
        /// Drags item by a screen distance and lets go over nothing.
        /// </summary>
        public static bool Drag(GameObject item, Vector2 delta) => Drag(item, null, delta);

        private static bool Drag(GameObject item, GameObject target, Vector2 delta)
        {
            if (!Reachable(item)) return false;
            GameObject handler = HandlerOf<IDragHandler>(item) ?? HandlerOf<IBeginDragHandler>(item);
            if (handler == null) return false;
            Vector2 start = item.transform.position;
            var data = new PointerEventData { position = start, pointerDrag = handler };
            Send<IBeginDragHandler>(handler, h => h.OnBeginDrag(data));
            data.delta = delta;
            data.position = start + delta;
            Send<IDragHandler>(handler, h => h.OnDrag(data));
            GameObject over = Reachable(target) ? target : null;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = over };
            GameObject dropHandler = over == null ? null : HandlerOf<IDropHandler>(over);
            if (dropHandler != null) Send<IDropHandler>(dropHandler, h => h.OnDrop(data));
            Send<IEndDragHandler>(handler, h => h.OnEndDrag(data));
            return true;
        }

        /// <summary>
        /// Types into an input field that is active and interactable.
        /// </summary>
        public static bool Type(GameObject field, string text)
        {
            TMP_InputField input = field == null ? null : field.GetComponent<TMP_InputField>();
            if (input == null || !Reachable(field) || !input.IsInteractable()) return false;
            input.text = text;
            return true;
        }

        /// <summary>
        /// A raycast reaches an object active in the hierarchy whose CanvasGroups all block raycasts.
        /// </summary>
        private static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
            }
            return true;
        }

        private static GameObject HandlerOf<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            }
            return null;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is T handler && c is Behaviour b && b.isActiveAndEnabled) call(handler);
            }
        }
    }
}

namespace UnityEditor.Events
{
    /// <summary>
    /// Inspector wiring: a persistent listener is copied by Instantiate and re-pointed at the copy.
    /// </summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.persistent.Add((call, null));

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) =>
            unityEvent.persistent.Add((call, new object[] { argument }));
    }
}
