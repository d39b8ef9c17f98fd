/*
 * Fades every tk2d sprite and text under this object together, scaling each one's own starting
 * alpha. initLists must run first to capture those alphas. setAlpha multiplies them by a common
 * factor, and the Fade coroutines step that factor over time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tk2dAlphaControl : MonoBehaviour {

	List<tk2dBaseSprite> sprites = new List<tk2dBaseSprite>();
	List<tk2dTextMesh> texts = new List<tk2dTextMesh>();
	/// <summary>
	/// Sprite alphas come first, then text alphas, in list order, so setAlpha can walk both lists
	/// with one shared index.
	/// </summary>
	List<float> alphas = new List<float>();

	public void initLists () {
		sprites = new List<tk2dBaseSprite>(GetComponentsInChildren<tk2dBaseSprite>());
		texts = new List<tk2dTextMesh>(GetComponentsInChildren<tk2dTextMesh>());
		alphas = sprites.ConvertAll(sprite => sprite.color.a);
		alphas.AddRange(texts.ConvertAll(text => text.color.a));
	}

	public void setAlpha (float alpha) {
		int i = 0;
		foreach(tk2dBaseSprite sprite in sprites){
			Color color = sprite.color;
			color.a = alpha * alphas[i++];
			sprite.color = color;
		}
		foreach(tk2dTextMesh text in texts){
			Color color = text.color;
			color.a = alpha * alphas[i++];
			text.color = color;
		}
	}

	public IEnumerator Fade (float from, float to, float duration) {
		// time / duration runs from 0 toward 1, and the final setAlpha(to) lands exactly on the
		// target; a zero duration skips straight to it.
		for(float time = 0f; time < duration; time += Time.deltaTime){
			setAlpha(Mathf.Lerp(from, to, time / duration));
			yield return null;
		}
		setAlpha(to);
	}

	public IEnumerator DelayedFade (float from, float to, float duration, float delay) {
		yield return new WaitForSeconds(delay);
		// Fade runs inline here, so one coroutine covers both the delay and the fade.
		IEnumerator fade = Fade(from, to, duration);
		while(fade.MoveNext())yield return fade.Current;
	}
}
