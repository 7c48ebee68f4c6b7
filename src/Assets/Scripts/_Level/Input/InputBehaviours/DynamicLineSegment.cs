using UnityEngine;

/// <summary>
/// A flat band on the ground between two points, e.g. the line from a disconnected building reticule to the
/// building it needs.
/// </summary>
public class DynamicLineSegment
{
  public DynamicLineSegment ( float width, Material material )
  {
    m_width = width;
    m_mesh = new Mesh { vertices = new Vector3[4], triangles = new int[] { 0, 1, 2, 2, 1, 3 } };
    m_mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
    m_object = new GameObject("DynamicLineSegment");
    MeshFilter meshFilter = (MeshFilter)m_object.AddComponent(typeof(MeshFilter));
    meshFilter.mesh = m_mesh;
    MeshRenderer meshRenderer = (MeshRenderer)m_object.AddComponent(typeof(MeshRenderer));
    meshRenderer.material = material;
  }

  public bool Enabled
  {
    get { return m_object.active; }
    set { m_object.active = value; }
  }

  public void SetPoints ( Vector3 start, Vector3 end )
  {
    Vector3 across = Vector3.Cross(Vector3.up, end - start).normalized * (0.5f * m_width);
    m_mesh.vertices = new Vector3[] { start - across, start + across, end - across, end + across };
  }

  public void Destroy ()
  {
    Object.Destroy(m_object);
  }

  private readonly float m_width;
  private readonly Mesh m_mesh;
  private readonly GameObject m_object;
}   // public class DynamicLineSegment
