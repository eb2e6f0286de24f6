/*
 * Perk asset with name and description keys, an icon, three level costs and a personal flag. Its
 * Variables each pair a description placeholder with display strings and values, both defaulting
 * to three entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Perk", menuName = "Rogue Mansion/Perk", order = 305)]
public class PerkObject : ScriptableObject
{
    [System.Serializable]
    public class Variable
    {
        public string DescriptionVariable = "x%";

        public string [] DescriptionValues = new string[3];

        public float [] Values = new float[3];
    }

    public string NameKey;
    public string DescriptionKey;
    public Sprite PerkIcon;

    [Space]
    public int Level1Cost;
    [Space]
    public int Level2Cost;
    [Space]
    public int Level3Cost;
    [Space]
    public bool PersonalPerk;

    public Variable [] Variables = new Variable[0];
}
