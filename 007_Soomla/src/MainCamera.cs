/*
 * Positions and rotates the camera every frame from shared GameState. In the main menu it eases
 * toward a fixed framing of target. During play or game over it reads
 * GameState.Instance.cameraMode and picks one of several follow styles. Most styles find target's
 * relative place inside the nearest ramp bounds and move to the same relative place inside a
 * side-widened copy of the nearest camera bounds, easing with frame-rate-scaled lerps. Depth is
 * handled apart from x and y and moves toward the active lane's z. Start places the camera first,
 * and once play begins Update assumes target carries a Board component.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    /// <summary>
    /// Followed object. In play modes it must carry a Board component, and Update returns early
    /// while it is null.
    /// </summary>
    public GameObject target;
    public float followSpeed = 10f;
    public Vector3 offset;
    /// <summary>
    /// Both are overwritten every play frame from the ramp for the active lane; Start reads the
    /// cameraBounds value assigned before play.
    /// </summary>
    public BoxCollider2D cameraBounds, rampBounds;
    /// <summary>
    /// Captured in Start before the camera is moved; mode 0 reuses its z.
    /// </summary>
    Vector3 originalPos;
    /// <summary>
    /// Smoothed z of the active lane, used by mode 5. The main menu keeps it at the menu camera z,
    /// so play starts from there and glides toward the lane.
    /// </summary>
    float laneZPos;
    Camera camera;

    void Start()
    {
        camera = GetComponent<Camera>();

        originalPos = transform.position;

        // Places the camera at the horizontal centre and bottom edge of cameraBounds. With zOffset
        // at -10 and currentZoom at 1 the z is cameraZoom - 12, so cameraZoom 0 gives z = -12.
        transform.position = new Vector3(cameraBounds.bounds.min.x + cameraBounds.bounds.extents.x, cameraBounds.bounds.min.y, zOffset+GameState.Instance.cameraZoom - currentZoom*2);

        transform.rotation = Quaternion.identity;
    }

    public void InitMenu()
    {
        // Snaps to the same framing that the MainMenu branch of Update eases toward: 0.2 right,
        // 1.4 up and 3.2 behind target, yawed -8 degrees.
        Vector3 wantedCameraPos = target.transform.position + Vector3.right * .2f + Vector3.up * 1.4f + Vector3.back * 3.2f;

        transform.position = wantedCameraPos;
        transform.rotation = Quaternion.Euler(0, -8, 0);
    }

    /// <summary>
    /// Follow distance computed by mode 5 each frame and clamped to 12.2..20.
    /// </summary>
    public float cameraDistance;
    /// <summary>
    /// Pull-back factor. The z formulas subtract currentZoom*2, so the resting value 1 costs 2
    /// units of depth.
    /// </summary>
    float currentZoom = 1;
    private float zoomSpeed = .2f;

    /// <summary>
    /// Base depth offset from the followed lane. Mode 5 replaces it with -cameraDistance, and the
    /// other follow modes set it to -10 or -15.
    /// </summary>
    float zOffset = -10;

    void Update()
    {
        if (GameState.currentGameState == gameState.MainMenu)
        {
            Vector3 wantedCameraPos = target.transform.position + Vector3.right*.2f+ Vector3.up * 1.4f + Vector3.back*3.2f;

        // Easing stops once the camera is within 0.01 units of the menu framing.
        if (Vector3.Distance(transform.position, wantedCameraPos) > .01f) {

            // Time.smoothDeltaTime * 60 makes the factor frame-rate independent: about 0.15 per
            // frame at 60 fps and about 0.3 at 30 fps.
            transform.position = Vector3.Lerp(transform.position, wantedCameraPos, Time.smoothDeltaTime * 60 * .15f);

            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, -8, 0), Time.smoothDeltaTime * 60 * .15f);

           }

            laneZPos = wantedCameraPos.z;

            // Field of view eases back to 60 in the menu, undoing any play-mode fov.
            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 60, Time.smoothDeltaTime * 60 * .15f);

        }
        else if (GameState.currentGameState == gameState.Game || GameState.currentGameState == gameState.GameOver)
        {
            if (target == null)
                return;

            // Bounds are fetched again from the ramp every frame for target's position and the
            // active lane, so a lane switch changes both the source and the destination rectangle.
            cameraBounds = GameState.Instance.board.ramp.GetClosestCameraBounds(target.transform.position, GameState.Instance.board.activeLane);
            rampBounds = GameState.Instance.board.ramp.GetClosestRampBounds(target.transform.position, GameState.Instance.board.activeLane);


            // Mode 5 derives its follow distance from ramp geometry instead of using fixed zOffset
            // values.
            if (GameState.Instance.cameraMode == 5)
            {
                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, GameState.Instance.cameraFov, Time.smoothDeltaTime * 60 * .3f);

                // Clamps the board position into the ramp rectangle, so the relative coordinates
                // below stay within 0..1 while riding.
                Vector3 wantedPoint = rampBounds.bounds.ClosestPoint(target.transform.position);

                // Widens a copy of the camera bounds by cameraOffset on each side in x. The added
                // points use z 0, so the z range also stretches to include 0, which the x/y
                // mapping ignores.
                Bounds newCameraBounds = cameraBounds.bounds;
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.min.x - GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.max.x + GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));

                float smoothing = 0.3f;

                // After a crash the camera follows the character's own target transform and eases
                // more slowly (0.1 instead of 0.3).
                if (target.GetComponent<Board>().crashed)
                {
                    wantedPoint = target.GetComponent<Board>().character.GetComponent<GameCharacter>().target.position;
                    smoothing = 0.1f;
                }
                if (target.GetComponent<Board>().waiting)
                {
                    smoothing = 0.1f;
                }

                // Relative place of wantedPoint in the ramp bounds, reused as the same relative
                // place in the widened camera bounds. Example: ramp x 0..20 with wantedPoint.x 5
                // gives percX 0.25. Camera x -2..2 widened by cameraOffset 1 becomes -3..3, so
                // posX = -3 + 6*0.25 = -1.5. A zero-size ramp axis gives 0/0, which is NaN and is
                // checked below.
                float percX = (wantedPoint.x - rampBounds.bounds.min.x) / rampBounds.bounds.size.x;
                float percY = (wantedPoint.y - rampBounds.bounds.min.y) / rampBounds.bounds.size.y;


                float posX = newCameraBounds.min.x + newCameraBounds.size.x * percX;
                float posY = newCameraBounds.min.y + newCameraBounds.size.y * percY;
                float posZ = 0;


                // Only x and y are eased here; z follows its own path through laneZPos.
                Vector2 v2 = Vector2.Lerp(transform.position, new Vector2(posX, posY), Time.smoothDeltaTime * 60 * smoothing);

                float targetZ = 0;

                float zLerpSpeed = .01f;

                // Goal depth is the z of the active lane on the board's own ramp.
                posZ = target.GetComponent<Board>().ramp.lanes[target.GetComponent<Board>().activeLane].transform.position.z;

                float diffZ = posZ - laneZPos;

                // laneZPos moves toward the lane z. While waiting it lerps by 0.3 per 60 fps
                // frame. Otherwise it steps a fixed 0.02 per 60 fps frame and snaps once within
                // 0.02, so a lane 1 unit away takes about 50 frames.
                if (target.GetComponent<Board>().waiting)
                {
                    laneZPos = Mathf.Lerp(laneZPos, posZ, Time.smoothDeltaTime * 60 * .3f);
                }
                else if (Mathf.Abs(diffZ) > zLerpSpeed * 2)
                {
                    laneZPos += Mathf.Sign(diffZ) * zLerpSpeed * Time.smoothDeltaTime * 60 * 2;
                }
                else
                {
                    laneZPos = posZ;
                }

                float rampAngleThreshold = .5625f;

                // Half-height of the view at unit distance, tan(fov/2); about 0.577 for 60
                // degrees.
                float distancePerCameraFov = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2);

                // Horizon point is the bottom centre of the ramp bounds at lane 0's z.
                Vector3 rampHorizonPos = new Vector3(rampBounds.bounds.min.x + rampBounds.bounds.extents.x,
                                                            rampBounds.bounds.min.y, target.GetComponent<Board>().ramp.lanes[0].transform.position.z);

                Vector3 rampHorizonDistance = target.transform.position - rampHorizonPos;

                float distanceToHorizon = rampHorizonDistance.magnitude;

                // Distance that fits the board-to-horizon length into the view. Example: length 10
                // at fov 60 gives 10/2/0.5625/0.577 ≈ 15.4. Scaling by 0.9 gives ≈ 13.9, which
                // lies inside the 12.2..20 clamp.
                cameraDistance = distanceToHorizon / 2 / rampAngleThreshold / distancePerCameraFov;

                float distanceToRampCap = Mathf.Abs(GameState.Instance.board.currentJumpHeight - rampHorizonPos.y);

                // Same formula applied to the jump height above the horizon. It serves as the far
                // limit while a high jump is in progress.
                float jumpAngleCap = distanceToRampCap / 2 / rampAngleThreshold / distancePerCameraFov;

                cameraDistance *= .9f;

                float cameraDistanceLowerClamp = 12.2f;
                float cameraDistiantUpperClamp = 20;

                cameraDistance = Mathf.Clamp(cameraDistance, cameraDistanceLowerClamp, cameraDistiantUpperClamp);


                if (GameState.Instance.board.highJump)
                {
                    // Blends from the lower clamp toward jumpAngleCap by the square of how far up
                    // the jump the board is. At half height (factor 0.5) the distance is lower +
                    // (cap - lower)*0.25, so most of the pull-back comes near the top.
                    float influenceFactor = (target.transform.position.y - rampHorizonPos.y) / distanceToRampCap;
                    cameraDistance = cameraDistanceLowerClamp + (jumpAngleCap - cameraDistanceLowerClamp) * influenceFactor * influenceFactor;
                    cameraDistance = Mathf.Clamp(cameraDistance, cameraDistanceLowerClamp, cameraDistiantUpperClamp);

                }

                zOffset = -cameraDistance;

                // Final depth is the smoothed lane z, minus the follow distance, plus the user
                // cameraZoom.
                targetZ = laneZPos + zOffset + GameState.Instance.cameraZoom;

                // While waiting, x/y and z ease separately at 0.1 and 0.075 per 60 fps frame.
                // Otherwise x/y take v2 and z lerps at 0.9 toward targetZ.
                if (target.GetComponent<Board>().waiting)
                {
                    // Skips the move when the mapping produced NaN, so the transform never
                    // receives NaN.
                    if (!float.IsNaN(posX) && !float.IsNaN(posY))
                    {
                        transform.position = Vector3.Lerp(transform.position, new Vector3(posX, posY, transform.position.z), Time.smoothDeltaTime * 60 * .1f);

                        transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, transform.position.y, laneZPos + zOffset + GameState.Instance.cameraZoom), Time.smoothDeltaTime * 60 * .075f);
                    }
                }
                else
                {
                    if (!float.IsNaN(v2.x) && !float.IsNaN(v2.y))
                    {
                        transform.position = new Vector3(v2.x, v2.y, Mathf.Lerp(transform.position.z, targetZ, Time.smoothDeltaTime * 60f * .9f));
                    }
                }


                // Straightens any rotation left by the menu yaw or by the look-at modes.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.smoothDeltaTime * 60 * .1f);

            }
            else if (GameState.Instance.cameraMode == 0)
            {
                // Mode 0 holds a fixed shot at the bottom centre of cameraBounds, at the
                // Start-time z plus cameraZoom.
                transform.position = new Vector3(cameraBounds.bounds.min.x + cameraBounds.bounds.extents.x, cameraBounds.bounds.min.y, originalPos.z + GameState.Instance.cameraZoom);

                transform.rotation = Quaternion.identity;
            }
            else if (GameState.Instance.cameraMode == 1 || GameState.Instance.cameraMode == 3 || GameState.Instance.cameraMode == 4 || GameState.Instance.cameraMode == 5)
            {
                // Modes 1 and 3 use the user fov at 10 units back; mode 4 uses a fixed 40 degree
                // fov at 15 units back.
                if (GameState.Instance.cameraMode == 1 || GameState.Instance.cameraMode == 3 || GameState.Instance.cameraMode == 5)
                {
                    zOffset = -10;
                    camera.fieldOfView = GameState.Instance.cameraFov;
                }
                else
                {
                    zOffset = -15;
                    camera.fieldOfView = 40;
                }
                

                Vector3 wantedPoint = rampBounds.bounds.ClosestPoint(target.transform.position);

                // During trick 6 the vertical aim comes from the character's board skeleton rather
                // than the root, while x and z stay those of the root.
                if (target.GetComponent<Board>().currentTrick == 6)
                {
                    wantedPoint = rampBounds.bounds.ClosestPoint(new Vector3(target.transform.position.x, target.GetComponent<Board>().character.GetComponent<GameCharacter>().boardSkeleton.transform.position.y, target.transform.position.z));
                }


                Bounds newCameraBounds = cameraBounds.bounds;
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.min.x - GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.max.x + GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));
                // How far the board rises above the widened camera bounds drives currentZoom.
                Vector3 wantedCameraPoint = newCameraBounds.ClosestPoint(target.transform.position);

                // currentZoom moves 20% per frame, not scaled by time, toward 1 + dist/3. Example:
                // 3 units above gives a goal of 2, so z is pulled back 4 units instead of 2.
                float dist = target.transform.position.y - wantedCameraPoint.y;
                if (dist > 0)
                {
                    currentZoom = Mathf.Lerp(currentZoom, 1 + (dist / 3), zoomSpeed);
                }
                else
                {
                    currentZoom = Mathf.Lerp(currentZoom, 1, zoomSpeed);
                }

                float smoothing = 0.3f;

                if (target.GetComponent<Board>().crashed)
                {
                    wantedPoint = target.GetComponent<Board>().character.GetComponent<GameCharacter>().target.position;
                    smoothing = 0.1f;
                }

                if (target.GetComponent<Board>().currentTrick == 6)
                {
                    smoothing = 0.1f;
                }
                // For 0.2 s after trick 6 ends, smoothing ramps from 0.1 back to 0.3. Example: 0.1
                // s after currentTrickStart, perc is 0.5 and smoothing is 0.2.
                if (target.GetComponent<Board>().jumpPreviousTrick == 6 && Time.time - target.GetComponent<Board>().currentTrickStart < .2f)
                {
                    float perc = (Time.time - target.GetComponent<Board>().currentTrickStart) / .2f;
                    smoothing = Mathf.Lerp(.1f, .3f, perc);
                }


                float percX = (wantedPoint.x - rampBounds.bounds.min.x) / rampBounds.bounds.size.x;
                float percY = (wantedPoint.y - rampBounds.bounds.min.y) / rampBounds.bounds.size.y;


                float posX = newCameraBounds.min.x + newCameraBounds.size.x * percX;
                float posY = newCameraBounds.min.y + newCameraBounds.size.y * percY;
                // posZ stays 0 for modes 1 and 4, so their depth comes from the fixed offsets
                // alone.
                float posZ = 0;


                Vector2 v2 = Vector2.Lerp(transform.position, new Vector2(posX, posY), Time.smoothDeltaTime * 60 * smoothing);

                float targetZ = 0;

                if (GameState.Instance.cameraMode == 5)
                {

                    float zChangeSpeed = .01f;


                    posZ = target.GetComponent<Board>().ramp.lanes[target.GetComponent<Board>().activeLane].transform.position.z;

                    float predictedTargetZ = posZ + zOffset + GameState.Instance.cameraZoom - currentZoom * 2;
                    float diffZ = transform.position.z - predictedTargetZ;


                    if (Mathf.Abs(diffZ) > zChangeSpeed)
                    {
                        if (Mathf.Abs(diffZ) < 2.1f)
                        {
                            targetZ = transform.position.z - Mathf.Sign(diffZ) * zChangeSpeed * Time.smoothDeltaTime * 60;
                        }
                        else
                        {
                            targetZ = transform.position.z - Mathf.Sign(diffZ) * zChangeSpeed * Time.smoothDeltaTime * 60 * 3;
                        }
                    }
                    else
                    {
                        targetZ = predictedTargetZ;
                    }


                }
                else
                {
                    if (GameState.Instance.cameraMode == 3)
                    {
                        // Mode 3 tracks the depth of the board model.
                        posZ = target.GetComponent<Board>().model.transform.position.z;
                    }

                    float zChangeSpeed = .05f;

                    // z eases 5% per 60 fps frame toward posZ + zOffset + cameraZoom -
                    // currentZoom*2.
                    targetZ = Mathf.Lerp(transform.position.z, posZ + zOffset + GameState.Instance.cameraZoom - currentZoom * 2, Time.smoothDeltaTime * 60 * zChangeSpeed);
                }


                if (target.GetComponent<Board>().waiting)
                {
                    // While waiting, the whole position eases at 0.15 straight toward the mapped
                    // point, bypassing v2 and targetZ.
                    transform.position = Vector3.Lerp(transform.position, new Vector3(posX, posY, posZ + zOffset + GameState.Instance.cameraZoom - currentZoom * 2), Time.smoothDeltaTime * 60 * .15f);
                }
                else
                {
                    transform.position = new Vector3(v2.x, v2.y, targetZ);
                }

                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.smoothDeltaTime * 60 * .15f);

            }
            else if (GameState.Instance.cameraMode == 2 || GameState.Instance.cameraMode == 6 || GameState.Instance.cameraMode == 7)
            {

                // Modes 2, 6 and 7 turn the camera with a look rotation instead of keeping it
                // straight, using the mapped point as the look target.
                Vector3 wantedPoint = rampBounds.bounds.ClosestPoint(target.transform.position);

                float smoothing = 0.3f;

                float zChangeSpeed = .05f;

                if (target.GetComponent<Board>().crashed)
                {
                    wantedPoint = target.GetComponent<Board>().character.transform.position;
                }

                Bounds newCameraBounds = cameraBounds.bounds;
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.min.x - GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));
                newCameraBounds.Encapsulate(new Vector3(newCameraBounds.max.x + GameState.Instance.cameraOffset, newCameraBounds.min.y, 0));
                Vector3 wantedCameraPoint = newCameraBounds.ClosestPoint(target.transform.position);

                // Same zoom rule as modes 1, 3 and 4.
                float dist = target.transform.position.y - wantedCameraPoint.y;
                if (dist > 0)
                {
                    currentZoom = Mathf.Lerp(currentZoom, 1 + (dist / 3), zoomSpeed);
                }
                else
                {
                    currentZoom = Mathf.Lerp(currentZoom, 1, zoomSpeed);
                }



                if (target.GetComponent<Board>().crashed)
                {
                    wantedPoint = target.GetComponent<Board>().character.GetComponent<GameCharacter>().target.position;
                    smoothing = 0.1f;
                }

                // Trick 6 slows smoothing; the 0.2 s ramp back to 0.3 applies only once the trick
                // has ended.
                if (target.GetComponent<Board>().currentTrick == 6)
                {
                    smoothing = 0.1f;
                }
                else if (target.GetComponent<Board>().jumpPreviousTrick == 6 && Time.time - target.GetComponent<Board>().currentTrickStart < .2f)
                {
                    float perc = (Time.time - target.GetComponent<Board>().currentTrickStart) / .2f;
                    smoothing = Mathf.Lerp(.1f, .3f, perc);
                }


                float percX = (wantedPoint.x - rampBounds.bounds.min.x) / rampBounds.bounds.size.x;
                float percY = (wantedPoint.y - rampBounds.bounds.min.y) / rampBounds.bounds.size.y;


                float posX = newCameraBounds.min.x + newCameraBounds.size.x * percX;
                float posY = newCameraBounds.min.y + newCameraBounds.size.y * percY;
                float posZ = 0;


                Vector2 v2 = Vector2.Lerp(transform.position, new Vector3(posX, posY), Time.smoothDeltaTime * 60 * smoothing);

                float targetZ = 0;

                // Modes 6 and 7 step z toward the active lane by 0.01 per 60 fps frame, doubled
                // when 2.1 units or more away, and snap once within 0.01. Mode 2 instead lerps
                // toward a goal built from posZ 0.
                if (GameState.Instance.cameraMode == 6 || GameState.Instance.cameraMode == 7)
                {

                    float laneZChangeSpeed = .01f;

                    posZ = GameState.Instance.board.ramp.lanes[target.GetComponent<Board>().activeLane].transform.position.z;

                    float predictedTargetZ = posZ + zOffset + GameState.Instance.cameraZoom - currentZoom * 2;
                    // diffZ is current minus goal, so subtracting its sign moves the camera toward
                    // the goal.
                    float diffZ = transform.position.z - predictedTargetZ;


                    if (Mathf.Abs(diffZ) > laneZChangeSpeed)
                    {
                        if (Mathf.Abs(diffZ) < 2.1f)
                        {
                            targetZ = transform.position.z - Mathf.Sign(diffZ) * laneZChangeSpeed * Time.smoothDeltaTime * 60;
                        }
                        else
                        {
                            targetZ = transform.position.z - Mathf.Sign(diffZ) * laneZChangeSpeed * Time.smoothDeltaTime * 60 * 2;
                        }
                    }
                    else
                    {
                        targetZ = predictedTargetZ;
                    }


                }
                else
                {
                    targetZ = Mathf.Lerp(transform.position.z, posZ + zOffset + GameState.Instance.cameraZoom - currentZoom * 2, Time.smoothDeltaTime * 60 * zChangeSpeed);
                }

                


                // Modes 2 and 6 pin x/y to the bottom centre of cameraBounds. They only turn to
                // look at the mapped point at target's depth, easing 0.2 per 60 fps frame.
                if (GameState.Instance.cameraMode == 2 || GameState.Instance.cameraMode == 6)
                {
                    transform.position = new Vector3(cameraBounds.bounds.min.x + cameraBounds.bounds.extents.x, cameraBounds.bounds.min.y, targetZ);

                    Vector3 dir = new Vector3(posX, posY, target.transform.position.z) - transform.position;
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir), Time.smoothDeltaTime * 60 * .2f);
                }
                else if(GameState.Instance.cameraMode == 7)
                {
                    // This local shadows the field. Mode 7 positions itself by mapping into the
                    // unwidened camera bounds, but still looks at the point mapped into the
                    // widened bounds, so position and aim use different rectangles.
                    Bounds cameraBounds = this.cameraBounds.bounds;

                    float percX2 = (wantedPoint.x - rampBounds.bounds.min.x) / rampBounds.bounds.size.x;
                    float percY2 = (wantedPoint.y - rampBounds.bounds.min.y) / rampBounds.bounds.size.y;


                    float posX2 = cameraBounds.min.x + cameraBounds.size.x * percX2;
                    float posY2 = cameraBounds.min.y + cameraBounds.size.y * percY2;
                    v2 = Vector2.Lerp(transform.position, new Vector3(posX2, posY2), Time.smoothDeltaTime * 60 * smoothing);

                    transform.position = new Vector3(v2.x, v2.y, targetZ);

                    var wantedTarget = new Vector3(posX, posY, target.transform.position.z);
                    var dir = wantedTarget - transform.position;
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir), Time.smoothDeltaTime * 60 * .2f);
                }
            }
        }
    }
}
