/*
 * Editor-side list of localization group names and key definitions. Each key stores its group as
 * an int, whereas package strings store it as a string.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationConfig : ScriptableObject
{
    public List<string> Groups = new List<string>();
    public bool[] GroupsFoldDown = new bool[128];
    [System.Serializable]
    public struct LocalizationKey
    {
        public string Key;
        public int KeyGroup;
        public bool Multiline;
    }
    public List<LocalizationKey> Keys = new List<LocalizationKey>();
}
