// Stand-in for 2D Toolkit: one sprite of an atlas (its name, size in pixels and texture coordinates).
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name = string.Empty;
    public int width;
    public int height;
    public Vector2[] uvs = new Vector2[0];
}
