// Stand-in for 2D Toolkit: a sprite atlas (its sprites' definitions and its texture's name), only the members
// the game calls.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] SpriteDefinitions = new tk2dSpriteDefinition[0];
    public string TextureName = string.Empty;
    public bool Transparent;

    public int Count
    {
        get { return SpriteDefinitions.Length; }
    }
}
