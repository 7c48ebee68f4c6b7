/*
 * On Awake, gives every material on the renderer the RenderQueue value, and logs an error if there
 * is no renderer.
 */
using UnityEngine;

public class CustomRenderQueue : MonoBehaviour
{
 public int RenderQueue = 2000;

 public void Awake()
 {
  if (renderer != null && renderer.materials != null)
   foreach (var mat in renderer.materials)
    mat.renderQueue = RenderQueue;
  else
   Debug.LogError("Invalid GameObject to attach CustomRenderQueue script to");
 }
}
