/*
 * Shows a tutorial bubble with the given text on the left or right side by flipping the sign of
 * its x position.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public const int LEFT = 0;

	public void ShowTutorial (int side, string text) {
		transform.Find("text").GetComponent<tk2dTextMesh>().text = text;
		// The absolute value keeps the distance from centre; LEFT makes x negative and any other
		// side makes it positive.
		transform.localPosition = new Vector3(Mathf.Abs(transform.localPosition.x) * (side == LEFT ? -1f : 1f), transform.localPosition.y, transform.localPosition.z);
		gameObject.SetActive(true);
	}
}
