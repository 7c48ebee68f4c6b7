/*
 * Moves a UI element from where it stands at construction to a target position over a fixed span
 * of real time, easing out along a quarter sine wave and optionally fading its alpha. The subclass
 * also resizes the element from its starting width and height towards multiples of them. It runs
 * the base position step first and then applies its own linear size step. Callers build an
 * animation when it should begin and call Update each frame with the current
 * `realtimeSinceStartup` until it returns true.
 */
using MenuUtils;
using UnityEngine;

namespace MenuUtils
{
    public class PositionalAnimation
    {
        protected readonly float m_startT;
        protected readonly float m_targetT;
        private readonly float m_startPosX;
        private readonly float m_targPosX;
        private readonly float m_startPosY;
        private readonly float m_targPosY;
        private readonly bool m_animateTransparency;

        public PositionalAnimation(UIElement element, float targPosX, float targPosY, float duration,bool animateTransparency)
        {
            m_startT = Time.realtimeSinceStartup;
            m_targetT = m_startT + duration;

            m_startPosX = element.X;
            m_startPosY = element.Y;
            m_targPosX = targPosX;
            m_targPosY = targPosY;
            m_animateTransparency = animateTransparency;
            Element = element;
        }

        public UIElement Element { get; private set; }

        public virtual bool Update(float time,bool backwards)
        {
            // Progress is capped at 1 and then eased with sin(p·π/2). Halfway through, p = 0.5
            // gives t ≈ 0.707, so the element has already covered about 71% of the distance.
            float t = Mathf.Sin((Mathf.Min(1, (time - m_startT) / (m_targetT - m_startT))) * Mathf.PI * 0.5f);
            Element.X = Mathf.RoundToInt(Mathf.Lerp(m_startPosX, m_targPosX, t));
            Element.Y = Mathf.RoundToInt(Mathf.Lerp(m_startPosY, m_targPosY, t));
            if (m_animateTransparency)
            {
                // When running backwards, alpha goes from 1 down to 0 instead of 0 up to 1. The
                // RGB stays white, so only the transparency changes.
                float localT = backwards ? (1.0f - t) : t;
                Element.Colour = new Color(1, 1, 1, localT);
            }
            // Becomes true once the current time reaches the target time, because t is capped at
            // exactly 1.
            return t >= 1;
        }
    }

    public class PositionalScalingAnimation : PositionalAnimation
    {
        private readonly float m_startScaleX;
        private readonly float m_targScaleX;
        private readonly float m_startScaleY;
        private readonly float m_targScaleY;

        public PositionalScalingAnimation(UIElement element, float targPosX, float targPosY, float targScaleX, float targScaleY, float duration, bool animateTransparency)
            : base(element, targPosX, targPosY, duration, animateTransparency)
        {
            m_startScaleX = element.Width;
            m_startScaleY = element.Height;
            // The scale arguments multiply the starting size. For example, a width of 100 with
            // targScaleX 1.5 ends at 150.
            m_targScaleX = element.Width * targScaleX;
            m_targScaleY = element.Height * targScaleY;
        }

        public override bool Update(float time, bool backwards)
        {
            base.Update(time, backwards);

            // Size uses the raw, un-eased progress. Halfway through, the size is 50% of the way
            // there while the position is about 71% of the way there. Both reach the end on the
            // same frame.
            float t = Mathf.Min(1, (time - m_startT) / (m_targetT - m_startT));
            int x = Mathf.RoundToInt(Mathf.Lerp(m_startScaleX, m_targScaleX, t));
            int y = Mathf.RoundToInt(Mathf.Lerp(m_startScaleY, m_targScaleY, t));
            Element.SetSize(x, y);
            return t >= 1;
        }
    }
}
