using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows the centralized popup. No scene holds its parts, so it makes them itself in Awake: a title,
/// a message and two labelled buttons, hidden until Show.
/// </summary>
public class PopupManager : MonoBehaviour
{
    public static PopupManager Instance { get; private set; }

    private GameObject[] popupObjects;
    private TextMeshProUGUI titleText;
    private TextMeshProUGUI messageText;
    private TextMeshProUGUI confirmLabel;
    private TextMeshProUGUI cancelLabel;
    /// <summary>
    /// The popup on screen, or null. A press clears it before calling back, so each callback runs
    /// at most once.
    /// </summary>
    private PopupConfig current;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        titleText = new GameObject("PopupTitle").AddComponent<TextMeshProUGUI>();
        messageText = new GameObject("PopupMessage").AddComponent<TextMeshProUGUI>();
        Button confirmButton = new GameObject("PopupConfirmButton").AddComponent<Button>();
        Button cancelButton = new GameObject("PopupCancelButton").AddComponent<Button>();
        confirmLabel = confirmButton.gameObject.AddComponent<TextMeshProUGUI>();
        cancelLabel = cancelButton.gameObject.AddComponent<TextMeshProUGUI>();
        confirmButton.onClick.AddListener(() => Press(confirmed: true));
        cancelButton.onClick.AddListener(() => Press(confirmed: false));

        popupObjects = new[] { titleText.gameObject, messageText.gameObject, confirmButton.gameObject, cancelButton.gameObject };
        SetVisible(false);
    }

    /// <summary>
    /// Shows the popup described by config, in place of any popup already shown.
    /// </summary>
    public void Show(PopupConfig config)
    {
        current = config;
        titleText.text = config.title;
        messageText.text = config.message;
        confirmLabel.text = config.confirmLabel;
        cancelLabel.text = config.cancelLabel;
        SetVisible(true);
        Debug.Log($"[PopupManager] Showing: {config.title} - {config.message} " +
                  $"[{config.confirmLabel}: PopupConfirmButton] [{config.cancelLabel}: PopupCancelButton]");
    }

    private void Press(bool confirmed)
    {
        PopupConfig config = current;
        if (config == null) return;

        current = null;
        SetVisible(false);
        Debug.Log($"[PopupManager] {(confirmed ? config.confirmLabel : config.cancelLabel)} pressed");
        (confirmed ? config.onConfirm : config.onCancel)?.Invoke();
    }

    private void SetVisible(bool visible)
    {
        foreach (var popupObject in popupObjects)
        {
            popupObject.SetActive(visible);
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            // The popup's parts belong to this instance and go with it.
            foreach (var popupObject in popupObjects)
            {
                Destroy(popupObject);
            }
        }
    }
}
