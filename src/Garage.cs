/*
 * Drives the garage screen. On Awake it finds its child UI objects and shows the player's money.
 * It then spawns the default car prefab as its child and loads the selected car's model and paint
 * from the shared CommonScript state. Start opens the map and shows the first tutorial while its
 * saved flag is false. ShowRaceInfo fills the race panel from the chosen race type, tier and
 * length, and RaceClicked hands over to CommonScript to load the race.
 */
using UnityEngine;

public enum RaceType{TIER, QUICK_RACE}
public enum RaceLength{RACE_1_4, RACE_1_2}

public class Garage : MonoBehaviour {

	[HideInInspector]
	public CarSetup carSetup;
	[HideInInspector]
	public Tutorial tutorial;
	tk2dTextMesh txtMoney;
	GameObject objMap, objRaceInfo;

	void Awake () {
		txtMoney = transform.Find("money").GetComponent<tk2dTextMesh>();
		objMap = transform.Find("map").gameObject;
		objRaceInfo = transform.Find("raceInfo").gameObject;
		tutorial = transform.Find("tutorial").GetComponent<Tutorial>();
		UpdateMoney();

		GameObject car = Instantiate(Resources.Load("Cars/DefaultCar", typeof(GameObject)) as GameObject, transform.position, transform.rotation);
		car.transform.parent = transform;
		MyCarController carScript = car.GetComponent<MyCarController>();
		carScript.garage = true;
		// The model and the paint both come from the selected slot: carIDs gives the model, and
		// carData gives the colour type and id.
		carScript.LoadCarModel(CommonScript.i.carIDs[CommonScript.i.carSelected], false);
		CarData data = CommonScript.i.carData[CommonScript.i.carSelected];
		carScript.SetColor(data.colorType, data.colorID);
		carSetup = carScript.carSetup;
	}

	void Start () {
		objMap.SetActive(true);
		if(!CommonScript.i.SaveGetBool("tutorialCompleted1")){
			tutorial.ShowTutorial(Tutorial.LEFT, LocalizationManager.i.GetText("TUTORIAL_1"));
		}
	}

	public void UpdateMoney () {
		txtMoney.text = CommonScript.i.GetMoneyString(CommonScript.i.playerMoney);
	}

	public void ShowRaceInfo () {
		string[] quickRaces = {"EASY", "MEDIUM", "HARD"};
		bool career = CommonScript.i.raceType == RaceType.TIER;
		objRaceInfo.SetActive(true);
		// For quick races raceTier must be 1 to 3, since it indexes quickRaces from zero, so tier
		// 2 shows MEDIUM. A career shows the localised TIER word followed by the number.
		objRaceInfo.transform.Find("race").GetComponent<tk2dTextMesh>().text = career ? LocalizationManager.i.GetText("TIER") + " " + CommonScript.i.raceTier : LocalizationManager.i.GetText(quickRaces[CommonScript.i.raceTier - 1]);
		objRaceInfo.transform.Find("length").GetComponent<tk2dTextMesh>().text = LocalizationManager.i.GetText(CommonScript.i.raceLength == RaceLength.RACE_1_4 ? "MILE_1_4" : "MILE_1_2");
		// The opponent name is read from enemyName at careerProgress; quick races leave it blank.
		objRaceInfo.transform.Find("opponent").GetComponent<tk2dTextMesh>().text = career ? CommonScript.i.enemyName[CommonScript.i.careerProgress] : string.Empty;
	}

	public void RaceClicked () {
		CommonScript.i.LoadGame();
	}
}
