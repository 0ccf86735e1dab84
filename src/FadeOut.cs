/*
 * Fades the whole screen through an overlay of Texture2D.blackTexture: DoFadeOut takes it from
 * clear to opaque over speed frames and DoFadeIn from opaque to clear, each calling its OnEndFade
 * once when done. After a fade out the overlay stays opaque until a fade in. A fade enables the
 * component, and a disabled FadeOut draws nothing.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour
{
	public delegate void OnEndFade();
	OnEndFade onEnd;

	float alpha;
	int frames, framesLeft;
	bool toOpaque;

	public bool isFading()
	{
		return framesLeft > 0;
	}

	public void DoFadeOut(int speed, OnEndFade _onEnd)
	{
		Fade(speed, true, _onEnd);
	}

	public void DoFadeIn(int speed, OnEndFade _onEnd)
	{
		Fade(speed, false, _onEnd);
	}

	void Fade(int speed, bool _toOpaque, OnEndFade _onEnd)
	{
		frames = framesLeft = System.Math.Max(speed, 1);
		toOpaque = _toOpaque;
		onEnd = _onEnd;
		enabled = true;
	}

	void Update()
	{
		if (framesLeft == 0)
			return;
		framesLeft--;
		alpha = (float)(frames - framesLeft) / frames;
		if (!toOpaque)
			alpha = 1 - alpha;
		if (framesLeft == 0)
			onEnd();
	}

	void OnGUI()
	{
		if (alpha <= 0)
			return;
		Color c = GUI.color;
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.blackTexture);
		GUI.color = c;
	}
}
