using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Does Unity's part for the player's scripts: loads the scene (Awake runs), sends Start, passes each
/// line of standard input on as the user's input or the player's calls, and destroys the objects on quit.
/// </summary>
public static class Program
{
    private static readonly List<GameObject> sceneObjects = new List<GameObject>();

    public static void Main()
    {
        LoadScene();
        StartScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Handle(line);
        }
        Quit();
    }

    public static void LoadScene()
    {
        Add<PopupManager>("PopupManager");
        Add<AnalyticsManager>("AnalyticsManager");
        Add<Button>("PlayButton");
        Add<TMP_InputField>("FileNameInput");
        TMP_Dropdown dropdown = Add<TMP_Dropdown>("HLDModelDropdown");
        foreach (string model in new[] { "Performance", "Speed", "Quality" })
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(model));
        }
        Add<Toggle>("LoopToggle");
    }

    public static void StartScene()
    {
        foreach (var sceneObject in sceneObjects)
        {
            sceneObject.SendMessage("Start");
        }
    }

    public static void Handle(string line)
    {
        string[] words = line.Split(' ', 4);
        string rest = string.Join(' ', words.Skip(2));
        try
        {
            switch (words[0])
            {
                case "click": Find<Button>(words[1]).onClick.Invoke(); break;
                case "type": Find<TMP_InputField>(words[1]).onEndEdit.Invoke(rest); break;
                case "select": Find<TMP_Dropdown>(words[1]).value = int.Parse(words[2]); break;
                case "toggle": Find<Toggle>(words[1]).isOn = !Find<Toggle>(words[1]).isOn; break;
                case "video": AnalyticsManager.Instance.TrackVideoLoaded(words[1]); break;
                case "reencode-required": AnalyticsManager.Instance.TrackReencodeRequired(words[1]); break;
                case "reencode-started": AnalyticsManager.Instance.TrackReencodeStarted(words[1], words[2]); break;
                case "reencode-completed":
                    AnalyticsManager.Instance.TrackReencodeCompleted(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), words[3]);
                    break;
                case "reencode-failed": AnalyticsManager.Instance.TrackReencodeFailed(words[1], words[3], int.Parse(words[2])); break;
                case "model": AnalyticsManager.Instance.TrackHLDModelChanged(words[1], words[2]); break;
                case "refresh": AnalyticsManager.Instance.RefreshUIElements(); break;
                case "untrack": AnalyticsManager.Instance.UntrackButton(Find<Button>(words[1])); break;
                default: Console.WriteLine($"[Host] Unknown action: {line}"); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine($"[Host] Cannot do '{line}': {e.Message}");
        }
    }

    /// <summary>
    /// Destroys every object, as Unity does on quit, and saves the PlayerPrefs.
    /// </summary>
    public static void Quit()
    {
        foreach (var component in Resources.FindObjectsOfTypeAll<Component>())
        {
            UnityEngine.Object.Destroy(component.gameObject);
        }
        sceneObjects.Clear();
        PlayerPrefs.Save();
    }

    private static T Add<T>(string name) where T : Component, new()
    {
        var sceneObject = new GameObject(name);
        sceneObjects.Add(sceneObject);
        return sceneObject.AddComponent<T>();
    }

    /// <summary>
    /// The active element of that type and name: a hidden one can't be pressed.
    /// </summary>
    private static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None)
                   .FirstOrDefault(element => element.gameObject.name == name)
               ?? throw new ArgumentException($"no active {typeof(T).Name} named {name}");
    }
}
