/*
 * Spawns flocks of bird models that fly across the screen from one edge to the opposite one at a
 * random height. Start picks a bit-pattern table and a bird model by FormationType and derives a
 * formation width. Update counts down a random interval, calls CreateFlock, and steps every live
 * Flock, dropping those whose Update reports them finished. CreateFlock picks screen-edge points
 * through RandomScreenEdgePoint, derives a speed from the height difference and hands everything
 * to a Flock. The Flock builds its birds under one parent object and steers that parent each
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fauna : MonoBehaviour
{
    /// <summary>
    /// Selects which byte table and which model from GameTuningValues Start uses.
    /// </summary>
    public enum Formation
    {
        Crane,
        Crow,
        Seagull
    }

    public Formation FormationType;

    /// <summary>
    /// Cap on flocks alive at once; CreateFlock skips an event while m_flocks already holds this
    /// many.
    /// </summary>
    public int MaxConcurrentEvents;
    /// <summary>
    /// Seconds between spawn attempts are drawn from this range, just as heights, speeds and bird
    /// spacing are drawn from the pairs below.
    /// </summary>
    public float MinTimeBetweenEvents;
    public float MaxTimeBetweenEvents;
    public float MinHeight;
    public float MaxHeight;
    public float MinVelocity;
    public float MaxVelocity;
    public float MinSpacing;
    public float MaxSpacing;
    /// <summary>
    /// Scales how far Flock pushes the final point past the end point, so larger values bend the
    /// path more; 0 leaves the final point on the chosen end of the far edge.
    /// </summary>
    public float CurveScalar;
	
	private GameObject m_birdModel;
	/// <summary>
	/// Columns per formation row, derived in Start from the highest set bit and passed to every
	/// Flock.
	/// </summary>
	private int m_formationWidth;

    /// <summary>
    /// Each inner array is one formation and each byte one row of it; bit i set places a bird in
    /// column i.
    /// </summary>
    private byte[][] m_formations;

    // Sample formations.
    private readonly byte[][] m_craneFormations = new []
    {
         new[] { System.Convert.ToByte("00000", 2), System.Convert.ToByte("00100", 2), System.Convert.ToByte("00000", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("01000", 2), System.Convert.ToByte("10000", 2) },
         new[] { System.Convert.ToByte("00001", 2), System.Convert.ToByte("00100", 2), System.Convert.ToByte("10000", 2) },
         new[] { System.Convert.ToByte("10000", 2), System.Convert.ToByte("00100", 2), System.Convert.ToByte("00001", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("01010", 2), System.Convert.ToByte("00000", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("00010", 2), System.Convert.ToByte("10000", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("10001", 2), System.Convert.ToByte("00000", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("00001", 2), System.Convert.ToByte("00000", 2) },
         new[] { System.Convert.ToByte("00100", 2), System.Convert.ToByte("10000", 2), System.Convert.ToByte("00000", 2) }
    };
    private readonly byte[][] m_crowFormations = new []
    {
         new[] { System.Convert.ToByte("00000000", 2), System.Convert.ToByte("00000000", 2), System.Convert.ToByte("00000000", 2), System.Convert.ToByte("00010000", 2), System.Convert.ToByte("00101000", 2), System.Convert.ToByte("01000100", 2), System.Convert.ToByte("00001000", 2), System.Convert.ToByte("00000000", 2) }
    };
    private readonly byte[][] m_seagullFormations = new []
    {
         new[] { System.Convert.ToByte("00000000", 2), System.Convert.ToByte("00100000", 2), System.Convert.ToByte("00000000", 2), System.Convert.ToByte("01010010", 2), System.Convert.ToByte("00100000", 2), System.Convert.ToByte("00000000", 2), System.Convert.ToByte("00001000", 2), System.Convert.ToByte("10000000", 2) }
    };

    /// <summary>
    /// Order matters: CreateFlock adds 2 modulo 4 to get the opposite edge, so Top pairs with
    /// Bottom and Left with Right.
    /// </summary>
    private enum ScreenEdge
    {
        Top,
        Left,
        Bottom,
        Right
    }

    /// <summary>
    /// Seconds until the next spawn attempt; it is reset after every attempt, even when CreateFlock
    /// returns early at the cap, so a skipped event waits a full interval.
    /// </summary>
    private float m_timeBeforeNextEvent;
    private readonly List<Flock> m_flocks = new List<Flock>();

    /// <summary>
    /// Defaults for the inspector fields; with these, events come every 2 seconds and at most 4
    /// flocks fly at once.
    /// </summary>
    public Fauna()
    {
        MaxConcurrentEvents = 4;
        MinTimeBetweenEvents = 2f;
        MaxTimeBetweenEvents = 2f;
        MinHeight = 10f;
        MaxHeight = 15f;
        MinVelocity = 3f;
        MaxVelocity = 4f;
        MinSpacing = 0.5f;
        MaxSpacing = 1f;
        CurveScalar = 1f;
    }

    private void Start()
    {
		// m_formations and m_birdModel must be set here before the width loop and before any
		// CreateFlock call.
		switch (FormationType)
		{
			case Formation.Crane:
                m_formations = m_craneFormations;
				m_birdModel = LevelBase.TheLevelBase.GameTuningValues.CraneModel;
				break;
			case Formation.Crow:
                m_formations = m_crowFormations;
				m_birdModel = LevelBase.TheLevelBase.GameTuningValues.CrowModel;
				break;
			case Formation.Seagull:
                m_formations = m_seagullFormations;
				m_birdModel = LevelBase.TheLevelBase.GameTuningValues.SeagullModel;
				break;
		}
		
		// Figure out the width of the formation - we differ this logic to
		// the data, so that some formations might have a semi-arbitrary
		// width.
        foreach (var bytes in m_formations)
        {
            // Each row's bits are scanned upward from the largest offset found so far, keeping the
            // highest set bit; a row with bit 4 set gives width 5, and a formation with no bits
            // set gives width 1.
            var largestOffset = 0;
            foreach (var b in bytes)
            {
                for (var i = largestOffset; i < 8; ++i)
                {
                    if ((b & (1 << i)) != 0)
                    {
                        largestOffset = i;
                    }
                }
            }
            m_formationWidth = largestOffset + 1;
        }
		
		// Kick off the first event.
        m_timeBeforeNextEvent = LevelBase.VisualRandom(MinTimeBetweenEvents, MaxTimeBetweenEvents);
    }

    private void Update()
    {
        m_timeBeforeNextEvent -= Time.deltaTime;
        if (m_timeBeforeNextEvent <= 0f)
        {
            CreateFlock();
            m_timeBeforeNextEvent = LevelBase.VisualRandom(MinTimeBetweenEvents, MaxTimeBetweenEvents);
        }

        // Finished flocks are collected and removed after the loop because removing from m_flocks
        // inside its own foreach would throw.
        var destroy = new List<Flock>();
        foreach (var flock in m_flocks)
        {
            if (flock.Update())
            {
                destroy.Add(flock);
            }
        }
        foreach (var flock in destroy)
        {
            m_flocks.Remove(flock);
        }
    }

    /// <summary>
    /// Returns a point in UI coordinates just beyond the given edge: left and right sit spawnOffset
    /// outside the width, while top and bottom sit a margin outside the height that grows with
    /// flight height and camera zoom. With extreme false the point lies at a random spot along the
    /// edge; with extreme true it is one of that edge's two ends, chosen at random.
    /// </summary>
    private static Vector2 RandomScreenEdgePoint(ScreenEdge edge, float height, bool extreme)
    {
        var uiManager = LevelBase.TheLevelBase.UIManager;
		
		// Leave a bit off screen to be safe.
		var uiScale = uiManager.UIScale;
		var spawnOffset = uiScale * 100;
		
		// Factor in a little zooming too.
		var zoomMargin = uiScale * height * 100 * (1 + Level.TheLevel.NormalizedCameraZoom);
		
        var left = -spawnOffset;
        var right = uiManager.UIWidth + spawnOffset;
        var top = uiManager.UIHeight + zoomMargin;
        var bottom = -zoomMargin;

        switch (edge)
        {
            case ScreenEdge.Top:
                return new Vector2(extreme ? LevelBase.VisualRandom(0, 2) == 0 ? left : right : LevelBase.VisualRandom(0, uiManager.UIWidth), top);
            case ScreenEdge.Left:
                return new Vector2(left, extreme ? LevelBase.VisualRandom(0, 2) == 0 ? top : bottom : LevelBase.VisualRandom(0, uiManager.UIHeight));
            case ScreenEdge.Bottom:
                return new Vector2(extreme ? LevelBase.VisualRandom(0, 2) == 0 ? left : right : LevelBase.VisualRandom(0, uiManager.UIWidth), bottom);
            case ScreenEdge.Right:
                return new Vector2(right, extreme ? LevelBase.VisualRandom(0, 2) == 0 ? top : bottom : LevelBase.VisualRandom(0, uiManager.UIHeight));
            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Rolls one flock: a start on a random edge, an end at a random spot on the opposite edge, and
    /// a final point at one end of that same edge, which Flock uses to curve the path.
    /// </summary>
    private void CreateFlock()
    {
        if (m_flocks.Count >= MaxConcurrentEvents)
        {
            return;
        }

        var height = LevelBase.VisualRandom(MinHeight, MaxHeight);

        var startEdge = (ScreenEdge)LevelBase.VisualRandom(0, 3);
        // Example: Left (1) plus 2 gives Right (3); Right (3) plus 2 gives 5, and 5 modulo 4 is
        // Left (1).
        var endEdge = (ScreenEdge)(((int)startEdge + 2) % 4);

        var startXyPosition = RandomScreenEdgePoint(startEdge, height, false);
        // The height rides in z here; Flock moves it onto world y after mapping x and y to the
        // ground.
        var startPosition = new Vector3(startXyPosition.x, startXyPosition.y, height);

        var endHeight = LevelBase.VisualRandom(MinHeight, MaxHeight);
        var endXyPosition = RandomScreenEdgePoint(endEdge, endHeight, false);
        var endPosition = new Vector3(endXyPosition.x, endXyPosition.y, endHeight);

        var finalXyPosition = RandomScreenEdgePoint(endEdge, endHeight, true);
        var finalPosition = new Vector3(finalXyPosition.x, finalXyPosition.y, endHeight);

        // Bigger height changes give slower flocks. Example with defaults: heights 10 and 15 give
        // temp 12.5, a ratio of about 0.83 and a speed of about 3.83; equal heights give ratio 1
        // and speed 4.
        var temp = MaxHeight - Mathf.Abs(startPosition.z - endPosition.z) * 0.5f;
        var velocity = Mathf.Lerp(MinVelocity, MaxVelocity, temp / MaxHeight);

        // With more than one formation a random index is drawn, otherwise the single entry is
        // used.
        var formation = m_formations.GetUpperBound(0) > 0
                            ? m_formations[LevelBase.VisualRandom(0, m_formations.GetUpperBound(0) - 1)]
                            : m_formations[0];

        var spacing = LevelBase.VisualRandom(MinSpacing, MaxSpacing);

        m_flocks.Add(new Flock(m_birdModel, velocity, CurveScalar, m_formationWidth, startPosition, endPosition, finalPosition, spacing, formation));
    }

    /// <summary>
    /// One flock: a parent GameObject holding one bird per set bit of the formation, moved each
    /// frame toward a target that slides from the end point to the final point.
    /// </summary>
    private class Flock
    {
        private float m_timePassed;
        private readonly float m_velocity;
        /// <summary>
        /// Seconds needed to cover start to end at m_velocity; Update maps elapsed time over it to
        /// the 0..1 range.
        /// </summary>
        private readonly float m_travelTime;
        private Vector3 m_heading;
        public GameObject m_guidanceSystem;
        private readonly float m_spacing;

        /// <summary>
        /// Offset of each bird from the parent, in row order, index-aligned with m_cranes.
        /// </summary>
        private readonly List<Vector3> m_relativePositions = new List<Vector3>();
        private readonly GameObject[] m_cranes;

        private readonly float m_speed;

        private readonly Vector3 m_startPosition;
        private readonly Vector3 m_endPosition;
        private readonly Vector3 m_finalPosition;

        public Flock(GameObject birdModel, float velocity, float curveScalar, int formationWidth, Vector3 startPosition, Vector3 endPosition, Vector3 finalPosition, float spacing, IEnumerable<byte> formation)
        {
            var startHeight = startPosition.z;
            var endHeight = endPosition.z;
            // Screen x and y are mapped to a ground point in world space, then the stored height
            // is added to world y.
            m_startPosition = Level.TheLevel.WorldPositionOnGround(new Vector2(startPosition.x, startPosition.y));
            m_startPosition.y += startHeight;
            m_endPosition = Level.TheLevel.WorldPositionOnGround(new Vector2(endPosition.x, endPosition.y));
            m_endPosition.y += endHeight;
            m_finalPosition = Level.TheLevel.WorldPositionOnGround(new Vector2(finalPosition.x, finalPosition.y));
            // The final point is pushed further away from the end point by curveScalar times their
            // gap and then held at the end height; curveScalar 1 roughly doubles its ground offset
            // from the end point.
            m_finalPosition += (m_finalPosition - m_endPosition) * curveScalar;
            m_finalPosition.y = m_endPosition.y;

            m_velocity = velocity;

            m_heading = (m_endPosition - m_startPosition).normalized;
            m_travelTime = (m_endPosition - m_startPosition).magnitude / m_velocity;
			
			// Rows step back along z and columns along x from a corner at half the formation size;
			// with width 5 and spacing 1, bit 0 lands at x 2.5, bit 4 at x -1.5, and the first
			// three rows sit at z 2.5, 1.5 and 0.5.
			var z = formationWidth * 0.5f * spacing;
            foreach (var bytes in formation)
            {
				var x = formationWidth * 0.5f * spacing;
                for (var i = 0; i < formationWidth; ++i)
                {
                    if ((bytes & (1 << i)) != 0)
                    {
                        m_relativePositions.Add(new Vector3(x, 0f, z));
                    }
					x -= spacing;
				}
                z -= spacing;
            }

			m_guidanceSystem = new GameObject("Flock");
            m_guidanceSystem.transform.position = m_startPosition;
            m_cranes = new GameObject[m_relativePositions.Count];

			var level = Level.TheLevel;
            for (var i = 0; i < m_relativePositions.Count; ++i)
            {
                // Each bird is placed at its offset, turned 180 degrees about y and parented to
                // the guidance object, so moving the parent moves the whole flock.
                m_cranes[i] = Instantiate(birdModel) as GameObject;
                m_cranes[i].transform.position = m_guidanceSystem.transform.position + m_relativePositions[i];
                m_cranes[i].transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                m_cranes[i].transform.parent = m_guidanceSystem.transform;
                var animComponent = m_cranes[i].gameObject.GetComponent<Animation>();
                // A random start point in the flap clip keeps the birds from flapping in step.
                animComponent["flap"].normalizedTime = LevelBase.VisualRandom(0f, 1f);
				
				// The body child is looked up as "body" and then as "Body"; its material gets the
				// level's character shader and render queue 3001.
				var bodyT = m_cranes[i].transform.FindChild("body");
				if (bodyT == null)
				{
					bodyT = m_cranes[i].transform.FindChild("Body");
				}
				var body = bodyT.gameObject;
				body.renderer.material.shader = LevelTypeHelper.CharacterShader(level.LevelType);
				body.renderer.material.renderQueue = 3001;
            }
			
			// Move the flock here, to get the lookat correct.
            Update();
        }

        /// <summary>
        /// Advances the flock by one frame and returns true only on the frame it destroys the
        /// guidance object, which needs the travel time to have elapsed and no renderer under it to
        /// be visible; later calls return false.
        /// </summary>
        public bool Update()
        {
            var destroy = false;
            if (m_guidanceSystem != null)
            {
                m_timePassed += Time.deltaTime;
                var normalizedTime = Mathf.Clamp(m_timePassed / m_travelTime, 0f, 1f);

                var visible = false;
                // Any visible renderer in the hierarchy keeps the flock alive past its travel
                // time, so birds are not removed while on screen.
                foreach (var component in m_guidanceSystem.GetComponentsInChildren<Component>())
                {
                    if (component.renderer != null && component.renderer.isVisible)
                    {
                        visible = true;
                        break;
                    }
                }

                destroy = normalizedTime == 1f && !visible;
                if (destroy)
                {
                    DestroyImmediate(m_guidanceSystem);
                    m_guidanceSystem = null;
                }
                else
                {
					var startPosition = Level.TheLevel.WorldPositionOnGround(new Vector2(m_startPosition.x, m_startPosition.y));
					startPosition.y += m_startPosition.z;
                    // The heading aims from the start point at a target that slides from the end
                    // point to the final point over the travel time, which bends the path; the
                    // flock keeps moving at m_velocity even after normalizedTime reaches 1.
                    var position = Vector3.Lerp(m_endPosition, m_finalPosition, normalizedTime);
                    m_heading = (position - m_startPosition).normalized;

                    var newPosition = m_guidanceSystem.transform.position + m_heading * m_velocity * Time.deltaTime;
                    // LookAt runs before the move so the flock faces along the step it is about to
                    // take.
                    m_guidanceSystem.transform.LookAt(newPosition);
                    m_guidanceSystem.transform.position = newPosition;
                }
            }
            return destroy;
        }
    }
}
