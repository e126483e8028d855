using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Manages Unity Analytics tracking for VR/AR Video Player.
/// Handles consent popup shown on app starts.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake and cleared in OnDestroy. Later copies destroy
    /// themselves before touching session state.
    /// </summary>
    public static AnalyticsManager Instance { get; private set; }

    /// <summary>Event fired when consent flow is complete (popup dismissed or declined).</summary>
    public event Action OnConsentFlowComplete;

    /// <summary>
    /// Local wall-clock time taken in Awake. TrackVideoLoaded measures from here, so the time from
    /// launch to the consent answer is included.
    /// </summary>
    private DateTime appOpenTime;
    private bool isFirstSession;
    /// <summary>
    /// Incremented once per run in Awake whether or not the user consents. It is only ever sent
    /// inside app_open.
    /// </summary>
    private int sessionCount;
    /// <summary>
    /// Becomes true only after StartDataCollection returns without throwing. Every Track method
    /// drops its event while this is false, and nothing is queued for later.
    /// </summary>
    private bool analyticsEnabled;
    /// <summary>
    /// Lets CompleteConsentFlow fire its event at most once per instance.
    /// </summary>
    private bool consentFlowComplete;

    [Header("Settings")]
    [Tooltip("Should the manager auto-discover and setup all UI elements on Start?")]
    public bool autoDiscoverUIElements = true;

    /// <summary>
    /// When true, Resources.FindObjectsOfTypeAll is used. It also returns objects that are not in a
    /// loaded scene, which is why discovery filters on scene.IsValid.
    /// </summary>
    [Tooltip("Include inactive UI elements in auto-discovery")]
    public bool includeInactiveElements = true;

    // Tracking lists
    private List<Button> managedButtons = new List<Button>();
    private Dictionary<Button, UnityEngine.Events.UnityAction> buttonListeners = new Dictionary<Button, UnityEngine.Events.UnityAction>();
    /// <summary>
    /// Membership in these lists stops a repeated discovery pass from adding a second listener to
    /// the same element.
    /// </summary>
    private List<TMP_InputField> managedInputFields = new List<TMP_InputField>();
    private List<TMP_Dropdown> managedDropdowns = new List<TMP_Dropdown>();
    private List<Toggle> managedToggles = new List<Toggle>();

    // Previous values for comparison
    private Dictionary<TMP_Dropdown, int> previousDropdownValues = new Dictionary<TMP_Dropdown, int>();

    void Awake()
    {
        // Singleton pattern
        if (Instance != null && Instance != this)
        {
            // A duplicate is destroyed before InitializeSessionTracking, so it never counts an
            // extra session.
            Destroy(gameObject);
            // Destroy is deferred to the end of the frame, so without this return the duplicate
            // would go on and overwrite Instance.
            return;
        }
        Instance = this;

        // Record app open time
        appOpenTime = DateTime.Now;

        // Check session count
        InitializeSessionTracking();
    }

    /// <summary>
    /// Unity does not await this method. The consent check runs only after service initialization
    /// finishes, possibly frames later. Other components must wait for OnConsentFlowComplete or
    /// check IsConsentFlowComplete.
    /// </summary>
    async void Start()
    {
        // Initialize Unity Gaming Services
        await InitializeUnityServices();

        // Check consent: 0 = not set, 1 = opted in, 2 = opted out
        int consentValue = PlayerPrefs.GetInt("analytics_consent", 0);
        
        // Any stored value other than 0 or 1 takes the else branch without enabling analytics, the
        // same as opting out.
        if (consentValue == 0)
        {
            // Show consent popup on every start until user makes a choice
            ShowConsentPopup();
        }
        else
        {
            // User already made a choice
            if (consentValue == 1)
            {
                // Enabling comes before CompleteConsentFlow so event subscribers already see
                // analytics running.
                EnableAnalytics();
            }
            // Consent flow is complete (either opted in or out)
            CompleteConsentFlow();
        }
    }

    private async Task InitializeUnityServices()
    {
        // A failure here is only logged and the consent flow still proceeds. If
        // StartDataCollection then throws, EnableAnalytics catches it and analyticsEnabled stays
        // false.
        try
        {
            // Skipped when another component has already initialized the services.
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                await UnityServices.InitializeAsync();
                Debug.Log("[AnalyticsManager] Unity Services initialized");
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[AnalyticsManager] Failed to initialize Unity Services: {e.Message}");
        }
    }

    private void InitializeSessionTracking()
    {
        // The first launch reads 0 and stores 1. A stored 4 makes this run session 5.
        sessionCount = PlayerPrefs.GetInt("session_count", 0);
        sessionCount++;
        PlayerPrefs.SetInt("session_count", sessionCount);

        // Check if this is the first session
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("first_session_timestamp", "")))
        {
            isFirstSession = true;
            // The "o" format is the round-trip ISO 8601 form, so the stored value can be parsed
            // back exactly.
            PlayerPrefs.SetString("first_session_timestamp", DateTime.Now.ToString("o"));
        }
        else
        {
            isFirstSession = false;
        }

        // The counter and timestamp are flushed to disk now rather than at quit.
        PlayerPrefs.Save();
        Debug.Log($"[AnalyticsManager] Session {sessionCount}, First session: {isFirstSession}");
    }

    /// <summary>
    /// Shows the centralized analytics consent popup.
    /// </summary>
    private void ShowConsentPopup()
    {
        // Consent stays 0 here, so the prompt is tried again on the next launch. The flow is still
        // completed so listeners are not left waiting.
        if (PopupManager.Instance == null)
        {
            Debug.LogError("[AnalyticsManager] PopupManager not found, cannot show consent popup");
            // Default to no analytics if popup can't be shown
            CompleteConsentFlow();
            return;
        }

        PopupManager.Instance.Show(PopupConfig.AnalyticsConsent(
            onAllow: () =>
            {
                // The choice is stored before enabling, so a failure inside EnableAnalytics does
                // not cause the prompt to reappear.
                PlayerPrefs.SetInt("analytics_consent", 1);
                PlayerPrefs.Save();
                EnableAnalytics();
                CompleteConsentFlow();
            },
            onDecline: () =>
            {
                PlayerPrefs.SetInt("analytics_consent", 2);
                PlayerPrefs.Save();
                // Analytics stays disabled, consent flow complete
                CompleteConsentFlow();
            }
        ));
    }

    private void EnableAnalytics()
    {
        try
        {
            // If this throws, analyticsEnabled stays false and no later event is recorded this
            // run.
            AnalyticsService.Instance.StartDataCollection();
            analyticsEnabled = true;
            Debug.Log("[AnalyticsManager] Analytics enabled and data collection started");

            // Track app open now that analytics are enabled
            TrackAppOpen();

            // Auto-setup UI element tracking if enabled
            if (autoDiscoverUIElements)
            {
                // Discovery runs only from here because it also requires analyticsEnabled.
                DiscoverAndSetupAllUIElements();
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[AnalyticsManager] Failed to enable analytics: {e.Message}");
        }
    }

    /// <summary>
    /// Marks the consent flow as complete and fires the OnConsentFlowComplete event.
    /// </summary>
    private void CompleteConsentFlow()
    {
        // Both the Start path and the popup callbacks end here. This guard keeps the event to a
        // single invocation.
        if (consentFlowComplete) return;
        
        consentFlowComplete = true;
        Debug.Log("[AnalyticsManager] Consent flow complete");
        // Handlers subscribed after this point are never called. Late subscribers should read
        // IsConsentFlowComplete.
        OnConsentFlowComplete?.Invoke();
    }

    /// <summary>Returns true if the analytics consent flow has been completed.</summary>
    public bool IsConsentFlowComplete => consentFlowComplete;

    #region UI Auto-Discovery

    /// <summary>
    /// Discovers and sets up analytics tracking for all UI elements in the scene.
    /// Called automatically when analytics are enabled if autoDiscoverUIElements is true.
    /// </summary>
    public void DiscoverAndSetupAllUIElements()
    {
        // A call made before consent attaches nothing. Call RefreshUIElements once analytics is
        // on.
        if (!analyticsEnabled)
        {
            Debug.Log("[AnalyticsManager] Analytics not enabled, skipping UI discovery");
            return;
        }

        // Find all UI elements
        Button[] buttons = includeInactiveElements 
            ? Resources.FindObjectsOfTypeAll<Button>() 
            : FindObjectsByType<Button>(FindObjectsSortMode.None);
        
        TMP_InputField[] inputFields = includeInactiveElements 
            ? Resources.FindObjectsOfTypeAll<TMP_InputField>() 
            : FindObjectsByType<TMP_InputField>(FindObjectsSortMode.None);
        
        TMP_Dropdown[] dropdowns = includeInactiveElements 
            ? Resources.FindObjectsOfTypeAll<TMP_Dropdown>() 
            : FindObjectsByType<TMP_Dropdown>(FindObjectsSortMode.None);

        Toggle[] toggles = includeInactiveElements 
            ? Resources.FindObjectsOfTypeAll<Toggle>() 
            : FindObjectsByType<Toggle>(FindObjectsSortMode.None);

        // Set up tracking for each element
        foreach (var button in buttons)
        {
            // Assets returned by FindObjectsOfTypeAll have no valid scene. The same test guards
            // each loop below.
            if (button.gameObject.scene.IsValid()) // Skip prefab assets
            {
                SetupButtonTracking(button);
            }
        }

        foreach (var inputField in inputFields)
        {
            if (inputField.gameObject.scene.IsValid())
            {
                SetupInputFieldTracking(inputField);
            }
        }

        foreach (var dropdown in dropdowns)
        {
            if (dropdown.gameObject.scene.IsValid())
            {
                SetupDropdownTracking(dropdown);
            }
        }

        foreach (var toggle in toggles)
        {
            if (toggle.gameObject.scene.IsValid())
            {
                SetupToggleTracking(toggle);
            }
        }

        // The counts include elements from earlier passes, not only those added in this one.
        Debug.Log($"[AnalyticsManager] Set up tracking for {managedButtons.Count} buttons, " +
                  $"{managedInputFields.Count} input fields, {managedDropdowns.Count} dropdowns, " +
                  $"{managedToggles.Count} toggles");
    }

    private void SetupButtonTracking(Button button)
    {
        if (button == null || managedButtons.Contains(button)) return;
        
        // interactable is read when the click happens, not when the listener is attached.
        button.onClick.AddListener(buttonListeners[button] = () => 
            TrackUIInteraction(
                button.gameObject.name, 
                "button", 
                "click",
                disabled: !button.interactable
            )
        );
        managedButtons.Add(button);
    }

    private void SetupInputFieldTracking(TMP_InputField inputField)
    {
        if (inputField == null || managedInputFields.Contains(inputField)) return;
        
        // Only whether the submitted value is empty leaves this lambda.
        inputField.onEndEdit.AddListener((value) => 
            TrackUIInteraction(
                inputField.gameObject.name, 
                "text_input", 
                "submit",
                valuePresent: !string.IsNullOrEmpty(value),
                valueType: "text",  // Never capture actual text - PII!
                disabled: !inputField.interactable
            )
        );
        managedInputFields.Add(inputField);
    }

    private void SetupDropdownTracking(TMP_Dropdown dropdown)
    {
        if (dropdown == null || managedDropdowns.Contains(dropdown)) return;
        
        // The baseline is taken at setup so the first change can report a previous option.
        previousDropdownValues[dropdown] = dropdown.value;
        
        dropdown.onValueChanged.AddListener((newIndex) => 
        {
            string previousValue = null;
            string newValue = null;
            
            // Options can change after setup. An out-of-range index yields null, and
            // TrackUIInteraction then omits the field.
            if (previousDropdownValues.TryGetValue(dropdown, out int prevIdx))
            {
                if (prevIdx >= 0 && prevIdx < dropdown.options.Count)
                    previousValue = dropdown.options[prevIdx].text;
            }
            
            if (newIndex >= 0 && newIndex < dropdown.options.Count)
                newValue = dropdown.options[newIndex].text;
            
            // Option labels are sent, not indices. With an empty option list both values are null
            // and both fields are left out.
            TrackUIInteraction(
                dropdown.gameObject.name, 
                "dropdown", 
                "change",
                valuePresent: true,
                valueType: "enum",
                previousValue: previousValue,
                newValue: newValue,
                disabled: !dropdown.interactable
            );
            
            // Stored after tracking so the next change reports this index as its previous value. A
            // change made with SetValueWithoutNotify fires no event and does not update this
            // entry.
            previousDropdownValues[dropdown] = newIndex;
        });
        managedDropdowns.Add(dropdown);
    }

    private void SetupToggleTracking(Toggle toggle)
    {
        if (toggle == null || managedToggles.Contains(toggle)) return;
        // The interaction type comes from the new state: isOn true sends toggle_on.
        toggle.onValueChanged.AddListener((isOn) => 
            TrackUIInteraction(
                toggle.gameObject.name, 
                "toggle", 
                isOn ? "toggle_on" : "toggle_off",
                disabled: !toggle.interactable
            )
        );
        managedToggles.Add(toggle);
    }

    /// <summary>
    /// Manually refresh UI element discovery. Useful after dynamically instantiating UI.
    /// </summary>
    public void RefreshUIElements()
    {
        // Repeat calls only attach listeners to elements not already in the managed lists.
        DiscoverAndSetupAllUIElements();
    }

    /// <summary>
    /// Removes a button from the tracking list.
    /// </summary>
    public void UntrackButton(Button button)
    {
        if (button != null)
        {
            if (buttonListeners.Remove(button, out var listener))
                button.onClick.RemoveListener(listener);
            managedButtons.Remove(button);
        }
    }

    #endregion

    #region Custom Event Tracking

    /// <summary>
    /// Tracks app_open event. Called when analytics are enabled.
    /// </summary>
    private void TrackAppOpen()
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("app_open");
            customEvent.Add("session_number", sessionCount);
            customEvent.Add("is_first_session", isFirstSession);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log("[AnalyticsManager] Tracked: app_open");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track app_open: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when a video file is successfully loaded/opened.
    /// </summary>
    /// <param name="filePath">Full path to the video file</param>
    public void TrackVideoLoaded(string filePath)
    {
        if (!analyticsEnabled) return;

        try
        {
            // Seconds since Awake, not since consent. A video opened 12.5 s after launch sends
            // 12.5.
            float timeSinceAppOpen = (float)(DateTime.Now - appOpenTime).TotalSeconds;
            string fileExtension = VideoHasher.GetFileExtension(filePath);
            
            // Check if this is the first time (user all time) loading a video
            bool isFirstVideoAllTime = string.IsNullOrEmpty(PlayerPrefs.GetString("first_video_timestamp", ""));
            
            // This marker persists across runs. Because this code runs only with analytics
            // enabled, videos opened before opting in never set it.
            if (isFirstVideoAllTime)
            {
                PlayerPrefs.SetString("first_video_timestamp", DateTime.Now.ToString("o"));
                PlayerPrefs.SetFloat("first_video_time_to_load_seconds", timeSinceAppOpen);
                PlayerPrefs.Save();
            }

            var customEvent = new CustomEvent("video_loaded");
            customEvent.Add("file_extension", fileExtension);
            customEvent.Add("is_first_video_ever", isFirstVideoAllTime);
            customEvent.Add("time_since_app_open_seconds", timeSinceAppOpen);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: video_loaded - Extension: {fileExtension}");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track video_loaded: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when a video requires re-encoding.
    /// </summary>
    /// <param name="filePath">Full path to the video file</param>
    public void TrackReencodeRequired(string filePath)
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("reencode_required");
            customEvent.Add("file_extension", VideoHasher.GetFileExtension(filePath));
            customEvent.Add("video_hash", VideoHasher.CreateVideoHash(filePath));

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: reencode_required");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track reencode_required: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when re-encoding begins.
    /// </summary>
    /// <param name="filePath">Full path to the video file</param>
    /// <param name="hldModel">The quality model being used (e.g., "Performance", "Speed", "Quality")</param>
    public void TrackReencodeStarted(string filePath, string hldModel)
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("reencode_started");
            customEvent.Add("video_hash", VideoHasher.CreateVideoHash(filePath));
            customEvent.Add("hld_model", hldModel);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: reencode_started");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track reencode_started: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when re-encoding completes successfully.
    /// </summary>
    /// <param name="filePath">Full path to the video file</param>
    /// <param name="durationSeconds">How long the encode took in seconds</param>
    public void TrackReencodeCompleted(string filePath, float durationSeconds, string hldModel)
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("reencode_completed");
            customEvent.Add("video_hash", VideoHasher.CreateVideoHash(filePath));
            customEvent.Add("duration_seconds", durationSeconds);
            customEvent.Add("hld_model", hldModel);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: reencode_completed");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track reencode_completed: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when re-encoding fails.
    /// </summary>
    /// <param name="filePath">Full path to the video file</param>
    /// <param name="errorMessage">The error that occurred</param>
    public void TrackReencodeFailed(string filePath, string errorMessage, int exitCode)
    {
        if (!analyticsEnabled) return;

        try
        {
            // Truncate long error messages to avoid analytics limits
            string truncatedError = errorMessage;
            // The cap is 500 characters plus "...". An 800-character message becomes 503
            // characters. A null message is sent as "unknown".
            if (truncatedError != null && truncatedError.Length > 500)
            {
                truncatedError = truncatedError.Substring(0, 500) + "...";
            }

            var customEvent = new CustomEvent("reencode_failed");
            customEvent.Add("video_hash", VideoHasher.CreateVideoHash(filePath));
            customEvent.Add("error_message", truncatedError ?? "unknown");
            customEvent.Add("exit_code", exitCode);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: reencode_failed");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track reencode_failed: {e.Message}");
        }
    }

    #endregion

    #region UI Event Tracking

    /// <summary>
    /// Tracks a UI interaction event.
    /// IMPORTANT: Never pass actual TMP text values - only use boolean/type representations.
    /// </summary>
    /// <param name="elementName">GameObject name of the UI element</param>
    /// <param name="elementType">One of: button, text_input, dropdown, toggle</param>
    /// <param name="interactionType">One of: click, submit, change</param>
    /// <param name="valuePresent">For input fields: was there actual content (not placeholder)? Never send actual text!</param>
    /// <param name="valueType">Always "text" for input fields - never capture actual values</param>
    /// <param name="previousValue">For dropdowns: enum name only, like "Int_Two" - never actual values</param>
    /// <param name="newValue">For dropdowns: enum name only, like "Int_Four" - never actual values</param>
    /// <param name="disabled">Whether the element was not interactable at the time</param>
    public void TrackUIInteraction(
        string elementName,
        string elementType,
        string interactionType,
        bool? valuePresent = null,
        string valueType = null,
        string previousValue = null,
        string newValue = null,
        bool? disabled = null)
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("ui_interaction");
            
            // Required fields
            customEvent.Add("element_name", elementName);
            customEvent.Add("element_type", elementType);
            customEvent.Add("interaction_type", interactionType);
            
            // Optional fields - only add if provided
            if (valuePresent.HasValue)
                customEvent.Add("value_present", valuePresent.Value);
            
            // An empty valueType is treated as absent. previousValue and newValue below are
            // checked only for null, so an empty string is still sent.
            if (!string.IsNullOrEmpty(valueType))
                customEvent.Add("value_type", valueType);
            
            if (previousValue != null)
                customEvent.Add("previous_value", previousValue);
            
            if (newValue != null)
                customEvent.Add("new_value", newValue);
            
            if (disabled.HasValue)
                customEvent.Add("disabled", disabled.Value);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: ui_interaction - {elementName} ({interactionType})");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track ui_interaction: {e.Message}");
        }
    }

    /// <summary>
    /// Tracks when the HLD model is changed (Performance, Speed, or Quality).
    /// </summary>
    /// <param name="fromModel">Previous model name</param>
    /// <param name="toModel">New model name</param>
    public void TrackHLDModelChanged(string fromModel, string toModel)
    {
        if (!analyticsEnabled) return;

        try
        {
            var customEvent = new CustomEvent("hld_model_changed");
            customEvent.Add("from_model", fromModel);
            customEvent.Add("to_model", toModel);

            AnalyticsService.Instance.RecordEvent(customEvent);
            Debug.Log($"[AnalyticsManager] Tracked: hld_model_changed - {fromModel} -> {toModel}");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[AnalyticsManager] Failed to track hld_model_changed: {e.Message}");
        }
    }

    #endregion

    void OnDestroy()
    {
        // The check stops a destroyed duplicate from clearing the live instance's registration.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

/// <summary>
/// Utility class for hashing video files for analytics (no PII).
/// </summary>
public static class VideoHasher
{
    /// <summary>
    /// Creates a hash of the video file for analytics (no PII).
    /// Uses file name + file size to create a short identifier.
    /// </summary>
    public static string CreateVideoHash(string filePath)
    {
        // Missing, empty and unreadable paths all map to the same "unknown" bucket.
        if (string.IsNullOrEmpty(filePath))
            return "unknown";
        
        try
        {
            var fileInfo = new System.IO.FileInfo(filePath);
            // The file must still exist when this is called, or the hash is "unknown".
            if (!fileInfo.Exists)
                return "unknown";
            
            // Create hash from filename + file size (no path = no PII)
            string hashInput = $"{fileInfo.Name}_{fileInfo.Length}";
            // "clip.mp4" of 1048576 bytes hashes "clip.mp4_1048576". The same name and size in
            // another folder gives the same hash, and renaming the file changes it.
            return ComputeShortHash(hashInput);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[VideoHasher] Failed to create video hash: {e.Message}");
            return "unknown";
        }
    }
    
    /// <summary>
    /// Computes a short hash string from input.
    /// </summary>
    private static string ComputeShortHash(string input)
    {
        // A new SHA256 instance is created per call and disposed by the using block.
        using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hashBytes = sha256.ComputeHash(inputBytes);
            
            // Take first 8 bytes (16 hex chars) for a short but reasonably unique hash
            var sb = new System.Text.StringBuilder();
            // Takes 8 of the 32 digest bytes, giving 16 lowercase hex characters.
            for (int i = 0; i < 8; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
    
    /// <summary>
    /// Gets the file extension from a path (without the dot).
    /// </summary>
    public static string GetFileExtension(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            return "unknown";
        
        // Any exception from path parsing maps to "unknown" and never reaches the tracking call.
        try
        {
            // "C:/v/Movie.MKV" yields ".MKV", which is returned as "mkv".
            string ext = System.IO.Path.GetExtension(filePath);
            if (string.IsNullOrEmpty(ext))
                return "unknown";
            
            // Remove the leading dot
            return ext.TrimStart('.').ToLowerInvariant();
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[VideoHasher] Failed to get file extension: {e.Message}");
            return "unknown";
        }
    }
}
