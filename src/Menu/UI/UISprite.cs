/*
 * Draws a textured quad for the UI, either as a GameObject with a mesh on the UI layer positioned
 * by UpdateTransform, or immediately through DrawNow with Graphics.DrawTexture. Initialise builds
 * the object, mesh, renderer and UVs. After that, the position, scale, flip and Z setters each
 * call UpdateTransform to recompute world position and local scale from pixel coordinates. Each
 * ScreenPositioning and ScreenScaling flag decides whether its axis uses raw screen pixels or is
 * multiplied by the device scale factor. Darkening and Colour act on the renderer's material,
 * swapping between the original shader and a darkening shader.
 */
using UnityEngine;

public class Sprite
{
	public enum Layer
	{
		UILayer = 8
	}

	public Sprite(string name, Transform parent, Material material, Vector2[] uvs, int width, int height, float z, float deviceScaleFactor, bool rotated)
	{
		Initialise(name, parent, material, uvs, width, height, z, deviceScaleFactor, rotated, 0.0f);
	}

	public Sprite(string name, Transform parent, Material material, tk2dSpriteDefinition spriteDef, float z, float deviceScaleFactor, bool rotated)
	{
		Initialise(name, parent, material, spriteDef.uvs, spriteDef.width, spriteDef.height, z, deviceScaleFactor, rotated, 0.0f);
	}

	public Sprite(string name, Transform parent, Material material, tk2dSpriteDefinition spriteDef, float z, float deviceScaleFactor, float rotation)
	{
		Initialise(name, parent, material, spriteDef.uvs, spriteDef.width, spriteDef.height, z, deviceScaleFactor, false, rotation);
	}

	public bool ScreenPositioningX { get; set; }
	public bool ScreenPositioningY { get; set; }
	public bool ScreenScalingX { get; set; }
	public bool ScreenScalingY { get; set; }

	public Color Colour
	{
		set
		{
			m_colour = value;
			m_renderer.material.color = m_colour;
		}
		get
		{
			return m_colour;
		}
	}
	
	public bool XFlipped 
	{
		set
		{
			if( value != m_xFlipped )
			{
				m_xFlipped = value;
				UpdateTransform();
			}
		}
	}
	public bool YFlipped 
	{
		set
		{
			if( value != m_yFlipped )
			{
				m_yFlipped = value;
				UpdateTransform();
			}
		}
	}

	public bool Enabled
	{
		set
		{
			m_enabled = value;
			// The object is active only when both Enabled and Render are true; Render's setter
			// applies the same rule.
			m_object.active = value && m_render;
		}
	}

	public bool Render
	{
		get
		{
			return m_render;
		}
		set
		{
			m_render = value;
			m_object.active = m_enabled && value;
		}
	}

	public float Z
	{
		set
		{
			m_z = value;
			UpdateTransform();
		}
		private get
		{
			return m_z;
		}
	}

	public string Name
	{
		get
		{
			return m_object.name;
		}

		set
		{
			m_object.name = value;
		}
	}

	public float Darkening
	{
		set
		{
			m_darkening = value;

			// Any value other than 1 switches from the original shader to the darkened sprite
			// shader, and exactly 1 switches back; a shader set elsewhere is left alone.
			if( ( m_darkening != 1.0f ) && ( Material.shader == OriginalShader ) )
			{
				Material.shader = LevelBase.TheLevelBase.UITuningValues.DarkenedSpriteShader;
			}
			else if( ( m_darkening == 1.0f ) && ( Material.shader == LevelBase.TheLevelBase.UITuningValues.DarkenedSpriteShader ) )
			{
				Material.shader = OriginalShader;
			}

			// Reapplies the stored colour to the material after a possible shader swap.
			Colour = m_colour;

			if( Material.HasProperty( "_Darkening" ) )
			{
				Material.SetFloat( "_Darkening", m_darkening );
			}
		}
	}

	public Material Material
	{
		get
		{
			return m_renderer.material;
		}
		set
		{
			m_renderer.material = value;
		}
	}

	public void SetPosition(int x, int y)
	{
		// Compares against the rounded stored position, so an unchanged call skips
		// UpdateTransform.
		if( (x != Mathf.RoundToInt(m_position.x)) || (y != Mathf.RoundToInt(m_position.y)) )
		{
			m_position.x = x;
			m_position.y = y;
			UpdateTransform();
		}
	}

	public void SetScale(float scaleX, float scaleY)
	{
		if( (scaleX != m_scale.x) || (scaleY != m_scale.y) )
		{
			m_scale.x = scaleX;
			m_scale.y = scaleY;
			UpdateTransform();
		}
	}

	public void SetRect(Rect rect)
	{
		// The rect size becomes a multiple of the texel size: a 128-wide rect over a 64-texel
		// sprite gives scale 2.
		SetScale( rect.width / SizeInTexels.x, rect.height / SizeInTexels.y );
		SetPosition( Mathf.RoundToInt( rect.x ), Mathf.RoundToInt( rect.y ) );
	}

	public float Rotation
	{
		get 
		{
			return m_rotation;
		}
		set
		{
			m_rotation = value;
			m_object.transform.rotation = Quaternion.Euler( 0, 0, m_rotation );
		}
	}

	public void DrawNow()
	{
		float scaleScalingX = ScreenScalingX ? 1.0f : m_deviceScaleFactor;
		float scaleScalingY = ScreenScalingY ? 1.0f : m_deviceScaleFactor;
		float scaleX = scaleScalingX * m_scale.x * SizeInTexels.x * ( m_xFlipped ? -1 : 1 );
		float scaleY = scaleScalingY * m_scale.y * SizeInTexels.y * ( m_yFlipped ? -1 : 1 );

		// The source rect is built from UVs 0, 1 and 2, and the destination flips Y because GUI
		// drawing measures from the top of the screen.
		Rect source = new Rect( UntransformedUVs[0].x, UntransformedUVs[0].y, UntransformedUVs[1].x - UntransformedUVs[0].x, UntransformedUVs[2].y - UntransformedUVs[1].y );
		Vector2 posOffset = RenderPositionOffset();
		float positioningScalingX = ScreenPositioningX ? 1.0f : m_deviceScaleFactor;
		float positioningScalingY = ScreenPositioningY ? 1.0f : m_deviceScaleFactor;
		float posX = ( positioningScalingX * m_position.x ) + posOffset.x;
		float posY = ( positioningScalingY * m_position.y ) + posOffset.y;
		Rect dest = new Rect( posX, Screen.height - posY - scaleY, scaleX, scaleY );

		Graphics.DrawTexture( dest, Material.mainTexture, source, 0, 0, 0, 0, Color.white, Material );
	}

	public Vector2[] UntransformedUVs { get; private set; }
	public Shader Shader 
	{
		get 
		{
			return m_renderer.material.shader;		
		}
		set
		{
			m_renderer.material.shader = value;
		}
	}
	public Shader OriginalShader { get; private set; }

	public void UpdateTransform()
	{
		// Calculate the scaling
		float scaleScalingX = ScreenScalingX ? 1.0f : m_deviceScaleFactor;
		float scaleScalingY = ScreenScalingY ? 1.0f : m_deviceScaleFactor;
		float positioningScalingX = ScreenPositioningX ? 1.0f : m_deviceScaleFactor;
		float positioningScalingY = ScreenPositioningY ? 1.0f : m_deviceScaleFactor;
		float scaleX = scaleScalingX * m_scale.x * SizeInTexels.x * ( m_xFlipped ? -1 : 1 );
		float scaleY = scaleScalingY * m_scale.y * SizeInTexels.y * ( m_yFlipped ? -1 : 1 );

		// Calculate the position
		Vector2 posOffset = RenderPositionOffset();
		// Places the object's centre and subtracts half the screen: with device factor 2, scale 1,
		// 64 texels, x 10 and a 1024-wide screen, scaleX is 128 and posX is 64 + 20 - 512 = -428,
		// before the PC/Mac offset.
		float posX = 0.5f*scaleX + ( positioningScalingX * m_position.x ) - ( 0.5f * Screen.width ) + posOffset.x;
		float posY = 0.5f*scaleY + ( positioningScalingY * m_position.y ) - ( 0.5f * Screen.height ) + posOffset.y;

		// The offset is always from the middle of the object, so a flipped (negative) scale
		// needs the position shifted back by its size.

		if (scaleY < 0)
		{
			posY -= scaleY;
		}
		// Flipped with X scale -128, posX first comes out at -64 + 20 - 512 = -556, and
		// subtracting the scale brings it back to -428, so the flip keeps the same centre.
		if (scaleX < 0)
		{
			posX -= scaleX;
		}

		// Set the position and scale
		m_object.transform.position = new Vector3( posX, posY, Z );
		m_object.transform.localScale = new Vector3( scaleX, scaleY, 1.0f );
	}

	public void Destroy()
	{
		// The material and game object are destroyed and the references nulled, so the sprite
		// cannot be used after this.
		Material material = m_object.transform.renderer.material;
		if( material != null )
		{
			material.mainTexture = null;
			GameObject.Destroy( material );
			m_object.transform.renderer.material = null;
		}

		GameObject.Destroy( m_object );

		m_renderer = null;
		m_mesh = null;
		m_object = null;
	}

	public void SetUVs(Vector2[] uvs)
	{
		UntransformedUVs = uvs;
		m_mesh.uv = uvs;
	}

	private static Vector2 RenderPositionOffset()
	{
		float x = 0.0f;
		float y = 0.0f;

		// On PC and Mac, both draw paths shift every sprite by -0.5 in x and +0.5 in y.
		if( LevelBase.TheLevelBase.RunningOnPCMac )
		{
			x -= 0.5f;
			y += 0.5f;
		}

		return new Vector2( x, y );
	}

	private void Initialise(string name, Transform parent, Material material, Vector2[] uvs, int width, int height, float z, float deviceScaleFactor, bool rotated, float rotation)
	{
		// A rotated sprite is flipped on both axes rather than given a rotation.
		m_xFlipped = m_yFlipped = rotated;

		OriginalShader = material.shader;
		m_mesh = new Mesh { vertices = ms_vertices, triangles = ms_triangles };
		m_colour = Color.white;
		m_rotation = rotation;

		m_object = new GameObject( name ){ layer = (int)Sprite.Layer.UILayer };
		m_object.transform.parent = parent;
		Rotation = rotation;

		MeshFilter meshFilter = (MeshFilter)m_object.AddComponent(typeof(MeshFilter));
		meshFilter.mesh = m_mesh;

		m_renderer = (MeshRenderer)m_object.AddComponent(typeof(MeshRenderer));
		Material = material;

		SetUVs( uvs );

		SizeInTexels = new Vector2( width, height );
		// Setting Z runs UpdateTransform before m_deviceScaleFactor is assigned. SetPosition(0, 0)
		// then matches the zero default and does nothing, but SetScale(1, 1) differs from the zero
		// default and recomputes the transform with the final values.
		Z = z;
		m_deviceScaleFactor = deviceScaleFactor;
		SetPosition(0, 0);
		SetScale(1.0f, 1.0f);
		// m_enabled is still false, so the object stays inactive until Enabled is set true.
		Render = true;
	}

	private bool m_enabled;
	private bool m_render;
	private Vector2 SizeInTexels { get; set; }
	private float m_rotation;
	private GameObject m_object;
	private MeshRenderer m_renderer;
	private Mesh m_mesh;

	private Color m_colour;
	private Vector2 m_position;
	private Vector2 m_scale;
	private float m_z;
	private float m_deviceScaleFactor;

	private float m_darkening;

	private bool m_xFlipped;
	private bool m_yFlipped;

	/// <summary>
	/// A unit quad centred on the origin, used for every sprite's mesh; localScale stretches it to
	/// the pixel size.
	/// </summary>
	private static readonly Vector3[] ms_vertices = new Vector3[]
	{
		new Vector3(-0.5f, -0.5f, 0.0f),
		new Vector3(0.5f, -0.5f, 0.0f),
		new Vector3(0.5f, 0.5f, 0.0f),
		new Vector3(-0.5f, 0.5f, 0.0f),
	};

	private static readonly int[] ms_triangles = new int[]
	{
		0, 2, 1,
		0, 3, 2,
	};
}
