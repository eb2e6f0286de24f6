/*
 * Keeps a TextMeshPro label showing the localized text for a key, redrawing it when the key
 * changes and when the language changes. OnEnable subscribes RefreshText to
 * LocalizationManager.OnLanguageChange and OnDisable removes it, with actionAdded preventing
 * double subscription. As a result, only enabled labels follow language switches.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    [HideInInspector]
    public TextMeshProUGUI TextComponent;
    public LocalizationPackage DefaultPackage;

    [Space]
    [SerializeField] private string stringKey;
    public string StringKey
    {
        get { return stringKey; }
        set
        {
            // Only a real change triggers a redraw. SetStringKeyEditor sets the field without
            // calling the manager at all.
            bool changed = stringKey != value;
            stringKey = value;
            if (changed)
                RefreshText();
        }
    }
    [SerializeField] private bool uppercase;
    readonly string empty = "empty";
    [Space]
    [SerializeField] private bool ignoreSpecialChars;
    [HideInInspector] public bool[] GroupsFoldDown = new bool[128];
    bool cache;
    bool actionAdded;
    bool quitting;
    void Awake()
    {
        // This relies on MasterManager.LocalizationManager having already been assigned by
        // LocalizationManager.Awake.
        if (!cache)
        {
            TextComponent = GetComponent<TextMeshProUGUI>();
            RefreshText();
            cache = true;
        }
    }

    void RefreshText()
    {
        if (!enabled)
            return;

        if (!cache)
        {
            TextComponent = GetComponent<TextMeshProUGUI>();
            cache = true;
        }

        // A null, empty or 'empty' key gives blank text without asking the manager.
        bool check = string.IsNullOrEmpty(StringKey);
        TextComponent.text = check || (!check && StringKey == empty) ? string.Empty : MasterManager.LocalizationManager.GetString(StringKey, uppercase, ignoreSpecialChars);
    }

    public void SetStringKeyEditor(string _key)
    {
        stringKey = _key;
    }

    void OnApplicationQuit()
    {
        quitting = true;
    }

    void OnDisable()
    {
        if (actionAdded)
        {
            MasterManager.LocalizationManager.OnLanguageChange -= RefreshText;
            actionAdded = false;
        }
    }

    void OnEnable()
    {
        if (!actionAdded)
        {
            MasterManager.LocalizationManager.OnLanguageChange += RefreshText;
            actionAdded = true;
        }
        RefreshText();
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped during application quit.
        if (!quitting && actionAdded)
            MasterManager.LocalizationManager.OnLanguageChange -= RefreshText;
    }
}
