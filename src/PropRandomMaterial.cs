using UnityEngine;
using System;

/// <summary>
/// Gives a prop random materials, avoiding choices already used by props with the same entity name
/// in the room.
/// </summary>
public class PropRandomMaterial : RoomCallbacks
{
    public RandomMaterial[] RandomMaterials;

    [Space]
    public ModuleEntity ModuleEntity;

    public override void OnRoomDisabled()
    {

    }

    public override void OnRoomEnabled()
    {

    }

    public override void OnRoomLoad()
    {

    }

    public override void OnRoomSpawn()
    {
        //Each material that has listed
        for (int i = 0; i < RandomMaterials.Length; i++)
        {
            var current = RandomMaterials[i];

            //Gathering info for the next logic (Random material choice)
            int chosedMaterialIndex = UnityEngine.Random.Range(0, current.RandomMaterials.Length);
            int totalMats = current.RandomMaterials.Length;
            int preventOverMatchWhile = 0;

            //Preventing the same random option for other prop in the same room
            while ((Room.PropRandomMaterials.Count > 0) && (Room.PropRandomMaterials.Exists(x => x.Ent.EntityName == ModuleEntity.EntityName && x.RandomMaterialIndex == chosedMaterialIndex)) && (preventOverMatchWhile < totalMats))
            {
                chosedMaterialIndex = Mathf.RoundToInt(Mathf.Repeat(chosedMaterialIndex + 1, totalMats));
                preventOverMatchWhile++;
            }

            //Setting the novelty
            Material[] mats = current.RendererToChange.sharedMaterials;
            mats[current.MaterialIndex] = current.RandomMaterials[chosedMaterialIndex];
            current.RendererToChange.sharedMaterials = mats;

            //Saving the novelty (After the initial renders to prevent false positives)
            RoomController.RandomMaterial rndMaterial = new RoomController.RandomMaterial();
            rndMaterial.Ent = ModuleEntity;
            rndMaterial.RandomMaterialIndex = chosedMaterialIndex;
            Room.PropRandomMaterials.Add(rndMaterial);
        }
    }

    [Serializable]
    public class RandomMaterial
    {
        public Material[] RandomMaterials;
        public Renderer RendererToChange;
        public int MaterialIndex;
    }
}
