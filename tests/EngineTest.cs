using System;
using System.IO;
using TMPro;
using UnityEngine;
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

    public void Dispose()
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

    protected static TextMeshProUGUI Text(string name, Transform parent) => Node(name, parent).AddComponent<TextMeshProUGUI>();

    protected static Button Button(string name, Transform parent, string label = null)
    {
        var button = Node(name, parent).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        if (label != null) Text(name + "Label", button.transform).text = label;
        return button;
    }
}
