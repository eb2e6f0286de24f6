/*
 * Asset listing tips, each with a title key and pages holding a content key, button hints and a
 * preview image; GetTipByID looks a tip up by its title.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Tips Manager", menuName = "Rogue Mansion/General/Tips Manager", order = 120)]
public class TipsManager : ScriptableObject
{
    [System.Serializable]
    public class Tip
    {
        [System.Serializable]
        public struct TipPage
        {
            [System.Serializable]
            public struct TipButton
            {
                public string infoKey;
                public InputManager.PlayerAction actionGlyph;
            }

            public string ContentKey;
            public TipButton [] Buttons;
            public Sprite PreviewImg;
        }

        public string TitleKey;
        public TipPage[] Pages;
    }

    public List<Tip> Tips = new List<Tip>();

    public Tip GetTipByID(string _id)
    {
        for(int i = 0; i < Tips.Count; i++)
        {
            // Removes "TipTitle_" and lowercases the key but not _id, so "TipTitle_Dodge" matches
            // only "dodge"; returns null when nothing matches.
            if(Tips[i].TitleKey.Replace("TipTitle_", string.Empty).ToLower() == _id)
                return Tips[i];
        }

        return null;
    }
}
