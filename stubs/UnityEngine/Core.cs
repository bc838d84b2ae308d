// Stand-in for Unity's core services: Time, Debug, Input, Application, Cursor, PlayerPrefs (kept in memory,
// written to a JSON file on Save and read back by a later run), JsonUtility (public and [SerializeField]
// fields of [Serializable] classes), the coroutine yield types and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)Engine.time;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("Log", message);
        public static void LogWarning(object message) => Engine.Log("Warning", message);
        public static void LogError(object message) => Engine.Log("Error", message);
    }

    /// <summary>
    /// The left button: a host click presses and releases it between frames, so the next frame sees the
    /// press and none sees it held; the host's HoldMouse keeps it held until ReleaseMouse.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Only the left button (0) is tracked; buttons 1 and 2, which Unity reports, always read
        /// false here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mousePressed;
        public static bool GetMouseButton(int button) => button == 0 && Engine.mouseHeld;
    }

    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>
        /// Ends the host's loop.
        /// </summary>
        public static void Quit() => Engine.quitRequested = true;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values => values ??= Load();

        internal static void Forget() => values = null;

        private static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            if (!File.Exists(Engine.prefsPath)) return loaded;
            foreach (var entry in JsonNode.Parse(File.ReadAllText(Engine.prefsPath)).AsObject())
            {
                JsonObject value = entry.Value.AsObject();
                loaded[entry.Key] = value.ContainsKey("int") ? value["int"].GetValue<int>() : (object)value["string"].GetValue<string>();
            }
            return loaded;
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        /// <summary>
        /// Only this call writes the file; Unity also writes its preferences on quit, but here
        /// values that are set and never saved are lost when the run ends or the engine is reset.
        /// </summary>
        public static void Save()
        {
            var root = new JsonObject();
            foreach (var pair in Values)
            {
                root[pair.Key] = pair.Value is int i ? new JsonObject { ["int"] = i } : new JsonObject { ["string"] = (string)pair.Value };
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(Engine.prefsPath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Engine.prefsPath, root.ToJsonString());
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => Write(obj).ToJsonString();

        /// <summary>
        /// The object is built with its constructor, so keys missing from the JSON keep their field
        /// initialisers.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            object target = Engine.New(typeof(T));
            Read(JsonNode.Parse(json).AsObject(), target);
            return (T)target;
        }

        private static JsonObject Write(object obj)
        {
            var node = new JsonObject();
            foreach (var f in Engine.SerializedFields(obj.GetType())) node[f.Name] = WriteValue(f.GetValue(obj), f.FieldType);
            return node;
        }

        private static JsonNode WriteValue(object value, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            if (type.IsPrimitive) return JsonSerializer.SerializeToNode(value, type);
            if (value is IList list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                return new JsonArray(list.Cast<object>().Select(item => WriteValue(item, element)).ToArray());
            }
            return value == null ? new JsonObject() : Write(value);
        }

        private static void Read(JsonObject node, object target)
        {
            foreach (var f in Engine.SerializedFields(target.GetType()))
            {
                if (node.TryGetPropertyValue(f.Name, out JsonNode value) && value != null)
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
                }
            }
        }

        private static object ReadValue(JsonNode node, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (type == typeof(string) || type.IsPrimitive) return node.Deserialize(type);
            if (type.IsArray || typeof(IList).IsAssignableFrom(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = node.AsArray().Select(n => ReadValue(n, element, null)).ToArray();
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Length);
                    for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Engine.New(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            object obj = existing ?? Engine.New(type);
            Read(node.AsObject(), obj);
            return obj;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal long waitFrame;
        internal double waitUntil;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// Counts scaled time, so a time scale of 0 holds the coroutine.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, unlike Unity's HeaderAttribute, which keeps it in its header field;
        /// TooltipAttribute and TextAreaAttribute below drop their arguments the same way.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped, unlike Unity's RangeAttribute, which keeps them in its min and
        /// max fields; nothing here clamps the field.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    /// <summary>
    /// AddComponent adds the listed components first when the object lacks them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) => types = new[] { requiredComponent };
        /// <summary>
        /// Unity also has a three-type constructor; this stub only takes one or two types.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2) => types = new[] { requiredComponent, requiredComponent2 };
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
