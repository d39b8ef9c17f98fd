/*
 * Drives one selectable race badge on the garage map, with its kind and tier taken from the
 * GameObject's name. Awake sets those, writes the shared race length, and for tier races dims,
 * shrinks or greys the badge from career progress. Each time it is enabled the badge fades in
 * after a delay that grows with its tier, then pulses its scale once. Clicking an open badge
 * stores its race type and tier in CommonScript, calls ShowRaceInfo on the garage and hides the
 * tutorial if it is showing.
 */
using UnityEngine;
using System.Collections;

public class MapItem : MonoBehaviour {

	Garage garage;
	RaceType raceType;
	int raceTier;
	bool locked;
	bool completed;
	tk2dAlphaControl alphaControl;

	void Awake () {
    
		garage = CommonScript.i.garageScript;

		if (name.ToLower().Contains("tier")) {
			
			raceType = RaceType.TIER;

			// Both branches write the same shared race length from the car's tier: tiers below 4
			// get RACE_1_4, others RACE_1_2.
			if (CommonScript.i.garageScript.carSetup.tier < 4) {
				CommonScript.i.raceLength = RaceLength.RACE_1_4;

			} else {
				CommonScript.i.raceLength = RaceLength.RACE_1_2;
			}

			// Digits are tested from 1 upward, so the first match wins; a "tier" name with none of
			// 1 to 5 leaves raceTier at 0.
			if (name.ToLower().Contains("1")) {
				raceTier = 1;
			} else if (name.ToLower().Contains("2")) {
				raceTier = 2;
			} else if (name.ToLower().Contains("3")) {
				raceTier = 3;
			} else if (name.ToLower().Contains("4")) {
				raceTier = 4;
			} else if (name.ToLower().Contains("5")) {
				raceTier = 5;
			}

            // Integer division counts finished groups of five. With careerProgress 7 the value is
            // 1: tier 1 is completed (1 > 0), tier 2 is open (1 == 1) and tier 3 is locked (1 <
            // 2).
            if (CommonScript.i.careerProgress / 5 < raceTier - 1) {
				//locked
				transform.Find("badge").gameObject.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
				transform.Find("glow").gameObject.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f,0.6f);
				locked = true;
				// Locked badges stay at half size, so the later pulse scales from this reduced
				// size.
				transform.localScale = Vector3.one * 0.5f;
				transform.Find("particles").gameObject.SetActive(false);

			} else if (CommonScript.i.careerProgress / 5 > raceTier - 1) {
				transform.Find("badge").gameObject.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f);
				transform.Find("particles").gameObject.SetActive(false);
				completed = true;
			}

		} else {

			if (CommonScript.i.garageScript.carSetup.tier < 4) {
				CommonScript.i.raceLength = RaceLength.RACE_1_4;

			} else {
				CommonScript.i.raceLength = RaceLength.RACE_1_2;
			}

			raceType = RaceType.QUICK_RACE;

			// A quick-race name without "easy", "medium" or "hard" leaves raceTier at 0, so its
			// fade has no tier delay.
			if (name.ToLower().Contains("easy")) {
				raceTier = 1;
			} else if (name.ToLower().Contains("medium")) {
				raceTier = 2;
			} else if (name.ToLower().Contains("hard")) {
				raceTier = 3;
			}
		}

		alphaControl = GetComponent<tk2dAlphaControl>();
		alphaControl.initLists();
	}

	/// <summary>
	/// Relies on Awake having already set alphaControl.
	/// </summary>
	void OnEnable() {
		alphaControl.setAlpha(0f);
		StartCoroutine(Fade());
	}

	IEnumerator Fade() {

		// Staggers the badges by tier; a quick race adds 0.5 s, so tier 3 waits 0.3 + 0.5 = 0.8 s.
		yield return new WaitForSeconds(0.1f * raceTier);

		if (raceType == RaceType.QUICK_RACE) {
			yield return new WaitForSeconds(0.5f);
		}

		StartCoroutine(alphaControl.Fade(0f, 1f, 0.4f));
		StartCoroutine(AnimateScale(transform, 1.2f, 0.6f));
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void OnClicked() {

		// Locked and completed badges ignore clicks and leave the shared race settings untouched.
		if (locked || completed) {
			return;
		}

		CommonScript.i.raceType = raceType;
		CommonScript.i.raceTier = raceTier;

		garage.ShowRaceInfo ();

		if (CommonScript.i.garageScript.tutorial.gameObject.activeInHierarchy) {
			CommonScript.i.garageScript.tutorial.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Spends half of targetDuration scaling x and y up to targetScale times the starting size and
	/// half scaling back, leaving z as it was; with 0.6 and 1.2, that is 0.3 s up to 1.2x and 0.3 s
	/// back. SmoothStep clamps its fraction, so the last frame cannot overshoot.
	/// </summary>
	IEnumerator AnimateScale(Transform t, float targetScale, float targetDuration) {

		float duration = 0;

		Vector3 defaultScale = transform.localScale;

		while (duration < targetDuration * 0.5f) {
			
			duration += Time.deltaTime;
			
			t.transform.localScale = new Vector3 (Mathf.SmoothStep (defaultScale.x, defaultScale.x * targetScale, duration / (targetDuration * 0.5f)), 
				Mathf.SmoothStep (defaultScale.y, defaultScale.y * targetScale, duration / (targetDuration * 0.5f)), 
				defaultScale.z);
			
			yield return null;
		}
		
		duration = 0;
		
		while (duration < targetDuration * 0.5f) {
			
			duration += Time.deltaTime;
			
			t.transform.localScale = new Vector3 (Mathf.SmoothStep (defaultScale.x * targetScale, defaultScale.x, duration / (targetDuration * 0.5f)), 
				Mathf.SmoothStep (defaultScale.y * targetScale, defaultScale.y, duration / (targetDuration * 0.5f)), 
				defaultScale.z);
			
			yield return null;
		}
	}
}
