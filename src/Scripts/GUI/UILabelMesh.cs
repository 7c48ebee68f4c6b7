using UnityEngine;

/// <summary>
/// Displays a 3d mesh in front of a regular label.
/// </summary>
public class UILabelMesh : UILabel
{
    public UILabelMesh(float x, float y, float z, float scale, UIManager uiManager, Transform mesh, Quaternion rotation)
        : base(x, y, z, 0, 0, uiManager, false)
    {
        // Mesh scale and x/y are converted by UIScale; z is left as given. At UIScale 2, x = 100
        // places the mesh at 200.
        scale *= uiManager.UIScale;

        mesh.rotation = rotation;
        mesh.position = new Vector3(x * uiManager.UIScale, y * uiManager.UIScale, z);
        mesh.localScale = new Vector3(scale, scale, scale);
        mesh.gameObject.layer = 8;

        Mesh = mesh;
    }

    /// <summary>
    /// Disables drawing the text.
    /// </summary>
    /// <remarks>
    /// Only the mesh is shown, not the text.
    /// </remarks>
    public override void DrawText()
    {
    }

    /// <summary>
    /// Toggles the mesh on and off.
    /// </summary>
    /// <param name="enable">True to enable.</param>
    public override void EnableSprites(bool enable)
    {
        // Only the mesh is toggled; with no mesh this does nothing.
        if (Mesh != null)
            Mesh.gameObject.active = enable;
    }
}

public class UILabelShadowMesh : UILabelMesh
{
    public UILabelShadowMesh(float x, float y, float z, float scale, UIManager uiManager, Transform mesh, Quaternion rotation)
        : base(x, y, z, scale, uiManager, mesh, rotation)
    {
    }

    public override void EnableSprites(bool enable)
    {
        if (Mesh != null)
            Mesh.gameObject.active = !Level.TheLevel.Multiplayer && enable;
    }
}
