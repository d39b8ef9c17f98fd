/*
 * Makes its game object visible again by switching it active when Show is called.
 */
using UnityEngine;

public class AnimatedUI : MonoBehaviour {

	public void Show () {
		gameObject.SetActive(true);
	}
}
