using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, on the scene the example builds, then the rules they rest on.
/// </summary>
public class JobTests : IDisposable
{
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        AnalyticsService.Instance.RecordedEvents.Clear();
    }

    public void Dispose() => Program.Quit();

    private static List<Dictionary<string, object>> Recorded(string name) =>
        AnalyticsService.Instance.RecordedEvents.Where(e => e.Name == name).Select(e => e.Parameters).ToList();

    private static T Named<T>(string name) where T : Component =>
        Resources.FindObjectsOfTypeAll<T>().Single(element => element.gameObject.name == name);

    /// <summary>A start of a user who allowed analytics on an earlier start.</summary>
    private static void StartWithConsent()
    {
        PlayerPrefs.SetInt("analytics_consent", 1);
        Program.LoadScene();
        Program.StartScene();
    }

    [Fact]
    public void EachStartCountsOneSessionAndADuplicateManagerCountsNone()
    {
        Program.LoadScene();
        string firstSession = PlayerPrefs.GetString("first_session_timestamp", "");
        Program.Quit();
        Program.LoadScene();
        Program.Quit();
        Program.LoadScene();
        var duplicate = new GameObject("Duplicate").AddComponent<AnalyticsManager>();

        Assert.Equal(3, PlayerPrefs.GetInt("session_count", 0));
        Assert.NotEmpty(firstSession);
        Assert.Equal(firstSession, PlayerPrefs.GetString("first_session_timestamp", ""));
        Assert.NotSame(duplicate, AnalyticsManager.Instance);
        Assert.DoesNotContain(duplicate, Resources.FindObjectsOfTypeAll<AnalyticsManager>());
    }

    [Theory]
    [InlineData("PopupConfirmButton", 1, 1)]
    [InlineData("PopupCancelButton", 2, 0)]
    public void ConsentPopupStoresTheAnswerAndCompletesTheFlowOnce(string pressed, int storedConsent, int appOpens)
    {
        Program.LoadScene();
        Program.StartScene();
        int completions = 0;
        AnalyticsManager.Instance.OnConsentFlowComplete += () => completions++;
        Assert.False(AnalyticsManager.Instance.IsConsentFlowComplete);

        Program.Handle($"click {pressed}");
        Program.Handle($"click {pressed}");

        Assert.Equal(storedConsent, PlayerPrefs.GetInt("analytics_consent", 0));
        Assert.Equal(1, completions);
        Assert.True(AnalyticsManager.Instance.IsConsentFlowComplete);
        Assert.Equal(appOpens, Recorded("app_open").Count);
    }

    [Fact]
    public void AStoredDeclineShowsNoPopupAndNoTrackCallRecords()
    {
        PlayerPrefs.SetInt("analytics_consent", 2);
        Program.LoadScene();
        Program.StartScene();
        foreach (string line in new[] { "click PlayButton", "type FileNameInput x", "select HLDModelDropdown 1",
                     "toggle LoopToggle", "video a.mp4", "reencode-required a.mp4", "reencode-started a.mp4 Speed",
                     "reencode-completed a.mp4 2 Speed", "reencode-failed a.mp4 1 failed", "model Speed Quality" })
        {
            Program.Handle(line);
        }
        AnalyticsManager.Instance.TrackUIInteraction("PlayButton", "button", "click");

        Assert.True(AnalyticsManager.Instance.IsConsentFlowComplete);
        Assert.False(Named<Button>("PopupConfirmButton").gameObject.activeSelf);
        Assert.Empty(AnalyticsService.Instance.RecordedEvents);
    }

    [Fact]
    public void WithoutPopupManagerTheFlowCompletesAndAsksAgainNextStart()
    {
        var manager = new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
        manager.gameObject.SendMessage("Start");

        Assert.True(manager.IsConsentFlowComplete);
        Assert.Equal(0, PlayerPrefs.GetInt("analytics_consent", 0));
        Assert.Empty(AnalyticsService.Instance.RecordedEvents);
    }

    [Fact]
    public void AppOpenSendsTheSessionNumberAndFirstSessionFlag()
    {
        StartWithConsent();
        Program.Quit();
        StartWithConsent();

        var opens = Recorded("app_open");
        Assert.Equal(new object[] { 1, true }, new[] { opens[0]["session_number"], opens[0]["is_first_session"] });
        Assert.Equal(new object[] { 2, false }, new[] { opens[1]["session_number"], opens[1]["is_first_session"] });
    }

    [Fact]
    public void SceneElementsRecordInteractionsButNeverTypedText()
    {
        StartWithConsent();
        Program.Handle("click PlayButton");
        Program.Handle("type FileNameInput my secret title");
        Program.Handle("select HLDModelDropdown 2");
        Program.Handle("toggle LoopToggle");
        Program.Handle("toggle LoopToggle");
        Program.Handle("refresh");
        Named<Button>("PlayButton").interactable = false;
        Program.Handle("click PlayButton");
        Named<TMP_Dropdown>("HLDModelDropdown").options.RemoveAt(2);
        Program.Handle("select HLDModelDropdown 0");

        var ui = Recorded("ui_interaction");
        Assert.Equal(7, ui.Count);
        Assert.Equal(new object[] { "PlayButton", "button", "click", false }, ui[0].Values);
        Assert.Equal(true, ui[1]["value_present"]);
        Assert.DoesNotContain(ui[1].Values, value => value is string text && text.Contains("secret"));
        Assert.Equal(("Performance", "Quality"), (ui[2]["previous_value"], ui[2]["new_value"]));
        Assert.Equal(new object[] { "toggle_on", "toggle_off" }, new[] { ui[3]["interaction_type"], ui[4]["interaction_type"] });
        Assert.Equal(true, ui[5]["disabled"]);
        Assert.False(ui[6].ContainsKey("previous_value"));
        Assert.Equal("Performance", ui[6]["new_value"]);
    }

    [Theory]
    [InlineData(true, true, 2)]
    [InlineData(true, false, 1)]
    [InlineData(false, true, 0)]
    public void DiscoverySettingsDecideWhichElementsAreTracked(bool autoDiscover, bool includeInactive, int recorded)
    {
        PlayerPrefs.SetInt("analytics_consent", 1);
        Program.LoadScene();
        AnalyticsManager.Instance.autoDiscoverUIElements = autoDiscover;
        AnalyticsManager.Instance.includeInactiveElements = includeInactive;
        Button hidden = Named<Button>("PlayButton");
        hidden.gameObject.SetActive(false);
        Program.StartScene();

        hidden.onClick.Invoke();
        Program.Handle("toggle LoopToggle");

        Assert.Equal(recorded, Recorded("ui_interaction").Count);
    }

    [Fact]
    public void AnUntrackedButtonRecordsNothingUntilARefreshTracksItOnce()
    {
        StartWithConsent();
        Program.Handle("untrack PlayButton");
        Program.Handle("click PlayButton");
        Assert.Empty(Recorded("ui_interaction"));

        Program.Handle("refresh");
        Program.Handle("click PlayButton");
        Assert.Single(Recorded("ui_interaction"));
    }

    [Fact]
    public void VideoLoadedSendsTheExtensionAndTheFirstVideoEverOnce()
    {
        StartWithConsent();
        Program.Handle("video /movies/Clip.MP4");
        Program.Handle("video other.mkv");

        var loads = Recorded("video_loaded");
        Assert.Equal(new object[] { "mp4", true }, new[] { loads[0]["file_extension"], loads[0]["is_first_video_ever"] });
        Assert.Equal(new object[] { "mkv", false }, new[] { loads[1]["file_extension"], loads[1]["is_first_video_ever"] });
        Assert.True((float)loads[0]["time_since_app_open_seconds"] >= 0);
        Assert.NotEmpty(PlayerPrefs.GetString("first_video_timestamp", ""));
    }

    [Fact]
    public void ReencodeEventsSendHashModelDurationAndACappedError()
    {
        string path = Path.Combine(Path.GetTempPath(), "clip.mp4");
        File.WriteAllBytes(path, new byte[1000]);
        StartWithConsent();
        var manager = AnalyticsManager.Instance;
        manager.TrackReencodeRequired(path);
        manager.TrackReencodeStarted(path, "Quality");
        manager.TrackReencodeCompleted(path, 12.5f, "Quality");
        manager.TrackReencodeFailed(path, new string('x', 800), 3);
        manager.TrackReencodeFailed(path, null, -1);

        string hash = VideoHasher.CreateVideoHash(path);
        Assert.Equal(new object[] { "mp4", hash }, Recorded("reencode_required")[0].Values);
        Assert.Equal(new object[] { hash, "Quality" }, Recorded("reencode_started")[0].Values);
        Assert.Equal(new object[] { hash, 12.5f, "Quality" }, Recorded("reencode_completed")[0].Values);
        var failures = Recorded("reencode_failed");
        Assert.Equal(new string('x', 500) + "...", failures[0]["error_message"]);
        Assert.Equal(3, failures[0]["exit_code"]);
        Assert.Equal("unknown", failures[1]["error_message"]);
    }

    [Fact]
    public void ModelChangeSendsFromAndTo()
    {
        StartWithConsent();
        Program.Handle("model Performance Quality");

        Assert.Equal(new object[] { "Performance", "Quality" }, Recorded("hld_model_changed")[0].Values);
    }

    [Fact]
    public void ManualUIEventSendsOptionalFieldsOnlyWhenGiven()
    {
        StartWithConsent();
        var manager = AnalyticsManager.Instance;
        manager.TrackUIInteraction("Seek", "slider", "change");
        manager.TrackUIInteraction("Seek", "slider", "change", valuePresent: false, valueType: "",
            previousValue: "", newValue: "End", disabled: true);

        var ui = Recorded("ui_interaction");
        Assert.Equal(new[] { "element_name", "element_type", "interaction_type" }, ui[0].Keys);
        Assert.Equal(new[] { "element_name", "element_type", "interaction_type", "value_present", "previous_value",
            "new_value", "disabled" }, ui[1].Keys);
    }

    [Fact]
    public void VideoHasherHashesNameAndSizeAndNamesTheExtension()
    {
        string first = Path.Combine(Directory.CreateTempSubdirectory().FullName, "clip.mp4");
        string second = Path.Combine(Directory.CreateTempSubdirectory().FullName, "clip.mp4");
        File.WriteAllBytes(first, new byte[10]);
        File.WriteAllBytes(second, new byte[10]);
        string hash = VideoHasher.CreateVideoHash(first);

        Assert.Matches("^[0-9a-f]{16}$", hash);
        Assert.Equal(hash, VideoHasher.CreateVideoHash(second));
        File.WriteAllBytes(second, new byte[11]);
        Assert.NotEqual(hash, VideoHasher.CreateVideoHash(second));
        Assert.Equal("unknown", VideoHasher.CreateVideoHash(first + ".missing"));
        Assert.Equal("unknown", VideoHasher.CreateVideoHash(null));
        Assert.Equal("mkv", VideoHasher.GetFileExtension("C:/v/Movie.MKV"));
        Assert.Equal("unknown", VideoHasher.GetFileExtension("README"));
    }
}
