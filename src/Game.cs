/*
 * Runs one two-car drag race: Awake finds every HUD and camera object by hierarchy path, spawns
 * and tunes the player and AI cars, and starts a fade-in. Update then drives each frame in a fixed
 * order: the intro timer and countdown, input, Cinemachine lens and noise, finish-line checks,
 * progress bars, the rev gauge and result statistics. The player launches and shifts by hand, and
 * the needle angle against a green perfect window and an orange good window sets the label and the
 * extra force each launch or shift gets. Finish times use zero as "not yet", and once both cars
 * cross, payout, saving and a delayed result screen follow.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Most of the race state lives in the fields below, is shared between Update, the StartSequence
/// coroutine and the public button handlers, and is never reset inside this component; a new race
/// reloads the game instead.
/// </summary>
public class Game : MonoBehaviour {

    Transform playerSpawn, enemySpawn, start;
    Transform enemyCameraTarget;
    GameObject defaultCar, playerCar, enemyCar;
    [HideInInspector]
    public CarSetup playerSetup;
    CarSetup enemySetup;
    [HideInInspector]
    public MyCarController playerScript, enemyScript;
    Transform cameraTransform;
    CinemachineVirtualCamera CM_vcam_1, CM_vcam_2, CM_vcam_3, CM_vcam_4, CM_vcam_5;
    CinemachineBasicMultiChannelPerlin CM_vcam_2_noise, CM_vcam_5_noise;
    CinemachineVirtualCamera finishCamera;

    bool updateCamera;
    public float delay = 0.2f;
    public int force = 10;
    int dir = 1;
    tk2dTextMesh startCounter, txtTime, txtSpeed;
    GameObject objGearUp, objGearDown, objGas;
    [HideInInspector]
    public GameObject objNos;
    GameObject objPauseMenu, objResult, objDashboard;
    Result result;
    bool intro = true;
    bool outro;
    /// <summary>
    /// originFOW is the resting field of view the lens eases back to; zoomFOW is the punch-in used
    /// on each countdown beat, and 90 % of it (41.5 × 0.9 = 37.35) is used on a perfect shift.
    /// </summary>
    float originFOW = 43.8f;
    float zoomFOW = 41.5f;
    bool finished;
    /// <summary>
    /// Seconds of the intro camera move: at 6 the dashboard appears and at 7 FinishIntro runs.
    /// </summary>
    float introDuration;
    /// <summary>
    /// Race clock; it only ticks after the start sequence ends and until both cars have a finish
    /// time, and acc1, acc2 and the finish times are snapshots of it.
    /// </summary>
    float raceDuration;
    /// <summary>
    /// Z of the quarter and half distance markers, read once in Awake; a car counts as finished
    /// when its front z drops below the marker for the current race length.
    /// </summary>
    float pos_1_4, pos_1_2;
    /// <summary>
    /// Finish times, where 0 means the car has not crossed yet, so each time is written once; names
    /// ending in 1 belong to the quarter race and 2 to the half race.
    /// </summary>
    float playerTime1, playerTime2, enemyTime1, enemyTime2;
    /// <summary>
    /// When the player's front comes within this distance (5) of the finish, the finish camera
    /// takes over.
    /// </summary>
    int finishCameraOffset = 5;
    float zoomDelay = 0.2f;
    float startDelay = 0.7f;
    CinemachineBrain CMBrain;
    tk2dClippedSprite raceProgress1, raceProgress2;
    tk2dSprite TC, shiftLight, perfectEffect;
    /// <summary>
    /// Target field of view that UpdateCamera eases vcam 2 and vcam 5 toward; StartSequence and
    /// ZoomFow move it, and Awake seeds it from vcam 2's lens.
    /// </summary>
    float defaultFOW;
    Transform rpmGreen, rpmGreenRange, rpmOrange, rpmOrangeRange, rpmNeedle;
    int totalShifts;
    int perfectShifts;
    int goodShifts;
    bool perfectStart;
    /// <summary>
    /// Race times at which the player's speed first reached acc1Speed and acc2Speed; 0 means not
    /// reached yet.
    /// </summary>
    float acc1, acc2;
    float acc1Speed = 100f;
    float acc2Speed = 160f;
    float maxSpeed;
    tk2dAlphaControl fadeAlpha, alphaRPMStatus;
    AnimatedUI animRPMStatus;
    tk2dTextMesh txtRPMStatus1, txtRPMStatus2;
    tk2dSprite RPMStatusGlow;
    public Color perfectColor, goodColor, overRevColor;
    [HideInInspector]
    public GameObject playerAudioSource, enemyAudioSource;
    [HideInInspector]
    public bool raceStarted;
    Shader shaderLow;
    public CinemachineTargetGroup targetGroup;
    Camera camera;
    Tutorial tutorial;
    GameObject objStartSeq;
    RenderTexture camTexture;
    public RawImage renderImage;
    float timeCounter;
    bool raceFinished;
    bool startSequenceActive;
    bool playerStartInput;
    bool gas;
    bool nos;
    bool animateShifting;
    float shiftIndicatorAnim;
    /// <summary>
    /// Marker angles captured when an animated indicator change starts, used as the SmoothStep
    /// start points.
    /// </summary>
    float greenStartAngle, greenRangeStartAngle, orangeStartAngle, orangeRangeStartAngle;
    /// <summary>
    /// targetPerfectRPM is stored as 180 minus the requested angle, which is the space
    /// GetNeedlePosition measures in; both ranges are full window widths in degrees.
    /// </summary>
    float targetPerfectRPM, targetPerfectRange, targetGoodRange;

    void Awake() {
        // Drops the prefab's baked lightmap component and empties the scene lightmaps before
        // anything renders.
        Destroy(GetComponent<PrefabLightmapData>());
        LightmapSettings.lightmaps = new LightmapData[0];
        camera = transform.Find ("Camera").gameObject.GetComponent<Camera>();
        targetGroup = GetComponent<CinemachineTargetGroup>();
        enemyCameraTarget = transform.Find ("enemyCameraTarget");
        objStartSeq = transform.Find ("tk2dCamera/Anchor (MiddleCenter)/start seq").gameObject;
        objGearUp = transform.Find ("tk2dCamera/Anchor (LowerCenter)/GearUP").gameObject;
        objGearDown = transform.Find ("tk2dCamera/Anchor (LowerCenter)/GearDown").gameObject;
        objDashboard = transform.Find ("tk2dCamera/Anchor (LowerCenter)/Dashboard").gameObject;

        tutorial = transform.Find("tk2dCamera/Anchor (LowerLeft)/tutorial_1").gameObject.GetComponent<Tutorial>();
        animRPMStatus = objDashboard.transform.Find ("rpmStatusLabel").gameObject.GetComponent<AnimatedUI>();
        alphaRPMStatus = objDashboard.transform.Find ("rpmStatusLabel").gameObject.GetComponent<tk2dAlphaControl>();
        // The status label lists are built before its alpha is set; it starts invisible but active
        // so AnimatedUI and fades can run on it later.
        alphaRPMStatus.initLists();
        alphaRPMStatus.setAlpha(0f);
        alphaRPMStatus.gameObject.SetActive(true);
        txtRPMStatus1 = alphaRPMStatus.transform.Find("txt1").gameObject.GetComponent<tk2dTextMesh>();
        txtRPMStatus2 = alphaRPMStatus.transform.Find("txt2").gameObject.GetComponent<tk2dTextMesh>();
        RPMStatusGlow = alphaRPMStatus.transform.Find("glow").gameObject.GetComponent<tk2dSprite>();
        rpmNeedle = objDashboard.transform.Find("needle");
        shiftLight = objDashboard.transform.Find("shiftLight").gameObject.GetComponent<tk2dSprite>();
        perfectEffect = objDashboard.transform.Find("perfectEffect").gameObject.GetComponent<tk2dSprite>();
        objGas = transform.Find ("tk2dCamera/Anchor (LowerCenter)/Gas").gameObject;
        objNos = transform.Find ("tk2dCamera/Anchor (MiddleLeft)/BTN_NOS").gameObject;
        objPauseMenu = transform.Find ("tk2dCamera/Anchor (LowerCenter)/PauseMenu").gameObject;
        objResult = transform.Find ("tk2dCamera/Anchor (LowerCenter)/ResultScreen").gameObject;
        result = objResult.GetComponent<Result>();
        fadeAlpha = transform.Find ("tk2dCamera/Anchor (MiddleCenter)/fade").gameObject.GetComponent<tk2dAlphaControl>();
        fadeAlpha.initLists();
        rpmGreen = objDashboard.transform.Find ("RPM_GREEN");
        rpmGreenRange = rpmGreen.Find("DepthMask");
        rpmOrange = objDashboard.transform.Find ("RPM_ORANGE");
        rpmOrangeRange = rpmOrange.Find("DepthMask");
        objGearUp.SetActive(false);
        objGearDown.SetActive(false);
        objGas.SetActive(false);
        objNos.SetActive(false);
        objDashboard.SetActive(false);
        playerSpawn = transform.Find ("playerSpawn");
        enemySpawn = transform.Find ("enemySpawn");
        cameraTransform = transform.Find("Camera");
        start = transform.Find ("start");
        // Only the z of each distance marker is needed, so the marker objects are hidden right
        // after being read.
        pos_1_4 = transform.Find ("1_4").position.z;
        pos_1_2 = transform.Find ("1_2").position.z;
        transform.Find ("1_4").gameObject.SetActive(false);
        transform.Find ("1_2").gameObject.SetActive(false);
        Debug.Log ("pos " + pos_1_4 + " / " + pos_1_2);
        start.gameObject.SetActive(false);
        startCounter = transform.Find ("tk2dCamera/Anchor (MiddleCenter)/startCounter").gameObject.GetComponent<tk2dTextMesh>();
        txtTime = transform.Find ("tk2dCamera/Anchor (UpperRight)/time").gameObject.GetComponent<tk2dTextMesh>();
        txtSpeed = objDashboard.transform.Find ("SpeedLabel").gameObject.GetComponent<tk2dTextMesh>();
        raceProgress1 = transform.Find ("tk2dCamera/Anchor (UpperCenter)/RaceProgress/trackProgress1").gameObject.GetComponent<tk2dClippedSprite>();
        raceProgress2 = transform.Find ("tk2dCamera/Anchor (UpperCenter)/RaceProgress/trackProgress2").gameObject.GetComponent<tk2dClippedSprite>();
        TC = transform.Find ("tk2dCamera/Anchor (LowerCenter)/Dashboard/TC").gameObject.GetComponent<tk2dSprite>();
        CMBrain = transform.Find ("Camera").gameObject.GetComponent<CinemachineBrain>();
        CM_vcam_1 = transform.Find ("CM vcam1").gameObject.GetComponent<CinemachineVirtualCamera>();
        CM_vcam_2 = transform.Find ("CM vcam2").gameObject.GetComponent<CinemachineVirtualCamera>();
        CM_vcam_3 = transform.Find ("CM vcam3").gameObject.GetComponent<CinemachineVirtualCamera>();
        CM_vcam_4 = transform.Find ("CM vcam4").gameObject.GetComponent<CinemachineVirtualCamera>();
        CM_vcam_5 = transform.Find ("CM vcam5").gameObject.GetComponent<CinemachineVirtualCamera>();
        CM_vcam_2_noise = CM_vcam_2.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        CM_vcam_5_noise = CM_vcam_5.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        // vcam 2's authored lens is the first resting target for UpdateCamera.
        defaultFOW = CM_vcam_2.m_Lens.FieldOfView;
        // LoadCars uses the spawns, start marker and virtual cameras found above, so it has to
        // stay after them.
        LoadCars();
        // Puts the gauge markers at zero without animation; the target fields keep their defaults
        // until FinishIntro sets the launch window.
        SetShiftIndicators(0, 0, 0, false);
        // With km/h the thresholds are 100 and 160; otherwise they are values that read about 60
        // and 100 on the mph display, which divides by 1.609 (96.56 / 1.609 ≈ 60.0, 161.29 / 1.609
        // ≈ 100.2).
        if (CommonScript.i.kmh) {
            acc1Speed = 100f;
            acc2Speed = 160f;
        }
        else {
            acc1Speed = 96.56f;
            acc2Speed = 161.29f;
        }
        fadeAlpha.gameObject.SetActive(true);
        // Fades the full-screen overlay from opaque to clear over half a second.
        StartCoroutine(fadeAlpha.Fade(1f, 0f, 0.5f));
        SetPauseButtons();

        // Low quality switches the camera to the VertexLit path; every other setting uses Forward.
        if (CommonScript.i.quality == QUALITY.LOW) {
            transform.Find ("Camera").gameObject.GetComponent<Camera>().renderingPath = RenderingPath.VertexLit;
        }
        else {
            transform.Find ("Camera").gameObject.GetComponent<Camera>().renderingPath = RenderingPath.Forward;
        }
    }

    void OnApplicationPause(bool pause) {
        // Losing focus opens the pause menu, but only when it is not already open, so a second
        // pause does not run PauseClicked twice.
        if (pause && !objPauseMenu.activeInHierarchy) {
            PauseClicked();
        }
    }
    
    void RenderToTexture(bool renderToTexture) {
        if (renderToTexture) {
            Camera cam = transform.Find ("Camera").gameObject.GetComponent<Camera>();
            // Texture size is the screen size scaled by resolutionAspect, e.g. 1920×1080 at 0.5
            // gives 960×540, with the third argument as depth-buffer bits.
            camTexture = new RenderTexture((int)(Screen.width * CommonScript.i.resolutionAspect), (int)(Screen.height * CommonScript.i.resolutionAspect), 8);
            cam.targetTexture = camTexture;
            renderImage.color = Color.white;
            renderImage.texture = camTexture;

            // The RawImage is 1280 wide and keeps the screen aspect, so 1920×1080 gives a height
            // of 1280 / 1.778 = 720.
            renderImage.rectTransform.sizeDelta = new Vector2(1280f, 1280f / ((float)Screen.width / Screen.height));
        }
        else {
            renderImage.gameObject.SetActive(false);
        }
    }

	void Start () {
        
	}

    /// <summary>
    /// Both cars come from the same DefaultCar prefab and only differ by the model loaded into them
    /// and the values set afterwards.
    /// </summary>
    void LoadCars() {
        // ENEMY CAR
        defaultCar = Resources.Load ("Cars/DefaultCar", typeof(GameObject)) as GameObject;
        enemyCar = Instantiate(defaultCar, enemySpawn.transform.position, enemySpawn.rotation);

        if (CommonScript.i.raceType == RaceType.TIER) {
            // Career progress indexes five enemies per set: progress 7 gives set 1, enemy 2.
            int setIndex = CommonScript.i.careerProgress / 5;
            int enemyIndex = CommonScript.i.careerProgress % 5;
            Enemy enemy = CommonScript.i.careerConfig.careerSet[setIndex].enemy[enemyIndex];
            // Enemy car types are 1-based, so 1 picks carIDs[0].
            int id = CommonScript.i.carIDs[enemy.carType - 1];
            enemyCar.GetComponent<MyCarController>().LoadCarModel(id, true);
        }
        else {
            // Integer Random.Range excludes its maximum, so the offset runs from -3 to 1 +
            // raceTier; with carSelected 4 and raceTier 2 the id falls in 1..7 and is then clamped
            // to the carIDs bounds.
            int id = CommonScript.i.carSelected + Random.Range(-3, 2 + CommonScript.i.raceTier);
            if (id < 0) {
                id = 0;
            }
            else if (id > CommonScript.i.carIDs.Length - 1) {
                id = CommonScript.i.carIDs.Length - 1;
            }
            enemyCar.GetComponent<MyCarController>().LoadCarModel(CommonScript.i.carIDs[id], true);
        }
        
        // Snaps the car to the start line's z while keeping its lane x and height.
        enemyCar.transform.position = new Vector3(enemyCar.transform.position.x, enemyCar.transform.position.y, start.position.z);
        enemyScript = enemyCar.GetComponent<MyCarController>();
        enemyScript.carController.AI = true;
        enemyScript.carController.automaticGear = true;
        enemyCar.transform.parent = transform;

        // PLAYER CAR
        playerCar = Instantiate(defaultCar, playerSpawn.transform.position, playerSpawn.rotation);
        playerCar.GetComponent<MyCarController>().LoadCarModel(CommonScript.i.carIDs[CommonScript.i.carSelected], true);
        playerCar.transform.position = new Vector3(playerCar.transform.position.x, playerCar.transform.position.y, start.position.z);
        playerScript = playerCar.GetComponent<MyCarController>();
        playerScript.carController.automaticGear = false;
        playerCar.transform.parent = transform;

        // Player values must be set first, because the non-career enemy copies the player's mass,
        // gear count, torque, grip and top speed.
        SetPlayerCarValues();
        SetEnemyCarValues();

        // Each car is shifted along its own forward axis by its front offset minus 18 (player) or
        // 15 (enemy), and Move is then given the same 18 or 15.
        playerCar.transform.Translate(0f, 0f, playerScript.GetFrontOffset() - 18);
        enemyCar.transform.Translate(0f, 0f, enemyScript.GetFrontOffset() - 15);

        playerScript.Move(18f);
        enemyScript.Move(15f);

        // The intro cameras look at the start line; vcams 3, 4 and 5 track the player car.
        CM_vcam_1.m_LookAt = start;
        CM_vcam_2.m_LookAt = start;

        CM_vcam_3.m_LookAt = playerCar.transform;
        CM_vcam_4.m_LookAt = playerCar.transform;
        CM_vcam_5.m_LookAt = playerCar.transform;

        playerScript.carController.KillOrStartEngine ();
        enemyScript.carController.KillOrStartEngine ();
        // The shared camera group holds the player (weight 10, radius 4) and the enemy proxy that
        // Update keeps within 8 units of the player (weight 5, radius 1); it is written to
        // CommonScript's group, not to this component's targetGroup.
        CinemachineTargetGroup.Target[] nodes = new CinemachineTargetGroup.Target[2];
        nodes [0].target = playerCar.transform;
        nodes [0].radius = 4;
        nodes [0].weight = 10;
        nodes [1].target = enemyCameraTarget;
        nodes [1].radius = 1;
        nodes [1].weight = 5;
        CommonScript.i.targetCameraGroup.m_Targets = nodes;

        playerAudioSource = playerCar.transform.Find("All Audio Sources").gameObject;
        enemyAudioSource = enemyCar.transform.Find("All Audio Sources").gameObject;
        // Car audio follows the saved sound setting from the start.
        EnableCarSounds(CommonScript.i.sounds);
    }

    void EnableCarSounds(bool enable) {
        playerAudioSource.SetActive(enable);
        enemyAudioSource.SetActive(enable);
    }

    void SetEnemyCarValues() {
        if (CommonScript.i.raceType == RaceType.TIER) {
            // Career opponents take torque, grip and color from the career entry, with a fixed
            // mass of 1300.
            enemyScript.carController.engineInertia = enemyScript.carSetup.engineInertia;

            // Same set and enemy indexing as in LoadCars.
            int setIndex = CommonScript.i.careerProgress / 5;
            int enemyIndex = CommonScript.i.careerProgress % 5;
            Enemy enemy = CommonScript.i.careerConfig.careerSet[setIndex].enemy[enemyIndex];
            if (enemyScript.carSetup.tier > 3) {
                enemyScript.carController.gearShiftingDelay = enemyScript.carSetup._shiftingDelay;
            }
            enemyScript.carController.engineTorque = enemy.torque;
            enemyScript.carController.totalGears = 5;
            enemyScript.carController.maxspeed = enemyScript.carSetup._topSpeed;
            enemyScript.carController.TorqueCurve ();
            enemyScript.rb.mass = 1300f;
            // Shift delay shrinks by 0.05 s per race tier: tier 1 gives 0.35 s, tier 3 gives 0.25
            // s.
            enemyScript.carController.gearShiftingDelay = 0.4f - CommonScript.i.raceTier * 0.05f;
            SetForwardFriction(enemyScript, enemy.grip);
            enemyScript.SetColor(enemy.colorType, enemy.colorID);

        }
        else {
            // Outside the career the enemy mirrors the player's car, scaled by race tier.
            enemyScript.carController.engineInertia = enemyScript.carSetup.engineInertia;
            enemyScript.rb.mass = playerScript.rb.mass;
            enemyScript.carController.totalGears = playerScript.carController.totalGears;
            enemyScript.carController.gearShiftingDelay = 0.4f;

            float torque = playerScript.carSetup._maxEngineTorque;
            float grip = playerScript.carSetup._grip;
            // Tier 1 uses 80 % of the player's torque, tier 2 the same, tier 3 130 %, each with
            // double grip; any other tier keeps the player's torque and grip unscaled.
            if (CommonScript.i.raceTier == 1) {
                torque = torque * 0.8f;
                grip = grip * 2f;
            }
            else if (CommonScript.i.raceTier == 2) {
                torque = torque * 1f;
                grip = grip * 2f;
            }
            else if (CommonScript.i.raceTier == 3) {
                torque = torque * 1.3f;
                grip = grip * 2f;
            }
            enemyScript.carController.engineTorque = torque;
            enemyScript.carController.maxspeed = playerScript.carSetup._topSpeed;
            enemyScript.carController.gearShiftingDelay = enemyScript.carSetup._shiftingDelay;
            enemyScript.carController.TorqueCurve ();
            SetForwardFriction(enemyScript, grip);
            // Integer Random.Range excludes raceTier, so tier 1 always picks glossy, tier 2 glossy
            // or satin, and tier 3 any of the three palettes.
            int colorType = Random.Range(0, CommonScript.i.raceTier);
            Color[] colors;
            ColorType ct;
            if (colorType == 0) {
                colors = CommonScript.i.glossyColors;
                ct = ColorType.GLOSSY;
            }
            else if (colorType == 1) {
                colors = CommonScript.i.satinColors;
                ct = ColorType.SATIN;
            }
            else {
                colors = CommonScript.i.neonColors;
                ct = ColorType.NEON;
            }
            // Any color index of the chosen palette.
            enemyScript.SetColor(ct, Random.Range(0, colors.Length));
        }
        
    }

    void SetPlayerCarValues() {
        CarData carData = CommonScript.i.carData[CommonScript.i.carSelected];
        playerScript.carController.engineInertia = playerScript.carSetup.engineInertia;
        // Power, weight, shifting and grip all come from GetStatValue for the selected car's setup
        // and data.
        playerScript.carController.engineTorque = CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.POWER);
        playerScript.carController._wheelTypeChoise = playerScript.carSetup._wheelTypeChoise;
        playerScript.carController.maxspeed = playerScript.carSetup._topSpeed;
        playerScript.carController.totalGears = playerScript.carSetup._totalGearsCount;
        playerScript.carController.TorqueCurve ();
        playerScript.rb.mass = CommonScript.i.GetStatValue(playerScript.carSetup, carData, STAT.WEIGHT);
        playerScript.carController.gearShiftingDelay = CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.SHIFTING);
        SetForwardFriction(playerScript, CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.GRIP));
        int nosLevel = 0;
        // Counts owned or equipped nitro upgrades up to and including the first equipped one:
        // [OWNED, EQUIPPED, OWNED] gives 2.
        for (int i = 0; i < carData.upgrade[UPGRADE.NITRO].Length; i++) {
            if (carData.upgrade[UPGRADE.NITRO][i] == UPGRADE_STATE.OWNED || carData.upgrade[UPGRADE.NITRO][i] == UPGRADE_STATE.EQUIPPED) {
                nosLevel++;
            }
            if (carData.upgrade[UPGRADE.NITRO][i] == UPGRADE_STATE.EQUIPPED) {
                break;
            }
        }
        playerScript.SetColor(CommonScript.i.carData[CommonScript.i.carSelected].colorType, CommonScript.i.carData[CommonScript.i.carSelected].colorID);
        // Any nitro level turns NOS on, and each level cuts consumption by 5: level 2 gives 40,
        // level 0 leaves NOS off at 50.
        playerScript.carController.useNOS = nosLevel > 0;
        playerScript.carController.NoSConsumption = 50 - nosLevel * 5;
    }

    void SetForwardFriction(MyCarController myCarController, float frictionValue) {
        // WheelFrictionCurve is a struct, so the copy is edited and written back; the front-left
        // curve goes to all four wheels, so only stiffness changes and its other settings come
        // from the front-left wheel.
        WheelFrictionCurve defCurve = myCarController.carController.FrontLeftWheelCollider.wheelCollider.forwardFriction;
        defCurve.stiffness = frictionValue;
        myCarController.carController.FrontLeftWheelCollider.wheelCollider.forwardFriction = defCurve;
        myCarController.carController.FrontRightWheelCollider.wheelCollider.forwardFriction = defCurve;
        myCarController.carController.RearLeftWheelCollider.wheelCollider.forwardFriction = defCurve;
        myCarController.carController.RearRightWheelCollider.wheelCollider.forwardFriction = defCurve;
    }

	void Update () {
        // The enemy camera proxy follows the enemy but stays within 8 units of the player along z:
        // an enemy 12 ahead puts the proxy at player z + 8.
        if (enemyCar.transform.position.z - playerCar.transform.position.z > 8f) {
            enemyCameraTarget.position = new Vector3(enemyCar.transform.position.x, enemyCar.transform.position.y, playerCar.transform.position.z + 8f);
        }
        else if (enemyCar.transform.position.z - playerCar.transform.position.z < -8) {
            enemyCameraTarget.position = new Vector3(enemyCar.transform.position.x, enemyCar.transform.position.y, playerCar.transform.position.z - 8f);
        }
        else {
            enemyCameraTarget.position = enemyCar.transform.position;
        }
        // The TC icon mirrors the controller's traction-control flag each frame.
        TC.gameObject.SetActive(playerScript.carController.TCSAct);
        // Start logic runs before input and camera so the same frame sees the current phase;
        // finish checks run before result values so maxSpeed stops once the player's time is set.
        UpdateStartSequence();
        UpdateInput();
        UpdateCamera();
        CheckCarPositions();
        UpdateRaceProgress();
        UpdateShiftIndicators();
        UpdateResultValues();
    }

    void UpdateResultValues() {
        // Each threshold time is taken on the first frame the speed reaches it; the zero check
        // keeps later frames from overwriting it.
        if (acc1 == 0f && playerScript.carController.speed >= acc1Speed) {
            acc1 = raceDuration;
        }
        if (acc2 == 0f && playerScript.carController.speed >= acc2Speed) {
            acc2 = raceDuration;
        }
        // Top speed is only tracked until the player has a finish time for either distance.
        if (playerTime1 == 0f && playerTime2 == 0f) {
            if (maxSpeed < playerScript.carController.speed) {
                maxSpeed = playerScript.carController.speed;
            }
        }
    }

    void FixedUpdate () {
       
    }


    void LateUpdate() {
    }

    void UpdateRaceProgress() {
        // Each bar is clipped to the car's front z over the marker z: a front at 100 with the
        // marker at 400 shows 0.25 of the bar.
        if (CommonScript.i.raceLength == RaceLength.RACE_1_4) {
            raceProgress1.ClipRect = new Rect(0f, 0f, (enemyCar.transform.position.z + enemyScript.GetFrontOffset()) / pos_1_4, 1f);
            raceProgress2.ClipRect = new Rect(0f, 0f, (playerCar.transform.position.z + playerScript.GetFrontOffset()) / pos_1_4, 1f);
        }
        else {
            raceProgress1.ClipRect = new Rect(0f, 0f, (enemyCar.transform.position.z + enemyScript.GetFrontOffset()) / pos_1_2, 1f);
            raceProgress2.ClipRect = new Rect(0f, 0f, (playerCar.transform.position.z + playerScript.GetFrontOffset()) / pos_1_2, 1f);
        }
    }

    void CheckCarPositions() {
        if (CommonScript.i.raceLength == RaceLength.RACE_1_4) {
            if (playerTime1 == 0f) {
                // Checking priority below 11 makes the switch happen once; the cut blend makes it
                // instant, and vcam 2 drops to 0 so vcam 3 wins.
                if (CM_vcam_3.m_Priority < 11) {
                    if (playerCar.transform.position.z + playerScript.GetFrontOffset() < pos_1_4 + finishCameraOffset) {
                        CMBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);
                        CM_vcam_2.m_Priority = 0;
                        CM_vcam_3.m_Priority = 11;
                        finishCamera = CM_vcam_3;
                    }
                }
            }
            
            if (playerTime1 == 0f) {
                // On the player's crossing the normal time scale returns, the dashboard hides and
                // the race time is stored once.
                if (playerCar.transform.position.z + playerScript.GetFrontOffset() < pos_1_4) {
                    CommonScript.ResetTimeScale();
                    HideDashboard();
                    playerTime1 = raceDuration;
                    result.playerTime = playerTime1;
                    Debug.Log ("playertime1 1/4 " + playerTime1);
                }
            }
            if (enemyTime1 == 0f) {
                if (enemyCar.transform.position.z + enemyScript.GetFrontOffset() < pos_1_4) {
                    enemyTime1 = raceDuration;
                    result.enemyTime = enemyTime1;
                    Debug.Log ("enemyTime1 1/4 " + enemyTime1);
                }
            }
            if (!finished) {
                // Runs once after both times exist; a tie counts as a win because of <=, a loss
                // only logs, and FinishRace runs in both cases.
                if (enemyTime1 != 0f && playerTime1 != 0f) {
                    finished = true;
                    CM_vcam_3.gameObject.SetActive(true);
                    if (playerTime1 <= enemyTime1) {
                        Debug.Log ("WIN !!!!");
                        WinRace();
                    }
                    else {
                        Debug.Log ("LOST !!!!");
                    }
                    FinishRace ();
                }
            }
        }
        else {
            if (playerTime2 == 0f) {
                if (CM_vcam_4.m_Priority < 11) {
                    if (playerCar.transform.position.z + playerScript.GetFrontOffset() < pos_1_2 + finishCameraOffset) {
                        // The half race also drops into slow motion at 0.2 until the player
                        // crosses, where ResetTimeScale undoes it.
                        CommonScript.SetTimeScale(0.2f);
                        CMBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);
                        CM_vcam_2.m_Priority = 0;
                        CM_vcam_4.m_Priority = 11;
                        finishCamera = CM_vcam_4;
                    }
                }
            }
            
            if (playerTime2 == 0f) {
                if (playerCar.transform.position.z + playerScript.GetFrontOffset() < pos_1_2) {
                    CommonScript.ResetTimeScale();
                    HideDashboard();
                    playerTime2 = raceDuration;
                    result.playerTime = playerTime2;

                    Debug.Log ("playertime2 1/2 " + playerTime2);
                }
            }
            if (enemyTime2 == 0f) {
                if (enemyCar.transform.position.z + enemyScript.GetFrontOffset() < pos_1_2) {
                    enemyTime2 = raceDuration;
                    result.enemyTime = enemyTime2;
                    Debug.Log ("enemyTime2 1/2 " + enemyTime2);
                }
            }
            
            if (!finished) {
                if (enemyTime2 != 0f && playerTime2 != 0f) {
                    finished = true;
                    if (playerTime2 <= enemyTime2) {
                        Debug.Log ("WIN !!!!");
                        WinRace();
                    }
                    else {
                        Debug.Log ("LOST !!!!");
                    }
                    FinishRace ();
                }
            }
        }
    }

    void WinRace() {
        // Payout is 100 per race tier, 50 per perfect shift and 100 for a perfect start: tier 2
        // with 3 perfect shifts and a perfect start gives 200 + 150 + 100 = 450.
        result.totalMoney = 100 * CommonScript.i.raceTier + 50 * perfectShifts + (perfectStart ? 100 : 0);
        CommonScript.i.playerMoney += result.totalMoney;
        // Career progress only advances on a win in career mode, then everything is saved.
        if (CommonScript.i.raceType == RaceType.TIER) {
            CommonScript.i.careerProgress++;
        }
        CommonScript.i.SaveGameData();
    }

    void FinishRace() {
        // Tutorial flags are updated before the raceFinished guard, so they apply on every call;
        // the third flag needs the first two.
        if (!CommonScript.i.SaveGetBool("tutorialCompleted1")) {
            CommonScript.i.SaveSetBool("tutorialCompleted1", true);
        }
        if (CommonScript.i.SaveGetBool("tutorialCompleted1") && CommonScript.i.SaveGetBool("tutorialCompleted2")) {
            CommonScript.i.SaveSetBool("tutorialCompleted3", true);
        }
        // ShowResult sets raceFinished before its first yield, so any later call returns here and
        // the result is only shown once.
        if (raceFinished) {
            return;
        }
        result.perfectShifts = perfectShifts;
        result.totalShifts = totalShifts;
        result.acc1 = acc1;
        result.acc2 = acc2;
        result.maxSpeed = maxSpeed;
        StartCoroutine(ShowResult());
    }

    IEnumerator ShowResult() {
        raceFinished = true;
        // Waits one second of scaled time before the result screen appears.
        yield return new WaitForSeconds(1f);
        objResult.SetActive(true);
    }


    void FinishRaceTest() {
        // Fills the result screen with fixed sample values and shows it at once; the R key calls
        // this.
        result.perfectShifts = 3;
        result.totalShifts = 4;
        result.acc1 = 5.784f;
        result.acc2 = 9.587f;
        result.maxSpeed = 139;
        result.totalMoney = 1390;
        objResult.SetActive(true);
    }

    /// <summary>
    /// Hides the dashboard and in-race buttons when the player crosses the line.
    /// </summary>
    void HideDashboard() {
        objDashboard.SetActive(false);
        objGearUp.SetActive(false);
        objGearDown.SetActive(false);
        objNos.SetActive(false);
    }

    void UpdateStartSequence() {
        // Each frame the countdown text fades toward clear and shrinks toward zero; StartSequence
        // resets it to white at scale 2 on each beat.
        startCounter.color = Color.Lerp(startCounter.color, new Color(1f, 1f, 1f, 0f), Time.deltaTime * 2f);
        startCounter.transform.localScale = Vector3.Lerp(startCounter.transform.localScale, Vector3.zero, Time.deltaTime);
        if (intro) {
            // vcam 1 drops to priority 0 with a 5 s ease blend, so the view eases to the next
            // camera over the intro.
            CM_vcam_1.m_Priority = 0;
            CMBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 5f);
            introDuration += Time.deltaTime;
            // At 7 s the intro ends; from 6 s the dashboard is shown.
            if (introDuration >= 7f) {
                FinishIntro();
            }
            else if (introDuration >= 6f) {
                if (!objDashboard.activeInHierarchy) {
                    objDashboard.SetActive(true);
                }
            }
        }
        else {
            if (startSequenceActive) {
                // During the start sequence both cars are held in neutral with zero velocity while
                // the enemy revs at 0.8.
                playerScript.carController.NGear = true;
                enemyScript.carController.NGear = true;
                playerScript.rb.velocity = Vector3.zero;
                enemyScript.rb.velocity = Vector3.zero;
                enemyScript.carController._gasInput = 0.8f;
                // The label gives launch advice from the needle zone: 2 or 1 reads perfect, 0
                // (below the good window) asks for more revs, -1 (past it) for fewer.
                if (GetNeedlePosition() == 2) {
                    txtRPMStatus1.text = LocalizationManager.i.GetText("PERFECT");
                    txtRPMStatus2.text = LocalizationManager.i.GetText("PERFECT");
                    txtRPMStatus2.color = perfectColor;
                    RPMStatusGlow.color = Color.black;
                }
                else if (GetNeedlePosition() == 1) {
                    txtRPMStatus1.text = LocalizationManager.i.GetText("PERFECT");
                    txtRPMStatus2.text = LocalizationManager.i.GetText("PERFECT");
                    txtRPMStatus2.color = perfectColor;
                    RPMStatusGlow.color = Color.black;
                }
                else if (GetNeedlePosition() == 0) {
                    txtRPMStatus1.text = LocalizationManager.i.GetText("REV_MORE");
                    txtRPMStatus2.text = LocalizationManager.i.GetText("REV_MORE");
                    txtRPMStatus2.color = overRevColor;
                    RPMStatusGlow.color = Color.black;
                }
                else if (GetNeedlePosition() == -1) {
                    txtRPMStatus1.text = LocalizationManager.i.GetText("REV_LESS");
                    txtRPMStatus2.text = LocalizationManager.i.GetText("REV_LESS");
                    txtRPMStatus2.color = overRevColor;
                    RPMStatusGlow.color = Color.black;
                }
            }
            else {
                // The clock runs while either car still has no time for both distances, i.e. until
                // both have crossed, and is then blanked.
                if ((playerTime1 == 0f && playerTime2 == 0f) || (enemyTime1 == 0f && enemyTime2 == 0f)) {
                    raceDuration += Time.deltaTime;
                    txtTime.text = raceDuration.ToString ("n3");
                }
                else {
                    txtTime.text = string.Empty;
                }
            }
        }
    }

    void FinishIntro() {
        intro = false;

        if (!startSequenceActive) {
            // Launch window 110 with perfect 15 and good 30: targetPerfectRPM becomes 70, perfect
            // spans 62.5–77.5 and good 55–85.
            SetShiftIndicators(110, 15, 30, true);
            updateCamera = true;
            // StartSequence runs up to its first yield inside this call, so startSequenceActive is
            // already true when UpdateStartSequence next runs.
            StartCoroutine(StartSequence());
            objGas.SetActive(true);
            // The gas hint only shows until the first race has been finished.
            if (!CommonScript.i.SaveGetBool("tutorialCompleted1")) {
                tutorial.ShowTutorial(Tutorial.LEFT, LocalizationManager.i.GetText("TUTORIAL_3"));
            }
        }
    }

    bool introSkipped;
    void SkipIntro() {
        // Only the first skip counts; once the intro is past 6.5 s there is nothing to jump.
        if (introSkipped) {
            return;
        }
        introSkipped = true;
        if (introDuration >= 6.5f) {
            return;
        }
        // Jumping to 6.5 s makes the dashboard appear next frame and the intro end 0.5 s later;
        // the cars finish their move, the blend cuts, and vcam 1 and the real camera snap to vcam
        // 2 placed 5 units behind the player.
        introDuration = 6.5f;
        playerScript.FinishMove();
        enemyScript.FinishMove();
        CMBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f);
        CM_vcam_2.transform.position = new Vector3(CM_vcam_2.transform.position.x, CM_vcam_2.transform.position.y, playerCar.transform.position.z - 5f);
        CM_vcam_1.m_Lens.FieldOfView = originFOW;
        CM_vcam_1.transform.localPosition = CM_vcam_2.transform.localPosition;
        CM_vcam_1.transform.rotation = CM_vcam_2.transform.rotation;
        camera.transform.position = CM_vcam_2.transform.position;
        camera.transform.rotation = CM_vcam_2.transform.rotation;
    }

    void UpdateInput() {
        // Touch or mouse only skips until the skip has been used; Space, N, R and Escape are
        // keyboard shortcuts.
        if (!introSkipped) {
            if (Input.touchCount > 0 || Input.GetMouseButtonDown (0)) {
                SkipIntro();
            }
        }
        if (Input.GetKeyDown (KeyCode.Space)) {
            SkipIntro();
        }
        if (Input.GetKeyDown (KeyCode.N)) {
            NOSPressed();
        }
        if (Input.GetKeyDown (KeyCode.R)) {
            FinishRaceTest();
        }
        if (Input.GetKeyDown (KeyCode.Escape)) {
            if (objPauseMenu.activeInHierarchy) {
                ContinueClicked();
            }
            else {
                PauseClicked();
            }
        }
        // During the start sequence the gas button revs the held car either fully or not at all.
        if (startSequenceActive) {
            if (gas) {
                playerScript.carController.gasInput = 1f;
            }
            else {
                playerScript.carController.gasInput = 0f;
            }
        }
        if (nos) {
            // NOS adds boost each frame while held; when the tank is empty it stops and grip
            // returns to the full stat, as in NOSReleased.
            playerScript.carController.boostInput = 2.5f;
            if (playerScript.carController.NoS <= 0f) {
                nos = false;
                SetForwardFriction(playerScript, CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.GRIP));
            }
        }
        else {
        }
    }

    void UpdateCamera() {
        // The lens eases toward defaultFOW at rate 2 at rest, faster (3) when zoomed in and slower
        // (1) when wider than the resting value.
        if (defaultFOW == originFOW)
            {CM_vcam_2.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_2.m_Lens.FieldOfView, defaultFOW, Time.deltaTime * 2f);
            CM_vcam_5.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_5.m_Lens.FieldOfView, defaultFOW, Time.deltaTime * 2f);}
        else if (defaultFOW < originFOW)
            {
                CM_vcam_2.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_2.m_Lens.FieldOfView, defaultFOW, Time.deltaTime * 3f);
                CM_vcam_5.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_5.m_Lens.FieldOfView, defaultFOW, Time.deltaTime * 3f);
            }
        else
            {
            CM_vcam_2.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_2.m_Lens.FieldOfView, defaultFOW, Time.deltaTime);
            CM_vcam_5.m_Lens.FieldOfView = Mathf.Lerp (CM_vcam_5.m_Lens.FieldOfView, defaultFOW, Time.deltaTime);
        }

        if (startSequenceActive) {
            CM_vcam_2_noise.m_AmplitudeGain = 0.03f;
            // Shake frequency follows revs during the countdown: 3500 rpm with a 7000 maximum
            // gives 40 × 3000 / 7000 ≈ 17.1.
            CM_vcam_2_noise.m_FrequencyGain = (40f * ((playerScript.carController.engineRPM - 500f) / playerScript.carController.maxEngineRPM));
        }
        else {
            // Otherwise vcam 5 shakes with forward velocity: 30 along z gives 0.5 + 5 = 5.5.
            CM_vcam_5_noise.m_FrequencyGain = 0.5f + (playerScript.rb.velocity.z / 60f) * 10f;
        }
        if (finishCamera != null) {
            // Once the finish camera turns past 130° of yaw it stops tracking and its yaw is
            // pinned at 130.
            if (finishCamera.transform.eulerAngles.y > 130) {
                finishCamera.m_LookAt = null;
                finishCamera.transform.eulerAngles = new Vector3(finishCamera.transform.eulerAngles.x, 130f, finishCamera.transform.eulerAngles.z);
            }
        }
        // updateCamera is set in FinishIntro, so vcam 5 keeps its authored place during the intro.
        if(!updateCamera)
            return;
        // vcam 5 sits midway along the gap to the enemy proxy and lowers as the gap grows: a gap
        // of 8 gives height 1.67 and z at player + 4, a gap of 0 gives 2.47 at the player.
        CM_vcam_5.transform.position = new Vector3(CM_vcam_5.transform.position.x,
            1.669998f + (8f - Mathf.Abs(playerCar.transform.position.z - enemyCameraTarget.position.z)) * 0.1f,
            playerCar.transform.position.z + (playerCar.transform.position.z - enemyCameraTarget.position.z) * 0.5f);
    }

    IEnumerator ZoomFow() {
        // A perfect shift zooms to 37.35 for two zoomDelay waits (0.4 s), then returns to the
        // resting value.
        defaultFOW = zoomFOW * 0.9f;
        yield return new WaitForSeconds (zoomDelay);
        yield return new WaitForSeconds (zoomDelay);
        defaultFOW = originFOW;
    }

    IEnumerator StartSequence() {
        // Places vcam 2 five units behind the player and shows the rev advice label for the
        // launch.
        CMBrain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 3f);
        CM_vcam_2.transform.position = new Vector3(CM_vcam_2.transform.position.x, CM_vcam_2.transform.position.y, playerCar.transform.position.z - 5f);
        alphaRPMStatus.setAlpha(1f);
        animRPMStatus.Show();
        startSequenceActive = true;
        // Waits for the first GasPressed, then a short pause and the scene's ChangeToGame
        // coroutine.
        while (!playerStartInput)
            yield return null;
        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(CommonScript.i.ChangeToGame());
        objStartSeq.SetActive(true);
        // Three beats follow, each zooming in, flashing the counter after 0.2 s, zooming out after
        // another 0.2 s and waiting 0.7 s, so 1.1 s per beat.
        defaultFOW = zoomFOW;
        yield return new WaitForSeconds (zoomDelay);
        startCounter.color = Color.white;
        startCounter.transform.localScale = Vector3.one * 2f;
        yield return new WaitForSeconds (zoomDelay);
        defaultFOW = originFOW;
        yield return new WaitForSeconds (startDelay);
        defaultFOW = zoomFOW;
        yield return new WaitForSeconds (zoomDelay);
        startCounter.color = Color.white;
        startCounter.transform.localScale = Vector3.one * 2f;
        yield return new WaitForSeconds (zoomDelay);
        defaultFOW = originFOW;
        yield return new WaitForSeconds (startDelay);
        defaultFOW = zoomFOW;
        yield return new WaitForSeconds (zoomDelay);
        startCounter.color = Color.white;
        startCounter.transform.localScale = Vector3.one * 2f;
        yield return new WaitForSeconds (zoomDelay);
        defaultFOW = originFOW;
        yield return new WaitForSeconds (startDelay);
        // A fourth flash marks the launch.
        startCounter.color = Color.white;
        startCounter.transform.localScale = Vector3.one * 2f;
        raceStarted = true;

        playerScript.freezPos = false;
        enemyScript.freezPos = false;
        playerScript.carController.NGear = false;
        enemyScript.carController.NGear = false;
        // The launch is judged on the revs held at the moment neutral is released.
        CheckStartRPM();
        playerScript.carController.permanentGas = true;
        enemyScript.carController.permanentGas = true;
        // Ending the start sequence starts the race clock in UpdateStartSequence and stops the gas
        // button from setting gasInput.
        startSequenceActive = false;
        CM_vcam_5.m_Priority = 10;
        objGearUp.SetActive (true);
        objGearDown.SetActive (true);
        objGas.SetActive (false);
        objNos.SetActive (true);
        // First shift window 140, 5, 15: target 40, perfect 37.5–42.5, good 32.5–47.5.
        SetShiftIndicators(140, 5, 15, true);
        yield return new WaitForSeconds(1f);
        startCounter.text = string.Empty;
    }

    public void GasPressed() {
        // The first press also releases StartSequence from its wait.
        playerStartInput = true;
        gas = true;
    }

    public void GasReleased() {
        gas = false;
    }

    public void NOSPressed() {
        nos = true;
        // Holding NOS cuts grip to 80 % of the stat and lights the button glow.
        SetForwardFriction(playerScript, CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.GRIP) * 0.8f);
        objNos.transform.Find("SpriteGlow").gameObject.SetActive(true);
    }

    public void NOSReleased() {
        nos = false;
        SetForwardFriction(playerScript, CommonScript.i.GetStatValue(playerScript.carSetup, CommonScript.i.carData[CommonScript.i.carSelected], STAT.GRIP));
        objNos.transform.Find("SpriteGlow").gameObject.SetActive(false);
    }

    public void PauseClicked() {
        // Pausing is ignored once the result screen is up; restart and garage stay hidden until
        // the first race is finished, and time scale 0 stops scaled-time logic.
        if (objResult.activeInHierarchy) {
            return;
        }
        EnableCarSounds(false);
        objPauseMenu.SetActive(true);
        if (!CommonScript.i.SaveGetBool("tutorialCompleted1")) {
            objPauseMenu.transform.Find("btnRestart").gameObject.SetActive(false);
            objPauseMenu.transform.Find("btnGarage").gameObject.SetActive(false);
        }
        Time.timeScale = 0;
    }

    public void RetryClicked() {
        // Skidmarks are cleared and time scale goes back to 1, since pause may have left it at 0,
        // before the fade runs.
        GameObject.Find("SkidmarksManager(Clone)").GetComponent<RCC_Skidmarks>().Reset();
        Time.timeScale = 1;
        StartCoroutine(HideAndLoadGame());
    }

    public void ContinueClicked() {
        objPauseMenu.SetActive(false);
        EnableCarSounds(CommonScript.i.sounds);
        Time.timeScale = 1;
    }

    public void GarageClicked() {
        GameObject.Find("SkidmarksManager(Clone)").GetComponent<RCC_Skidmarks>().Reset();
        Time.timeScale = 1;
        StartCoroutine (HideAndLoadGarage ());
    }

    public void SoundsClicked() {
        CommonScript.i.sounds = !CommonScript.i.sounds;
        SetPauseButtons ();
        CommonScript.i.SaveSettings ();
    }

    public void MusicClicked() {
        CommonScript.i.music = !CommonScript.i.music;
        SetPauseButtons ();
        if (CommonScript.i.music) {
            // Music on sets the first audio source to 0.3 volume, off to 0.
            CommonScript.i.audioSource[0].volume = 0.3f;
        }
        else {
            CommonScript.i.audioSource[0].volume = 0;
        }
        CommonScript.i.SaveSettings ();
    }

    public void SetPauseButtons() {
        // Button labels are built from localized text plus the current on or off state.
        string musicButton = LocalizationManager.i.GetText("MUSIC") + ": " + (CommonScript.i.music ? LocalizationManager.i.GetText("ON") : LocalizationManager.i.GetText("OFF"));
        string soundsButton = LocalizationManager.i.GetText("SOUNDS") + ": " + (CommonScript.i.sounds ? LocalizationManager.i.GetText("ON") : LocalizationManager.i.GetText("OFF"));

        objPauseMenu.transform.Find("btnSounds/ButtonGraphic/Text").gameObject.GetComponent<tk2dTextMesh>().text = soundsButton;
        objPauseMenu.transform.Find("btnMusic/ButtonGraphic/Text").gameObject.GetComponent<tk2dTextMesh>().text = musicButton;

    }

    void UpdateShiftIndicators() {
        if (animateShifting) {
            // Progress grows 3 per second and SmoothStep clamps it at 1, so markers reach their
            // targets in about 0.33 s and are then held there.
            shiftIndicatorAnim += Time.deltaTime * 3f;
            rpmOrange.localEulerAngles = new Vector3(rpmOrange.localEulerAngles.x, rpmOrange.localEulerAngles.y, Mathf.SmoothStep(orangeStartAngle, targetPerfectRPM - targetGoodRange / 2f, shiftIndicatorAnim));
            rpmOrangeRange.localEulerAngles = new Vector3(rpmOrangeRange.localEulerAngles.x, rpmOrangeRange.localEulerAngles.y, Mathf.SmoothStep(orangeRangeStartAngle, -90f + targetGoodRange, shiftIndicatorAnim));
            rpmGreen.localEulerAngles = new Vector3(rpmGreen.localEulerAngles.x, rpmGreen.localEulerAngles.y, Mathf.SmoothStep(greenStartAngle, targetPerfectRPM - targetPerfectRange / 2f, shiftIndicatorAnim));
            rpmGreenRange.localEulerAngles = new Vector3(rpmGreenRange.localEulerAngles.x, rpmGreenRange.localEulerAngles.y, Mathf.SmoothStep(greenRangeStartAngle, -90f + targetPerfectRange, shiftIndicatorAnim));
        }
        // The needle turns from 0 at zero revs to -180 at maximum revs.
        rpmNeedle.localEulerAngles = new Vector3(0f, 0f, -180f * playerScript.carController.engineRPM / playerScript.carController.maxEngineRPM);
        txtSpeed.text = (CommonScript.i.kmh ? playerScript.carController.speed : playerScript.carController.speed / 1.609f).ToString("n0");
        // Speed text and shift light take their color from the needle zone: green for perfect,
        // orange for good, white otherwise.
        int gear = GetNeedlePosition();
        if (gear == 2) {
            txtSpeed.color = Color.green;
            shiftLight.color = new Color(0, 1, 0, 0.7f);
        }
        else if (gear == 1) {
            txtSpeed.color = Color.yellow + Color.red;
            shiftLight.color = new Color(1, 0.65f, 0, 0.5f);
        }
        else {
            txtSpeed.color = Color.white;
            shiftLight.color = new Color(1, 1, 1, 0.3f);
        }

        if (perfectEffect.gameObject.activeInHierarchy) {
            // The perfect flash loses alpha and grows by 3 per second, so it vanishes after about
            // 0.33 s.
            perfectEffect.color = new Color(0, 1, 0, perfectEffect.color.a - Time.deltaTime * 3f);
            float scale = perfectEffect.transform.localScale.x + Time.deltaTime * 3f;
            perfectEffect.transform.localScale = new Vector3(scale, scale, scale);
            if (perfectEffect.color.a <= 0f) {
                perfectEffect.gameObject.SetActive(false);
            }
        }
    }

    public int GetNeedlePosition() {
        // localEulerAngles returns 0–360, so the needle angle -180r reads 360 - 180r and eulerZ
        // becomes 179 - 180r; with target 40, perfect 5 and good 15, a rev fraction of 0.77 gives
        // 40.4, which is perfect (2), while 0.9 gives 17, which is past the window (-1).
        float eulerZ = rpmNeedle.localEulerAngles.z - 180f - 1f;
        if (eulerZ >= targetPerfectRPM - targetPerfectRange / 2f && eulerZ <= targetPerfectRPM + targetPerfectRange / 2f) {
            return 2;
        }
        if (eulerZ >= targetPerfectRPM - targetGoodRange / 2f && eulerZ <= targetPerfectRPM + targetGoodRange / 2f) {
            return 1;
        }
        // Below the good window's upper edge but outside it means revs past the window (-1); above
        // it means revs too low (0).
        if (eulerZ <= targetPerfectRPM + targetGoodRange / 2f) {
            return -1;
        }
        return 0;
    }

    public void SetShiftIndicators(float perfectRPM, float perfectRange, float goodRange, bool anim) {
        // Converts the requested angle into the needle's measuring space: 140 becomes 40.
        perfectRPM = 180f - perfectRPM;
        if (anim) {
            animateShifting = true;
            shiftIndicatorAnim = 0f;
            targetPerfectRPM = perfectRPM;
            targetPerfectRange = perfectRange;
            targetGoodRange = goodRange;
            greenStartAngle = rpmGreen.localEulerAngles.z;
            // 360 is taken off the mask angles so SmoothStep moves toward negative targets such as
            // -75 without sweeping the long way round.
            greenRangeStartAngle = rpmGreenRange.localEulerAngles.z - 360f;
            orangeStartAngle = rpmOrange.localEulerAngles.z;
            orangeRangeStartAngle = rpmOrangeRange.localEulerAngles.z - 360f;
        }
        else {
            // Without animation the orange and green markers sit at the start of their windows,
            // and each mask at -90 plus the window width.
            rpmOrange.localEulerAngles = new Vector3(rpmOrange.localEulerAngles.x, rpmOrange.localEulerAngles.y, perfectRPM - goodRange / 2f);
            rpmOrangeRange.localEulerAngles = new Vector3(rpmOrangeRange.localEulerAngles.x, rpmOrangeRange.localEulerAngles.y, -90f + goodRange);
            rpmGreen.localEulerAngles = new Vector3(rpmGreen.localEulerAngles.x, rpmGreen.localEulerAngles.y, perfectRPM - perfectRange / 2f);
            rpmGreenRange.localEulerAngles = new Vector3(rpmGreenRange.localEulerAngles.x, rpmGreenRange.localEulerAngles.y, -90f + perfectRange);
        }
    }

    public void GearUp() {
        // No shift while one is already in progress or in the top gear.
        if (playerScript.carController.changingGear || playerScript.carController.currentGear >= playerScript.carController.totalGears - 1) return;
        // Fraction of the half good window left from the centre: with target 40 and good 15, an
        // eulerZ of 42 gives (7.5 - 2) / 7.5 ≈ 0.73, 1 at the centre and 0 at the edge.
        float bonusForce = ((targetGoodRange / 2f) - Mathf.Abs(rpmNeedle.localEulerAngles.z - 180 - 1 - targetPerfectRPM)) / (targetGoodRange / 2f);

        totalShifts++;
        if (GetNeedlePosition() == 2) {
            perfectShifts++;
            StartCoroutine(ZoomFow());
            // A perfect shift adds half the engine torque times that fraction; a good one adds 0.4
            // times; anything else adds none.
            playerScript.carController.bonusForce = playerScript.carController.engineTorque * 0.5f * bonusForce;
            perfectEffect.color = new Color(0, 1, 0, 1f);
            perfectEffect.transform.localScale = Vector3.one;
            perfectEffect.gameObject.SetActive(true);
            animRPMStatus.Show();
            txtRPMStatus1.text = LocalizationManager.i.GetText("PERFECT_SHIFT");
            txtRPMStatus2.text = LocalizationManager.i.GetText("PERFECT_SHIFT");
            txtRPMStatus2.color = perfectColor;
            RPMStatusGlow.color = perfectColor;
        }
        else if (GetNeedlePosition() == 1) {
            playerScript.carController.bonusForce = playerScript.carController.engineTorque * 0.4f * bonusForce;
            animRPMStatus.Show();
            txtRPMStatus1.text = LocalizationManager.i.GetText("GOOD_SHIFT");
            txtRPMStatus2.text = LocalizationManager.i.GetText("GOOD_SHIFT");
            txtRPMStatus2.color = goodColor;
            RPMStatusGlow.color = goodColor;
        }
        else {
            playerScript.carController.bonusForce = 0;
            txtRPMStatus2.color = overRevColor;
            RPMStatusGlow.color = overRevColor;
            animRPMStatus.Show();
            if (GetNeedlePosition() == -1) {
                txtRPMStatus1.text = LocalizationManager.i.GetText("LATE_SHIFT");
                txtRPMStatus2.text = LocalizationManager.i.GetText("LATE_SHIFT");
            }
            else {
                txtRPMStatus1.text = LocalizationManager.i.GetText("EARLY_SHIFT");
                txtRPMStatus2.text = LocalizationManager.i.GetText("EARLY_SHIFT");
            }
        }
        // currentGear is still the old gear here, so from gear 1 the next window is 144 with
        // perfect 4 and good 11.
        int nGear = playerScript.carController.currentGear + 1;
        SetShiftIndicators(140 + nGear * 2, 5f - (nGear * 0.5f), 15 - (nGear * 2), true);
        // When the upcoming gear is the last, the indicators go to zero instead.
        if (playerScript.carController.currentGear >= playerScript.carController.totalGears - 2) {
            SetShiftIndicators(0, 0, 0, true);
        }
        // The status label fades from 1 to 0 and pulses to 1.2 times its scale over 0.9 s.
        StartCoroutine(alphaRPMStatus.DelayedFade(1f, 0f, 0.6f, 0.3f));
        StartCoroutine(AnimateScale(alphaRPMStatus.transform, 1.2f, 0.9f));
        playerScript.carController.GearShiftUp();
    }

    public void GearDown() {
        playerScript.carController.GearShiftDown();
    }

    public void CheckStartRPM() {
        // Same window fraction as in GearUp; a perfect start adds half the engine torque times it,
        // a good one 0.3 times, and slow or wheelspin starts set no bonus here.
        float bonusForce = ((targetGoodRange / 2f) - Mathf.Abs(rpmNeedle.localEulerAngles.z - 180 - 1 - targetPerfectRPM)) / (targetGoodRange / 2f);
        animRPMStatus.Show();
        StartCoroutine(alphaRPMStatus.DelayedFade(1f, 0f, 0.6f, 0.3f));
        StartCoroutine(AnimateScale(alphaRPMStatus.transform, 1.2f, 0.9f));
        if (GetNeedlePosition() == 2) {
            // perfectStart later adds 100 to the payout in WinRace.
            perfectStart = true;
            playerScript.carController.bonusForce = playerScript.carController.engineTorque * 0.5f * bonusForce;
            result.perfectStart = true;
            txtRPMStatus1.text = LocalizationManager.i.GetText("PERFECT_START");
            txtRPMStatus2.text = LocalizationManager.i.GetText("PERFECT_START");
            txtRPMStatus2.color = perfectColor;
            RPMStatusGlow.color = perfectColor;
        }
        else if (GetNeedlePosition() == 1) {
            playerScript.carController.bonusForce = playerScript.carController.engineTorque * 0.5f * 0.6f * bonusForce;
            txtRPMStatus1.text = LocalizationManager.i.GetText("GOOD_START");
            txtRPMStatus2.text = LocalizationManager.i.GetText("GOOD_START");
            txtRPMStatus2.color = goodColor;
            RPMStatusGlow.color = goodColor;
        }
        else if (GetNeedlePosition() == 0) {
            txtRPMStatus1.text = LocalizationManager.i.GetText("SLOW_START");
            txtRPMStatus2.text = LocalizationManager.i.GetText("SLOW_START");
            txtRPMStatus2.color = overRevColor;
            RPMStatusGlow.color = overRevColor;
        }
        else if (GetNeedlePosition() == -1) {
            txtRPMStatus1.text = LocalizationManager.i.GetText("WHEELSPIN_START");
            txtRPMStatus2.text = LocalizationManager.i.GetText("WHEELSPIN_START");
            txtRPMStatus2.color = overRevColor;
            RPMStatusGlow.color = overRevColor;
        }
    }

    public IEnumerator HideAndLoadGarage() {
        // Fades the overlay to opaque over 0.3 s before handing over to CommonScript's loader.
        yield return StartCoroutine(fadeAlpha.Fade(0f, 1f, 0.3f));
        CommonScript.i.LoadGarage();
    }

    public IEnumerator HideAndLoadGame() {
        yield return StartCoroutine(fadeAlpha.Fade(0f, 1f, 0.3f));
		// The race object is destroyed before the new game is loaded.
		Destroy(this.gameObject);
        CommonScript.i.LoadGame ();
    }

    IEnumerator AnimateScale(Transform t, float targetScale, float targetDuration) {
        float duration = 0f;
        Vector3 defaultScale = t.localScale;
        // Scales x and y up to targetScale times the starting scale over half the duration, then
        // back over the other half; z is kept. With 1.2 and 0.9, 0.45 s up and 0.45 s down.
        while (duration < targetDuration * 0.5f) {
            duration += Time.deltaTime;
            t.transform.localScale = new Vector3(Mathf.SmoothStep(defaultScale.x, defaultScale.x * targetScale, duration / (targetDuration * 0.5f)),
                                                Mathf.SmoothStep(defaultScale.y, defaultScale.y * targetScale, duration / (targetDuration * 0.5f)), defaultScale.z);
            yield return null;
        }
        duration = 0f;
        while (duration < targetDuration * 0.5f) {
            duration += Time.deltaTime;
            t.transform.localScale = new Vector3(Mathf.SmoothStep(defaultScale.x * targetScale, defaultScale.x, duration / (targetDuration * 0.5f)),
                                                 Mathf.SmoothStep(defaultScale.y * targetScale, defaultScale.y, duration / (targetDuration * 0.5f)), defaultScale.z);
            yield return null;
        }
    }
}
