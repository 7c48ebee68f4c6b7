/*
 * Moves the object by the looping clip's root motion and keeps the Root node at its local origin.
 * Pressing S cross-fades a parry clip that is mixed only onto the spine subtree, on a layer above
 * the base clip.
 */
using UnityEngine;

public class AnimationMixingTest : MonoBehaviour
{
 private Animation m_animation;
 private Transform m_transform;
 private string m_animationName;
 private Vector3 m_animationRootOffset;
 private Transform m_rootNode;
 private float m_oldAnimationTime;
 private Vector3 m_rootNodePreviousLocalPosition;

 public void Start()
 {
  m_transform = gameObject.transform;
  m_animation = m_transform.gameObject.animation;
  m_rootNode = m_transform.FindChild("Root");

  // calculate animationRootOffset
  m_animationName = m_animation.clip.name;
  m_animation.Play();
  AnimationState state = m_animation[m_animationName];
  state.wrapMode = WrapMode.Loop;
  state.normalizedTime = 0;
  // Sampling at the start and just under the end measures how far the root moves in one loop. The
  // value stays below 1 so that the sample does not wrap back to the start under loop mode.
  m_animation.Sample();
  Vector3 oldPosition = m_rootNode.localPosition;
  Vector3 oldEulerAngles = m_rootNode.localEulerAngles;
  state.normalizedTime = 0.999999f;
  m_animation.Sample();
  m_animationRootOffset = m_rootNode.localPosition - oldPosition;
  // The object is counter-rotated by the root's yaw at the start of the clip.
  m_transform.localRotation *= Quaternion.Euler(0, -oldEulerAngles.y, 0); // do not support rotation here
  state.normalizedTime = 0;

  // init mannual mixing
  m_animation["KAT_v_BOW_def_parry_001"].AddMixingTransform(m_transform.Find("Root/Hips/Spine"));
  m_animation["KAT_v_BOW_def_parry_001"].layer = 1;
 }

 Vector3 Position
 {
  set => m_transform.localPosition = value;
  get => m_transform.localPosition;
 }

 public void Update()
 {
  if (Input.GetKeyDown(KeyCode.S)) m_animation.CrossFade("KAT_v_BOW_def_parry_001");
 }

 public void LateUpdate()
 {
  Vector3 motion = m_rootNode.localPosition - m_rootNodePreviousLocalPosition;
  float newAnimationTime = m_animation[m_animationName].normalizedTime;
  // A change in the integer part of normalizedTime (for example 0.95 to 1.02) means the root
  // jumped back to its start pose, so adding the full loop offset keeps the motion continuous.
  if (Mathf.Floor(newAnimationTime) != Mathf.Floor(m_oldAnimationTime)) // loop happened
  {
   motion += m_animationRootOffset;
  }
  m_oldAnimationTime = newAnimationTime;
  if (m_animation.isPlaying) Position += m_transform.TransformDirection(motion);
  // The previous position is recorded before Root is reset to zero, so the next frame's motion is
  // the change in the animated value alone.
  m_rootNodePreviousLocalPosition = m_rootNode.localPosition;
  m_rootNode.localPosition = Vector3.zero;
 }
}
