/*
 * Moves and sets up the game camera, which sits on a child object while all movement is applied to
 * its parent transform. Game events wired in Awake drive it: a menu return, mode switch or first
 * generation sets the projection, size, pose and game-over trigger for each mode; knife thrusts
 * and spawns start curve-driven slides along X or Y; swipes start watcher coroutines that raise
 * the meditation view with a flare and parallax, or nudge the endless view sideways. Button
 * presses slide the rig a fixed distance and back. They coordinate with the knife-follow slide
 * through a shared saved X and through coroutine handles that are null whenever their coroutine is
 * not running. Orthographic sizes are recomputed from the screen aspect ratio at startup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    #region Privates

    /// <summary>
    /// The camera's parent transform; every position and rotation change in this class goes to it,
    /// not to the camera's own transform.
    /// </summary>
    private Transform moovingTransform;
    /// <summary>
    /// Parent position captured in Awake, restored by ResetCamera on every menu return.
    /// </summary>
    private Vector3 startPos;
    private Camera cam;
    private Animator anim;

    private Generator generator;
    private GameManager gameManager;

    [SerializeField] private GameObject defaultGameOverTrigger;
    [SerializeField] private GameObject boomGameOverTrigger;

    [SerializeField] private SpriteRenderer mediationFlare;
    [SerializeField] private Transform[] mediationParallaxObjects;
    [SerializeField] private float parallaxOffset;

    /// <summary>
    /// Durations in seconds, read as the time of each curve's last key, because the coroutines
    /// evaluate the curves with raw elapsed seconds and stop once elapsed time passes these values.
    /// </summary>
    private float curveLenght, curveUpLength, curveButtonMoveLenght;

    /// <summary>
    /// X the rig returns to when a button move ends; MoveX writes its target here and SetSpawnPos
    /// writes the spawn X, so ButtonMoveUp goes back to the latest follow position rather than the
    /// shifted one.
    /// </summary>
    private float saveMoovigTransformPosX;
    /// <summary>
    /// canCameraShake limits the game-over shake to once until Revive, Restart or ResetCamera
    /// re-arms it; needSetPos lets Race re-centre on the spawn only once after a mode switch or
    /// menu reset.
    /// </summary>
    private bool canCameraShake, needSetPos;
    /// <summary>
    /// Handles of running coroutines, null when not running; MoveX and ButtonMove clear their own
    /// handle at the end, as does MovingRotateLeft when it runs, and other methods test these to
    /// decide whether to wait, stop or start.
    /// </summary>
    private Coroutine buttonMoveCoroutine,
                      moveXCoroutine,
                      cameraKnifeLook,
                      movingRotateLeftCoroutine,
                      moovindRotateUpCoroutine,
                      moovindRotateDownCoroutine;

    #endregion

    /// <summary>
    /// Easing for knife-follow slides; its key times are seconds, since MoveX and MoveY evaluate it
    /// with elapsed time directly.
    /// </summary>
    [SerializeField, Space(10)] [Header("Global settings")]
    private AnimationCurve curve;
    [SerializeField]
    private AnimationCurve curveButtonMove;
    [SerializeField]
    private AnimationCurve curveUp;
    /// <summary>
    /// Offsets added to the knife position to get the follow target; with offsetX 10 and a knife at
    /// x 100 the rig slides to 110.
    /// </summary>
    [SerializeField]
    private float offsetX;
    [SerializeField]
    private float offsetY;

    [SerializeField, Space(10)] [Header("Meditation settings")]
    private Vector3 meditationPos;
    [SerializeField]
    private Vector3 meditationRot;
    [SerializeField]
    private float mediationSize;

    [SerializeField, Space(10)] [Header("Endless settings")]
    private Vector3 endlessPos;
    [SerializeField]
    private Vector3 endlessRot;
    [SerializeField]
    private float endlessSize;

    [SerializeField, Space(10)] [Header("Race settings")]
    private float raceSize;

    [SerializeField, Space(10)] [Header("Trees settings")]
    private Vector3 treesPos;
    [SerializeField]
    private Vector3 treesRot;
    [SerializeField]
    private float treesSize;

    [SerializeField, Space(10)] [Header("Target settings")]
    private Vector3 targetPos;
    [SerializeField]
    private Vector3 targetRot;
    [SerializeField]
    private float targetSize;

    [SerializeField, Space(10)] [Header("Boom settings")]
    private Vector3 boomPos;
    [SerializeField]
    private Vector3 boomRot;
    [SerializeField]
    private float boomSize;

    #region MainMethods

    /// <summary>
    /// The curve lengths index the last key, so each curve needs at least one key or Awake throws.
    /// RecalcAspectRatio runs last and overwrites the inspector sizes for every mode.
    /// </summary>
    void Awake()
    {
        EventManager.onMenu += ResetCamera;
        EventManager.onFirstGeneration += SetSpawnPos;
        EventManager.onKnifeThrusted += CameraAction;
        EventManager.onKnifeSpawned += CameraAction;
        EventManager.onKnifeSwiped += CameraLook;
        EventManager.onGameOver += AdjustCamera;
        EventManager.onRestart += Restart;
        EventManager.onKnifeRevive += Revive;
        EventManager.onSwitchMode += SwitchMode;

        moovingTransform = transform.parent;
        startPos = moovingTransform.position;
        cam = GetComponent<Camera>();
        anim = GetComponent<Animator>();

        curveLenght = curve.keys[curve.length - 1].time;
        curveUpLength = curveUp.keys[curveUp.length - 1].time;
        curveButtonMoveLenght = curveButtonMove.keys[curveButtonMove.length - 1].time;
        generator = ServiceProvider.Generator;
        gameManager = ServiceProvider.GameManager;

        RecalcAspectRatio();
    }

    #endregion

    #region PrivateMethods

    //Camera movement when forward and backward pushing
    private void CameraAction(Vector3 pos, bool newTrust)
    {
        // In Meditation a thrust or spawn also fires the animator's down trigger; every mode then
        // goes on to the follow logic below, and newTrust is not read.
        switch (generator.mode)
        {
        case GameMode.Meditation:
            CameraDown();
            break;

        default:
            break;
        }

        CameraAction(pos);
    }


    private void CameraAction(Vector3 pos)
    {
        // Skips the move when the rig already sits exactly on the target on either axis, comparing
        // floats for equality.
        if (moovingTransform.position.y == pos.y + offsetY ||
                moovingTransform.position.x == pos.x + offsetX) return;

        // Follow moves happen only during gameplay.
        if (gameManager.gameState != GameState.GamePlay) return;

        // Stops a running swipe watcher before the new slide starts.
        if (cameraKnifeLook != null)
            StopCoroutine(cameraKnifeLook);

        switch (generator.mode)
        {
        case GameMode.Endless:
        case GameMode.EndlessMultiPlayer:
        case GameMode.Race:
        case GameMode.Fight:
            // Horizontal modes restart the X slide from the rig's current X, so repeated thrusts
            // chain into one another instead of stacking.
            if (moveXCoroutine != null)
                StopCoroutine(moveXCoroutine);
            moveXCoroutine = StartCoroutine(MoveX(pos.x + offsetX));
            break;

        case GameMode.Trees:
            // The Y slide keeps no handle, so ResetCamera's StopAllCoroutines is the only thing
            // here that ends it early.
            StartCoroutine(MoveY(pos.y + offsetY));
            break;

        default:
            break;
        }
    }

    /// <summary>
    /// Stores the target first so a button move running now returns to this X, then waits for that
    /// button move to finish before sliding. It cancels the sideways nudge, then lerps from the
    /// current X to the target along curve over curveLenght seconds, and clears its handle at the
    /// end.
    /// </summary>
    private IEnumerator MoveX(float targetX)
    {
        saveMoovigTransformPosX = targetX;
        while (buttonMoveCoroutine != null)
            yield return null;

        if (movingRotateLeftCoroutine != null)
        {
            StopCoroutine(movingRotateLeftCoroutine);
            movingRotateLeftCoroutine = null;
        }

        var startX = moovingTransform.position.x;
        var moveTime = Time.time;
        float lerpX;
        while (Time.time - moveTime <= curveLenght)
        {
            lerpX = Mathf.Lerp(startX, targetX, curve.Evaluate(Time.time - moveTime));
            moovingTransform.position = new Vector3(lerpX, moovingTransform.position.y, moovingTransform.position.z);
            yield return null;
        }

        moveXCoroutine = null;
    }

    private IEnumerator MoveY(float targetY)
    {
        // With min 0 and max targetY this only floors the target at zero: -5 becomes 0, 12 stays
        // 12.
        targetY = Mathf.Clamp(targetY, 0, targetY);

        var startY = moovingTransform.position.y;
        var moveTime = Time.time;
        float lerpY;
        while (Time.time - moveTime <= curveLenght)
        {
            lerpY = Mathf.Lerp(startY, targetY, curve.Evaluate(Time.time - moveTime));
            moovingTransform.position = new Vector3(moovingTransform.position.x, lerpY, moovingTransform.position.z);
            yield return null;
        }
    }

    /// <summary>
    /// Runs on the first generation of a round with the spawned transform.
    /// </summary>
    private void SetSpawnPos(Transform tr)
    {
        // && binds tighter than ||, so needSetPos gates only Race; Endless, EndlessMultiPlayer and
        // Fight re-centre on every first generation.
        if (generator.mode == GameMode.Endless
                || generator.mode == GameMode.EndlessMultiPlayer
                || generator.mode == GameMode.Race && needSetPos
                || generator.mode == GameMode.Fight)
        {
            // Only X of endlessPos follows the spawn; SetParametrs then resets the camera and
            // places the rig there, and the saved X is refreshed afterwards so button moves return
            // to it.
            endlessPos = new Vector3(tr.position.x + offsetX, endlessPos.y, endlessPos.z);
            SetParametrs(true);
            saveMoovigTransformPosX = moovingTransform.position.x;
            needSetPos = false;
        }
    }


    private void SwitchMode(GameMode mode)
    {
        // The mode is not read; this only arms Race to re-centre on the next first generation.
        needSetPos = true;
    }

    private void ResetCamera()
    {
        // Stopped coroutines do not clear their own handles, which is why three handles are nulled
        // at the end; a stale buttonMoveCoroutine would keep MoveX waiting.
        StopAllCoroutines();
        canCameraShake = true;
        needSetPos = true;
        moovingTransform.position = startPos;
        moovingTransform.eulerAngles = Vector3.zero;
        cam.orthographic = true;
        // A negative near plane lets the orthographic camera render objects behind its position.
        cam.nearClipPlane = -200;
        cam.orthographicSize = 70;

        ResetFlare();

        // Parallax objects go back to local Y 0, the start value MovingRotateUp lerps from.
        for (int i = 0; i < mediationParallaxObjects.Length; i++)
        {
            mediationParallaxObjects[i].localPosition = new Vector3(mediationParallaxObjects[i].localPosition.x, 0,
                    mediationParallaxObjects[i].localPosition.z);
        }

        buttonMoveCoroutine = null;
        movingRotateLeftCoroutine = null;
        moveXCoroutine = null;
    }

    private void ResetFlare()
    {
        mediationFlare.color = new Color(255, 255, 255, 0);
    }

    //Game mode parameters setting
    public void SetParametrs(bool reset = true)
    {
        // Resetting first stops every coroutine and restores the menu pose before the mode pose is
        // applied.
        if (reset) ResetCamera();

        // On the results screen the method stops after the reset, leaving both game-over triggers
        // as they were.
        if (gameManager.GetGuiState() == GuiState.Results) return;

        // Both triggers are cleared so at most one is active afterwards: the boom trigger in Boom,
        // the default trigger in every other listed mode; a mode without a case leaves both off.
        boomGameOverTrigger.SetActive(false);
        defaultGameOverTrigger.SetActive(false);

        switch (generator.mode)
        {
        case GameMode.Meditation:
            cam.orthographic = true;
            cam.nearClipPlane = -200;
            cam.orthographicSize = mediationSize;
            moovingTransform.position = meditationPos;
            moovingTransform.eulerAngles = meditationRot;
            QualitySettings.shadowDistance = 55;
            defaultGameOverTrigger.SetActive(true);
            break;

        case GameMode.Endless:
        case GameMode.EndlessMultiPlayer:
            cam.orthographic = true;
            cam.nearClipPlane = -200;
            cam.orthographicSize = endlessSize;
            moovingTransform.position = endlessPos;
            moovingTransform.eulerAngles = endlessRot;
            QualitySettings.shadowDistance = 35;
            defaultGameOverTrigger.SetActive(true);
            break;

        // Fight reuses the endless size and pose and differs only in shadow distance.
        case GameMode.Fight:
            cam.orthographic = true;
            cam.nearClipPlane = -200;
            cam.orthographicSize = endlessSize;
            moovingTransform.position = endlessPos;
            moovingTransform.eulerAngles = endlessRot;
            QualitySettings.shadowDistance = 50;
            defaultGameOverTrigger.SetActive(true);
            break;

        // Race uses the endless pose with its own size.
        case GameMode.Race:
            cam.orthographic = true;
            cam.nearClipPlane = -200;
            cam.orthographicSize = raceSize;
            moovingTransform.position = endlessPos;
            moovingTransform.eulerAngles = endlessRot;
            QualitySettings.shadowDistance = 40;
            defaultGameOverTrigger.SetActive(true);
            break;

        case GameMode.Target:
            cam.orthographic = true;
            cam.nearClipPlane = -200;
            cam.orthographicSize = targetSize;
            moovingTransform.position = targetPos;
            moovingTransform.eulerAngles = targetRot;
            QualitySettings.shadowDistance = 126;
            defaultGameOverTrigger.SetActive(true);
            break;

        // Trees switches to a perspective camera, so treesSize is used as field of view in degrees
        // and the near plane is set positive.
        case GameMode.Trees:
            cam.orthographic = false;
            cam.nearClipPlane = 70;
            cam.fieldOfView = treesSize;
            moovingTransform.position = treesPos;
            moovingTransform.eulerAngles = treesRot;
            QualitySettings.shadowDistance = 145;
            defaultGameOverTrigger.SetActive(true);
            break;

        case GameMode.Boom:
            cam.orthographic = true;
            cam.nearClipPlane = -400;
            cam.orthographicSize = boomSize;
            moovingTransform.position = boomPos;
            moovingTransform.eulerAngles = boomRot;
            QualitySettings.shadowDistance = 150;
            boomGameOverTrigger.SetActive(true);
            break;
        }
    }

    //ACTIONS
    private void CameraShake()
    {
        // Shakes once per life; later calls are ignored until the flag is re-armed.
        if (!canCameraShake) return;
        canCameraShake = false;
        anim.SetTrigger("shake");
    }

    /// <summary>
    /// Plays the shake without checking or clearing the flag.
    /// </summary>
    public void FastCameraShake()
    {
        anim.SetTrigger("shake");
    }

    private void CameraDown()
    {
        anim.SetTrigger("down");
    }

    private void Revive()
    {
        canCameraShake = true;
    }

    private void Restart()
    {
        // Ignored in the menu state.
        if (gameManager.gameState == GameState.Menu)
            return;

        canCameraShake = true;
        ResetFlare();

        switch (generator.mode)
        {
        // Meditation stops the swipe watcher and both rise and fall coroutines mid-way and snaps
        // back to the base pose; the flare was cleared above, while parallax objects keep their
        // current Y.
        case GameMode.Meditation:
            if (cameraKnifeLook != null)
                StopCoroutine(cameraKnifeLook);

            if (moovindRotateDownCoroutine != null)
                StopCoroutine(moovindRotateDownCoroutine);

            if (moovindRotateUpCoroutine != null)
                StopCoroutine(moovindRotateUpCoroutine);

            moovingTransform.position = meditationPos;
            break;

        case GameMode.Endless:
            break;

        case GameMode.Target:
            break;

        // Trees only restores its position; Endless, Target and the default case leave the rig
        // where it is.
        case GameMode.Trees:
            moovingTransform.position = treesPos;
            break;

        default:
            break;
        }
    }

    #endregion

    /// <summary>
    /// Returns the curve object itself; AnimationCurve is a class, so edits by a caller change the
    /// slides here too.
    /// </summary>
    public AnimationCurve GetMoveCurve()
    {
        return curve;
    }

    public float GetTreesY()
    {
        return treesPos.y;
    }

    #region ButtonMoveMethods

    /// <summary>
    /// Slides the rig 50 units toward positive X from the saved base. If a knife-follow slide was
    /// running it is cancelled and its stored target is the base; if a button slide is running its
    /// base is kept; otherwise the current X becomes the base.
    /// </summary>
    public void ButtonMoveDown()
    {
        var needResetY = true;
        if (moveXCoroutine != null)
        {
            StopCoroutine(moveXCoroutine);
            moveXCoroutine = null;
            needResetY = false;
        }

        if (buttonMoveCoroutine != null)
            StopCoroutine(buttonMoveCoroutine);
        else if (needResetY)
            saveMoovigTransformPosX = moovingTransform.position.x;

        buttonMoveCoroutine = StartCoroutine(ButtonMove(saveMoovigTransformPosX + 50));
    }

    /// <summary>
    /// Slides back to the saved base X, cancelling any follow slide or unfinished button slide
    /// first.
    /// </summary>
    public void ButtonMoveUp()
    {
        if (moveXCoroutine != null)
        {
            StopCoroutine(moveXCoroutine);
            moveXCoroutine = null;
        }

        if (buttonMoveCoroutine != null)
            StopCoroutine(buttonMoveCoroutine);

        buttonMoveCoroutine = StartCoroutine(ButtonMove(saveMoovigTransformPosX));
    }

    /// <summary>
    /// Cancels the sideways nudge, then lerps from the current X along curveButtonMove. While its
    /// handle is set, MoveX waits and MovingRotateLeft does nothing.
    /// </summary>
    private IEnumerator ButtonMove(float targetX)
    {
        if (movingRotateLeftCoroutine != null)
        {
            StopCoroutine(movingRotateLeftCoroutine);
            movingRotateLeftCoroutine = null;
        }

        var defX = moovingTransform.position.x;
        var timer = Time.time;
        var lerpX = 0f;
        while (Time.time - timer < curveButtonMoveLenght)
        {
            lerpX = Mathf.Lerp(defX, targetX, curveButtonMove.Evaluate(Time.time - timer));
            moovingTransform.position = new Vector3(lerpX, moovingTransform.position.y, moovingTransform.position.z);
            yield return null;
        }

        buttonMoveCoroutine = null;
    }

    #endregion

    #region CameraLookMethods

    /// <summary>
    /// The ref value is not read. Each swipe restarts the watcher for the current mode; other modes
    /// start none.
    /// </summary>
    private void CameraLook(ref float value)
    {
        switch (gameManager.GetGeneratorMode())
        {
        case GameMode.Meditation:
            if (cameraKnifeLook != null) StopCoroutine(cameraKnifeLook);
            cameraKnifeLook = StartCoroutine(CameraKnifeLookZen());
            break;

        case GameMode.Endless:
        case GameMode.EndlessMultiPlayer:
        case GameMode.Fight:
        case GameMode.Race:
            if (cameraKnifeLook != null) StopCoroutine(cameraKnifeLook);
            cameraKnifeLook = StartCoroutine(CameraKnifeLookEndless());
            break;
        }
    }

    /// <summary>
    /// Watches the knife every frame. A rise starts once the knife is above 35 and moving up faster
    /// than 50; after that, when it is below 35 and moving down faster than 50, the rise is
    /// stopped, the fall starts and the watcher stops itself.
    /// </summary>
    private IEnumerator CameraKnifeLookZen()
    {
        var defY = gameManager.GetKnifePositionY();
        // The handles are cleared without stopping their coroutines.
        moovindRotateUpCoroutine = null;
        moovindRotateDownCoroutine = null;

        while (true)
        {
            if (gameManager.GetKnifePositionY() > 35 && gameManager.GetKnifeVelocityY() > 50)
            {
                if (moovindRotateUpCoroutine == null)
                    moovindRotateUpCoroutine = StartCoroutine(MovingRotateUp());
            }
            else if (moovindRotateUpCoroutine != null)
            {
                if (gameManager.GetKnifePositionY() < 35 && gameManager.GetKnifeVelocityY() < -50)
                {
                    StopCoroutine(moovindRotateUpCoroutine);
                    if (moovindRotateDownCoroutine == null)
                        moovindRotateDownCoroutine = StartCoroutine(MovingRotateDown());
                    StopCoroutine(cameraKnifeLook);
                }
            }

            defY = gameManager.GetKnifePositionY();
            yield return null;
        }
    }

    private IEnumerator CameraKnifeLookEndless()
    {
        // The nudge fires once the knife is more than 45 units further along positive X than at
        // the swipe; for a knife at 100 that is past 145.
        var defX = gameManager.GetKnifePositionX() + 45;
        while (true)
        {
            if (gameManager.GetKnifePositionX() > defX)
            {
                // Yielding a Coroutine waits for it to finish, and then the watcher stops itself.
                yield return movingRotateLeftCoroutine = StartCoroutine(MovingRotateLeft());
                StopCoroutine(cameraKnifeLook);
            }

            yield return null;
        }
    }

    /// <summary>
    /// One frame is yielded before each step, so the first write lands a frame after the start.
    /// Height lerps from the meditation base to 23, flare alpha from 0 to 255 as a Color32 byte,
    /// and parallax Y from 0 to parallaxOffset; at curve value 0.5 the alpha is 127.5, cast to 127.
    /// </summary>
    private IEnumerator MovingRotateUp()
    {
        var timer = Time.time;
        var startFlareY = parallaxOffset;
        var flareY = 0f;
        var y = 0f;
        var flareA = 0f;
        while (Time.time - timer <= curveUpLength)
        {
            yield return null;

            y = Mathf.Lerp(meditationPos.y, 23, curveUp.Evaluate(Time.time - timer));
            flareA = Mathf.Lerp(0, 255, curveUp.Evaluate(Time.time - timer));
            flareY = Mathf.Lerp(0, startFlareY, curveUp.Evaluate(Time.time - timer));
            mediationFlare.color = new Color32(255, 255, 255, (byte)flareA);
            moovingTransform.position = new Vector3(meditationPos.x, y, meditationPos.z);
            for (int i = 0; i < mediationParallaxObjects.Length; i++)
            {
                mediationParallaxObjects[i].localPosition = new Vector3(mediationParallaxObjects[i].localPosition.x,
                        flareY, mediationParallaxObjects[i].localPosition.z);
            }
        }
    }

    private IEnumerator MovingRotateDown()
    {
        // Starts from the current height, flare alpha and parallax offset, so a rise cut short
        // returns smoothly from wherever it stopped.
        var defY = moovingTransform.position.y;
        var timer = Time.time;
        // The parallax start comes from the first object's current Y, or parallaxOffset when the
        // array is empty.
        var startFlareY = mediationParallaxObjects.Length > 0 ? mediationParallaxObjects[0].localPosition.y : parallaxOffset;
        // Color alpha runs 0 to 1, so it is scaled to the 0 to 255 range of Color32.
        var startFlareA = mediationFlare.color.a * 255;
        var y = 0f;
        var flareY = 0f;
        var flareA = 0f;

        while (Time.time - timer <= curveUpLength)
        {
            yield return null;

            y = Mathf.Lerp(defY, meditationPos.y, curveUp.Evaluate(Time.time - timer));
            flareA = Mathf.Lerp(startFlareA, 0, curveUp.Evaluate(Time.time - timer));
            flareY = Mathf.Lerp(startFlareY, 0, curveUp.Evaluate(Time.time - timer));
            mediationFlare.color = new Color32(255, 255, 255, (byte)flareA);
            moovingTransform.position = new Vector3(meditationPos.x, y, meditationPos.z);
            for (int i = 0; i < mediationParallaxObjects.Length; i++)
            {
                mediationParallaxObjects[i].localPosition = new Vector3(mediationParallaxObjects[i].localPosition.x,
                        flareY, mediationParallaxObjects[i].localPosition.z);
            }
        }
    }

    /// <summary>
    /// Does nothing while a button slide runs. Otherwise it slides 15 units toward positive X over
    /// curveUpLength seconds using curveUp, pinning Y and Z to the endless pose, then clears its
    /// handle; MoveX or ButtonMove may stop it mid-way and clear the handle themselves.
    /// </summary>
    private IEnumerator MovingRotateLeft()
    {
        if (buttonMoveCoroutine == null)
        {
            var timer = Time.time;
            var defX = moovingTransform.position.x;
            var targetX = defX + 15;
            var x = 0f;
            while (Time.time - timer <= curveUpLength)
            {
                yield return null;

                x = Mathf.Lerp(defX, targetX, curveUp.Evaluate(Time.time - timer));
                moovingTransform.position = new Vector3(x, endlessPos.y, endlessPos.z);
            }

            movingRotateLeftCoroutine = null;
        }
    }

    #endregion

    /// <summary>
    /// Picks sizes from width over height. Ratios of 0.75 and above, 0.55 to 0.57, and 0.45 and
    /// below get fixed sets; between those bands values are lerped and rounded, narrower screens
    /// getting larger sizes. At 0.66, t is 0.09 / 0.18 = 0.5, so mediation is Floor(34.5) = 34 and
    /// endless Floor(45.5) = 45; a 1080 by 1920 screen gives 0.5625 and the fixed set 37, 48, 65,
    /// 46, 82, 90.
    /// </summary>
    private void RecalcAspectRatio()
    {
        var aspRat = (float)Screen.width / (float)Screen.height;

        if (aspRat >= 0.75f)
        {
            mediationSize = 32;
            endlessSize = 43;
            raceSize = 63;
            treesSize = 41;
            targetSize = 77;
            boomSize = 85;
        }
        else if (aspRat < 0.75f && aspRat > 0.57f)
        {
            var t = (aspRat - 0.57f) / (0.75f - 0.57f);

            mediationSize = Mathf.Floor(Mathf.Lerp(37, 32, t));
            endlessSize = Mathf.Floor(Mathf.Lerp(48, 43, t));
            raceSize = Mathf.Floor(Mathf.Lerp(65, 63, t));
            treesSize = Mathf.Floor(Mathf.Lerp(46, 41, t));
            targetSize = Mathf.Floor(Mathf.Lerp(82, 77, t));
            boomSize = Mathf.Floor(Mathf.Lerp(90, 85, t));

        }
        else if (aspRat <= 0.57f && aspRat >= 0.55f)
        {
            mediationSize = 37;
            endlessSize = 48;
            raceSize = 65;
            treesSize = 46;
            targetSize = 82;
            boomSize = 90;
        }
        else if (aspRat < 0.55f && aspRat > 0.45f)
        {
            // In this band sizes round up, except boomSize, which rounds down; at 0.5, t is 0.5
            // and mediation is Ceil(40) = 40.
            var t = (aspRat - 0.45f) / (0.55f - 0.45f);

            mediationSize = Mathf.Ceil(Mathf.Lerp(43, 37, t));
            endlessSize = Mathf.Ceil(Mathf.Lerp(53, 48, t));
            raceSize = Mathf.Ceil(Mathf.Lerp(70, 65, t));
            treesSize = Mathf.Ceil(Mathf.Lerp(54, 46, t));
            targetSize = Mathf.Ceil(Mathf.Lerp(98, 82, t));
            boomSize = Mathf.Floor(Mathf.Lerp(105, 90, t));
        }
        else if (aspRat <= 0.45f)
        {
            mediationSize = 43;
            endlessSize = 53;
            raceSize = 70;
            treesSize = 54;
            targetSize = 98;
            boomSize = 105;
        }
    }

    /// <summary>
    /// Game over only shakes the camera; the collider is not read.
    /// </summary>
    private void AdjustCamera(ref Collider col)
    {
        CameraShake();
    }
}
