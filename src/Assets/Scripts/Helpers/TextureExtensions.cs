/*
 * Reports whether a texture's pixel format carries alpha.
 */
using UnityEngine;

public static class TextureExtensions
{
	public static bool HasAlpha(this Texture texture)
	{
		var texture2D = texture as Texture2D;
		// Anything that is not a Texture2D, including null, reports no alpha.
		if (texture2D == null)
		{
			return false;
		}
		switch (texture2D.format)
		{
			case TextureFormat.PVRTC_RGBA2:
			case TextureFormat.PVRTC_RGBA4:
			case TextureFormat.ATC_RGBA8:
			case TextureFormat.Alpha8:
			case TextureFormat.ARGB4444:
			case TextureFormat.RGBA32:
			case TextureFormat.ARGB32:
			case TextureFormat.DXT5:
				return true;
			// Formats not listed report no alpha.
			default:
				return false;
		}
	}
}
