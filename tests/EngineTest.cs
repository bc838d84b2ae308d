using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a torn-down engine with its own PlayerPrefs file, and tears it down again.
/// Scenes are built as the editor would: objects inactive, fields wired, then activated.
/// </summary>
public abstract class EngineTest : IDisposable
{
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");

    protected EngineTest()
    {
        Host.PrefsPath = prefsFile;
        Host.Reset();
    }

    public virtual void Dispose()
    {
        Host.Reset();
        File.Delete(prefsFile);
    }

    protected static GameObject Node(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Sets a field the Inspector would, private [SerializeField] ones included.
    /// </summary>
    protected static void Wire(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// An inactive holder for prefab templates: they get no lifecycle, their copies come out active.
    /// </summary>
    protected static Transform Prefabs() => Node("Prefabs", null, false).transform;

    protected static TextMeshProUGUI Text(string name, Transform parent) => Node(name, parent).AddComponent<TextMeshProUGUI>();

    protected static Button Button(string name, Transform parent, string label = null)
    {
        var button = Node(name, parent).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        if (label != null) Text(name + "Label", button.transform).text = label;
        return button;
    }

    /// <summary>
    /// A button whose click is wired in the Inspector, so copies of a prefab call their own copy.
    /// </summary>
    protected static Button Wired(string name, Transform parent, UnityAction call)
    {
        Button button = Button(name, parent, name);
        UnityEventTools.AddPersistentListener(button.onClick, call);
        return button;
    }

    protected static MoneyManager Money()
    {
        GameObject go = Node("Money", null, false);
        var money = go.AddComponent<MoneyManager>();
        Wire(money, "saldoText", Text("Saldo", go.transform));
        go.SetActive(true);
        return money;
    }

    /// <summary>
    /// The notification overlay; the returned text shows the latest notice.
    /// </summary>
    protected static TMP_Text Notices()
    {
        GameObject go = Node("Notices", null, false);
        var notices = go.AddComponent<NotificationManager>();
        Wire(notices, "canvasGroup", go.AddComponent<CanvasGroup>());
        TMP_Text text = Text("Notice", go.transform);
        Wire(notices, "notificationText", text);
        go.SetActive(true);
        return text;
    }

    protected static string Label(Transform parent, string child) => parent.Find(child).GetComponent<TMP_Text>().text;
}
