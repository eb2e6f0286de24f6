/*
 * Create-menu asset holding one character's data: ID, name, age, six audio references, starting
 * items, a default weapon, a model, an intro scene reference and an inventory size that defaults
 * to 8.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "New Item", menuName = "Rogue Mansion/Character", order = 400)]
public class CharacterData : ScriptableObject
{
    public int CharacterID;
    public string FullName;
    public int Age;
    [Space]
    public MireZo.AudioObject DodgeSound;
    public MireZo.AudioObject TackleSound;
    public MireZo.AudioObject GruntSound;
    public MireZo.AudioObject GaspSound;
    public MireZo.AudioObject HuhSound;
    public MireZo.AudioObject DeathSound;
    [Space]
    public ItemObject [] StartingItems;
    public WeaponObject DefaultEquippedWeapon;
    [Space]
    public CharacterModel Model;
    [Space]
    public SceneReference IntroScene;
    public int InventorySize = 8;
}
