// Stand-in for Unity's built-in components that src/ uses: Camera, audio, Animator, Canvas, CanvasGroup,
// Sprite, colliders and Physics queries (against the colliders' axis-aligned bounds), Gizmos (draws
// nothing) and RectTransformUtility. They keep the state src/ reads back; none of them renders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera, on an active object, tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Find<Camera>(false).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioClip : Object
    {
        internal float[] data;

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples, Math.Min(data.Length, this.data.Length - offsetSamples));
            return true;
        }
    }

    /// <summary>
    /// Plays nothing aloud; it keeps its clip, whether it is playing, and the one-shots it was given.
    /// A clip stops at its end unless it loops.
    /// </summary>
    public sealed class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        private float playedTime;
        private bool playing;

        public bool isPlaying => playing;

        public void Play()
        {
            playing = clip != null;
            playedTime = 0f;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);

        private void Update()
        {
            if (!playing) return;
            playedTime += Time.deltaTime;
            if (playedTime < clip.length) return;
            if (loop) playedTime -= clip.length;
            else playing = false;
        }
    }

    /// <summary>
    /// Keeps its parameters; a trigger reads back through GetBool once set.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public bool overrideSorting;
        public int sortingOrder;
        public float scaleFactor = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>
    /// Art is not carried; a sprite is a named placeholder.
    /// </summary>
    public sealed class Sprite : Object
    {
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>
        /// World-space axis-aligned bounds; the object's rotation is not applied.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                var abs = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
                return new Bounds(transform.TransformPoint(LocalCenter), Vector3.Scale(abs, LocalSize));
            }
        }

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
    }

    /// <summary>
    /// Queries test active colliders' bounds by layer; triggers are skipped unless Collide is asked
    /// for, and a ray that starts inside a collider does not hit it.
    /// </summary>
    public static class Physics
    {
        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query) =>
            Engine.Find<Collider>(false).Where(c =>
                ((1 << c.gameObject.layer) & layerMask) != 0 && (!c.isTrigger || query == QueryTriggerInteraction.Collide));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = direction.normalized;
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (HitDistance(origin, dir, c.bounds, out float distance) && distance <= maxDistance) return true;
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c =>
            {
                Vector3 min = c.bounds.min, max = c.bounds.max;
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        private static bool HitDistance(Vector3 origin, Vector3 dir, Bounds box, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] min = { box.min.x, box.min.y, box.min.z }, max = { box.max.x, box.max.y, box.max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0f && near <= far;
        }
    }

    /// <summary>
    /// Editor drawing; nothing is drawn here.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// With an overlay canvas, screen points are world points, so this is the rectangle's local
        /// point under the screen point.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
