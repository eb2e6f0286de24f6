/*
 * Item asset for consumables that adds a stack limit, an animation name, and a use sound with a
 * delay defaulting to 0.01 to ItemObject, plus fields whose inspector display depends on the Ammo
 * flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Consumable Item", menuName = "Rogue Mansion/Items/Consumable", order = 101)]
public class ConsumableObject : ItemObject
{
    public enum ConsumableTypes
    {
        Health, Fear, DuctTape, Lockpick, Other, Match
    }

    [Space(10)]
    public int MaxQuantity;
    public string AnimationName;
    public MireZo.AudioObject UseSound;
    public float SoundDelay = 0.01f;

    [Space]
    [StackableDecorator.StackableField]
    public bool Ammo;
    /// <summary>
    /// The ShowIf attributes key these fields on Ammo: AmmoType appears when it is set, and
    /// ConsumableType and Value appear only when it is clear.
    /// </summary>
    [Space]
    [StackableDecorator.StackableField, StackableDecorator.ShowIf("$Ammo")]
    public WeaponObject.RangedWeaponTypes AmmoType;

    [StackableDecorator.StackableField, StackableDecorator.ShowIf("$Ammo", inverted = true)]
    public ConsumableTypes ConsumableType;
    [StackableDecorator.StackableField, StackableDecorator.ShowIf("$Ammo", inverted = true)]
    public int Value = 100;
}
