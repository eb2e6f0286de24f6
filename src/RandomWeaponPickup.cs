/*
 * Shows one of two weapon objects and hides the other. Without CheckForOtherWeapon, Awake picks at
 * random. With it, the choice waits until Start so the other pickup's Awake can choose first, then
 * mirrors whether OtherB is active.
 */
using UnityEngine;

public class RandomWeaponPickup : MonoBehaviour
{
    public GameObject WeaponA, WeaponB;

    [Space]
    public bool CheckForOtherWeapon;
    public GameObject OtherA, OtherB;

    private void Awake()
    {
        //Null check
        if (WeaponA == null || WeaponB == null)
            return;

        if (CheckForOtherWeapon)
            return;

        //Random logic
        bool randomBool = (!CheckForOtherWeapon && MathTools.RandomBool) || (CheckForOtherWeapon && OtherB.activeSelf);

        //Acivating the correct weapon
        WeaponA.SetActive(!randomBool);
        WeaponB.SetActive(randomBool);
    }

    private void Start()
    {
        //Null check
        if (WeaponA == null || WeaponB == null)
            return;

        if (!CheckForOtherWeapon)
            return;

        //Random logic
        bool randomBool = (!CheckForOtherWeapon && MathTools.RandomBool) || (CheckForOtherWeapon && OtherB.activeSelf);

        //Acivating the correct weapon
        WeaponA.SetActive(!randomBool);
        WeaponB.SetActive(randomBool);
    }
}
