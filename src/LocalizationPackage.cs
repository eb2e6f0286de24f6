/*
 * Per-language asset holding the key/value strings that LocalizationManager loads. The manager
 * lowercases each Key and uses the first package whose Language matches. Group is stored as a name
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Localization Package", menuName = "Rogue Mansion/Localization/Localization Package")]
public class LocalizationPackage : ScriptableObject
{
    public LocalizationConfig ConfigData;
    public LocalizationManager.Language Language;
    public bool[] GroupsFoldDown = new bool[128];

    [System.Serializable]
    public struct LocalizationString
    {
        public string Key;
        public string Value;
        public string Group;
    }
    public List<LocalizationString> LocalizationStrings = new List<LocalizationString>();
}
