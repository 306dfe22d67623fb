using UnityEngine;

public static class Extensions
{
	/// <summary>
	/// The transform of a UI object as its RectTransform.
	/// </summary>
	public static RectTransform rectTransform(this Transform transform)
	{
		return (RectTransform)transform;
	}
}
