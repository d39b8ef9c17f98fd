/*
 * Loading screen: on wake it prepares localization from the device language and shows the
 * translated "LOADING" label, then a coroutine started in Start loads the "game" scene
 * asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {

	public tk2dSprite loadingIcon;
	public tk2dTextMesh txtLoading;

	AsyncOperation async;

	void Awake() {

        LocalizationManager.i.init(LocalizationManager.GetApplicationSystemLanguage().ToString());
        txtLoading.text = LocalizationManager.i.GetText("LOADING");

    }

	void Start () {

		StartCoroutine(LoadALevel("game"));

    }
    
    // Update is called once per frame
    void Update () {

		if(async != null) {
		}
		
	}

	IEnumerator LoadALevel(string levelName) {

		// Waits one frame before the scene load is started.
		yield return null;
		async = SceneManager.LoadSceneAsync(levelName);
		yield return async;
	}

}
