/*
 * Animates tagged trees with wind made of a slow scrolling breeze plus passing gusts, and pushes
 * the result into each tree's material parameters. Start applies a preset from ms_windSettings
 * unless WindType is None, builds a Breeze, collects trees tagged AnimatedFlora with a random
 * breeze offset each, and times the first gust. Each Update scrolls the breeze, spawns a Gust at
 * SceneLeft after a random delay, drops gusts that have passed SceneRight, and gives every tree
 * the stronger of its breeze force and any gust force. Breeze and gusts both work along a scene x
 * span from -50 to 50.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flora : MonoBehaviour
{
    /// <summary>
    /// Steady, Mild and Fierce index ms_windSettings as 0, 1 and 2; None keeps the inspector
    /// values.
    /// </summary>
    public enum Wind
    {
        Steady,
        Mild,
        Fierce,
        None
    }

	// Designer-tweakable values.
	public Wind WindType = Wind.None;
    public float BreezeSpeed = 1f;
    /// <summary>
    /// Each range is a (min, max) pair passed to VisualRandom.
    /// </summary>
    public Vector2 BreezeForceRange = new Vector2(0.125f, 0.15f);
    public Vector2 BreezeFrequencyRange = new Vector2(10f, 20f);

    public Vector2 GustSpeedRange = new Vector2(4f, 8f);
    public Vector2 GustForceRange = new Vector2(0.25f, 0.5f);
    public Vector2 GustAttackRange = new Vector2(1f, 2f);
    public Vector2 GustDecayRange = new Vector2(4f, 8f);
    public Vector2 GustFrequencyRange = new Vector2(1f, 2f);

	/// <summary>
	/// The scene span is 100 wide, and Breeze wraps its scroll offset by that same width.
	/// </summary>
	private const float SceneLeft = -50f;
	private const float SceneRight = 50f;

    public class WindSettings
    {
        public float BreezeSpeed;
        public Vector2 BreezeForceRange;
        public Vector2 BreezeFrequencyRange;

        public Vector2 GustSpeedRange;
        public Vector2 GustForceRange;
        public Vector2 GustAttackRange;
        public Vector2 GustDecayRange;
        public Vector2 GustFrequencyRange;

        public WindSettings(float breezeSpeed, Vector2 breezeForceRange, Vector2 breezeFrequencyRange, Vector2 gustSpeedRange, Vector2 gustForceRange, Vector2 gustAttackRange, Vector2 gustDecayRange, Vector2 gustFrequencyRange)
        {
            BreezeSpeed = breezeSpeed;
            BreezeForceRange = breezeForceRange;
            BreezeFrequencyRange = breezeFrequencyRange;
            GustSpeedRange = gustSpeedRange;
            GustForceRange = gustForceRange;
            GustAttackRange = gustAttackRange;
            GustDecayRange = gustDecayRange;
            GustFrequencyRange = gustFrequencyRange;
        }
    }

    // Sample wind settings.
    private static readonly WindSettings[] ms_windSettings = new[]
    {
        new WindSettings(
            breezeSpeed: 1f,
            breezeForceRange: new Vector2(0.005f, 0.06f),
            breezeFrequencyRange: new Vector2(0.5f, 1f),
            gustSpeedRange: new Vector2(3f, 4f),
            gustForceRange: new Vector2(0.015f, 0.2f),
            gustAttackRange: new Vector2(7f, 10f),
            gustDecayRange: new Vector2(15f, 20f),
            gustFrequencyRange: new Vector2(4f, 6f)),
        new WindSettings(
            breezeSpeed: 1f,
            breezeForceRange: new Vector2(0.002f, 0.03f),
            breezeFrequencyRange: new Vector2(0.5f, 1f),
            gustSpeedRange: new Vector2(3f, 5f),
            gustForceRange: new Vector2(0.01f, 0.1f),
            gustAttackRange: new Vector2(7f, 10f),
            gustDecayRange: new Vector2(15f, 20f),
            gustFrequencyRange: new Vector2(7f, 9f)),
        new WindSettings(
            breezeSpeed: 1f,
            breezeForceRange: new Vector2(0.01f, 0.12f),
            breezeFrequencyRange: new Vector2(0.5f, 1f),
            gustSpeedRange: new Vector2(2f, 3f),
            gustForceRange: new Vector2(0.15f, 0.2f),
            gustAttackRange: new Vector2(7f, 10f),
            gustDecayRange: new Vector2(15f, 20f),
            gustFrequencyRange: new Vector2(4f, 5f)),
    };

    /// <summary>
    /// A loop of random force control points across the scene; trees sample it at their own offset
    /// while the offset scrolls.
    /// </summary>
    private class Breeze
    {
        private float m_breezeOffset;

        private readonly float m_speed;     // metres/second

        private readonly List<Vector2> m_breezePoints = new List<Vector2>();
        public Breeze(float speed, Vector2 breezeForceRange, Vector2 breezeFrequencyRange)
        {
            m_speed = speed;

            // Points start at SceneLeft and are spaced by random gaps until one reaches or passes
            // SceneRight, so the last point lies at or beyond the right edge.
            var position = SceneLeft;
            float force;
            while (position < SceneRight)
            {
                force = LevelBase.VisualRandom(breezeForceRange.x, breezeForceRange.y);
                m_breezePoints.Add(new Vector2(position, force));
                position += LevelBase.VisualRandom(breezeFrequencyRange.x, breezeFrequencyRange.y);
            }
            force = LevelBase.VisualRandom(breezeForceRange.x, breezeForceRange.y);
            m_breezePoints.Add(new Vector2(position, force));
        }

        public void Update(float deltaTime)
        {
            // Kept in the 0..100 range by the modulo, matching the scene width.
            m_breezeOffset = (m_breezeOffset + m_speed * deltaTime) % 100f;
        }

        /// <summary>
        /// Shifts the position by the scroll offset, wraps it back past SceneLeft once it reaches
        /// SceneRight, then interpolates linearly between the surrounding control points. Example:
        /// offset 30 and position 25 give 55, which wraps to -45. Returns 0 when no point lies at
        /// or beyond the shifted position.
        /// </summary>
        public float ForceAtPosition(float position)
        {
            var pos = position + m_breezeOffset;
            if (pos >= SceneRight)
            {
                pos = SceneLeft + (pos - SceneRight);
            }
            var index = 0;
            for (; index < m_breezePoints.Count; ++index)
            {
                var current = m_breezePoints[index];
                if (current.x >= pos)
                {
                    var prevIndex = index - 1;
                    if (prevIndex < 0)
                    {
                        prevIndex = m_breezePoints.Count - 1;
                    }
                    var previous = m_breezePoints[prevIndex];
                    var currentWind = current.y;
                    var previousWind = previous.y;
                    // The ratio is how far the position lies from the previous point toward the
                    // current one, so a position midway gives the average of their forces.
                    var ratio = (pos - previous.x) / (current.x - previous.x);
                    return Mathf.Lerp(previousWind, currentWind, ratio);
                }
            }
            return 0f;
        }
    }

    /// <summary>
    /// A wind front moving right from its start position; its force on a tree falls off linearly
    /// with distance, over the attack distance ahead of it and the decay distance behind it.
    /// </summary>
    private class Gust
    {
        private float m_position;
        private float m_direction;
        private float m_speed;      // metres/second
        private float m_force;
        private float m_attack;
        private float m_decay;

        public Gust(float position, float speed, float force, float attack, float decay)
        {
            m_position = position;
            m_speed = speed;
            m_force = force;
            m_attack = attack;
            m_decay = decay;
        }

        public void Destroy()
        {
        }

        public float ForceOnTree(GameObject tree)
        {
            // Example: force 0.2, attack 8 and a tree 4 ahead give 0.1; a tree 8 or more ahead
            // gives 0.
            var range = tree.transform.position.x > m_position ? m_attack : m_decay;
            var distance = Mathf.Min(range, Mathf.Abs(tree.transform.position.x - m_position));
            var interpolation = 1 - distance / range;
            var force = m_force * interpolation;
            return force;
        }

        /// <summary>
        /// Returns true once the gust has reached or passed SceneRight, telling Flora to drop it.
        /// </summary>
        public bool Update(float timeDelta)
        {
            m_position += m_speed * timeDelta;
            return m_position >= SceneRight;
        }
    }

    private float m_gustDelay;

    /// <summary>
    /// m_trees and m_treeBreezeOffsets are index-aligned; Update walks them with a shared counter.
    /// </summary>
    private GameObject[] m_trees;
    private float[] m_treeBreezeOffsets;

    private Breeze m_breeze;
    private readonly List<Gust> m_gusts = new List<Gust>();
	
	private void Start()
    {
        // Alter the settings to match a selected preset.
        if (WindType != Wind.None)
        {
            var windSetting = ms_windSettings[(int)WindType];
            BreezeSpeed = windSetting.BreezeSpeed;
            BreezeForceRange = windSetting.BreezeForceRange;
            BreezeFrequencyRange = windSetting.BreezeFrequencyRange;
            GustSpeedRange = windSetting.GustSpeedRange;
            GustForceRange = windSetting.GustForceRange;
            GustAttackRange = windSetting.GustAttackRange;
            GustDecayRange = windSetting.GustDecayRange;
            GustFrequencyRange = windSetting.GustFrequencyRange;
        }

        // Create the breeze.
        m_breeze = new Breeze(BreezeSpeed, BreezeForceRange, BreezeFrequencyRange);

        m_trees = GameObject.FindGameObjectsWithTag("AnimatedFlora");
        m_treeBreezeOffsets = new float[m_trees.Length];
		
		var shader = Level.TheLevel.GameTuningValues.TreeWindShader;
        for (var i = 0; i < m_trees.Length; ++i)
        {
            var tree = m_trees[i];
			if (shader != null)
			{
	            foreach (var renderMaterial in tree.transform.GetComponent<Renderer>().materials)
	            {
					renderMaterial.shader = shader;
				}
			}
			
            // The breeze is sampled at this random offset rather than the tree's x, so
            // neighbouring trees sway differently; gusts use the real x.
            m_treeBreezeOffsets[i] = VisualRandom(SceneLeft + 1f, SceneRight - 1f);
        }
		
        m_gustDelay = VisualRandom(GustFrequencyRange.x, GustFrequencyRange.y);
    }

    private void Update()
    {
        var timeDelta = Time.deltaTime;
        m_breeze.Update(timeDelta);

        // Add a new gust every so often.
        m_gustDelay -= timeDelta;
        // At most one gust is added per frame, and the delay restarts from a fresh random value.
        if (m_gustDelay <= 0f)
        {
            m_gusts.Add(new Gust(
                position: SceneLeft,
                speed: VisualRandom(GustSpeedRange.x, GustSpeedRange.y),
                force: VisualRandom(GustForceRange.x, GustForceRange.y),
                attack: VisualRandom(GustAttackRange.x, GustAttackRange.y),
                decay: VisualRandom(GustDecayRange.x, GustDecayRange.y)));
            m_gustDelay =VisualRandom(GustFrequencyRange.x, GustFrequencyRange.y);
        }

        // Finished gusts are removed after the loop, since removing from m_gusts inside its own
        // foreach would throw.
        var destroy = new List<Gust>();
        foreach (var gust in m_gusts)
        {
            if (gust.Update(timeDelta))
            {
                destroy.Add(gust);
            }
        }
        foreach (var gust in destroy)
        {
            m_gusts.Remove(gust);
            gust.Destroy();
        }

        var i = 0;
        foreach (var tree in m_trees)
        {
            // The breeze force is the starting value and the strongest gust replaces it when
            // larger; forces are not summed.
            var force = m_breeze.ForceAtPosition(m_treeBreezeOffsets[i]);
            foreach (var gust in m_gusts)
            {
                var gustForce = gust.ForceOnTree(tree);
                if (force < gustForce)
                {
                    force = gustForce;
                }
            }

            foreach (var mat in tree.transform.GetComponent<Renderer>().materials)
            {
                // Materials whose name contains trunk or bark in any letter case are held still
                // with _Animate 0; only the others receive the wind values.
                var isTrunk = mat.name.ToLower().Contains("trunk") || mat.name.ToLower().Contains("bark");
				mat.SetFloat("_Animate", isTrunk ? 0 : 1f);
				if (!isTrunk)
				{
	                mat.SetFloat("_WindEdgeFlutter", 1f - force);
					mat.SetFloat("_MyTime", Time.time);
					mat.SetFloat("_WindEdgeFlutterFreqScale", force);
					// Example: force 0.05 gives a w of 0.5, while any force below 0.03 gets the
					// 0.3 floor.
					mat.SetVector("_Wind", new Vector4(force, 0f, 0f, Mathf.Max(0.3f, force * 10f)));
				}
            }
            ++i;
        }
    }
	
	// Mostly used to avoid the VisualRandom code of a million little
	// functions.
	static float VisualRandom(float a, float b)
	{
		return LevelBase.VisualRandom(a, b);
	}
}
