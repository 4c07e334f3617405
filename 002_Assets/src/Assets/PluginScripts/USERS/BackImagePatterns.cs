/*
 * Lazily created singleton that maps a numeric pattern id to a background sprite name and a tint
 * color, kept in two parallel sixteen-entry tables. getPatternSprite loads the named sprite from
 * "resume/resume_parts" through SpriteManager, getBackColor returns the tint, and getPatternLength
 * reports the sprite table size. Ids at or above a table's length fall back to a new Sprite or to
 * white.
 */
using UnityEngine;

public class BackImagePatterns
{

	/// <summary>
	/// Created on the first getInstance call.
	/// </summary>
	private static BackImagePatterns m_Instance;

	/// <summary>
	/// Ids 0 to 7 use pattern01 and ids 8 to 15 use pattern02.
	/// </summary>
	private string[] m_ImagePathList = new string[]
	{
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern01", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02", 
		"resumebg_pattern02"
	};

	/// <summary>
	/// Indexed by the same id; the second eight colors repeat the first eight, so ids n and n+8
	/// share a tint and differ only in pattern.
	/// </summary>
	private Color[] m_BackColorList = new Color[]
	{
		new Color(1f, 0.5058824f, 0.5058824f), 
		new Color(0.47843137f, 0.6862745f, 0.972549f), 
		new Color(0.4745098f, 0.9098039f, 0.59607846f), 
		new Color(0.7529412f, 0.6666667f, 0.99607843f), 
		new Color(1f, 0.9254902f, 0.30980393f), 
		new Color(0.9882353f, 0.627451f, 0.80784315f), 
		new Color(0.7019608f, 0.7019608f, 0.7019608f), 
		new Color(1f, 1f, 1f), 
		new Color(1f, 0.5058824f, 0.5058824f), 
		new Color(0.47843137f, 0.6862745f, 0.972549f), 
		new Color(0.4745098f, 0.9098039f, 0.59607846f), 
		new Color(0.7529412f, 0.6666667f, 0.99607843f), 
		new Color(1f, 0.9254902f, 0.30980393f), 
		new Color(0.9882353f, 0.627451f, 0.80784315f), 
		new Color(0.7019608f, 0.7019608f, 0.7019608f), 
		new Color(1f, 1f, 1f)
	};

	public static Sprite getPatternSprite(int id)
	{
		// Only the upper bound is compared here.
		if (id >= BackImagePatterns.getInstance().m_ImagePathList.Length)
		{
			return new Sprite();
		}
		return SpriteManager.GetSprite(SpriteManager.Atlas.None, BackImagePatterns.getInstance().m_ImagePathList[id], "resume/resume_parts");
	}

	public static BackImagePatterns getInstance()
	{
		if (BackImagePatterns.m_Instance == null)
		{
			BackImagePatterns.m_Instance = new BackImagePatterns();
		}
		return BackImagePatterns.m_Instance;
	}

	public static Color getBackColor(int id)
	{
		if (id >= BackImagePatterns.getInstance().m_BackColorList.Length)
		{
			return Color.white;
		}
		return BackImagePatterns.getInstance().m_BackColorList[id];
	}

	public static int getPatternLength()
	{
		return BackImagePatterns.getInstance().m_ImagePathList.Length;
	}
}
