/*
 * File asset holding a name key and an ordered array of pages; each page has a multiline key and
 * takes its image from one of three sources picked in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New File", menuName = "Rogue Mansion/File", order = 200)]
public class FileObject : SpawnableObject
{
    [System.Serializable]
    public struct FilePage
    {
        [Multiline]
        public string Key;
        [StackableDecorator.StackableField, StackableDecorator.ShowIf("$UseRuntimeTexture", inverted = true)]
        public bool UsePrefab;
        [StackableDecorator.StackableField, StackableDecorator.ShowIf("$UsePrefab", inverted = true)]
        public bool UseRuntimeTexture;
        /// <summary>
        /// Texture shows only while both toggles are off, and checking UsePrefab hides
        /// UseRuntimeTexture and the reverse, so a page uses at most one of Prefab or
        /// RuntimeTextureID instead of Texture.
        /// </summary>
        [StackableDecorator.StackableField, StackableDecorator.ShowIf("$UseRuntimeTexture", inverted = true), StackableDecorator.ShowIf("$UsePrefab", inverted = true)]
        public Texture2D Texture;
        [StackableDecorator.StackableField, StackableDecorator.ShowIf("$UsePrefab")]
        public ProceduralFile Prefab;
        [StackableDecorator.StackableField, StackableDecorator.ShowIf("$UseRuntimeTexture")]
        public string RuntimeTextureID;
    }

    [Space]
    public string NameKey;
    [Space]
    public FilePage[] Pages;
}
