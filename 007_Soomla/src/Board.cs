using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using DG.Tweening;
using virtualDevices;
using UnityEngine.Experimental.GlobalIllumination;

public class Board : MonoBehaviour {
    public bool newBestScore = false;
    public ParticleSystem sparks;

    private bool rotating = false;
    private bool sticking = false;
    public bool animating = false;
    private bool grinding = false;
    public bool dropInRunning = false;
    private float droppedInTime = 0;
    private float landingIgnoreTime = 0;

    public float angleY = 180;
    private int angleYdirection = -1;
    public float angleX = 0;
    public float boardAngle = 0;//the angle towards the player

    public Vector3 velocity = new Vector3();

    private float zPos = 0;
    public ObscuredInt score = 0;

    public int activeLane = 0;//index of the selected lane
    public float activeLaneTime = 0;//time when the lane was changed
    private int previousLane = 0;
    private int laneCount = 0;//max number of lanes
    public Ramp ramp;

    public GameObject model;//player including board
    public GameObject boardHelper;
    public GameObject modelSecondary;
    private Vector2 upVector = new Vector2(); //collision normal

    private float boardSpeed = 0;
    public float boardSpeedMin = 5;
    public float boardSpeedMax = 0;

    public bool waiting = true;
    public int pickups = 0;
    public float angleTotal = 0; //to get the number of spins

    public float currentTrickAngleTotal = 0;

    public Animator anim;
    public GameObject character;
    public GameObject characterHolder;

    public GameObject boardModel;
    public GameObject boardHolder;

    public LayerMask collisionMask;
    public LayerMask rampMask;
    public LayerMask forceMask;
    public LayerMask forceDownMask;
    public LayerMask stickMask;
    public LayerMask crouchMask;

    public bool onRamp = false;
    public bool crashed = false;
    private float crashedTimer = 0;
    private float landingTextTimer = 0;
    private float landingAngleThreshold = 0;
    private float landingAngleDirection = 0;
    private float landingAngleDiff = 0;
    private float landingTime = 0;
    public GameObject angryBubble;

    private float prevBoardSpeed = -1;
    private float prevScore = -1;
    private int prevPickups = -1;

    public AudioSource boardSfx;

    public int currentTrick = 0;
    public int currentTrickButtonHeld = 0;
    public float currentTrickStart = 0;
    public Vector3 currentTrickStartPos = Vector3.zero;
    public Vector3 currentRbStartPos = Vector3.zero;
    public Vector3 closestEdgePos = Vector3.zero;
    public float currentTrickSpeedMultiplier = 1f;

    private float currentRotationSpeed = 0;

    private float currentInertiaSpeed = 0;
    private float currentInertiaDuration = 0;
    private float currentInertiaTime = 0;
    private int currentInertiaAxis = 0;
    private int firstFrame = 30;

    public bool laneSwitched = false;
    public bool laneSwitchedCollider = false;

    private Vector3 dragStart = Vector3.zero;
    public int laneSwapArea = 0;
    public int laneChangeDirection = -1;

    private float jumpHeight = 0;
    private float jumpHeightBase = 0;
    public float jumpScore = 0;
    public int jumpCount = 0;
    public float jumpMultiplier = 0;
    public int jumpPreviousTrick = 0;

    public float maxHeight = 0;
    public int flipCount = 0;

    public int longestStreak = 0;
    public int currentStreak = 0;

    public float airTime = 0;
    public float airTrickTime = 0;

    private int LaneBackLayer;
    private int LaneForwardLayer;
    private int LaneStayLayer;
    private int LaneSwapProfile;

    private float hypeTimer = 0;
    private float hypeMax = 3;
    private bool ignoreNextLanding = false;

    private Vector2 handPlantStartingVelocity = new Vector2();

    private float currentPitch = 1f;

    public float playTime = 0f;//just for achievements check
    public float totalPlayTime = 0f;//for analytics -> time
    public int saveMeCount = 0;//for analytics -> count

    public bool gDoubledUp = false;
    public bool gPinataAvailable = false;
    public bool gPinataCaught = false;
    public GameObject pinata;
    public float lastPickupAddedTime = 0;

    public int trickHeldJumpsCount = 0;

    private bool sfxUpPlayed = false;

    //active speed trail
    private int currentTrail = -1;
    public MyTrailRenderer trailRenderer;
    public GameObject[] trails;

    public int announcerId = -1;
    public float currentJumpHeight = 0f;
    public bool highJump = false;

    void Start () {
        LaneBackLayer = LayerMask.NameToLayer("LaneBack");
        LaneForwardLayer = LayerMask.NameToLayer("LaneForward");
        LaneStayLayer = LayerMask.NameToLayer("LaneStay");
        LaneSwapProfile = LayerMask.NameToLayer("LaneSwapProfile");

        Init();
    }

    void Init() {
        GameState.Instance.mainCamera.target = gameObject;
        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().target = gameObject;

        Time.timeScale = 1;
        Time.fixedDeltaTime = 1f / 60f;
        sparks.Stop();
        angryBubble.SetActive(false);

        Data.Location location = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId);
        boardSpeedMin = GameState.Instance.gameSpeed * GameState.Instance.boardSpeedMin;
        boardSpeedMax = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).GetMaxSpeed();

        boardSpeed = GameState.Instance.boardSpeedInitial;

        if (location.iap_id.Equals("flipskater.iap.location03") ||
            location.iap_id.Equals("flipskater.iap.location05") ||
            location.iap_id.Equals("flipskater.iap.location10")) {
            boardSpeedMin += 1;
            boardSpeed += 1;
        }

        if (location.iap_id.Equals("flipskater.iap.location06")) {
            boardSpeedMin += 2;
            boardSpeed += 2;
        }

        onRamp = false;
        laneSwitched = true;
        laneSwitchedCollider = true;
        laneChangeDirection = -1;
        angleYdirection = laneChangeDirection;

        score = 0;

        newBestScore = false;
        pickups = 0;
        angleTotal = 0;
        currentTrickAngleTotal = 0;

        landingTextTimer = 0;//don't show the last landing message
        boardSfx.Stop();
        crashed = false;
        crashedTimer = 0;
        currentRotationSpeed = 0;
        currentInertiaSpeed = 0;
        currentInertiaDuration = 0;
        currentInertiaTime = 0;
        currentInertiaAxis = 0;
        jumpScore = 0;
        jumpCount = 0;
        jumpMultiplier = 0;
        jumpPreviousTrick = 0;
        airTime = 0;
        airTrickTime = 0;
        maxHeight = 0;
        flipCount = 0;
        longestStreak = 0;
        currentStreak = 0;

        hypeMax = 3;
        hypeTimer = 0;
        GameState.Instance.uiGame.SetHype(0, 0);
        ignoreNextLanding = false;

        playTime = 0;
        totalPlayTime = 0f;
        saveMeCount = 0;
        gDoubledUp = false;
        gPinataAvailable = false;
        gPinataCaught = false;

        trickHeldJumpsCount = 0;

        sfxUpPlayed = false;

        laneCount = ramp.lanes.Length;
        activeLane = Mathf.FloorToInt((laneCount - 1) / 2f);//middle of the ramp
        activeLaneTime = Time.time;
        ramp.Init(activeLane);//enable only active ramp
        GameState.Instance.mainCamera.cameraBounds = ramp.GetClosestCameraBounds(ramp.GetStartingPoint(activeLane), activeLane);
        GameState.Instance.mainCamera.rampBounds = ramp.GetClosestRampBounds(ramp.GetStartingPoint(activeLane), activeLane);

        transform.position = ramp.GetStartingPoint(activeLane) +
            new Vector3(0.1f, 0, 0) +
            new Vector3(0,  -0.25f, 0);

        GetComponent<Rigidbody2D>().velocity = Vector2.down * 5;
        GetComponent<Rigidbody2D>().angularVelocity = 0;
        GetComponent<Rigidbody2D>().gravityScale = GameState.Instance.gameSpeed;

        GetComponent<Rigidbody2D>().simulated = false;
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        upVector = new Vector2(1, 0);//used for collider - collider goes up to compensate, only on the ramp
        angleY = 180;
        angleX = 0;

        modelSecondary.transform.localPosition = Vector3.zero;
        modelSecondary.transform.localRotation = Quaternion.identity;

        InitCharacterAndBoard(false);

        GameState.Instance.ClearPickups();
        lastPickupAddedTime = Time.time;
        ClearPinata();

        DateTime pinataTime = GameState.Instance.pinataTime;
        DateTime now = System.DateTime.UtcNow;
        System.TimeSpan diff = pinataTime - now;

        if(diff.TotalSeconds <= 0 &&
            !GameState.Instance.pickedUpPinata &&
            GameState.Instance.tutorialComplete &&
            GameState.Instance.gamesPlayed >= 2) {

            int randomLane = Mathf.FloorToInt((ramp.lanes.Length) / 2f);
            ramp.GetRandomSpawnPos();
            pinata = Instantiate(Resources.Load(GameState.prefabsPath + "Pinata"), Vector3.zero, Quaternion.Euler(0, 0, 0)) as GameObject;
            pinata.transform.position = new Vector3(ramp.GetFurthestSpawnPos(transform.position).x, UnityEngine.Random.Range(5.5f, 7.5f), ramp.lanes[randomLane].transform.position.z);
            pinata.SetActive(true);
            pinata.GetComponent<Pinata>().Init();
            gPinataAvailable = true;
        }

        currentTrail = -1;
        SetTrail(currentTrail);
    }

    public void ClearPinata() {
        if(pinata != null) {
            DestroyImmediate(pinata);
        }
    }

    private void InitCharacterAndBoard(bool _saveMe) {
        if(character != null) {
            DestroyImmediate(character);
        }
        if(boardModel != null) {
            DestroyImmediate(boardModel);
        }

        string character_prefabName = GameState.Instance.data.GetCharacter(
            GameState.Instance.data.selectedCharacterId).prefab_name;

        Vector2 hitPoint = Vector2.zero;
        RaycastHit2D hit = Physics2D.Raycast(
            new Vector2(transform.position.x, transform.position.y) + (upVector * 0.3f),
            -upVector, 10f, collisionMask);

        if(hit.collider != null) {
            hitPoint = hit.point;
            upVector = hit.normal;
        }

        boardAngle = -GameState.SignedAngleBetween(upVector, Vector2.up);

        character = Instantiate(Resources.Load(GameState.prefabsPath + character_prefabName), Vector3.zero, Quaternion.identity) as GameObject;
        character.SetActive(true);
        character.transform.SetParent(characterHolder.transform, false);

        Rigidbody[] rbList = character.transform.GetComponentsInChildren<Rigidbody>();
        foreach(Rigidbody rb in rbList) {
            rb.isKinematic = true;
        }

        character.GetComponent<GameCharacter>().SetRimLight(GameState.Instance.rimLightOn);
        anim = character.transform.GetComponentInChildren<Animator>();
        anim.SetLayerWeight(GameState.Instance.data.GetCharacterAnimLayer(GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).id), 1);


        //pitch for the board sfx
        currentPitch = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).basePitch;
        boardSfx.pitch = currentPitch;

        string board_prefabName = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).prefab_name;

        boardModel = Instantiate(Resources.Load(GameState.prefabsPath + board_prefabName), Vector3.zero, Quaternion.identity) as GameObject;
        boardModel.SetActive(false);
        boardModel.transform.SetParent(boardHolder.transform, false);
        boardModel.GetComponent<Rigidbody>().isKinematic = true;

        character.GetComponent<GameCharacter>().board.GetComponent<MeshFilter>().mesh = boardModel.GetComponent<MeshFilter>().mesh;
        character.GetComponent<GameCharacter>().board.GetComponent<MeshRenderer>().material = boardModel.GetComponent<MeshRenderer>().material;

        model.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z) -
            new Vector3(0.1f, 0, 0) +
            new Vector3(0, 0.25f, 0);

        Quaternion angleSign = Quaternion.Euler(0, 0, _saveMe ? -90 : 0);//fix the initial angle when landing
        var newRotation = angleSign * Quaternion.Euler(0, angleY, 0);
        model.transform.rotation = newRotation;
        
        trailRenderer.Reset();

        anim.enabled = true;

        firstFrame = 30;
        currentTrick = 0;
        currentTrickStart = Time.time;
        currentTrickButtonHeld = 0;
        anim.SetInteger("trick", 0);
        if(!_saveMe) {
            anim.SetTrigger("idle");
        } else {
            anim.SetTrigger("saveMe");
            anim.Play("Crouch");
        }
        anim.SetFloat("idleState", 0);
        anim.SetFloat("lookDirection", -1);
        anim.SetFloat("direction", -1);
    }

    public void Reset() {
        Init();
        animating = false;
        rotating = false;
        sticking = false;
        waiting = true;
        grinding = false;
        dropInRunning = false;
        droppedInTime = Time.time;
        landingIgnoreTime = Time.time;
    }

    public void SaveMe() {
        laneCount = ramp.lanes.Length;
        activeLane = Mathf.FloorToInt((laneCount - 1) / 2f);//middle of the ramp
        ramp.Init(activeLane);//enable only active ramp
        transform.position = ramp.GetStartingPoint(activeLane) + 
            new Vector3(0.1f, 0, 0) + 
            new Vector3(0, -0.25f, 0) +
            new Vector3(0, 2, 0);

        GetComponent<Rigidbody2D>().velocity = Vector2.down * 5;
        GetComponent<Rigidbody2D>().angularVelocity = 0;
        GetComponent<Rigidbody2D>().gravityScale = GameState.Instance.gameSpeed;

        GetComponent<Rigidbody2D>().simulated = false;
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        upVector = new Vector2(0, 1);//used for collider - collider goes up to compensate, only on the ramp
        angleY = 180;
        angleX = 0;

        modelSecondary.transform.localPosition = Vector3.zero;
        modelSecondary.transform.localRotation = Quaternion.identity;
        InitCharacterAndBoard(true);
        anim.SetBool("crouch", true);

        rotating = false;
        sticking = false;
        grinding = false;
        dropInRunning = false;
        droppedInTime = 0;
        landingIgnoreTime = 0;
        currentRotationSpeed = 0;
        currentInertiaSpeed = 0;
        currentInertiaDuration = 0;
        currentInertiaTime = 0;
        currentInertiaAxis = 0;
        trickHeldJumpsCount = 0;

        hypeTimer = 0;
        GameState.Instance.uiGame.SetHype(0, 0);

        GetComponent<Rigidbody2D>().simulated = true;
        waiting = false;

        onRamp = false;
        crashed = false;
        
        saveMeCount++;
    }

    void OnTriggerEnter2D(Collider2D other) {
        if(!crashed && onRamp && (int)crouchMask == ((int)crouchMask | (1 << other.gameObject.layer))) {
            anim.SetBool("crouch", true);
            sticking = true;
        }

        //lane swapping
        if(!crashed) {
            if(other.gameObject.layer == LaneBackLayer) {
                laneSwapArea = 1;
            }
            if(other.gameObject.layer == LaneForwardLayer) {
                laneSwapArea = 2;
            }
            if(other.gameObject.layer == LaneStayLayer) {
                laneSwapArea = 3;
            }
            if(other.gameObject.layer == LaneSwapProfile) {
                ramp.lanes[activeLane].SwapProfile();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if(!crashed && onRamp && (int)crouchMask == ((int)crouchMask | (1 << other.gameObject.layer))) {
            anim.SetBool("crouch", false);
            Debug.Log("crouch FALSE 1");
        }
        sticking = false;

        //lane swapping
        if (!crashed) {
            if(other.gameObject.layer == LaneBackLayer || other.gameObject.layer == LaneForwardLayer || other.gameObject.layer == LaneStayLayer) {
                laneSwapArea = 0;
            }
        }
        
    }

    void OnTriggerStay2D(Collider2D other) {
        if(!crashed && onRamp && (int)stickMask == ((int)stickMask | (1 << other.gameObject.layer))) {
            Vector2 hitPoint = new Vector2(0, 0);
            RaycastHit2D hit = Physics2D.Raycast(
                new Vector2(transform.position.x, transform.position.y) + (upVector * 0.3f), 
                -upVector, 10f, collisionMask);
            if(hit.collider != null) {
                hitPoint = hit.point;
                upVector = hit.normal;
                if((int)rampMask == ((int)rampMask | (1 << hit.collider.gameObject.layer))) {
                    //vertical distance between the point and the crouch point
                    Vector2 yPos = hitPoint + (upVector * 0.1f);
                    if(Vector2.Distance(yPos, new Vector2(transform.position.x, transform.position.y)) > 0.05f) {
                        GetComponent<Rigidbody2D>().MovePosition(new Vector2(transform.position.x, yPos.y));
                    }
                }

                anim.SetBool("crouch", true);
            }
        }
    }

    void FixedUpdate() {
        //add additional force based on the movement/velocity
        if(!waiting && !crashed && onRamp) {
            if(GetComponent<Rigidbody2D>().velocity.magnitude <= boardSpeed) {
                string p = "NO";
                Rigidbody2D rb = GetComponent<Rigidbody2D>();
                if(rb.velocity.normalized.y > -0.9f) {
                    if(rb.velocity.normalized.y < 0.7f) {
                        rb.AddForce(rb.velocity.normalized * boardSpeed * (rb.velocity.normalized.y < 0.0f ? 1.2f : 1.7f), ForceMode2D.Force);
                        p = "YES";
                    }
                }
                GameState.Instance.uiGame.debugText.text = "vel: " + GetComponent<Rigidbody2D>().velocity.magnitude.ToString("F1") + " adding:" + p;
            }

            if(!sfxUpPlayed) {
                if(GetComponent<Rigidbody2D>().velocity.normalized.y > 0.05f) {
                    sfxUpPlayed = true;
#if !UNITY_PAPERLESS
                    SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_skating_rampUp, transform.position, currentPitch, 1);
#endif
                }
            }
        }
    }

    public IEnumerator DropIn() {
        dropInRunning = true;

        anim.SetBool("crouch", false);

        float startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime < 0.25f) {
            yield return null;
        }

        startTime = Time.unscaledTime;
        float duration = 0.25f;
        while(Time.unscaledTime - startTime < duration) {
            float t = (Time.unscaledTime - startTime) / duration;
            var angle = Quaternion.Euler(0, 0, t * -75);
            Quaternion newRotation = angle * Quaternion.Euler(0, angleY, 0);
            model.transform.rotation = newRotation;
            model.transform.position += new Vector3(0, -1, 0) * 0.02f * (0.2f / duration);
            model.transform.position += new Vector3(-1, 0, 0) * 0.012f * (0.2f / duration);
            yield return null;
        }

        anim.SetTrigger("dropInCrouch");

        GetComponent<Rigidbody2D>().simulated = true;

        waiting = false;
        droppedInTime = Time.time;
#if !UNITY_PAPERLESS
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_dropIn, transform.position, currentPitch, 1);
#endif
        dropInRunning = false;
    }

    void Update() {
        UpdateUI();

        if(GameState.currentGameState != gameState.Game) {
            return;
        }

        //spawn pickups
        if(!crashed && !waiting &&
            Time.time - lastPickupAddedTime > GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).GetPickupDelay()) {

            lastPickupAddedTime = Time.time;
            if(GameState.Instance.GetActivePickupCount() <= 8) {
                Vector2 spawnPos = ramp.GetRandomSpawnPos();
                int randomLane = UnityEngine.Random.Range(0, ramp.lanes.Length - 1);
                if(randomLane >= activeLane) {
                    randomLane++;
                    if(randomLane >= GameState.Instance.board.ramp.lanes.Length) {
                        randomLane = 0;
                    }
                }

                if(!GameState.Instance.board.onRamp) {
                    while(Vector2.Distance(spawnPos, transform.position) < 1) {
                        spawnPos = ramp.GetRandomSpawnPos();
                    }
                }

                GameState.Instance.AddPickup(new Vector3(spawnPos.x, spawnPos.y, ramp.lanes[randomLane].transform.position.z), randomLane);
            }
        }

        //very simple place to input handling - keep it here for now
        if(Input.GetMouseButtonDown(0) && !GameState.Instance.IsPointerOverUIObject()) {
            dragStart = Input.mousePosition;

            if(waiting && !animating && !dropInRunning) {
                anim.SetTrigger("dropIn");
                StartCoroutine(DropIn());

                trailRenderer.Reset();
            }
        }

        if(Input.GetMouseButton(0)) {
            Vector3 dragEnd = Input.mousePosition;
            Vector3 diff = dragStart - dragEnd;

            if(GameState.Instance.zMechanics == 2 || GameState.Instance.zMechanics == 4) {//manual lane switch mechanic in the air
                if(Mathf.Abs(diff.y) > 30f && !laneSwitched && !onRamp) {

                    activeLane -= Mathf.RoundToInt(Mathf.Sign(diff.y));
                    activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
                    activeLaneTime = Time.time;
                    ramp.SwitchLane(activeLane);
                    laneSwitched = true;
                }
            }

            if(GameState.Instance.zMechanics == 3 || GameState.Instance.zMechanics == 4) {//manual lane switch mechanic on the ramp
                if(Mathf.Abs(diff.y) > 30f && !laneSwitched && onRamp) {

                    activeLane -= Mathf.RoundToInt(Mathf.Sign(diff.y));
                    activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
                    activeLaneTime = Time.time;
                    ramp.SwitchLane(activeLane);
                    laneSwitched = true;
                }
            }
        } else {
            if (!GameState.Instance.tutorialComplete &&
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 2) {

                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().ContinueTutorial();
                }
        }

        if(Input.GetMouseButtonUp(0)) {
            trickHeldJumpsCount = 0;
        }

        if(waiting || grinding) {
            boardHelper.transform.position = model.transform.position;
            boardHelper.transform.rotation = Quaternion.Euler(0, 0, boardAngle);
            return;//don't do anything while the game hasn't started
        }

        if(!crashed) {
            playTime += Time.deltaTime;
            totalPlayTime += Time.deltaTime;
        }

        //edge pos
        if(!crashed) {
            float dist = float.MaxValue;
            for(int i = 0; i < ramp.lanes[activeLane].edges.Length; i++) {
                float tempDist = Vector2.Distance(ramp.lanes[activeLane].edges[i].position, transform.position);
                if(tempDist < dist) {
                    closestEdgePos = ramp.lanes[activeLane].edges[i].position;
                    dist = tempDist;
                }
            }
        }

        //crashed - slow mo
        float minTimescale = 0.05f;
        float slowmoDuration = 1f;
        float slowmoThreshold = 0.05f;
        if(crashed && Time.unscaledTime - crashedTimer < slowmoDuration) {
            float timePassed = Time.unscaledTime - crashedTimer;
            if(GameState.Instance.slowmotionOn) {
                if(timePassed > slowmoThreshold) {
                    float progress = (timePassed - slowmoThreshold) / (slowmoDuration - slowmoThreshold);//between 0 and 1, 1 is final, 0 is when the end slow animation starts
                    Time.timeScale = Mathf.Lerp(minTimescale, 1, progress * progress * progress);
                } else {
                    float progress = timePassed / slowmoThreshold;
                    Time.timeScale = Mathf.Lerp(1, minTimescale, progress);
                }
                Time.fixedDeltaTime = (1f / 60f) * 0.1f;
            }
        }

        if(firstFrame == 0) {
            firstFrame = -1;
        } else {
            firstFrame--;
        }

        angleY = angleY % 360;
        if(angleY < 0) {
            angleY += 360;
        }

        angleX = angleX % 360;
        if(angleX < 0) {
            angleX += 360;
        }


        //hype
        if(hypeTimer > 0) {
            if(onRamp || currentTrickButtonHeld == 0) {
                hypeTimer -= Time.deltaTime;
            }
            GameState.Instance.uiGame.SetHype(hypeTimer, hypeMax);
        } else {
            GameState.Instance.uiGame.SetHype(0, 0);
            if(currentStreak > longestStreak) {
                longestStreak = currentStreak;
            }
            currentStreak = 0;
        }

        //update aerial/grind information in case collider has changed position
        bool ramp_previousOnRamp = onRamp;
        Vector2 hitPoint = new Vector2(0, 0);
        RaycastHit2D hit = Physics2D.Raycast(
            new Vector2(transform.position.x, transform.position.y) + (upVector * 0.3f),
            -upVector, 10f, collisionMask);
        if(hit.collider != null) {
            hitPoint = hit.point;
            upVector = hit.normal;

            if((int)rampMask == ((int)rampMask | (1 << hit.collider.gameObject.layer))) {
                onRamp = true;

                Debug.DrawRay((Vector3)(new Vector2(transform.position.x, transform.position.y) + upVector * 0.3f), (Vector3)(-upVector * 10), Color.blue, 1f);
            } else {
                onRamp = false;
            }
        }

        if(!ramp_previousOnRamp && onRamp) {
            GameState.Instance.uiGame.OnRamp(onRamp);
        }

        //transition to ramp when near it during certain tricks
        if(!crashed && !onRamp) {
            AnimatorClipInfo[] animatorinfo = anim.GetCurrentAnimatorClipInfo(0);
            if(animatorinfo.Length != 0) {
                if(animatorinfo[0].clip.name.Contains("ChristAirStart") ||
                    animatorinfo[0].clip.name.Contains("ChristAirMiddle") ||
                    animatorinfo[0].clip.name.Contains("SupermanStart") ||
                    animatorinfo[0].clip.name.Contains("SupermanMiddle") ||
                    animatorinfo[0].clip.name.Contains("TuckKneeStart") ||
                    animatorinfo[0].clip.name.Contains("TuckKneeMiddle")) {

                    Debug.DrawRay((Vector3)(new Vector2(transform.position.x, transform.position.y) + (upVector * 0.3f) + (GetComponent<Rigidbody2D>().velocity.normalized * 0.1f)), (Vector3)(-upVector * 10), Color.yellow);

                    RaycastHit2D[] transitionHits = Physics2D.RaycastAll(
                        new Vector2(transform.position.x, transform.position.y) + (upVector * 0.3f) + (GetComponent<Rigidbody2D>().velocity.normalized * 0.1f),
                        -upVector, 10f, collisionMask);
                    foreach(RaycastHit2D transitionHit in transitionHits) {
                        if(transitionHit.collider != null) {
                            if((int)rampMask == ((int)rampMask | (1 << transitionHit.collider.gameObject.layer))) {
                                onRamp = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        if(onRamp) {
            previousLane = activeLane;

            if(ramp_previousOnRamp) {
                laneSwitched = false;
                laneSwitchedCollider = false;//to be able to interract with the profile move again
            }

            //start the ramp sfx when first landing
            if(!boardSfx.isPlaying && Time.timeScale > 0 && !rotating && GameState.Instance.soundOn) {
                boardSfx.Play();
            }
        }

        if(!onRamp) {
            airTime += Time.deltaTime;
            if(currentTrickButtonHeld != 0) {
                airTrickTime += Time.deltaTime * jumpMultiplier;
            }
        }

        if(!crashed && !onRamp) {
            if(!GameState.Instance.tutorialComplete) {
                if(transform.position.y > 3f &&
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 1) {
                    
                    ignoreNextLanding = true;
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().ContinueTutorial();
                }

                if(angleTotal > 330 || transform.position.y < 2.2f) {
                    if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 2) {
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep = 3;
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().ContinueTutorial();
                    }
                }
            }

            if(GameState.Instance.tutorialComplete &&
                !GameState.Instance.trickTutorialComplete) {
                if(transform.position.y > 3f &&
                    !GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepNewTrick.activeSelf &&
                    GameState.Instance.data.GetActiveTrickCount() == 2) {

                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepNewTrick();
                }
            }

            if(transform.position.y > maxHeight) {
                maxHeight = transform.position.y;
            }

            //just left the ramp
            if(ramp_previousOnRamp) {
                //add some spinning inertia (in the air)
                SetInertia(
                    GameState.Instance.initialInertiaSpeed,
                    GameState.Instance.initialInertiaDuration, 0);
                jumpScore = 0;
                jumpCount++;
                GameState.Instance.data.AddChallengeValue(4, 1);//jumps
                jumpMultiplier = GetTrickMultiplier(currentTrickButtonHeld);
                jumpPreviousTrick = 0;
                airTime = 0;
                airTrickTime = 0;

                if(!GameState.Instance.tutorialComplete &&
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 3) {
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep = 4;
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().ContinueTutorial();
                }
            }

            if(rotating) {
                float rotationSpeed = GameState.Instance.maxBoardRotationSpeed;
                float rotationGrowth = GameState.Instance.boardRotationGrowth;
                float boardRotationSpeed = GameState.Instance.boardRotationSpeed;

                if(GameState.Instance.isGroup("B")) {
                    boardRotationSpeed = 0.5f;
                    rotationSpeed = 1f;
                    rotationGrowth = 0.25f;
                }

                float tempRotationSpeed = Mathf.Pow(Mathf.Abs(landingAngleDiff / landingAngleThreshold), 3);

                float diff = (boardRotationSpeed + (tempRotationSpeed * GameState.Instance.trickRotationSpeedChange)) * currentTrickSpeedMultiplier;
                diff += airTime * rotationGrowth;
                diff = Mathf.Clamp(diff, 0, rotationSpeed);

                currentRotationSpeed = Mathf.Lerp(currentRotationSpeed, diff, Time.smoothDeltaTime * 60 * GameState.Instance.inertiaLerpSpeed);//not using fixedDeltaTime to avoid slowmo
                currentRotationSpeed += UnityEngine.Random.value * 0.05f;

                if(currentTrickButtonHeld != 6 && currentTrickButtonHeld != 8) {
                    if(((GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) && currentTrickButtonHeld == 1) ||
                        currentTrickButtonHeld == 5 || currentTrickButtonHeld == 12) {
                        //rotate X
                        if((GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) && currentTrickButtonHeld == 1) {
                            angleX += currentRotationSpeed * Time.smoothDeltaTime * 360;
                        } else if(currentTrickButtonHeld == 5) {
                            angleX += currentRotationSpeed * Time.smoothDeltaTime * 360;
                        } else {
                            angleX -= currentRotationSpeed * Time.smoothDeltaTime * 360;
                        }
                    } else {
                        //rotate Y
                        if(GameState.Instance.zMechanics != 6) {
                            angleY += currentRotationSpeed * Time.smoothDeltaTime * 360;
                        } else {
                            angleY += currentRotationSpeed * Time.smoothDeltaTime * 360 * angleYdirection * Mathf.Sign(upVector.x);
                        }
                    }
                    angleTotal += Mathf.Abs(currentRotationSpeed * Time.deltaTime * 360);
                    currentTrickAngleTotal += Mathf.Abs(currentRotationSpeed * Time.deltaTime * 360);
                    jumpScore += Mathf.Abs(currentRotationSpeed * Time.deltaTime * 360) * jumpMultiplier * GameState.Instance.data.GetCharacter(GameState.Instance.data.selectedCharacterId).GetScoreMultiplier();
                    GameState.Instance.uiGame.UpdateTrickScore(Mathf.CeilToInt(jumpScore / 15f) * 15);
                }
            } else {
                if(currentTrickButtonHeld != 6 && currentTrickButtonHeld != 8) {
                    if(currentInertiaTime < currentInertiaDuration) {
                        currentInertiaTime += Time.deltaTime;
                        currentRotationSpeed = Mathf.Lerp(currentInertiaSpeed, 0, currentInertiaTime / (float)currentInertiaDuration);
                    } else {
                        currentRotationSpeed = 0;
                    }
                    if(GameState.Instance.zMechanics != 6) {
                        if(currentInertiaAxis == 0) {
                            //rotate around Y axis
                            if(GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) {
                                if(jumpPreviousTrick != 0) {
                                    angleY += currentRotationSpeed * Time.smoothDeltaTime * 360;
                                }
                            } else {
                                angleY += currentRotationSpeed * Time.smoothDeltaTime * 360;
                            }
                        } else if(currentInertiaAxis == 1) {
                            //rotate around X axis
                            angleX += currentRotationSpeed * Time.smoothDeltaTime * 360;
                        } else if(currentInertiaAxis == -1) {
                            //rotate around X axis
                            angleX -= currentRotationSpeed * Time.smoothDeltaTime * 360;
                        }
                    } else {
                        if(currentInertiaAxis == 0) {
                            //rotate around Y axis
                            angleY += currentRotationSpeed * Time.smoothDeltaTime * 360 * angleYdirection * Mathf.Sign(upVector.x);
                        } else if(currentInertiaAxis == 1) {
                            //rotate around X axis
                            angleX += currentRotationSpeed * Time.smoothDeltaTime * 360;
                        } else if(currentInertiaAxis == -1) {
                            //rotate around X axis
                            angleX -= currentRotationSpeed * Time.smoothDeltaTime * 360;
                        }
                    }
                    angleTotal += Mathf.Abs(currentRotationSpeed * Time.deltaTime * 360);
                    currentTrickAngleTotal += Mathf.Abs(currentRotationSpeed * Time.deltaTime * 360);
                }
            }
        }

        //FACE THE RIGHT DIRECTION - on the ramp
        if(!crashed && onRamp) {
            float targetAngle = 0;
            if(Mathf.Abs(Mathf.DeltaAngle(angleY, 0)) > Mathf.Abs(Mathf.DeltaAngle(angleY, 180))) {
                targetAngle = 180;
            }

            if(!ramp_previousOnRamp) {
                if(!GameState.Instance.tutorialComplete) {
                    //tutorial
                    if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 2) {
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep = 3;
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().TutorialButtonPressed();
                    }

                    if(!GameState.Instance.tutorialComplete &&
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 4) {
                        
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep = 5;
                        GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().TutorialButtonPressed();
                    }
                }
            }

            //LANDING CHECK
            if(!ramp_previousOnRamp & !ignoreNextLanding) {
                laneSwitched = false;
                laneSwitchedCollider = false;
                sfxUpPlayed = false;
                //prevent wrong jumps
                float speedPercentage = (boardSpeed - boardSpeedMin) / (boardSpeedMax - boardSpeedMin);
                landingAngleThreshold = Mathf.Lerp(
                    GameState.Instance.lowLandingAngleThreshold,
                    GameState.Instance.highLandingAngleThreshold, speedPercentage);
                landingAngleThreshold -= Mathf.Clamp(trickHeldJumpsCount * 10f, 0, landingAngleThreshold * 0.9f);
                landingAngleDiff = Mathf.DeltaAngle(angleY, targetAngle);
                landingTime = Time.time;
                landingAngleDirection = landingAngleDiff < -landingAngleThreshold / 2f ? -1 : (landingAngleDiff > landingAngleThreshold / 2f ? 1 : 0);

                if(transform.position.x > ramp.transform.position.x) {
                    landingAngleDirection = -landingAngleDirection;
                }

                float tempPitch = Mathf.Abs(landingAngleDiff);

                //landed incorrectly - crash
                AnimatorClipInfo[] animatorinfo = anim.GetCurrentAnimatorClipInfo(0);
                if((!GameState.Instance.ignoreFingerOnLanding && Input.GetMouseButton(0)) ||
                    Mathf.Abs(Mathf.DeltaAngle(angleX, 0)) > landingAngleThreshold ||
                    tempPitch > landingAngleThreshold) {
                    Debug.Log("crash 1 - angleX:" + angleX + " landingAngle:" + tempPitch);
                    Crash();
                } else if(animatorinfo.Length != 0 &&
                    (animatorinfo[0].clip.name.Contains("ChristAirStart") ||
                    animatorinfo[0].clip.name.Contains("ChristAirMiddle") ||
                    animatorinfo[0].clip.name.Contains("SupermanStart") ||
                    animatorinfo[0].clip.name.Contains("SupermanMiddle") ||
                    animatorinfo[0].clip.name.Contains("TuckKneeStart") ||
                    animatorinfo[0].clip.name.Contains("TuckKneeMiddle"))) {

                    Debug.Log("crash 2");
                    Crash();
                } else {
                    trickHeldJumpsCount++;

                    //ramp sfx loop have to be turned on - if they were turned off in the old ramp
                    if(!boardSfx.isPlaying && GameState.Instance.soundOn) {
                        boardSfx.Play();
                    }

                    if(currentTrick != 6 && currentTrick != 8 && Time.time - droppedInTime > 0.2f && Time.time - landingIgnoreTime > 0.2f) {
#if !UNITY_PAPERLESS
                        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_landingSuccess, transform.position, pitchVariance.Mild, 1);
#endif
                        if(GameState.Instance.landingAnimationOn) {
                            anim.SetTrigger("landed");
                        }
                        if(currentTrick != 0) {
                            StopTrick(currentTrick);
                        }
                        score += Mathf.CeilToInt(jumpScore / 15f) * 15;
                        float speedUpdateValue = (int)Mathf.Ceil(airTrickTime / airTime * 100);
                        float speedChange = 0;
                        string message = "";

                        float speedUpPercentage = GameState.Instance.speedUpPercentage;
                        float speedDownPercentage = GameState.Instance.speedDownPercentage;

                        if(((GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) && jumpPreviousTrick == 1) ||
                            jumpPreviousTrick == 5 || jumpPreviousTrick == 12) {
                            speedUpPercentage -= 20;
                            speedDownPercentage -= 20;
                        }

                        jumpScore = 0;
                        jumpMultiplier = 0;
                        jumpPreviousTrick = 0;

                        if(speedUpdateValue > 100) {
                            message = "EPIC!";
                            speedChange = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).GetAcceleration();
                        } else if(speedUpdateValue >= speedUpPercentage) {
                            message = "AMAZING!";
                            speedChange = GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).GetAcceleration();
                        } else if(speedUpdateValue >= speedDownPercentage) {
                            message = "OK";
                            speedChange = 0;
                        } else {
                            message = "MEH!";
                            speedChange = -GameState.Instance.data.GetBoard(GameState.Instance.data.selectedBoardId).GetAcceleration();
                        }
                        message += " (" + speedUpdateValue + "%)";
                        Debug.Log(message);

                        if(jumpCount < 2 && GameState.Instance.keepSpeed && speedChange < 0) {
                            speedChange = 0;
                        }

                        float oldBoardSpeed = boardSpeed;
                        boardSpeed += speedChange;//accelerate on every jump

                        if(boardSpeed >= 11) {
                            if(boardSpeed >= oldBoardSpeed) {
                                currentTrail = Mathf.Clamp(currentTrail + 1, 0, trails.Length -1);
                                if (currentTrail == 0) {
                                    GameState.Instance.data.AddChallengeValue(8, 1);//blue
                                }
                                if (currentTrail == 1) {
                                    GameState.Instance.data.AddChallengeValue(9, 1);//purple
                                }
                                if (currentTrail == 2) {
                                    GameState.Instance.data.AddChallengeValue(10, 1);//pink
                                }
                                if (currentTrail == 3) {
                                    GameState.Instance.data.AddChallengeValue(11, 1);//orange
                                }
                                if (currentTrail == 4) {
                                    GameState.Instance.data.AddChallengeValue(12, 1);//yellow
                                }
                            } else {
                                currentTrail = -1;
                            }
                        } else {
                            currentTrail = -1;
                        }

                        SetTrail(currentTrail);
                        airTime = 0;
                        airTrickTime = 0;
                        GameState.Instance.uiGame.landingText.text = "";

                        if(boardSpeed > boardSpeedMax) {
                            GameState.Instance.uiGame.landingText.text = message;
                            boardSpeed = boardSpeedMax;
                        } else if(boardSpeed < boardSpeedMin) {
                            GameState.Instance.uiGame.landingText.text = message;
                            boardSpeed = boardSpeedMin;
                        } else if(Math.Abs(speedChange) > 0.01f) {
                            GameState.Instance.uiGame.landingText.text = message + "\nSPEED " + (speedChange > 0 ? "UP!" : "DOWN!");
                        } else {
                            GameState.Instance.uiGame.landingText.text = message;
                        }
                        landingTextTimer = 0.85f;

                        int spinCount = Mathf.FloorToInt((angleTotal + 90) / 360f);
                        flipCount += spinCount;
                        GameState.Instance.data.AddChallengeValue(7, spinCount);//spins

                        angleTotal = 0;
                        StartCoroutine(LandedAnnouncerCoroutine(spinCount));

                        if(GameState.Instance.zMechanics == 1) {//auto lane switch mechanic
                            if(jumpPreviousTrick != 6 &&
                                currentTrickButtonHeld != 6) {

                                activeLane += Mathf.RoundToInt(landingAngleDirection);
                                activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
                                activeLaneTime = Time.time;
                                ramp.SwitchLane(activeLane);
                            }
                        }

                        if(GameState.Instance.zMechanics == 5) {//zig zag mechanic
                            if(jumpPreviousTrick != 6 &&
                                currentTrickButtonHeld != 6 &&
                                laneSwapArea != 3) {

                                laneChangeDirection = UnityEngine.Random.value > 0.5f ? -1 : 1;

                                if(laneSwapArea == 0 ||
                                    (laneSwapArea == 1 && laneChangeDirection == 1) ||
                                    (laneSwapArea == 2 && laneChangeDirection == -1)) {

                                    activeLane += laneChangeDirection;
                                    activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
                                    activeLaneTime = Time.time;
                                    ramp.SwitchLane(activeLane);

                                    angleYdirection = laneChangeDirection;
                                }
                            }
                        }
                    }
                }
            } else {
                angleY = Mathf.LerpAngle(angleY, targetAngle, Time.smoothDeltaTime * 60 * 0.2f);
                if(Mathf.Abs(Mathf.DeltaAngle(angleY, targetAngle)) < 0.1f) {
                    angleY = targetAngle;
                }

                angleX = Mathf.LerpAngle(angleX, 0, Time.smoothDeltaTime * 60 * 0.2f);
                if(Mathf.Abs(Mathf.DeltaAngle(angleX, 0)) < 0.1f) {
                    angleX = 0;
                }
            }

            ignoreNextLanding = false;
        }

        //slower landing sound
        if(ramp_previousOnRamp && !onRamp && jumpPreviousTrick != 6 && jumpPreviousTrick != 8) {
            boardSfx.FadeOut(0.3f);
        }

        if(crashed && boardSfx.isPlaying) {
            boardSfx.Stop();
        }

        if(ramp_previousOnRamp && !onRamp && !crashed) {
            if(currentTrickButtonHeld > 0 && currentTrick != currentTrickButtonHeld) {
                StartTrick(currentTrickButtonHeld);
            }

            float gravity = GetComponent<Rigidbody2D>().gravityScale * Physics2D.gravity.magnitude;
            float initialVelocityY = GetComponent<Rigidbody2D>().velocity.y;
            currentJumpHeight = GetComponent<Rigidbody2D>().transform.position.y
                + ((initialVelocityY * initialVelocityY) / (2.0f * gravity) * 0.9f);

            highJump = currentJumpHeight > 10f;
        }

        if(!crashed) {
            //PLACE TO UP VECTOR BETWEEN THE TWO POINTS
            Vector2 hitPointLeft = new Vector2(0, 0);
            Vector2 normalLeft = new Vector2(0, 0);
            Vector2 hitPointRight = new Vector2(0, 0);
            Vector2 normalRight = new Vector2(0, 0);

            //find points on ramp to either side of the middle point, to calculate the normals average
            RaycastHit2D hitLeft = Physics2D.Raycast(hitPoint + (upVector * 0.3f) + (new Vector2(-upVector.y, upVector.x).normalized * 0.3f), -upVector, 10f, collisionMask);
            if(hitLeft.collider != null) {
                hitPointLeft = hitLeft.point;
                normalLeft = hitLeft.normal;
            }
            RaycastHit2D hitRight = Physics2D.Raycast(hitPoint + (upVector * 0.3f) - (new Vector2(-upVector.y, upVector.x).normalized * 0.3f), -upVector, 10f, collisionMask);
            if(hitRight.collider != null) {
                hitPointRight = hitRight.point;
                normalRight = hitRight.normal;
            }

            Vector2 posMiddle = Vector2.Lerp(hitPointLeft, hitPointRight, 0.5f);
            upVector = Vector2.Lerp(normalLeft, normalRight, 0.5f);

            boardAngle = -GameState.SignedAngleBetween(upVector, Vector2.up);

            //rotate character to face the ramp
            if(!sticking) {
                float minAngleStand = 20f;
                float minAngleSit = 80f;

                if(Time.time - droppedInTime < 0.5f || (boardAngle > -minAngleStand && boardAngle < minAngleStand)) {
                    anim.SetBool("crouch", false);
                } else {
                    anim.SetBool("crouch", true);
                }

                if(boardAngle > -minAngleSit && boardAngle < minAngleSit) {
                    if(onRamp) {
                        if(angleY > 90 & angleY < 270) {
                            anim.SetFloat("lookDirection", GetComponent<Rigidbody2D>().velocity.x > 0 ? -1 : 1, 0.3f, Time.deltaTime);
                        } else {
                            anim.SetFloat("lookDirection", GetComponent<Rigidbody2D>().velocity.x > 0 ? 1 : -1, 0.3f, Time.deltaTime);
                        }
                    } else {
                        anim.SetFloat("lookDirection", 0, 0.3f, Time.deltaTime);
                    }
                } else {
                    if(Time.time - droppedInTime >= 0.5f) {
                        anim.SetFloat("lookDirection", 0, 0.3f, Time.deltaTime);
                    }
                }
                if(onRamp && Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > 0.5f) {
                    if(angleY > 90 & angleY < 270) {
                        anim.SetFloat("direction", GetComponent<Rigidbody2D>().velocity.x > 0 ? -1 : 1);
                    } else {
                        anim.SetFloat("direction", GetComponent<Rigidbody2D>().velocity.x > 0 ? 1 : -1);
                    }
                }
            }

            //model should be slightly infront of the collider
            //we do other stuff in z-axis - so we use the collider as a reference point for the location, but not in z
            float prevZ = ramp.lanes[previousLane].transform.position.z;
            if(ramp.lanes[previousLane].profileColliderB != null && ramp.lanes[previousLane].profileColliderB.activeSelf) {
                prevZ = ramp.lanes[previousLane].profileColliderB.transform.position.z;
            }

            float targetZ = ramp.lanes[activeLane].transform.position.z;
            if(ramp.lanes[activeLane].profileColliderB != null && ramp.lanes[activeLane].profileColliderB.activeSelf) {
                targetZ = ramp.lanes[activeLane].profileColliderB.transform.position.z;
            }

            float ratio = 2f;

            if(!onRamp) {
                //calculate ratio from the air. The lower you are, the closer you need to be to the ramp
                ratio = Mathf.Lerp(0, 1, (transform.position.y - jumpHeightBase) / (jumpHeight - jumpHeightBase));
                ratio = Mathf.Pow(ratio, 1.5f);
                if(GetComponent<Rigidbody2D>().velocity.y < 0) {
                    ratio = 1 - ratio;
                    ratio *= 0.5f;
                    ratio += 1.5f;
                } else {
                    ratio *= 1.5f;
                }
            } else {
                if(GameState.Instance.wobbleOn) {
                    //PLAY STANDING ON THE BOARD WOBBLE
                    float wobbleDuration = 1f;
                    float wobbleDiagonalAmount = (landingAngleDiff / (landingAngleThreshold)) * landingAngleDirection * 0.7f;

                    if(Time.time - landingTime < wobbleDuration) {
                        float targetAngle = 0;
                        if(Mathf.Abs(Mathf.DeltaAngle(angleY, 0)) > Mathf.Abs(Mathf.DeltaAngle(angleY, 180))) {
                            targetAngle = 180;
                        }

                        float ratioWobble = (Time.time - landingTime) / wobbleDuration;
                        float sineWave = Mathf.Sin(ratioWobble * Mathf.PI * 4) * (1 - ratioWobble) * wobbleDiagonalAmount;

                        targetZ += sineWave;
                        angleY = targetAngle + (sineWave * Mathf.Abs(landingAngleDiff) * 1.5f);
                    }
                }
            }

            model.transform.position = Vector3.Lerp(
                model.transform.position,
                new Vector3(posMiddle.x, posMiddle.y, model.transform.position.z),
                Time.smoothDeltaTime * 60 * 0.3f);

            //update collider normals/points again to get ratio
            if(onRamp) {
                hit = Physics2D.Raycast(
                    new Vector2(model.transform.position.x, model.transform.position.y) + (upVector * 0.3f),
                    -upVector, 10f, collisionMask);
                if(hit.collider != null) {
                    hitPoint = hit.point;
                    upVector = hit.normal;
                }

                Debug.DrawRay(hitPoint, upVector * 0.3f, Color.magenta, 1f);

                //find points on ramp to either side of the middle point, to calculate the normals average
                hitLeft = Physics2D.Raycast(hitPoint + (upVector * 0.3f) + (new Vector2(-upVector.y, upVector.x).normalized * 0.3f), -upVector, 10f, collisionMask);
                if(hitLeft.collider != null) {
                    hitPointLeft = hitLeft.point;
                    normalLeft = hitLeft.normal;
                }
                hitRight = Physics2D.Raycast(hitPoint + (upVector * 0.3f) - (new Vector2(-upVector.y, upVector.x).normalized * 0.3f), -upVector, 10f, collisionMask);
                if(hitRight.collider != null) {
                    hitPointRight = hitRight.point;
                    normalRight = hitRight.normal;
                }

                posMiddle = Vector2.Lerp(hitPointLeft, hitPointRight, 0.5f);
                upVector = Vector2.Lerp(normalLeft, normalRight, 0.5f);

                boardAngle = -GameState.SignedAngleBetween(upVector, Vector2.up);

                model.transform.position = Vector3.Lerp(
                    model.transform.position,
                    new Vector3(posMiddle.x, posMiddle.y, model.transform.position.z),
                    Time.smoothDeltaTime * 60 * 0.5f);
            }

            Vector3 pos = new Vector3(model.transform.position.x, model.transform.position.y, Mathf.Lerp(prevZ, targetZ, ratio / 2f));
            model.transform.position = Vector3.Lerp(
                model.transform.position,
                pos,
                Time.smoothDeltaTime * 60 * 0.1f);
            if(!onRamp) {
                Debug.DrawRay(model.transform.position, Vector3.up * 0.1f, Color.red, 3.0f);
            }

            var angle = Quaternion.Euler(0, 0, boardAngle);
            Quaternion newRotation = angle * Quaternion.Euler(0, angleY, 0);
            if(Time.time - droppedInTime < 0.05f) {
                model.transform.rotation = Quaternion.Lerp(model.transform.rotation, newRotation, Time.smoothDeltaTime * 60 * 0.1f);
            } else {
                model.transform.rotation = Quaternion.Lerp(model.transform.rotation, newRotation, Time.smoothDeltaTime * 60 * 0.4f);
            }

            Vector3 currentUp = new Vector3(upVector.x, upVector.y, 0);
            if(Mathf.Abs(Mathf.DeltaAngle(angleX, 0)) > 0.1f) {
                GameState.rotateGameObjectAroundPointTo(modelSecondary, model.transform.position + currentUp * 0.5f,
                    Vector3.forward, -angleX * Mathf.Sign(upVector.x));
            } else {
                modelSecondary.transform.localPosition = Vector3.zero;
                modelSecondary.transform.localRotation = Quaternion.identity;
            }

            boardHelper.transform.position = model.transform.position;
            boardHelper.transform.rotation = Quaternion.Euler(0, 0, boardAngle);
        }

        if(GameState.Instance.zMechanics == 6 || GameState.Instance.zMechanics == 7) {
            //if jump semi-completed/has reached above current jump height, move to the next lane, unless you're doing a special move
            //that takes over the Z axis

            if(!laneSwitched &&
                !onRamp &&
                Vector2.Distance(closestEdgePos, transform.position) > GameState.Instance.maxEdgeTrickDistance) {

                float currentjumpHeightY = -GetComponent<Rigidbody2D>().velocity.y;
                float jumpHeightDiff = -((currentjumpHeightY * currentjumpHeightY) / (2f * Physics2D.gravity.y * GameState.Instance.gameSpeed));
                jumpHeightDiff = Mathf.Abs(jumpHeightDiff);
                jumpHeight = jumpHeightDiff + transform.position.y;
                jumpHeightBase = transform.position.y;

                if(laneSwapArea != 3 && currentTrick != 6 && currentTrick != 8) {
                    if(laneSwapArea == 0 ||
                        (laneSwapArea == 1 && laneChangeDirection == 1) ||
                        (laneSwapArea == 2 && laneChangeDirection == -1)) {

                        previousLane = activeLane;

                        activeLane += laneChangeDirection;
                        activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
                        activeLaneTime = Time.time;

                        angleYdirection = laneChangeDirection;
                        if(previousLane <= activeLane && activeLane == ramp.lanes.Length - 1) {
                            laneChangeDirection = -1;
                        }
                        if(previousLane >= activeLane && activeLane == 0) {
                            laneChangeDirection = 1;
                        }

                        if(GameState.Instance.zMechanics == 7) {
                            angleYdirection = -1;
                        }
                    }
                }

                laneSwitched = true;
                laneSwitchedCollider = false;
            }

            if(laneSwitched && !laneSwitchedCollider && !onRamp && transform.position.y > ramp.laneChangeHeight.position.y) {
                if(laneSwapArea != 3) {
                    ramp.SwitchLane(activeLane);
                }
                laneSwapArea = 0;
                laneSwitchedCollider = true;
            }
        }
    }

    IEnumerator LandedAnnouncerCoroutine(int _spinCount) {
        float waitDuration = 0.15f;
        float startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= waitDuration) {
            yield return null;
        }
    }

    private void SetTrail(int _trailType) {
        for (int i = 0; i < trails.Length; i++) {
            trails[i].SetActive(i == _trailType);
        }
    }

    public void UpdateUI() {
        landingTextTimer -= Time.deltaTime;
        

        if(crashed || waiting) {
            GameState.SetLocalisedValue(GameState.Instance.uiGame.speedText, "SPEED", ((int)0).ToString());
            prevBoardSpeed = 0f;
        } else {
            if(Math.Abs(prevBoardSpeed - boardSpeed) > 0.01f) {
                GameState.SetLocalisedValue(GameState.Instance.uiGame.speedText, "SPEED", string.Format("{0:F1}", boardSpeed));
                prevBoardSpeed = boardSpeed;
            }
        }

        if(Math.Abs(prevScore - score) > 0.01f) {
            GameState.Instance.uiGame.scoreText.text = score.ToString();
            prevScore = score;
        }

        if(prevPickups != pickups) {
            GameState.Instance.uiGame.pickupText.text = "Coins: " + pickups;
            prevPickups = pickups;
        }
        
        if(landingTextTimer < 0) {
            GameState.Instance.uiGame.landingText.text = "";
        }
    }

    public void Crash() {
        if(crashed) {
            return;
        }

        crashedTimer = Time.unscaledTime;

        crashed = true;

        if(GameState.Instance.tutorialComplete) {
            GameState.Instance.gamesPlayed = (int)GameState.Instance.gamesPlayed + 1;

            if(GameState.Instance.gamesPlayed == 4) {
                GameState.Instance.challengesTime = System.DateTime.UtcNow;
            }
        }

        GameState.Instance.gamesSinceLastInterstitital += 1;

        Data.Location location = GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId);
        int coinCount = Mathf.FloorToInt(score / 600f);
        GameState.Instance.coinsCount += coinCount;
        //server analytics
        SkaterGoliath.Instance.SendCurrencyFlow(1, 0, coinCount + pickups, "match_end");
        GameState.Instance.data.AddChallengeValue(1, pickups);//pickedupCoins

        if(score > location.highscore) {
            location.highscore = score;
            newBestScore = true;
            GameState.Instance.SubmitLeaderboardScore();
        }

        if(flipCount > location.flips) {
            location.flips = flipCount;
        }

        if(maxHeight > location.highestVert) {
            location.highestVert = maxHeight;
        }

        GameState.Instance.data.AddChallengeValue(2, maxHeight);//maxheight
        GameState.Instance.data.AddChallengeValue(3, jumpCount);//jumps
        GameState.Instance.data.AddChallengeValue(6, flipCount);//flips
        GameState.Instance.data.AddChallengeValue(13, 1, score);//best score
        GameState.Instance.data.AddChallengeValue(14, playTime);//playtime

        currentTrick = 0;
        currentTrickStart = Time.time;
        currentTrickButtonHeld = 0;

#if !UNITY_PAPERLESS
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_landingFail, transform.position, pitchVariance.Mild, 1);
#endif

        character.GetComponent<GameCharacter>().board.SetActive(false);

        float animationVelocityCap = 8;

        Vector2 addVelocity = new Vector2(Mathf.Clamp(GetComponent<Rigidbody2D>().velocity.x, -animationVelocityCap, animationVelocityCap),
            Mathf.Clamp(GetComponent<Rigidbody2D>().velocity.y, -animationVelocityCap, animationVelocityCap));

        Rigidbody[] rbList = character.transform.GetComponentsInChildren<Rigidbody>();
        foreach(Rigidbody rb in rbList) {
            rb.isKinematic = false;
            rb.AddForce(addVelocity, ForceMode.VelocityChange);
        }

        if(crashed && anim != null && anim.enabled) {
            DestroyImmediate(anim);
            if(character != null) {
                character.transform.parent = null;
            }
            if(boardModel != null && boardModel.transform.parent != null) {
                boardModel.transform.parent = null;
            }

            GetComponent<Rigidbody2D>().simulated = false;
        }

        boardModel.transform.position = character.GetComponent<GameCharacter>().board.transform.position;
        boardModel.transform.rotation = character.GetComponent<GameCharacter>().board.transform.rotation;
        boardModel.SetActive(true);
        boardModel.GetComponent<Rigidbody>().isKinematic = false;
        boardModel.GetComponent<Rigidbody>().AddForce(addVelocity, ForceMode.VelocityChange);
        GameState.Instance.uiGame.HideTrickInfo();

        StartCoroutine(CrashedCoroutine());
    }

    IEnumerator CrashedCoroutine() {
        if(GameState.Instance.gameUI.UIDebug.activeSelf) {
            GameState.Instance.gameUI.UIDebug.GetComponent<UIDebug>().Close();
        }

        float waitDuration = 0.3f;
        float startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= waitDuration) {
            yield return null;
        }

        waitDuration = 1f;
        startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= waitDuration) {
            yield return null;
        }

        gPinataCaught = GameState.Instance.pickedUpPinata;

        //TUTORIAL CHECK
        if(!GameState.Instance.tutorialComplete) {
            if(jumpCount >= 4) {
                GameState.Instance.tutorialComplete = true;
                com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN"));//tutorial complete
            } else {
                //repeat tutorial
                GameState.Instance.tutorialTries = GameState.Instance.tutorialTries + 1;
                GameState.Instance.board.Reset();
                GameState.Instance.board.anim.SetTrigger("startGame");

                if(GameState.Instance.tutorialTries < 3) {
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep = 0;
                    GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().ContinueTutorial();
                }
            }
        }

        if(GameState.Instance.tutorialComplete) {
            if(playTime >= 10 &&
                (int)GameState.Instance.userConsent == 1 &&
                GameState.Instance.tutorialComplete && 
                GameState.Instance.vendingTutorialComplete &&
                GameState.Instance.saveMeOn) {

                playTime = 0;
                GameState.Instance.gameUI.ChangeState(gameState.SaveMe);
            } else {
                if(GameState.Instance.pickedUpPinata) {
                    //SHOW WATCH THE AD
                    GameState.Instance.gameUI.ChangeState(gameState.Pinata);
                } else {
                    Debug.Log("CrashedCoroutine - interstitialsPlacement.IsReady():" + GameState.Instance.interstitialsPlacement.IsReady()
                        + " GameState.Instance.iapsCount:" + GameState.Instance.iapsCount
                        + " GameState.Instance.gamesPlayed:" + GameState.Instance.gamesPlayed
                        );
                    if(GameState.Instance.interstitialsPlacement.IsReady()) {
                        TimeSpan timeSinceLastInterstitial = System.DateTime.UtcNow - GameState.Instance.lastInterstitialTime;
                        Debug.Log("timeSinceLastInterstitial.TotalSeconds: " + timeSinceLastInterstitial.TotalSeconds);
                        if(GameState.Instance.iapsCount <= 0 && 
                            timeSinceLastInterstitial.TotalSeconds > 120 &&//2 mins
                            GameState.Instance.gamesPlayed >= 5) {

                            GameState.Instance.gameUI.UIVideoAd.GetComponent<UIVideoAd>().ShowAdBreak();
                        } else {
                            GameState.Instance.CheckAchievements();
                            GameState.Instance.gameUI.ChangeState(gameState.GameOver);
                            SkaterGoliath.Instance.SendMatch();
                        }
                    } else {
                        if(Application.internetReachability != NetworkReachability.NotReachable &&
                            !GameState.Instance.interstitialsPlacement.IsLoading()) {

                            GameState.Instance.interstitialsPlacement.Preload();
                        }
                        GameState.Instance.CheckAchievements();
                        GameState.Instance.gameUI.ChangeState(gameState.GameOver);
                        SkaterGoliath.Instance.SendMatch();
                    }
                }
            }
        }
        yield return null;
    }

    private void Trick(int _id, bool _isOn) {
        if(waiting && !animating && !dropInRunning) {
            anim.SetTrigger("dropIn");
            StartCoroutine(DropIn());
        }

        if(_isOn) {
            if(!GameState.Instance.tutorialComplete &&
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().UITutorial.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().TutorialButtonPressed();
            }

            if(_id > 1 &&
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepNewTrick.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepNewTrickComplete();
            }

            if(_id > 1 &&
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepCombineTricks.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepCombineTricksComplete();
            }

            //check if in middle of the trick that was held previously
            if(currentTrickButtonHeld != 0) {
                StopTrick(currentTrickButtonHeld);
            }

            currentTrickButtonHeld = _id;

            if(!onRamp) {
                StartTrick(_id);
            }
        } else {
            if(currentTrickButtonHeld == _id) {
                currentTrickButtonHeld = 0;
                StopTrick(_id);
            }
        }
    }

    public void FrontsideAir(bool _isOn) {
        if(Debug.isDebugBuild && GameState.Instance.defaultTrickOverride) {
            Trick(5, _isOn);
            return;
        }
        Trick(1, _isOn);
    }

    public void MethodAir(bool _isOn) {
        Trick(2, _isOn);
    }

    public void RocketAir(bool _isOn) {
        Trick(3, _isOn);
    }

    public void TailGrab(bool _isOn) {
        Trick(4, _isOn);
    }

    public void NoseGrabFront(bool _isOn) {
        Trick(5, _isOn);
    }

    public void HandPlant(bool _isOn) {
        if(_isOn) {
            if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepNewTrick.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepNewTrickComplete();
            }

            if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepCombineTricks.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepCombineTricksComplete();
            }
        }

        //don't allow changing a button that is already held once
        if(_isOn && currentTrickButtonHeld != 0) {
            return;
        }
        if(currentTrick == 0 && !currentTrick.Equals(6) && _isOn && GetComponent<Rigidbody2D>().velocity.y > 1) {
            if(Vector2.Distance(new Vector2(closestEdgePos.x, closestEdgePos.y - 0.2f), transform.position) < GameState.Instance.maxEdgeTrickDistance) {
                if(!crashed) {
                    jumpMultiplier = GetTrickMultiplier(6);
                    GameState.Instance.uiGame.StartTrickInfo(6, 100, jumpMultiplier);

                    currentTrickStart = Time.time;
                    currentTrickStartPos = transform.position;
                    currentRbStartPos = GetComponent<Rigidbody2D>().transform.position;
                    currentTrickButtonHeld = 6;
                    currentTrick = 6;
                    rotating = true;//used to avoid landing here
                    ignoreNextLanding = true;
                    StartCoroutine(HandPlantCoroutine());
                }
            } else {
                Debug.Log("crash 3");
                Crash();
            }
        }
    }

    IEnumerator HandPlantCoroutine() {
        landingIgnoreTime = Time.time;

        float startTime = Time.time;
        while(Time.time - startTime <= 0.3f) {
            if(transform.position.y >= closestEdgePos.y - 0.2f ||
                Vector2.Distance(new Vector2(closestEdgePos.x, closestEdgePos.y - 0.2f), transform.position) <= 0.01f ||
                !onRamp) {

                break;
            }
            yield return null;
        }

        landingIgnoreTime = Time.time;

        handPlantStartingVelocity = GetComponent<Rigidbody2D>().velocity;
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().angularVelocity = 0;

        anim.SetTrigger("handPlant");
#if !UNITY_PAPERLESS
        boardSfx.FadeOut(0.3f);
#endif
        //move to distance to 0.2 from edge
        float animStartTime = Time.time;
        //distance y between edge and trickstart
        float distEdgeTrickStart = transform.position.y - (closestEdgePos.y - 0.2f);
        if(distEdgeTrickStart > 0.01f) {
            float duration = distEdgeTrickStart * 0.2f;
            Vector3 targetPos = new Vector3(closestEdgePos.x + (upVector.normalized.x * 0.15f), closestEdgePos.y - 0.2f, currentTrickStartPos.z);
            currentTrickStartPos = transform.position;
            startTime = Time.time;
            while(Time.time - startTime <= duration) {
                transform.position = Vector3.Lerp(currentTrickStartPos, targetPos, (Time.time - startTime) / duration);
                yield return null;
            }
            transform.position = targetPos;
        }// if distance is far enough.

        while(Time.time - animStartTime < 0.948718f) {
            yield return null;
        }

        Vector3 upVector3 = new Vector3(upVector.x, upVector.y, 0);
        //set rb location to the point + offset - needs to be enough so the animation lands correctly
        Vector3 targetPos2 = new Vector3(closestEdgePos.x, closestEdgePos.y, ramp.lanes[activeLane].transform.position.z);
        GetComponent<Rigidbody2D>().transform.position = targetPos2 + (upVector3.normalized * 0.15f) - new Vector3(0, 0.25f, 0);
        GetComponent<Rigidbody2D>().velocity = -handPlantStartingVelocity;//keep the initial velocity to get away

        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        currentTrickButtonHeld = 0;
        score += 100;
        StopTrick(currentTrick);
        laneSwitched = true;
        laneSwitchedCollider = true;
#if !UNITY_PAPERLESS
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_landingSuccess, transform.position, pitchVariance.Mild, 1);
        if(GameState.Instance.soundOn) {
            boardSfx.Play();
        }
#endif
        GameState.Instance.uiGame.HideTrickInfo();
        landingIgnoreTime = Time.time;
    }

    //this is called by animation when the left foot touches the ground
    public void HandPlantFinished() {
    }

    public void ChristAir(bool _isOn) {
        Trick(7, _isOn);
    }

    public void Grind(bool _isOn) {
        if(_isOn) {
            if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepNewTrick.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepNewTrickComplete();
            }

            if(GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().stepCombineTricks.activeSelf) {
                GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().StepCombineTricksComplete();
            }
        }

        //don't allow changing a button that is already held once
        if(_isOn && currentTrickButtonHeld != 0) {
            return;
        }
        if(currentTrick == 0 && !currentTrick.Equals(8) && _isOn && GetComponent<Rigidbody2D>().velocity.y > 1) {
            if(Vector2.Distance(closestEdgePos, transform.position) < GameState.Instance.maxEdgeTrickDistance) {
                if(!crashed) {
                    jumpMultiplier = GetTrickMultiplier(8);
                    GameState.Instance.uiGame.StartTrickInfo(8, 100, jumpMultiplier);

                    currentTrickStart = Time.time;
                    currentTrickStartPos = transform.position;
                    currentRbStartPos = GetComponent<Rigidbody2D>().transform.position;
                    currentTrickButtonHeld = 8;
                    currentTrick = 8;
                    rotating = true;//used to avoid landing here
                    ignoreNextLanding = true;
                    StartCoroutine(GrindCoroutine());
                }
            } else {
                Debug.Log("crash 4");
                Crash();
            }
        }
    }

    IEnumerator GrindCoroutine() {
        landingIgnoreTime = Time.time;

        float startTime = Time.unscaledTime;
        while(Time.unscaledTime - startTime <= 0.3f) {
            if(transform.position.y >= closestEdgePos.y ||
                Vector2.Distance(closestEdgePos, transform.position) <= 0.01f ||
                !onRamp) {

                break;
            }
            yield return null;
        }

        landingIgnoreTime = Time.time;

        Vector3 upVector3 = new Vector3(upVector.x, upVector.y, 0);

#if !UNITY_PAPERLESS
        //stop ramp sound
        boardSfx.FadeOut(0.3f);
#endif
        grinding = true;

        Vector2 startingVelocity = GetComponent<Rigidbody2D>().velocity;

        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().angularVelocity = 0;

        if(laneSwapArea == 0 ||
            (laneSwapArea == 1 && laneChangeDirection == 1) ||
            (laneSwapArea == 2 && laneChangeDirection == -1)) {

            previousLane = activeLane;

            //change lane
            activeLane += laneChangeDirection;
            activeLane = Mathf.Clamp(activeLane, 0, ramp.lanes.Length - 1);
            activeLaneTime = Time.time;

            angleYdirection = laneChangeDirection;
            if(previousLane <= activeLane && activeLane == ramp.lanes.Length - 1) {
                laneChangeDirection = -1;
            }
            if(previousLane >= activeLane && activeLane == 0) {
                laneChangeDirection = 1;
            }

            ramp.SwitchLane(activeLane);

            laneSwitched = true;
            laneSwitchedCollider = true;
        }

        float prevZ = ramp.lanes[previousLane].transform.position.z;
        float targetZ = ramp.lanes[activeLane].transform.position.z;

        angleY = angleY % 360;
        if(angleY < 0) {
            angleY += 360;
        }

        anim.SetFloat("grindDirection", ((angleY + 30) > 180 ? -1 : 1) * Mathf.Sign(upVector3.x));
        anim.SetTrigger("grind");

        startTime = Time.unscaledTime;
        Vector3 targetPos = new Vector3(closestEdgePos.x, closestEdgePos.y, prevZ);
        Vector3 startingPos = model.transform.position;
        float duration = 0.5f;
        float targetAngle = angleY;
        float startingAngle = angleY;
        float grindAngle = 0;
        float targetGrindAngle = 0;
        Quaternion angle = Quaternion.Euler(0, 0, boardAngle);
        Quaternion newRotation;

        while(Time.unscaledTime - startTime <= duration) {
            float p = Time.unscaledTime - startTime;
            GetComponent<Rigidbody2D>().transform.position = Vector3.Lerp(currentRbStartPos, targetPos + (upVector3.normalized * 0.1f), p / duration);
            angleY = Mathf.Lerp(startingAngle, targetAngle, p / duration);

            angle = Quaternion.Euler(0, 0, boardAngle);
            newRotation = angle * Quaternion.Euler(0, angleY, 0);
            model.transform.rotation = newRotation;
            model.transform.position = Vector3.Lerp(model.transform.position, targetPos, Time.smoothDeltaTime * 60 * 0.2f);
            grindAngle = Mathf.Lerp(0, targetGrindAngle, p / duration);
            GameState.rotateGameObjectAroundPointTo(modelSecondary, model.transform.position,
                Vector3.forward, grindAngle * Mathf.Sign(upVector3.x));
            yield return null;
        }

        GetComponent<Rigidbody2D>().transform.position = targetPos + (upVector3.normalized * 0.1f);
        angleY = targetAngle;
        angle = Quaternion.Euler(0, 0, boardAngle);
        newRotation = angle * Quaternion.Euler(0, angleY, 0);
        model.transform.rotation = newRotation;
        model.transform.position = targetPos;
        GameState.rotateGameObjectAroundPointTo(modelSecondary, model.transform.position,
                Vector3.forward, targetGrindAngle * Mathf.Sign(upVector3.x));

        //sparks sfx and effect
#if !UNITY_PAPERLESS
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_grindTrick, transform.position, pitchVariance.Mild, 0.5f);
#endif
        Quaternion sparkAngle = Quaternion.AngleAxis(70f * Mathf.Sign(upVector3.x), Vector3.up);
        sparks.transform.rotation = sparkAngle * sparks.transform.parent.rotation;
        sparks.transform.position = new Vector3(model.transform.position.x, model.transform.position.y,
                prevZ) + (Vector3.up * 0.03f);
        sparks.Play();

        startTime = Time.unscaledTime;
        duration = 0.5f;

        while(Time.unscaledTime - startTime <= duration) {
            float p = Time.unscaledTime - startTime;
            float zPos = Mathf.Lerp(prevZ, targetZ, p / duration);
            model.transform.position = new Vector3(model.transform.position.x, model.transform.position.y, zPos);
            sparks.transform.position = model.transform.position + (Vector3.up * 0.03f);
            yield return null;
        }

        model.transform.position = new Vector3(model.transform.position.x, model.transform.position.y, targetZ);
        sparks.Stop();

        startTime = Time.unscaledTime;
        duration = 0.4f;
        startingAngle = angleY;
        targetAngle = angleY;

        while(Time.unscaledTime - startTime <= duration) {
            float p = Time.unscaledTime - startTime;
            angleY = Mathf.Lerp(startingAngle, targetAngle, p / duration);

            angle = Quaternion.Euler(0, 0, boardAngle);
            newRotation = angle * Quaternion.Euler(0, angleY, 0);
            model.transform.rotation = newRotation;
            grindAngle = Mathf.Lerp(targetGrindAngle, 0, p / duration);
            Quaternion rotationLocal = Quaternion.AngleAxis(grindAngle * Mathf.Sign(upVector3.x), Vector3.forward);
            modelSecondary.transform.rotation = rotationLocal * modelSecondary.transform.parent.rotation;
            yield return null;
        }

        angleY = targetAngle;
        angle = Quaternion.Euler(0, 0, boardAngle);
        newRotation = angle * Quaternion.Euler(0, angleY, 0);
        model.transform.rotation = newRotation;
        modelSecondary.transform.localPosition = Vector3.zero;
        modelSecondary.transform.localRotation = Quaternion.identity;

        anim.SetTrigger("grindEnd");

        GrindFinished(startingVelocity);
    }

    private void GrindFinished(Vector2 _velocity) {
        GetComponent<Rigidbody2D>().velocity = -_velocity;//keep the initial velocity to get away
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        currentTrickButtonHeld = 0;
        score += 100;
        StopTrick(currentTrick);
        laneSwitched = true;
        laneSwitchedCollider = true;
        GameState.Instance.uiGame.HideTrickInfo();
        grinding = false;
#if !UNITY_PAPERLESS
        SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_landingSuccess, transform.position, pitchVariance.Mild, 1);
        if(GameState.Instance.soundOn) {
            boardSfx.Play();
        }          
#endif
        landingIgnoreTime = Time.time;
    }

    public void Superman(bool _isOn) {
        Trick(9, _isOn);
    }

    public void TuckKnee(bool _isOn) {
        Trick(10, _isOn);
    }

    public void CandyFlip(bool _isOn) {
        Trick(11, _isOn);
    }

    public void NoseGrabBack(bool _isOn) {
        Trick(12, _isOn);
    }

    private void StartTrick(int _trickId) {

        if(!GameState.Instance.tutorialComplete &&
            GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().tutorialStep == 0) {
            GameState.Instance.gameUI.UIGame.GetComponent<UIGame>().TutorialButtonPressed();
        }

        if(crashed || waiting) {
            return;
        }

        anim.SetInteger("trick", _trickId);
        currentTrickStart = Time.time;
        currentTrickStartPos = transform.position;

        currentTrick = _trickId;
        rotating = true;

        if(_trickId == 1) {
            currentTrickSpeedMultiplier = 1f;
        } else if(_trickId == 2) {
            currentTrickSpeedMultiplier = 1f + (GameState.Instance.trickPercentageDifference * 1);
            anim.SetTrigger("triggerMethodAir");
        } else if(_trickId == 3) {
            currentTrickSpeedMultiplier = 1f;
        } else if(_trickId == 4) {
            currentTrickSpeedMultiplier = 1f + (GameState.Instance.trickPercentageDifference * 2);
        } else if(_trickId == 5 || _trickId == 12) {
            currentTrickSpeedMultiplier = 1f;
        } else if(_trickId == 7) {
            currentTrickSpeedMultiplier = 1f;
            anim.SetTrigger("triggerChristAir");
        } else if(_trickId == 9) {
            currentTrickSpeedMultiplier = 1f;
            anim.SetTrigger("triggerSuperman");
        } else if(_trickId == 10) {
            anim.SetTrigger("triggerTuckKnee");
        }

        //bonus multipliers
        //increase multiplier only if spin is > 180 degrees

        if(jumpPreviousTrick > 0 && jumpPreviousTrick != _trickId) {//only add bonus when combining two different tricks
            if(currentTrickAngleTotal >= 180) {//don't add multipliers if you haven't spun at least half the trick
                jumpMultiplier += GetTrickMultiplier(_trickId);
            }
            if(hypeTimer <= 0) {
#if !UNITY_PAPERLESS
                SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.sfx_trickStreakBarAppears, transform.position, pitchVariance.Mild, 0.7f);
#endif
            }
            hypeTimer = Mathf.Clamp(hypeTimer + hypeMax, 0, hypeMax);
        } else {
            jumpMultiplier = GetTrickMultiplier(_trickId);
        }
        currentTrickAngleTotal = 0;

        //ui
        GameState.Instance.uiGame.StartTrickInfo(_trickId, Mathf.CeilToInt(jumpScore / 15f) * 15, jumpMultiplier);
    }

    private void StopTrick(int _trickId) {
        Debug.Log("StopTrick _trickId:"+_trickId);
        int rotationHolderId = 0;

        if((GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) &&
            _trickId == 1) {
            rotationHolderId = 1;
        } else {
            if(_trickId == 5) {
                rotationHolderId = 1;
            } else if(_trickId == 12) {
                rotationHolderId = -1;
            }
        }

        rotating = false;
        currentTrickSpeedMultiplier = 1;

        if(hypeTimer > 0 && jumpPreviousTrick != _trickId) {
            hypeTimer = Mathf.Clamp(hypeTimer + GetTrickMultiplier(_trickId), 0, hypeMax);
            currentStreak++;
        }

        jumpPreviousTrick = _trickId;

        if(Math.Abs(GameState.Instance.inertiaSpeedPercentage) < 0.01f) {
            //percentage based inertia speed
            BoxCollider2D rampCollider = ramp.GetClosestRampBounds(transform.position, activeLane);
            float verticalPercentage = (transform.position.y - rampCollider.bounds.min.y) / rampCollider.bounds.size.y;
            if(GameState.Instance.lowInertiaHeight < 1) {
                verticalPercentage = Mathf.Clamp01(verticalPercentage - GameState.Instance.lowInertiaHeight);
                verticalPercentage /= (1 - GameState.Instance.lowInertiaHeight);
            } else {
                verticalPercentage = 0;
            }

            float inertia = Mathf.Lerp(GameState.Instance.lowInertiaSpeed, GameState.Instance.highInertiaSpeed, verticalPercentage);

            float tempInertiaSpeed = Mathf.Pow(Mathf.Abs(landingAngleDiff / landingAngleThreshold), 3);
            inertia += tempInertiaSpeed * GameState.Instance.inertiaSpeedChange;
            float inertiaDuration = Mathf.Lerp(GameState.Instance.inertiaDuration, GameState.Instance.maxInertiaDuration, verticalPercentage);

            SetInertia(
                inertia,
                inertiaDuration, rotationHolderId);
        } else {
            //inverted current speed
            BoxCollider2D rampCollider = ramp.GetClosestRampBounds(transform.position, activeLane);
            float verticalPercentage = (transform.position.y - rampCollider.bounds.min.y) / rampCollider.bounds.size.y;
            if(GameState.Instance.lowInertiaHeight < 1) {
                verticalPercentage = Mathf.Clamp01(verticalPercentage - GameState.Instance.lowInertiaHeight);
                verticalPercentage /= (1 - GameState.Instance.lowInertiaHeight);
            } else {
                verticalPercentage = 0;
            }

            float inertia = currentRotationSpeed * GameState.Instance.inertiaSpeedPercentage;
            float inertiaDuration = Mathf.Lerp(GameState.Instance.inertiaDuration, GameState.Instance.maxInertiaDuration, verticalPercentage);

            SetInertia(
                inertia,
                inertiaDuration, rotationHolderId);
        }

        float lastTrickDuration = Time.time - currentTrickStart;
        if(onRamp && lastTrickDuration < 0.3f) {
            anim.CrossFade("Crouch", 10f);
        }

        if(anim != null) {
            anim.SetInteger("trick", 0);
        }

        currentTrick = 0;
        currentTrickStart = Time.time;
        GameState.Instance.uiGame.HideTrickInfo();
    }

    private float GetTrickMultiplier(int _trickId) {
        float multiplier = 1f;
        if(_trickId == 1) {
            multiplier = 1f;
        } else if(_trickId == 2) {
            multiplier = 1;
        } else if(_trickId == 3) {
            multiplier = 1.5f;
        } else if(_trickId == 4) {
            multiplier = 1;
        } else if(_trickId == 5 || _trickId == 12) {
            multiplier = 1.5f;
        } else if(_trickId == 6) {
            multiplier = 1;
        } else if(_trickId == 7) {
            multiplier = 1.5f;
        } else if(_trickId == 8) {
            multiplier = 1;
        }

        return multiplier;
    }

    private void SetInertia(float _inertia, float _duration, int _axis) {
        currentInertiaSpeed = _inertia;
        currentInertiaDuration = _duration;

        //long inertia for a,c
        if(GameState.Instance.isGroup("A") || GameState.Instance.isGroup("C")) {
            currentInertiaDuration = 0.5f;
        }

        currentInertiaTime = 0;
        currentInertiaAxis = _axis;
    }
}
