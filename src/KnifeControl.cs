/*
 * Drives a knife that the player flicks with a swipe. A touch records a start point. The release
 * measures the swipe and passes force, spin direction and distance to the game manager, and
 * ThrowNow applies those values to the Rigidbody. A HeightTrigger contact arms the flying knife.
 * Once armed, OnCollisionEnter compares its z rotation with per-collider angle windows and then
 * sticks it (Freeze), tolerates a few side contacts, or ends the round (GameOver). The flags
 * knifeForced, canKnifeForce and gameOver gate these steps, and EventManager events subscribed in
 * OnEnable reset them.
 */
using System.Collections;
using UnityEngine;

public class KnifeControl : MonoBehaviour
{
    #region Controll variables
    /// <summary>
    /// Maps the normalised swipe length (0 to 1, from a distance clamped to 50) to a force
    /// multiplier in ThrowKnife.
    /// </summary>
    [SerializeField, HeaderAttribute("Control settings"), Space(10)] private AnimationCurve distanceRatio;
    /// <summary>
    /// Swipes shorter than this, measured after adaptive scaling and clamping to 50, throw nothing.
    /// </summary>
    [SerializeField] private float swipeForceDeadZone;
    /// <summary>
    /// ThrowNow turns the trail on only when the swipe distance is above this.
    /// </summary>
    [SerializeField] private float minTrailSwipe;
    #endregion Controll variables

    #region Base variables
    [SerializeField, HeaderAttribute("Base parametrs"), Space(10)] private float forceRatio;
    [SerializeField] private float torqueRatio;
    /// <summary>
    /// Angle windows for each knife collider. Element 0 also supplies the default window, and it is
    /// the only entry read by GetParametrs and written by SetParametrs.
    /// </summary>
    [SerializeField, Space(10)] private ThrustParametrs[] thrustParametrs;
    [SerializeField, Space(10)] private int particlesAmount;
    /// <summary>
    /// Added to the spawn z rotation in SetStartRot.
    /// </summary>
    [SerializeField, Space(10)] private float addAngle;
    #endregion Base variables

    #region Extra options
    [SerializeField, HeaderAttribute("Extra options"), Space(10)] private bool vibrate;
    /// <summary>
    /// Vibration angle over time in seconds. The time of its last key is the vibration length.
    /// </summary>
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Zero leaves the Rigidbody's own limit in place.
    /// </summary>
    [SerializeField] private float maxAngularVelocity;
    [SerializeField] private bool animated;
    /// <summary>
    /// ThrowNow starts the close/open animation only when the thrown force's y is above this.
    /// </summary>
    [SerializeField] private float animStep;
    /// <summary>
    /// When set, Update and Animate leave the trail running.
    /// </summary>
    [SerializeField] private bool alwaysTrail = false;
    #endregion Extra options

    #region Runtime variables
    [Space(10)] private Vector3 vel;
    #endregion Runtime variables

    #region Privates
    #region Components
    private Camera mainCamera;
    #endregion Components

    #region Booleans
    /// <summary>
    /// Set by OnKnifeTouched and consumed by ThrowKnife, so each throw needs a fresh touch.
    /// </summary>
    private bool knifeTouched;
    /// <summary>
    /// Set once the height trigger fires on a moving knife. OnCollisionEnter reacts only while this
    /// is true.
    /// </summary>
    private bool knifeForced;
    /// <summary>
    /// Blocks new touches from the moment the knife is armed until Freeze, Restart, Revive or
    /// SpawnAtPlatform allows them again.
    /// </summary>
    private bool canKnifeForce;
    /// <summary>
    /// Once GameOver sets this, collisions are ignored until Restart or Revive clears it.
    /// </summary>
    private bool gameOver;
    /// <summary>
    /// Lets Update stop the trail only once per throw. ThrowNow clears it when it turns the trail
    /// on.
    /// </summary>
    private bool trailStoped;
    #endregion Booleans

    #region Vectors
    private Vector3 cursorStartPos;
    private Vector3 cursorEndPos;
    private Vector3 startPos;
    /// <summary>
    /// Kept between calls so GetCursorPosition can return the last touch when none is active.
    /// </summary>
    private Ray cursorPos;
    private Quaternion startRot;
    #endregion Vectors

    #region Colliders
    /// <summary>
    /// Collider of the last platform counted as a new thrust. CheckThrustColliderPosition compares
    /// later colliders with it by x position.
    /// </summary>
    private Collider prevThrustCollider;
    #endregion Colliders

    #region Coroutines
    private Coroutine vibrateCoroutine;
    private Coroutine animateCoroutine;
    #endregion Coroutines

    #region Waits
    private WaitForSeconds wait1s;
    #endregion Waits

    #region Floats
    private float baseAngle;
    private float curveLenght;
    #endregion Floats

    /// <summary>
    /// Number of side contacts tolerated so far in the current throw. ThrowNow resets it.
    /// </summary>
    private int contactsCount;
    #region Own components
    private Rigidbody thisRig;
    private Transform thisTransform;
    private Collider heightCollider;
    private ParticlesManager particlesManager;
    private GameManager gameManager;
    private WeaponTrail trail;
    private Animator anim;
    #endregion Own components

    #region Variables
    /// <summary>
    /// Set in ThrowNow. On impact it selects the left or right angle window.
    /// </summary>
    private Direction turnDirection;
    #endregion Variables
    #endregion Privates
    #region Mono behaviour functions
    private void OnEnable()
    {
        EventManager.onKnifeForced += OnKnifeForced;
        EventManager.onRestart += Restart;
        EventManager.onMenu += Restart;

        EventManager.onSwitchMode += SwitchMode;
        EventManager.onGamePlay += Restart;
        EventManager.onContinueTarget += Restart;
        EventManager.onSetWeapon += Restart;
        EventManager.onKnifeNeedFall += NeedFall;
        EventManager.onKnifeRevive += Revive;
        // OnEnable runs after Awake, so thisTransform is already cached here. The knife sits at
        // the world origin with no rotation until SpawnAtPlatform or Restart moves it.
        thisTransform.rotation = Quaternion.identity;
        thisTransform.position = Vector3.zero;
        
        
    }
    private void OnDisable()
    {
        EventManager.onKnifeForced -= OnKnifeForced;
        EventManager.onRestart -= Restart;
        EventManager.onMenu -= Restart;

        EventManager.onSwitchMode -= SwitchMode;
        EventManager.onGamePlay -= Restart;
        EventManager.onContinueTarget -= Restart;
        EventManager.onSetWeapon -= Restart;
        EventManager.onKnifeNeedFall -= NeedFall;
        EventManager.onKnifeRevive -= Revive;
    }

    private void Awake()
    {
        // Caches components and the initial pose. Restart returns to this pose until a stick or
        // SpawnAtPlatform replaces it.
        mainCamera = Camera.main;
        thisTransform = transform;
        thisRig = thisTransform.GetComponent<Rigidbody>();
        startPos = thisTransform.position;
        startRot = thisTransform.rotation;
        canKnifeForce = true;
        trail = thisTransform.GetComponentInChildren<WeaponTrail>();
        gameManager = ServiceProvider.GameManager;
        particlesManager = ServiceProvider.ParticlesManager;

        // If several children carry the tag, the last one found is kept.
        foreach (Transform child in thisTransform)
        {
            if (child.CompareTag("HeightTrigger"))
            {
                heightCollider = child.GetComponent<Collider>();
            }
        }

        if (vibrate)
        {
            // Vibrate runs for this many seconds. It is only needed when vibration is on.
            curveLenght = curve.keys[curve.length - 1].time;

        }

        if (maxAngularVelocity != 0) thisRig.maxAngularVelocity = maxAngularVelocity;

        // Cached so Animate does not allocate a new wait on every throw.
        wait1s = new WaitForSeconds(1);

        if (animated) anim = GetComponent<Animator>();
    }
    #endregion Mono behaviour functions

    #region Customs
    #region Get and set parametrs from upgrades
    public KnifeParametrs GetParametrs()
    {
        // Only element 0's angles are exported, together with the base tuning values.
        return new KnifeParametrs(transform.name, forceRatio, torqueRatio, thrustParametrs[0].minLeftThrustAngle, thrustParametrs[0].maxLeftThrustAngle, thrustParametrs[0].minRightThrustAngle, thrustParametrs[0].maxRightThrustAngle, particlesAmount, addAngle);
    }

    private void NeedFall()
    {
        thisRig.isKinematic = false;
    }

    /// <summary>
    /// Stores the incoming angles crosswise: the incoming max becomes the stored min, and the
    /// incoming min plus 360 becomes the stored max. For example, min 30 and max 150 are stored as
    /// min 150 and max 390. Only element 0's non-lose angles change. Its contact collider is
    /// replaced by the Blade child's collider when that child exists.
    /// </summary>
    public void SetParametrs(KnifeParametrs parametrs)
    {
        thrustParametrs[0].minLeftThrustAngle = parametrs.maxLeftThrustAngle;
        thrustParametrs[0].maxLeftThrustAngle = parametrs.minLeftThrustAngle + 360;
        thrustParametrs[0].minRightThrustAngle = parametrs.maxRightThrustAngle;
        thrustParametrs[0].maxRightThrustAngle = parametrs.minRightThrustAngle + 360;
        Transform blade = transform.Find("Blade");
        if (blade != null)
        {
            thrustParametrs[0].contactCollider = blade.GetComponent<Collider>();
        }

    }
    #endregion Get and set parametrs from upgrades

    private void SwitchMode(GameMode mode)
    {
        Restart();
    }

    /// <summary>
    /// Puts the knife back at the stored start pose, frozen and ready for a touch, and stops any
    /// vibration or animation coroutine before resyncing and announcing the spawn.
    /// </summary>
    private void Restart()
    {
        trail.Deactivate();
        thisRig.isKinematic = true;
        thisRig.velocity = Vector3.zero;
        thisRig.angularVelocity = Vector3.zero;
        if(vibrateCoroutine != null)StopCoroutine(vibrateCoroutine);
        if(animateCoroutine != null)StopCoroutine(animateCoroutine);
        thisTransform.rotation = startRot;
        thisTransform.position = startPos;
        knifeForced = false;
        canKnifeForce = true;
        gameOver = false;
        // The trigger is sent only once the Animator is initialised.
        if (animated && anim.isInitialized) anim.SetTrigger("reset");
        gameManager.Sync(false);
        EventManager.KnifeSpawned(thisTransform.position);
    }

    /// <summary>
    /// Clears the round flags and freezes the knife where it is. Unlike Restart, it does not move
    /// the knife back to the start pose.
    /// </summary>
    private void Revive()
    {
        trail.Deactivate();
        thisRig.isKinematic = true;
        if (vibrateCoroutine != null) StopCoroutine(vibrateCoroutine);
        knifeForced = false;
        canKnifeForce = true;
        gameOver = false;
    }

    /// <summary>
    /// For example, a start z rotation of 0 gives 0, any positive value gives -90, and anything
    /// else gives 90.
    /// </summary>
    private void ResetBaseAngle()
    {
        float rotZ = startRot.eulerAngles.z;
        if(rotZ == 0)baseAngle = 0;
        else if(rotZ > 0)baseAngle = -90;
        else baseAngle = 90;
    }

    private void Update()
    {
        vel = thisRig.velocity;
        // Once the armed knife's vertical speed falls inside -20 to 20, the trail fades, unless
        // alwaysTrail is set.
        if(knifeForced && !trailStoped && !alwaysTrail && vel.y < 20 && vel.y > -20)
        {
            trail.StopSmoothly(0.1f);
            trailStoped = true;
        }
    }

    /// <summary>
    /// Turns the touch-to-release swipe into throw values and hands them to the game manager. A
    /// throw goes ahead only when a touch was recorded and the swipe passes the dead zone.
    /// </summary>
    public void ThrowKnife()
    {
        if (!knifeTouched) return;
        knifeTouched = false;
        cursorEndPos = GetCursorPosition();

        // Swipe in world units between the two ray origins, which the game manager then rescales.
        Vector3 swipe = cursorEndPos - cursorStartPos;
        swipe = gameManager.GetAdaptiveForce(ref swipe);

        float distance = Mathf.Clamp(swipe.magnitude, 0f, 50f);
        // knifeTouched is already cleared, so after a swipe that is too short the player must
        // touch again.
        if (distance < swipeForceDeadZone) return;

        // Example: an adaptive swipe of length 20 gives distance 20 and ratio 0.4, so force is
        // swipe × distanceRatio(0.4) × forceRatio. A length of 80 is treated as 50, giving ratio
        // 1.
        float ratio = Mathf.InverseLerp(0, 50, distance);

        Vector3 force = swipe * distanceRatio.Evaluate(ratio) * forceRatio;
        // On the first-swipe tutorial, nothing is thrown until the drag step is complete. After
        // that, the measured swipe is replaced by a fixed straight-up force of 90 with distance
        // 35.
        if (gameManager.playerData.firstSwipeKnife)
        {
            if (!gameManager.CompleteDrag) return;
            force = new Vector3(0f, 90f, 0f);
            distance = 35;
        }
        // A rightward swipe gives -1, which ThrowNow turns into a Right turn with negative z
        // torque.
        int spinDirection = swipe.x > 0 ? - 1 : 1;
        //Call event
        EventManager.KnifeSwiped(ref force.y);

        gameManager.ThrowKnife(force, spinDirection, distance);
    }

    /// <summary>
    /// Multiplying by mass makes the impulse change velocity by exactly the given force, whatever
    /// the mass. Torque is scaled by mass the same way: direction -1, distance 30 and torqueRatio 2
    /// give a z torque of -60 × mass.
    /// </summary>
    public void ThrowNow(Vector3 force, int direction, float distance)
    {
        thisRig.isKinematic = false;
        thisRig.AddForce(force * thisRig.mass, ForceMode.Impulse);
        // A positive direction maps to Left and any other to Right. OnCollisionEnter chooses
        // its angle window based on this value.
        turnDirection = direction > 0 ? Direction.Left : Direction.Right;
        thisRig.AddTorque(0f, 0f, direction * distance * torqueRatio * thisRig.mass);
        if (distance > minTrailSwipe)
        {
            trail.Activate();
            trailStoped = false;
        }
        // Each throw starts with a fresh allowance of side contacts.
        contactsCount = 0;
        if (force.y > animStep && animated && gameManager.GetGeneratorMode() == GameMode.Meditation) animateCoroutine = StartCoroutine(Animate());
    }

    /// <summary>
    /// Places the frozen knife on the given platform with z rotation rotZ, makes that platform the
    /// reference for the next new-thrust check, and shows the knife. A platform without its own
    /// collider must have one on its first child.
    /// </summary>
    public void SpawnAtPlatform(Transform tr, float rotZ)
    {
        thisRig.isKinematic = true;
        canKnifeForce = true;
        SetStartPos(tr.position);
        SetStartRot(rotZ);
        prevThrustCollider = tr.GetComponent<Collider>();
        if(prevThrustCollider == null)
        {
            prevThrustCollider = tr.GetChild(0).GetComponent<Collider>();
        }
        thisTransform.position = startPos;
        thisTransform.rotation = startRot;
        thisTransform.gameObject.SetActive(true);
        trail.Init();
    }

    private void SetStartPos(Vector3 pos)
    {
        startPos = pos;
    }

    private void SetStartRot(float rot)
    {
        // Example: rot 0 gives y -20 and z addAngle, while rot 90 gives y 0 and z 90 + addAngle.
        // In both cases x keeps its previous value.
        startRot.eulerAngles = new Vector3(startRot.eulerAngles.x, rot != 0 ? 0 : -20, rot + addAngle);
        baseAngle = rot;
    }

    private void SetBaseAngle(float rot)
    {
        baseAngle = rot;
    }

    /// <summary>
    /// Returns the origin of the camera ray through the first touch. With no touch, the ray from
    /// the last call is reused.
    /// </summary>
    private Vector3 GetCursorPosition()
    {
        if (Input.touchCount > 0)
        {
            cursorPos = mainCamera.ScreenPointToRay(Input.GetTouch(0).position);
        }
        return cursorPos.origin;
    }

    public void OnKnifeTouched()
    {
        if (!canKnifeForce)
        {
            return;
        }
        cursorStartPos = GetCursorPosition();
        knifeTouched = true;
    }

    private void OnKnifeForced(ref Collider collider)
    {
        // The knife is armed only while it is flying (non-kinematic) and only by a HeightTrigger
        // collider.
        if (thisRig.isKinematic || !collider.CompareTag("HeightTrigger"))
        {
            return;
        }
        knifeForced = true;
        canKnifeForce = false;

    }

    /// <summary>
    /// Emits fall particles, fades the trail quickly, raises the game-over event and disarms the
    /// knife. gameOver then blocks later collisions.
    /// </summary>
    public void GameOver(ref Collider col, ref Vector3 point)
    {
        EmitParticles(ref point, ref col, ParticlesType.Fall);
        trail.StopSmoothly(0.01f);
        EventManager.GameOver(ref col);
        knifeForced = false;
        gameOver = true;
    }

    /// <summary>
    /// Sticks the knife: emits thrust particles, fades the trail slowly, turns physics off and
    /// disarms the knife. Touches are allowed again when reset is true. It then syncs with the game
    /// manager and vibrates if that is enabled.
    /// </summary>
    private void Freeze(ref Collider col, ref Vector3 point, bool reset = true)
    {
        EmitParticles(ref point, ref col, ParticlesType.Thrust);
        trail.StopSmoothly(0.5f);
        thisRig.isKinematic = true;
        knifeForced = false;
        canKnifeForce = reset;
        gameManager.Sync(true);
        KnifeVibrate();
    }

    private void EmitParticles(ref Vector3 point, ref Collider col, ParticlesType type)
    {
        particlesManager.EmitKnife(particlesAmount, ref point, thisTransform.eulerAngles.z, ref col, type);
    }
    #region Knife Mechanics

    /// <summary>
    /// Decides what an armed knife's impact means: pass-through objects are ignored, and a bad
    /// surface or the handle ends the round. Otherwise the knife's angle, shifted by the platform
    /// tilt, is checked against the struck collider's window.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (knifeForced && !gameOver)
        {
            // Only the first contact point decides the outcome.
            ContactPoint contact = collision.contacts[0];
            Vector3 point = contact.point;
            Collider contactCollider = contact.thisCollider;
            Collider col = collision.collider;
            Transform tr = col.transform;

            // These objects neither stick the knife nor end the round.
            if (tr.CompareTag("Leafs") || tr.CompareTag("Bee") || tr.CompareTag("Drone") || tr.CompareTag("DroneChest"))
            {
                return;
            }
            else if (tr.CompareTag("GameOverTrigger") || contactCollider.CompareTag("Handle")) GameOver(ref col, ref point);
            else
            {
                PlatformControl platformCtrl = tr.GetComponentInParent<PlatformControl>();
                // Any surface outside a PlatformControl hierarchy ends the round.
                if (platformCtrl == null)
                {
                    GameOver(ref col, ref point);
                    return;
                }

                float Z = thisTransform.rotation.eulerAngles.z;
                float ratio = gameManager.GetComplexityRatio();

                // Default window from element 0, without the difficulty lerp. It is used when the
                // contact collider matches no entry.
                Collider matchedCollider = new Collider();
                float maxRight = thrustParametrs[0].maxRightThrustAngle;
                float minRight = thrustParametrs[0].minRightThrustAngle;
                float maxLeft = thrustParametrs[0].maxLeftThrustAngle;
                float minLeft = thrustParametrs[0].minLeftThrustAngle;


                // For a matching entry, the window is interpolated from the lose angles at ratio 0
                // to the normal angles at ratio 1. For example, maxLose 100, max 140 and ratio 0.5
                // give 120.
                foreach(ThrustParametrs parametrs in thrustParametrs)
                {
                    if(parametrs.contactCollider == contactCollider)
                    {
                        matchedCollider = parametrs.contactCollider;
                        maxRight = Mathf.Lerp(parametrs.maxLoseRightThrustAngle, parametrs.maxRightThrustAngle, ratio);
                        minRight = Mathf.Lerp(parametrs.minLoseRightThrustAngle, parametrs.minRightThrustAngle, ratio);
                        maxLeft = Mathf.Lerp(parametrs.maxLoseLeftThrustAngle, parametrs.maxLeftThrustAngle, ratio);
                        minLeft = Mathf.Lerp(parametrs.minLoseLeftThrustAngle, parametrs.minLeftThrustAngle, ratio);
                        break;
                    }
                }

                float max = turnDirection == Direction.Left ? maxLeft : maxRight;
                float min = turnDirection == Direction.Left ? minLeft : minRight;

                // The platform tilt is added to the knife's angle, and a negative sum is wrapped
                // by 360. For example, Z 10 with baseAngle -90 gives -80, which becomes 280.
                Z = Z + platformCtrl.baseAngle < 0 ? Z + platformCtrl.baseAngle + 360 : Z + platformCtrl.baseAngle;

                // With min above max, the angle fits strictly between them: min 350 and max 10
                // accept 10 < Z < 350. With min below max, it fits outside them: min 30 and max
                // 150 accept Z < 30 or Z > 150. Equal min and max never fit.
                bool angleFits = Z < min && Z > max || min - max < 0 && (Z < min || Z > max);

                // For a collider with no entry, fitting contacts are tolerated while the count is
                // 0, 1 or 2. A fourth contact, or any contact that does not fit, ends the round.
                if (matchedCollider != contactCollider)
                {
                    if (contactsCount <= 2)
                    {
                        if (angleFits)
                        {
                            contactsCount++;
                            return;
                        }
                    }
                    GameOver(ref col, ref point);
                    return;
                }

                if (angleFits)
                {
                    Freeze(ref col, ref point);
                    // A target hit is scored by height. It does not move the start pose or count
                    // as a thrust.
                    if (tr.CompareTag("Target"))
                    {
                        int points = CalcTargetPoints(point.y, tr.position.y);
                        EventManager.KnifeTarget(ref points);
                        return;
                    }

                    // On a tilted platform, the start position keeps x and y but sets z to 0.
                    Vector3 pos = platformCtrl.baseAngle == 0 ? tr.position :new Vector3( tr.position.x, tr.position.y, 0);
                    SetStartPos(pos);
                    // The new spawn rotation cancels the platform tilt.
                    SetStartRot(-platformCtrl.baseAngle);

                    // It counts as a new thrust only for a new collider lying to the right of
                    // the previous one.
                    bool newThrust = true;
                    // Only a new thrust advances the reference, so sticking again on the same
                    // platform or an earlier one reports false.
                    if (col != prevThrustCollider && CheckThrustColliderPosition(ref tr)) prevThrustCollider = col;
                    else newThrust = false;
                    EventManager.NewThrust(ref col, newThrust);
                    EventManager.KnifeThrusted(thisTransform.position, newThrust);
                    return;
                }
                // The collider matched an entry, but the angle falls outside its window.
                GameOver(ref col, ref point);
            }
        }
    }
    /// <summary>
    /// Calculate points from the target position and the knife contact position
    /// </summary>
    int CalcTargetPoints(float contactPosY, float targetPosY)
    {
        // The target position is first lowered by 2.1. The contact is then scored by 2.1-high
        // bands below that point: the bands 1–2, 2–3, 3–4, 4–5 and 5–6 widths down give 2, 3, 4, 3
        // and 2 points. Anything else, including exact band edges, gives 1. Example: target y 10
        // gives 7.9, and contact y 1.0 lies between -0.5 and 1.6, so it scores 4.
        int points = 1;
        float referenceY = 2.1f;
        targetPosY -= referenceY;

        if (contactPosY < targetPosY - referenceY && contactPosY > targetPosY - 2 * referenceY
            || contactPosY < targetPosY - 5 * referenceY && contactPosY > targetPosY - 6 * referenceY)
        {
            points = 2;
        }
        else if (contactPosY < targetPosY - 2 * referenceY && contactPosY > targetPosY - 3 * referenceY
            || contactPosY < targetPosY - 4 * referenceY && contactPosY > targetPosY - 5 * referenceY)
        {
            points = 3;
        }
        else if (contactPosY < targetPosY - 3 * referenceY && contactPosY > targetPosY - 4 * referenceY)
        {
            points = 4;
        }
        return points;
    }
    #endregion Knife Mechanics
    private void KnifeVibrate()
    {
        if (!vibrate)
        {
            return;
        }

        // The handle is stored so Restart and Revive can stop it.
        vibrateCoroutine = StartCoroutine(Vibrate());
    }

    IEnumerator Vibrate()
    {
        float startTime = Time.time;
        GameMode mode = gameManager.GetGeneratorMode();
        bool horizontal = true;
        // Modes not listed here keep horizontal true.
        switch (mode)
        {
            case GameMode.Endless:
            case GameMode.Meditation:
            case GameMode.Race:
            case GameMode.Fight:
            case GameMode.Boom:
                horizontal = true;
                break;
            case GameMode.Trees:
            case GameMode.Target:
                horizontal = false;
                break;
        }
        // Runs for curveLenght seconds, setting the angle from the curve each frame. Horizontal
        // modes write the x rotation, while Trees and Target write the y rotation.
        while (Time.time - startTime <= curveLenght)
        {
            float angle = curve.Evaluate(Time.time - startTime);
            if (horizontal) thisTransform.eulerAngles = new Vector3(angle, thisTransform.eulerAngles.y, thisTransform.eulerAngles.z);
            else thisTransform.eulerAngles = new Vector3(thisTransform.eulerAngles.x, angle, thisTransform.eulerAngles.z);
            yield return null;
        }
    }
    #region Animate functions

    /// <summary>
    /// Closes at once, waits one second, then waits until the knife stops rising before opening.
    /// Restart stops this coroutine and triggers reset.
    /// </summary>
    IEnumerator Animate()
    {
        if (!alwaysTrail) trail.Deactivate();
        anim.SetTrigger("close");
        yield return wait1s;

        while (thisRig.velocity.y > 0)
        {
            yield return null;
        }
        anim.SetTrigger("open");
    }
    #endregion Animate functions

    private bool CheckThrustColliderPosition(ref Transform colliderTransfrom)
    {
        // With no reference collider, nothing counts as a new thrust.
        if (prevThrustCollider == null) return false;
        return colliderTransfrom.position.x > prevThrustCollider.transform.position.x;
    }

    #region Debug Mode parametrs
    //Get 
    public ThrustParametrs[] GetThrustParametrs()
    {
        return thrustParametrs;
    }

    //Set
    public void SetThrustParametrs(ThrustParametrs[] parametrs)
    {
        // Lengths must match. Entries are copied by index and only their angle fields change, so
        // each entry keeps its own contact collider.
        int length = thrustParametrs.Length;
        if (length != parametrs.Length)
        {
            Debug.LogWarning("Length is different");
            return;
        }

        for (int i = 0; i < length; i++)
        {
            thrustParametrs[i].minLeftThrustAngle = parametrs[i].minLeftThrustAngle;
            thrustParametrs[i].minLoseLeftThrustAngle = parametrs[i].minLoseLeftThrustAngle;
            thrustParametrs[i].maxLeftThrustAngle = parametrs[i].maxLeftThrustAngle;
            thrustParametrs[i].maxLoseLeftThrustAngle = parametrs[i].maxLoseLeftThrustAngle;
            thrustParametrs[i].minRightThrustAngle = parametrs[i].minRightThrustAngle;
            thrustParametrs[i].minLoseRightThrustAngle = parametrs[i].minLoseRightThrustAngle;
            thrustParametrs[i].maxRightThrustAngle = parametrs[i].maxRightThrustAngle;
            thrustParametrs[i].maxLoseRightThrustAngle = parametrs[i].maxLoseRightThrustAngle;
        }
    }
    #endregion Debug Mode parametrs

    #endregion Customs
}
