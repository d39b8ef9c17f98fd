/*
 * Destroys its own game object on wake when the shared quality setting is low.
 */
using UnityEngine;

public class DisableWhenLow : MonoBehaviour {

	void Awake () {
		if(CommonScript.i.quality == QUALITY.LOW){
			Destroy(gameObject);
			// Destroy takes effect after this frame, so return ends Awake now.
			return;
		}
	}
}
