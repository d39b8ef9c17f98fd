/*
 * Sets up shared game state when the "Common" object wakes. It picks a render quality level,
 * builds the per-car upgrade tables, then either loads saved progress from PlayerPrefs or seeds
 * first-launch defaults, and starts localization. Next it loads the garage and game prefabs in the
 * background and shows the garage. LoadGarage and LoadGame swap between those two instances,
 * destroying the other and restarting music on the first AudioSource. GetStatValue turns a
 * CarSetup plus the saved upgrade states into the numbers shown for each stat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public enum QUALITY{LOW, HIGH}
[RequireComponent(typeof (AudioSource))]
public class CommonScript : MonoBehaviour {

	private static CommonScript instance;
	public static CommonScript i{
		get{
			// The first access looks up the object named Common. Awake also assigns instance, so
			// only calls made before that Awake go through GameObject.Find.
			if(instance==null)instance = GameObject.Find("Common").GetComponent<CommonScript>();
			return instance;
		}
	}

	public Cinemachine.CinemachineTargetGroup targetCameraGroup;

	public AudioClip[] sndKnock;

	public AudioClip gameMusic, menuMusic;
	[HideInInspector]
	public CareerConfig careerConfig;
	[HideInInspector]
	public float screenRatio;
	GameObject prefabGarage, prefabGame;


	[HideInInspector]
	public Garage garageScript;
	[HideInInspector]
	public Game gameScript;

	[HideInInspector]
	public int carSelected=0, careerProgress=5;
	[HideInInspector]
	public bool kmh = true;
	[HideInInspector]
	public int[] carIDs;
	[HideInInspector]
	public CarData[] carData;

	[HideInInspector]
	public RaceLength raceLength;
	[HideInInspector]
	public RaceType raceType;
	[HideInInspector]
	public int raceTier = 0;
	[HideInInspector]
	public int playerMoney = 0;

	[HideInInspector]
	public float groundPos;

	public QUALITY quality;
	[HideInInspector]
	public bool activeAnimation;
	[HideInInspector]
	public bool showRate;

	public Shader rotateRefShader, rotateRefShaderTransp;
	public Color[] glossyColors,satinColors,neonColors;
	public Gradient[] polarizedColors;
	public Material polarizedMaterial;
	public Cubemap cubemapGame, cubemapGameMatt, cubemapGarage;

	[HideInInspector]
	public Dictionary<UPGRADE, float[]> upgradePrice = new Dictionary<UPGRADE, float[]>();

	public string[] enemyName = {"Efren", "Jennifer", "Wendy", "Franky", "Chester", "Greg", "Joan", "Billy", "Jeff", "Rick", "Kapil", "Dorothy", "Ralf", "Henry", "Skid", "Andrew", "Anastasia", "Earl", "Johnny", "Blaze", "Jasmin", "Thomas", "Kim", "Phil", "Stig"};

	public float resolutionAspect = 0.5f;

	void Awake () {
		SetQuality();
		// Reassigning the array here replaces any names set in the inspector with this fixed list.
		enemyName = new string[]{"Efren", "Jennifer", "Wendy", "Franky", "Chester", "Greg", "Joan", "Billy", "Jeff", "Rick", "Kapil", "Dorothy", "Ralf", "Henry", "Skid", "Andrew", "Anastasia", "Earl", "Johnny", "Blaze", "Jasmin", "Thomas", "Kim", "Phil", "Stig"};

		// Index 0 is used for music and index 1 for one-shot sounds throughout the class.
		audioSource=gameObject.GetComponents<AudioSource>();

		careerConfig = GetComponent<CareerConfig>();


		// The position in this array is the car's index in carData and in every save key; the
		// stored numbers become CarData.id.
		carIDs = new int[]{16, 25, 33, 53, 19, 37, 39, 51, 13, 3, 60, 12, 14, 8, 23, 42, 43};

		upgradePrice.Add(UPGRADE.ENGINE, new float[]{0.037f, 0.074f, 0.111f, 0.223f, 0.297f});
		upgradePrice.Add(UPGRADE.GEARBOX, new float[]{0.03f, 0.06f, 0.09f, 0.18f, 0.24f});
		upgradePrice.Add(UPGRADE.NITRO, new float[]{0.028f, 0.054f, 0.081f, 0.162f, 0.217f});
		upgradePrice.Add(UPGRADE.TYRES, new float[]{0.017f, 0.034f, 0.051f, 0.103f, 0.137f});
		upgradePrice.Add(UPGRADE.WEIGHT, new float[]{0.02f, 0.04f, 0.06f, 0.12f, 0.16f});

		careerProgress = 0;

		// Divides the aspect ratio by 1.777…, so 1920x1080 gives about 1.0 and 2400x1080 gives
		// 2.222/1.777 ≈ 1.25.
		screenRatio = (float)Screen.width / Screen.height / 1.777777777f;
		Debug.Log(Screen.height + " screen ratio " + screenRatio);
		Application.targetFrameRate = 60;
		// Must run before LoadGameData, because LoadCar writes into the carData entries created
		// here.
		InitCarData();

		// The "init" key is missing on first launch, so LoadGameData returns false and defaults
		// are saved: music and sounds on, 800 money, all cars in their initial state.
		if(!LoadGameData()){
			music = true;
			sounds = true;
			SaveSettings();
			playerMoney = 800;
			SaveSetBool("init", true);
			SaveGameData();
		}
		LocalizationManager.i.init(LocalizationManager.GetApplicationSystemLanguage().ToString());

		instance = this;


		// The coroutine ends by calling LoadGarage, so no scene exists until both prefabs have
		// loaded.
		StartCoroutine(LoadAsyncGame());
	}

	/// <summary>
	/// On the first run the level is decided and stored, and later runs only read the stored flag.
	/// The original resolution is saved before any downscaling so SetOriginalResolution can restore
	/// it.
	/// </summary>
	void SetQuality(){
		if(!SaveGetBool("QualityInit")){
			PlayerPrefs.SetInt("OriginalWidth", Screen.width);
			PlayerPrefs.SetInt("OriginalHeight", Screen.height);
			
			if(LowGPU()){
				quality = QUALITY.LOW;
			} else {
				quality = QUALITY.HIGH;
			}
			// The screen-height and memory checks force LOW even when LowGPU returned false.
			if(Screen.height<=320)quality = QUALITY.LOW;
			if(SystemInfo.systemMemorySize<1200)quality = QUALITY.LOW;

			if(quality==QUALITY.LOW){
				SetMaxDPI(250);
			}
			SaveSetBool("LowQuality", quality==QUALITY.LOW);
			SaveSetBool("QualityInit", true);
		} else {
			if(SaveGetBool("LowQuality")){
				quality = QUALITY.LOW;
			} else {
				quality = QUALITY.HIGH;
			}
			if(quality==QUALITY.LOW){
				SetMaxDPI(250);
			}
		}

		
	}

	public void SetOriginalResolution(){
		Screen.SetResolution(PlayerPrefs.GetInt("OriginalWidth"),PlayerPrefs.GetInt("OriginalHeight"), true);
	}

	/// <summary>
	/// Scales both sides by maxDPI/dpi. For example, 500 dpi at 1440x2560 with a cap of 250 becomes
	/// 720x1280. A reported dpi of 0 leaves the resolution alone, and DPI is recorded either way.
	/// </summary>
	public void SetMaxDPI(int maxDPI){
		DPI = Screen.dpi;
		if(Screen.dpi > maxDPI){
			Screen.SetResolution((int)(Screen.width*(maxDPI/Screen.dpi)), (int)(Screen.height*(maxDPI/Screen.dpi)), true);
		}
	}

	/// <summary>
	/// Matches by lowercase substring. Adreno counts as low only for the listed model numbers, Mali
	/// is never low, PowerVR is low only for SGX, and any other device name counts as low.
	/// </summary>
	public bool LowGPU(){
		if(SystemInfo.graphicsDeviceName.ToLower().Contains("adreno")){
			if(	SystemInfo.graphicsDeviceName.ToLower().Contains("320") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("130") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("200") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("203") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("205") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("302") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("304") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("305") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("306") ||
				SystemInfo.graphicsDeviceName.ToLower().Contains("308")){
				return true;
			} else {
				return false;
			}
		}else if(SystemInfo.graphicsDeviceName.ToLower().Contains("mali")){
			return false;
		}else if(SystemInfo.graphicsDeviceName.ToLower().Contains("powervr")){
			if(SystemInfo.graphicsDeviceName.ToLower().Contains("sgx")){
				return true;
			} else {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every upgrade kind gets levels 0–4 set to LOCKED except level 0, which becomes BUY. Only car
	/// index 0 starts owned, with a glossy colour 7.
	/// </summary>
	void InitCarData(){
		carData = new CarData[carIDs.Length];
		for(int i=0; i<carData.Length; i++){
			carData[i] = new CarData();
			carData[i].id = carIDs[i];

			for(int j=0; j<5; j++)carData[i].upgrade[UPGRADE.ENGINE][j] = UPGRADE_STATE.LOCKED;
			for(int j=0; j<5; j++)carData[i].upgrade[UPGRADE.GEARBOX][j] = UPGRADE_STATE.LOCKED;
			for(int j=0; j<5; j++)carData[i].upgrade[UPGRADE.NITRO][j] = UPGRADE_STATE.LOCKED;
			for(int j=0; j<5; j++)carData[i].upgrade[UPGRADE.TYRES][j] = UPGRADE_STATE.LOCKED;
			for(int j=0; j<5; j++)carData[i].upgrade[UPGRADE.WEIGHT][j] = UPGRADE_STATE.LOCKED;

			carData[i].upgrade[UPGRADE.ENGINE][0] = UPGRADE_STATE.BUY;
			carData[i].upgrade[UPGRADE.GEARBOX][0] = UPGRADE_STATE.BUY;
			carData[i].upgrade[UPGRADE.NITRO][0] = UPGRADE_STATE.BUY;
			carData[i].upgrade[UPGRADE.TYRES][0] = UPGRADE_STATE.BUY;
			carData[i].upgrade[UPGRADE.WEIGHT][0] = UPGRADE_STATE.BUY;
		}
		carData[0].owned = true;
		carData[0].colorType = ColorType.GLOSSY;
		carData[0].colorID = 7;
	}

	/// <summary>
	/// The "-i" skips commas already inserted. For example, 1234567 gives n=2: a comma goes in at 4
	/// to make "1234,567", then at 8-6-1=1 to make "1,234,567", and the result is "$1,234,567".
	/// </summary>
	public string GetMoneyString(int value){
		string result = value.ToString();
		for(int i=0, n=(result.Length-1)/3; i<n; i++){
			result = result.Insert(result.Length - (i+1)*3-i, ",");
		}
		return result.Insert(0, "$");
	}

	/// <summary>
	/// The garage is placed at (100,100,100), and groundPos is set to match that height. Resetting
	/// time after playMusic restarts the clip, because playMusic skips Play when the source is
	/// already playing.
	/// </summary>
	public void LoadGarage(){
		if(gameScript!=null)Destroy(gameScript.gameObject);
		garageScript = Instantiate(prefabGarage, Vector3.one*100, Quaternion.identity).GetComponent<Garage>();
		groundPos = 99.839f;
		playMusic(menuMusic, 0.3f);
		audioSource[0].time = 0;
	}

	/// <summary>
	/// Mirrors LoadGarage, but places the game at the origin with a ground height of 0.01.
	/// </summary>
	public void LoadGame(){
		if(garageScript!=null)Destroy(garageScript.gameObject);
		gameScript = Instantiate(prefabGame, Vector3.zero, Quaternion.identity).GetComponent<Game>();
		groundPos = .01f;
		playMusic(gameMusic, 0.3f);
		audioSource[0].time = 0;
	}

	void Update(){


		// Adds 100000 money and refreshes the garage display, so it relies on garageScript being
		// set.
		if(Input.GetKeyDown(KeyCode.Keypad0)){
			i.playerMoney+=100000;
			garageScript.UpdateMoney();
		}

	}

	/// <summary>
	/// A target of -1 gives the current stat: each OWNED or EQUIPPED level adds its step, and the
	/// loop stops at the EQUIPPED one. A target of 0 or more previews levels 0..target whatever
	/// their state. Steps are a share of the base value, not compounded. For example, mass 1000
	/// with levels 0 and 1 OWNED and level 2 EQUIPPED gives 1000-3*50=850.
	/// </summary>
	public float GetStatValue(CarSetup setup, CarData data, STAT stat, UPGRADE upgradeSelected = UPGRADE.ENGINE, int target = -1){
		float result = 0;
		if(stat==STAT.WEIGHT){
			result = setup._mass;
			for(int i=0; i<data.upgrade[UPGRADE.WEIGHT].Length; i++){
				if(((target==-1 && (data.upgrade[UPGRADE.WEIGHT][i]==UPGRADE_STATE.OWNED || data.upgrade[UPGRADE.WEIGHT][i]==UPGRADE_STATE.EQUIPPED)) ||
					(i<=target && target>=0))
					){
					result-=setup._mass*0.05f;
					if(data.upgrade[UPGRADE.WEIGHT][i]==UPGRADE_STATE.EQUIPPED && target==-1)break;
				}
			}
		} else if(stat==STAT.POWER){
			// Engine levels add 2% torque each and nitro levels 1%. When previewing one of them,
			// the other counts its current levels. For example, torque 400 with engine levels 0
			// OWNED and 1 EQUIPPED, previewing NITRO at target 2, gives 400+8+8+3*4=428.
			result = setup._maxEngineTorque;
			for(int i=0; i<data.upgrade[UPGRADE.ENGINE].Length; i++){
				if(((target==-1 || upgradeSelected==UPGRADE.NITRO) && (data.upgrade[UPGRADE.ENGINE][i]==UPGRADE_STATE.OWNED || data.upgrade[UPGRADE.ENGINE][i]==UPGRADE_STATE.EQUIPPED)) ||
					(i<=target && target>=0 && upgradeSelected==UPGRADE.ENGINE)
					){
					result+=setup._maxEngineTorque*0.02f;
					if(data.upgrade[UPGRADE.ENGINE][i]==UPGRADE_STATE.EQUIPPED && (target==-1 || upgradeSelected==UPGRADE.NITRO))break;
				}
			}
			for(int i=0; i<data.upgrade[UPGRADE.NITRO].Length; i++){
				
				if(((target==-1 || upgradeSelected==UPGRADE.ENGINE) && (data.upgrade[UPGRADE.NITRO][i]==UPGRADE_STATE.OWNED || data.upgrade[UPGRADE.NITRO][i]==UPGRADE_STATE.EQUIPPED)) ||
					(i<=target && target>=0 && upgradeSelected==UPGRADE.NITRO)
					){
					result+=setup._maxEngineTorque*0.01f;
				}
				if(data.upgrade[UPGRADE.NITRO][i]==UPGRADE_STATE.EQUIPPED && (target==-1 || upgradeSelected==UPGRADE.ENGINE))break;
			}
		} else if(stat==STAT.GRIP){
			result = setup._grip;
			for(int i=0; i<data.upgrade[UPGRADE.TYRES].Length; i++){
				if(((target==-1 && (data.upgrade[UPGRADE.TYRES][i]==UPGRADE_STATE.OWNED || data.upgrade[UPGRADE.TYRES][i]==UPGRADE_STATE.EQUIPPED)) ||
					(i<=target && target>=0))
					){
					result+=setup._grip*0.05f;
					if(data.upgrade[UPGRADE.TYRES][i]==UPGRADE_STATE.EQUIPPED && target==-1)break;
				}
			}
		} else if(stat==STAT.SHIFTING){
			// Gearbox levels subtract a flat 0.02 rather than a share, so a 0.3 delay with three
			// levels becomes 0.24.
			result = setup._shiftingDelay;
			for(int i=0; i<data.upgrade[UPGRADE.GEARBOX].Length; i++){
				if(((target==-1 && (data.upgrade[UPGRADE.GEARBOX][i]==UPGRADE_STATE.OWNED || data.upgrade[UPGRADE.GEARBOX][i]==UPGRADE_STATE.EQUIPPED)) ||
					(i<=target && target>=0))
					){
					result-=0.02f;
					if(data.upgrade[UPGRADE.GEARBOX][i]==UPGRADE_STATE.EQUIPPED && target==-1)break;
				}
			}
		}
		return result;
	}

	public int GetOwnedCars(){
		int result = 0;
		for(int i=0; i<carData.Length; i++){
			if(carData[i].owned)result++;
		}
		return result;
	}

	#region SAVING AND LOADING


	//*******************************	Guardar y cargar datos		(info coches, dinero, settings) ****************************

	public void SaveCar(int id){
		// Keys use the carData index, not the id from carIDs, for example
		// "carData[3].upgrade[UPGRADE.NITRO][2]". Enum values are stored as their ints.
		SaveSetBool("carData["+id+"].owned", carData[id].owned);
		PlayerPrefs.SetInt("carData["+id+"].colorType", (int)carData[id].colorType);
		PlayerPrefs.SetInt("carData["+id+"].colorID", carData[id].colorID);
		for(int j=0; j<5; j++){
			PlayerPrefs.SetInt("carData["+id+"].upgrade[UPGRADE.ENGINE]["+j+"]", (int)carData[id].upgrade[UPGRADE.ENGINE][j]);
			PlayerPrefs.SetInt("carData["+id+"].upgrade[UPGRADE.GEARBOX]["+j+"]", (int)carData[id].upgrade[UPGRADE.GEARBOX][j]);
			PlayerPrefs.SetInt("carData["+id+"].upgrade[UPGRADE.NITRO]["+j+"]", (int)carData[id].upgrade[UPGRADE.NITRO][j]);
			PlayerPrefs.SetInt("carData["+id+"].upgrade[UPGRADE.TYRES]["+j+"]", (int)carData[id].upgrade[UPGRADE.TYRES][j]);
			PlayerPrefs.SetInt("carData["+id+"].upgrade[UPGRADE.WEIGHT]["+j+"]", (int)carData[id].upgrade[UPGRADE.WEIGHT][j]);
		}
	}
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so an unsaved car reads as not owned, with
	/// every enum field cast from 0.
	/// </summary>
	public void LoadCar(int id){
		carData[id].owned = SaveGetBool("carData["+id+"].owned");
		carData[id].colorType = (ColorType)PlayerPrefs.GetInt("carData["+id+"].colorType");
		carData[id].colorID = PlayerPrefs.GetInt("carData["+id+"].colorID");
		for(int j=0; j<5; j++){
			carData[id].upgrade[UPGRADE.ENGINE][j] = (UPGRADE_STATE)PlayerPrefs.GetInt("carData["+id+"].upgrade[UPGRADE.ENGINE]["+j+"]");
			carData[id].upgrade[UPGRADE.GEARBOX][j] = (UPGRADE_STATE)PlayerPrefs.GetInt("carData["+id+"].upgrade[UPGRADE.GEARBOX]["+j+"]");
			carData[id].upgrade[UPGRADE.NITRO][j] = (UPGRADE_STATE)PlayerPrefs.GetInt("carData["+id+"].upgrade[UPGRADE.NITRO]["+j+"]");
			carData[id].upgrade[UPGRADE.TYRES][j] = (UPGRADE_STATE)PlayerPrefs.GetInt("carData["+id+"].upgrade[UPGRADE.TYRES]["+j+"]");
			carData[id].upgrade[UPGRADE.WEIGHT][j] = (UPGRADE_STATE)PlayerPrefs.GetInt("carData["+id+"].upgrade[UPGRADE.WEIGHT]["+j+"]");
		}
	}
	/// <summary>
	/// Loops over carIDs.Length, which matches carData's length because InitCarData sizes carData
	/// from carIDs.
	/// </summary>
	public void LoadCars(){
		for(int i=0; i<carIDs.Length; i++)LoadCar(i);
	}
	public void SaveCars(){
		for(int i=0; i<carIDs.Length; i++)SaveCar(i);
	}



	/// <summary>
	/// Saves money, progress, the selected car and all cars. Settings are written separately by
	/// SaveSettings.
	/// </summary>
	public void SaveGameData(){
		SavePlayerData();
		SaveCars();
	}

	/// <summary>
	/// Only the "init" flag decides whether saved data exists. A false result tells Awake to seed
	/// defaults.
	/// </summary>
	public bool LoadGameData(){
		if(SaveGetBool("init")){
			playerMoney = PlayerPrefs.GetInt("playerMoney");
			careerProgress = PlayerPrefs.GetInt("careerProgress");
			carSelected = PlayerPrefs.GetInt("carSelected");

			LoadSettings();
			LoadCars();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Saves just the currently selected car.
	/// </summary>
	public void SaveCar(){
		SaveCar(carSelected);
	}

	public void SavePlayerData(){
		PlayerPrefs.SetInt("playerMoney", playerMoney);
		PlayerPrefs.SetInt("careerProgress", careerProgress);
		PlayerPrefs.SetInt("carSelected", carSelected);
	}

	public void SaveSettings(){
		SaveSetBool("music", music);
		SaveSetBool("sounds", sounds);
		SaveSetBool("kmh", kmh);
	}
	public void LoadSettings(){
		music = SaveGetBool("music");
		sounds = SaveGetBool("sounds");
		kmh = SaveGetBool("kmh");
	}

	/// <summary>
	/// Bools are stored as 1 or 0. SaveGetBool treats a missing key, or any int other than 1, as
	/// false.
	/// </summary>
	public void SaveSetBool(string name, bool value){
		PlayerPrefs.SetInt(name, value? 1 : 0);
	}

	public bool SaveGetBool(string name){
		return PlayerPrefs.GetInt(name)==1? true : false;
	}
	

	#endregion
	#region MUSIC AND SOUND
	[HideInInspector]
	public bool music = true, sounds=true;
	[HideInInspector]
	public AudioSource[] audioSource;
	public void ChangeToGameMusic(){
		StartCoroutine(ChangeToGame());
	}

	/// <summary>
	/// Fades out at one volume unit per second, switches to the game clip starting 12.5 seconds in,
	/// then fades up to 0.3. With music off, the multiplier of 0 makes both loops exit at once.
	/// </summary>
	public IEnumerator ChangeToGame(){
		while(audioSource[0].volume * (music? 1f : 0f) > 0){
			audioSource[0].volume -= Time.deltaTime;
			yield return null;
		}
		audioSource[0].clip = gameMusic;
		audioSource[0].time = 12.5f;
		audioSource[0].Play();
		while(audioSource[0].volume < 0.3f * (music? 1f : 0f)){
			audioSource[0].volume += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Fetches the sources again on every call. With music off it plays at volume 0 instead of
	/// stopping.
	/// </summary>
	public void playMusic(AudioClip clip, float volume){
		audioSource=gameObject.GetComponents<AudioSource>();
		if(audioSource[0]){
			audioSource[0].clip = clip;
			audioSource[0].volume = volume * (music? 1f : 0f);
			if(!audioSource[0].isPlaying)audioSource[0].Play();
		}else{
			audioSource=gameObject.GetComponents<AudioSource>();
			playMusic(clip, volume);
		}
	}

	/// <summary>
	/// Uses the second AudioSource, so the object needs at least two, and nothing plays while
	/// sounds is off.
	/// </summary>
	public void playSound(AudioClip clip, float volume){
		if(sounds)audioSource[1].PlayOneShot(clip, volume);
	}

	#endregion

	#region TIMESCALE
	/// <summary>
	/// Resets timeScale to 1.0f and sets fixedDeltaTime back to 0.02f.
	/// </summary>
	public static void ResetTimeScale() {
	        // 0.02 is the step that SetTimeScale scales, so this undoes any earlier call.
	        UnityEngine.Time.timeScale = 1.0f;

		UnityEngine.Time.fixedDeltaTime = 0.02f;
	}
	/// <summary>
	/// Sets the timeScale to whatever value you want and changes .02f to match.
	/// </summary>
	/// <param name="scale">Time Scale value to be used - recommended from 0.0f - 1.0f</param>
	public static void SetTimeScale(float scale) {
	        // Scales the physics step with time, so a scale of 0.5 gives 0.01 and keeps the same
	        // number of physics steps per scaled second.
	        UnityEngine.Time.timeScale = scale;

		UnityEngine.Time.fixedDeltaTime = UnityEngine.Time.timeScale * 0.02f;
	}
	#endregion



	[HideInInspector]
	public float DPI;

	public tk2dTextMesh loadingText;
	public tk2dSlicedSprite loadingSprite;
	public GameObject objLoading;
	/// <summary>
	/// The garage prefab loads first without updating the bar. The game prefab's progress then
	/// drives the bar width up to 396 at height 46. prefabGame must be set before LoadGame is
	/// called, which this order ensures before the garage appears.
	/// </summary>
	public IEnumerator LoadAsyncGame(){
		loadingSprite.dimensions = new Vector2(0, 46);
		ResourceRequest request = Resources.LoadAsync("Prefabs/Garage", typeof(GameObject));
		while(!request.isDone){
			yield return null;
		}
		prefabGarage = request.asset as GameObject;
		request = Resources.LoadAsync("Prefabs/Game", typeof(GameObject));
		while(!request.isDone){
			loadingSprite.dimensions = new Vector2(396 * request.progress, 46);
			yield return null;
		}
		prefabGame = request.asset as GameObject;
		objLoading.SetActive(false);
		LoadGarage();
	}
}
