// The start: game-side additions to the typed commands (what a player sees of menu cursors).
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class GameCommands
{
    public static void Register()
    {
        UnityEngine.HeadlessPlayer.ScreenExtras.Add(Cursors);
    }

    /// <summary>Each visible menu cursor and the text it stands on.</summary>
    static string Cursors()
    {
        var sb = new StringBuilder();
        foreach (var img in Object.FindObjectsOfType<Image>())
        {
            if (!img.name.Contains("Cursor") || !img.enabled || ((IHeadlessScreenItem)img).ScreenLine() == null) continue;
            foreach (var t in Object.FindObjectsOfType<TextMeshProUGUI>())
            {
                var owner = t.transform.parent;
                if (owner == null || ((IHeadlessScreenItem)t).ScreenLine() == null) continue;
                if ((owner.position - img.transform.position).sqrMagnitude < 0.01f && t.name == "Text")
                {
                    sb.Append("cursor ").Append(img.name).Append(" on: ").Append(t.text).Append('\n');
                    break;
                }
            }
        }
        return sb.ToString().TrimEnd('\n');
    }
}
