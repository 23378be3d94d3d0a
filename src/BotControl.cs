/*
 * Drives one physics knife as a computer opponent. A throw starts in ThrowNow with an impulse and
 * a spin, and an onKnifeForced event for the height trigger arms the knife through knifeForced.
 * OnCollisionEnter then judges the first contact by the knife's angle: the knife either sticks,
 * which freezes it and moves its respawn pose to the hit object, or it fails. Each outcome is
 * reported to BotsManager, through BotThrust or BotFail, and that manager decides when to throw
 * again. Restart puts the knife back at the stored start pose.
 */
using System.Collections;
using UnityEngine;

public class BotControl : MonoBehaviour {

    private Camera mainCamera;

    /// <summary>
    /// knifeForced opens collision checks for the current throw, and canKnifeForce allows the next
    /// arming; Restart resets both.
    /// </summary>
    private bool knifeTouched;
    private bool knifeForced;
    private bool canKnifeForce;
    private bool gameOver;
    private bool trailStoped;

    /// <summary>
    /// Set by touch input; nothing shown reads it.
    /// </summary>
    private Vector3 cursorStartPos;
    private Vector3 cursorEndPos;
    private Vector3 startPos;
    private Ray cursorPos;

    private Quaternion startRot;

    private Collider prevThrustCollider;

    private Coroutine vibrateCoroutine;
    private Coroutine animateCoroutine;

    private WaitForSeconds wait1s;

    /// <summary>
    /// Written by SetStartRot; collision checks use the platform's own baseAngle instead.
    /// </summary>
    private float baseAngle;

    private float curveLenght;

    /// <summary>
    /// Counts the extra in-range contacts of non-blade colliders during one throw; ThrowNow zeroes
    /// it.
    /// </summary>
    private int contactsCount;

    private Rigidbody thisRig;

    private Transform thisTransform;

    private Collider heightCollider;

    private ParticlesManager particlesManager;
    private GameManager gameManager;
    private BotsManager botsManager;

    private WeaponTrail trail;

    private Direction turnDirection;

    [Header("Control settings")]
    [Space(10)]
    [SerializeField]
    private AnimationCurve distanceRatio;

    [SerializeField]
    private float swipeForceDeadZone;

    [SerializeField]
    private float minTrailSwipe;

    [Header("Base parametrs")]
    [Space(10)]
    [SerializeField]
    private float forceRatio;

    [SerializeField]
    private float torqueRatio;

    [SerializeField]
    [Space(10)]
    private ThrustParametrs[] thrustParametrs;

    [SerializeField]
    [Space(10)]
    private int particlesAmount;

    [SerializeField]
    [Space(10)]
    private float addAngle;

    [Header("Extra options")]
    [SerializeField]
    [Space(10)]
    private bool vibrate;

    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private float maxAngularVelocity;

    [SerializeField]
    private bool alwaysTrail;

    [Space(10)]
    private Vector3 vel;

    /// <summary>
    /// Awake runs before the first OnEnable, so thisTransform is set by then. Each enable moves the
    /// knife to the world origin until it is spawned.
    /// </summary>
    private void OnEnable() {
        EventManager.onKnifeForced += OnKnifeForced;

        thisTransform.rotation = Quaternion.identity;
        thisTransform.position = Vector3.zero;
    }

    private void OnDisable() {
        EventManager.onKnifeForced -= OnKnifeForced;
    }

    private void Awake() {
        mainCamera = Camera.main;
        thisTransform = transform;
        thisRig = thisTransform.GetComponent<Rigidbody>();
        startPos = thisTransform.position;
        startRot = thisTransform.rotation;

        canKnifeForce = true;

        trail = thisTransform.GetComponentInChildren<WeaponTrail>();

        gameManager = ServiceProvider.GameManager;
        particlesManager = ServiceProvider.ParticlesManager;
        botsManager = ServiceProvider.BotsManager;

        // Only direct children are searched, and the last child tagged HeightTrigger wins.
        foreach (Transform item in thisTransform) {
            if (item.CompareTag("HeightTrigger"))
                heightCollider = item.GetComponent<Collider>();
        }

        // The vibration length is the time of the curve's last key, so the wobble plays the whole
        // curve once.
        if (vibrate)
            curveLenght = curve.keys[curve.length - 1].time;

        if (maxAngularVelocity != 0)
            thisRig.maxAngularVelocity = maxAngularVelocity;

        wait1s = new WaitForSeconds(1);
    }

    private void SwitchMode(GameMode mode) {
        Restart();
    }

    /// <summary>
    /// Both coroutines are stopped here so a running wobble cannot rotate the knife after it is put
    /// back at its start pose.
    /// </summary>
    public void Restart() {
        trail.Deactivate();

        thisRig.isKinematic = true;

        if (vibrateCoroutine != null)
            StopCoroutine(vibrateCoroutine);

        if (animateCoroutine != null)
            StopCoroutine(animateCoroutine);

        thisTransform.rotation = startRot;
        thisTransform.position = startPos;

        knifeForced = false;
        canKnifeForce = true;
        gameOver = false;
    }

    private void ResetBaseAngle() {
        var rotZ = startRot.eulerAngles.z;

        if (rotZ == 0)
            baseAngle = 0;
        else if (rotZ > 0)
            baseAngle = -90;
        else
            baseAngle = 90;
    }

    private void Update() {
        vel = thisRig.velocity;

        // Once the forced knife's vertical speed falls inside ±20, the trail fades out one time
        // per throw; trailStoped keeps it from firing again.
        if (knifeForced && !trailStoped && !alwaysTrail)
            if (vel.y < 20 && vel.y > -20) {
                trail.StopSmoothly(0.1f);
                trailStoped = true;
            }
    }

    /// <summary>
    /// A positive direction counts as a left turn. The spin around z grows with swipe distance; for
    /// example, direction -1, distance 20 and torqueRatio 2 give a torque of -40.
    /// </summary>
    public void ThrowNow(Vector3 force, int direction, float distance) {
        thisRig.isKinematic = false;
        thisRig.AddForce(force, ForceMode.Impulse);
        turnDirection = direction > 0 ? Direction.Left : Direction.Right;
        thisRig.AddTorque(0, 0, direction * distance * torqueRatio);

        // Short swipes, at or below minTrailSwipe, leave the trail off.
        if (distance > minTrailSwipe) {
            trail.Activate();
            trailStoped = false;
        }
        contactsCount = 0;
    }

    /// <summary>
    /// If the platform transform has no collider, its first child's collider is used as the
    /// previous thrust target.
    /// </summary>
    public void SpawnAtPlatform(Transform tr, float rotZ) {
        SetStartPos(tr.position);
        SetStartRot(rotZ);

        prevThrustCollider = tr.GetComponent<Collider>();

        if (prevThrustCollider == null)
            prevThrustCollider = tr.GetChild(0).GetComponent<Collider>();

        thisTransform.position = startPos;
        thisTransform.rotation = startRot;
        thisTransform.gameObject.SetActive(true);
        trail.Init();
    }

    private void SetStartPos(Vector3 pos) {
        // Depth is always pinned to 2, whatever z the source position has.
        startPos = new Vector3(pos.x, pos.y, 2);
    }

    private void SetStartRot(float rot) {
        // The z angle is the platform angle plus addAngle. The y tilt is -20 only for a flat
        // platform (rot 0) and 0 otherwise.
        startRot.eulerAngles = new Vector3(startRot.eulerAngles.x, rot != 0 ? 0 : -20, rot + addAngle);
        baseAngle = rot;
    }

    private void SetBaseAngle(float rot) {
        baseAngle = rot;
    }

    private Vector3 GetCursorPosition() {
        // With no touch, the last ray stays, so the previous origin is returned.
        if (Input.touchCount > 0)
            cursorPos = mainCamera.ScreenPointToRay(Input.GetTouch(0).position);

        return cursorPos.origin;
    }

    public void OnKnifeTouched() {
        if (!canKnifeForce)
            return;

        cursorStartPos = GetCursorPosition();
        knifeTouched = true;
    }

    private void OnKnifeForced(ref Collider collider) {
        // Only a moving knife reaching this knife's own height trigger arms it; triggers of other
        // knives are ignored.
        if (thisRig.isKinematic || collider != heightCollider)
            return;

        knifeForced = true;
        canKnifeForce = false;
    }

    public void GameOver(ref Collider col, ref Vector3 point) {
        EmitParticles(ref point, ref col, ParticlesType.Fall);

        trail.StopSmoothly(0.01f);
        botsManager.BotFail();

        knifeForced = false;
        gameOver = true;
    }

    private void Freeze(ref Collider col, ref Vector3 point, bool reset = true) {
        EmitParticles(ref point, ref col, ParticlesType.Thrust);

        trail.StopSmoothly(0.5f);

        thisRig.isKinematic = true;
        knifeForced = false;

        // Passing reset as false keeps the knife from being armed again.
        canKnifeForce = reset;
        KnifeVibrate();
    }

    private void EmitParticles(ref Vector3 point, ref Collider col, ParticlesType type) {
        particlesManager.EmitKnife(particlesAmount, ref point, thisTransform.eulerAngles.z, ref col, type);
    }

    private void OnCollisionEnter(Collision collision) {
        if (knifeForced && !gameOver) {
            // Only the first contact point is judged.
            var contact = collision.contacts[0];
            var point = contact.point;
            var thisCollider = contact.thisCollider;
            var col = collision.collider;
            var contactTransform = col.transform;

            // A hit on a game-over object, or a hit made with the handle, fails at once.
            if (contactTransform.CompareTag("GameOverTrigger") || thisCollider.CompareTag("Handle")) {
                GameOver(ref col, ref point);
                return;
            }

            var platform = contactTransform.GetComponentInParent<PlatformControl>();

            if (platform == null) {
                GameOver(ref col, ref point);
                return;
            }

            var curAngle = thisTransform.rotation.eulerAngles.z;

            var matchedCollider = new Collider();

            // These are the defaults from the first entry, used when the contacting collider has
            // no entry of its own.
            var rightMaxAngle = thrustParametrs[0].maxRightThrustAngle;
            var rightMinAngle = thrustParametrs[0].minRightThrustAngle;

            var leftMaxAngle = thrustParametrs[0].maxLeftThrustAngle;
            var leftMinAngle = thrustParametrs[0].minLeftThrustAngle;

            foreach (var item in thrustParametrs) {
                if (item.contactCollider == thisCollider) {
                    matchedCollider = item.contactCollider;

                    rightMaxAngle = item.maxRightThrustAngle;
                    rightMinAngle = item.minRightThrustAngle;

                    leftMaxAngle = item.maxLeftThrustAngle;
                    leftMinAngle = item.minLeftThrustAngle;
                    break;
                }
            }

            var maxAngle = turnDirection == Direction.Right ? rightMaxAngle : leftMaxAngle;
            var minAngle = turnDirection == Direction.Right ? rightMinAngle : leftMinAngle;

            var trueBaseAngle = platform.baseAngle;

            // The knife angle is turned into the platform's frame, and a negative sum is wrapped
            // once; for example, 30 with base -90 gives -60, which becomes 300.
            curAngle = curAngle + trueBaseAngle < 0 ? curAngle + trueBaseAngle + 360 : curAngle + trueBaseAngle;

            // If min is above max, the window is maxAngle < angle < minAngle; for example, min 60
            // and max 10 accept 10..60. If min is below max, the window wraps past 0; for example,
            // min 20 and max 340 accept angles under 20 or over 340.
            var inRange = curAngle < minAngle && curAngle > maxAngle || minAngle - maxAngle < 0 && (curAngle < minAngle || curAngle > maxAngle);

            // A contact by a collider without its own entry is forgiven three times per throw
            // while in range, while contactsCount is 0, 1 or 2; the fourth such contact, or any
            // out-of-range one, fails.
            if (matchedCollider != thisCollider) {
                if (contactsCount <= 2) {
                    if (inRange) {
                        contactsCount++;
                        return;
                    }
                }

                GameOver(ref col, ref point);
                return;
            }

            if (inRange) {
                Freeze(ref col, ref point);

                // When the knife sticks, the hit object becomes the new respawn pose, rotated by
                // the negated platform angle.
                var pos = trueBaseAngle == 0 ? contactTransform.position : new Vector3(contactTransform.position.x, contactTransform.position.y, 0);
                SetStartPos(pos);
                SetStartRot(-trueBaseAngle);

                var thrusted = true;
                // The stick only counts as progress on a new collider that lies further along +x
                // than the previous one; in that case it also becomes the new reference.
                if (col == prevThrustCollider || !CheckThrustColliderPosition(ref contactTransform))
                    thrusted = false;
                else
                    prevThrustCollider = col;

                botsManager.BotThrust(ref col, thrusted);
            }
            else {
                GameOver(ref col, ref point);
            }
        }
    }

    private void KnifeVibrate() {
        if (!vibrate)
            return;

        vibrateCoroutine = StartCoroutine(Vibrate());
    }

    private IEnumerator Vibrate() {
        var startTime = Time.time;

        var mode = gameManager.GetGeneratorMode();

        var wobbleAroundX = true;

        // Endless, Meditation, Race and Fight wobble around x, Trees and Target around y, and any
        // other mode keeps the default of x.
        switch (mode) {
            case GameMode.Endless:
            case GameMode.Meditation:
            case GameMode.Race:
            case GameMode.Fight:
                wobbleAroundX = true;
                break;
            case GameMode.Trees:
            case GameMode.Target:
                wobbleAroundX = false;
                break;
            default:
                break;
        }

        // Each frame the curve value at the elapsed time becomes the wobble angle directly.
        while (Time.time - startTime <= curveLenght) {
            var angle = curve.Evaluate(Time.time - startTime);

            if (wobbleAroundX)
                thisTransform.eulerAngles = new Vector3(angle, thisTransform.eulerAngles.y, thisTransform.eulerAngles.z);
            else
                thisTransform.eulerAngles = new Vector3(thisTransform.eulerAngles.x, angle, thisTransform.eulerAngles.z);

            yield return null;
        }
    }

    private bool CheckThrustColliderPosition(ref Transform colliderTransfrom) {
        // With no previous collider, a hit never counts as new.
        if (prevThrustCollider != null)
            return colliderTransfrom.position.x > prevThrustCollider.transform.position.x;
        return false;
    }
}
