/*
 * Applies a background to a cell: setPattern stores the id, then sets the tint and the pattern
 * sprite from BackImagePatterns.
 */
using UnityEngine;

public class ResumeCellBackPattern : MonoBehaviour
{

	public UnityEngine.UI.Image _backColorImage;

	public UnityEngine.UI.Image _patternImage;

	/// <summary>
	/// Holds the last id passed to setPattern; an out-of-range id gives white and a new Sprite.
	/// </summary>
	public int g_PatternId;

	public void setPattern(int id)
	{
		this.g_PatternId = id;
		this._backColorImage.color = BackImagePatterns.getBackColor(id);
		this._patternImage.sprite = BackImagePatterns.getPatternSprite(id);
	}
}
