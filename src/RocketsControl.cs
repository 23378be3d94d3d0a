/*
 * Runs the boom-mode rocket button. A release launches the top remaining rocket, which climbs
 * along a launch curve, snaps to an attack pose and flies on until this object's trigger touches
 * something other than a turn or game-over trigger. On that hit every crashed object breaks, every
 * boom rigidbody gets explosion force from the rocket's position, and the effects play. The stock
 * lives in player data; after the last rocket is used, the stand animates down and refills. The
 * available flag blocks a second launch while one is in flight, and the activated flag carries the
 * trigger hit into the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using Scripts.Utilities;

public class RocketsControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Animator buttonAnimator;
    [SerializeField] private Transform rocketAttackPositionTr;
    [SerializeField] private ParticleSystem explosionParticles;
    [SerializeField] private Rocket[] rockets;
    [SerializeField] private AnimationCurve rocketLaunchCurve;
    [SerializeField] private float explosionForce;
    [SerializeField] private float explosionRadius;
    [SerializeField] private float explosionUpwardsModifier;
    [SerializeField] private float rocketAttackSpeed; // unit/sec
    
    private Animator rocketAnimator;

    private Coroutine rocketLaunchCoroutine;
    
    private GameManager gameManager;
    private BoomGeneration boomGeneration;

    private WaitForSeconds wait1s;

    private float rocketLaunchCurveLength;

    [System.Serializable]
    private class Rocket
    {
        public Transform rocketTr;
        public ParticleSystem rocketParticles;
        [HideInInspector] public Vector3 defaultPos;
    }

    private bool activated = false;
    private bool available = true;

    /// <summary>
    /// Scales every per-frame translation: curve values and rocketAttackSpeed are multiplied by 70
    /// together with deltaTime.
    /// </summary>
    private const int deltaTimeFix = 70;

    private int RocketCount
    {
        get => gameManager.playerDataU7.boomRocketsCount;
        set => gameManager.playerDataU7.boomRocketsCount = value;
    }

    private void Awake()
    {
        rocketAnimator = GetComponent<Animator>();
        gameManager = ServiceProvider.GameManager;
        boomGeneration = ServiceProvider.BoomGeneration;

        wait1s = new WaitForSeconds(1);

        // The time of the curve's last key sets how long the climb lasts. The curve needs at least
        // one key, or this index throws.
        rocketLaunchCurveLength = rocketLaunchCurve.keys[rocketLaunchCurve.length - 1].time;

        for (int i = 0; i < rockets.Length; i++)
        {
            rockets[i].defaultPos = rockets[i].rocketTr.localPosition;
        }

        GameObject.Find("BoomBGTowerButton").SetActive(false);
    }

    private void OnEnable()
    {
        EnableRockets();
    }

    private void OnDisable()
    {
        // Clears the flags and stops any flight in progress, so a disable mid-launch leaves the
        // control ready to fire after the next enable.
        activated = false;
        available = true;
        
        rocketAnimator.enabled = true;

        foreach (var rocket in rockets)
        {
            rocket.rocketParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        if (rocketLaunchCoroutine != null)
        {
            StopCoroutine(rocketLaunchCoroutine);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        buttonAnimator.SetTrigger("Action");
        if (RocketCount > 0)
        {
            SoundManager.Play("rocketLaunchButton");
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A press gives feedback even during a flight, but only a release that comes while
        // available and with stock left starts a launch.
        if (!available) return;
        if (RocketCount > 0)
        {
            rocketLaunchCoroutine = StartCoroutine(RocketLaunch());
        }
    }

    public void LaunchFreeRocket()
    {
        // Ignores both available and the stock, and spends no rocket.
        rocketLaunchCoroutine = StartCoroutine(RocketLaunch(true));
    }

    private IEnumerator RocketLaunch(bool free = false)
    {
        Singleton<DailyQuestsControl>.Instance.BoomRocket();
        
        available = false;
        rocketAnimator.enabled = false;

        if (free)
        {
            yield return wait1s; // чтобы кнопка так быстро не убиралась
        }

        // Paid launches take index RocketCount - 1, so with 3 rockets left, rocket 2 flies and the
        // stand empties from the top; free launches always use the last slot.
        Rocket rocket = !free ? rockets[RocketCount - 1] : rockets[rockets.Length - 1];
        rocket.rocketParticles.Play();
        SoundManager.Play("rocketLaunch");
        float stamp = Time.time;
        // Each frame moves the rocket along its local up axis by curve value × deltaTime × 70; at
        // curve value 2 and 60 fps, that is about 2.33 units per frame.
        while (Time.time - stamp <= rocketLaunchCurveLength)
        {
            yield return null;
            rocket.rocketTr.Translate(Vector3.up * rocketLaunchCurve.Evaluate(Time.time - stamp) * Time.deltaTime * deltaTimeFix);
        }
        rocket.rocketTr.localPosition = rocketAttackPositionTr.localPosition;
        rocket.rocketTr.localRotation = rocketAttackPositionTr.localRotation;
        SoundManager.Play("rocketFly");

        // ждём до тригера цели
        while (!activated)
        {
            yield return null;
            rocket.rocketTr.Translate(Vector3.up * rocketAttackSpeed * Time.deltaTime * deltaTimeFix);
        }
        SoundManager.Play("tntExplosion");
        

        // Every current crashed object breaks regardless of distance, while the force below falls
        // off with distance and is zero beyond explosionRadius.
        foreach (var crashedObject in boomGeneration.GetCurrentCrashedObjects())
        {
            crashedObject.BulletBreak();
        }

        foreach (var boom in boomGeneration.GetCurrentBoomObjects())
        {
            foreach (var rigidbody in boom.rigidbodys)
            {
                rigidbody.AddExplosionForce(explosionForce, rocket.rocketTr.position, explosionRadius, explosionUpwardsModifier);
            }
        }

        rocket.rocketParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        rocket.rocketTr.gameObject.SetActive(false);
        boomGeneration.BoomEffects();
        Vector3 explosionPos = rocket.rocketTr.position;
        explosionParticles.transform.position = explosionPos;
        explosionParticles.Play();

        rocketAnimator.enabled = true;

        activated = false;
        available = true;

        if (free)
        {
            yield break;
        }
        
        // Only paid launches reach this point; the stock drops by one, and at zero the stand
        // refills.
        if (--RocketCount == 0)
        {
            rocketAnimator.SetTrigger("Down");
            yield return wait1s; // чтобы была заметна анимация
            EnableRockets();
            rocketAnimator.SetTrigger("Up");
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("TurnTrigger") || other.CompareTag("GameOverTrigger"))
        {
            return;
        }
        activated = true;
    }

    public void EnableRockets()
    {
        // A stock of zero or less shows every rocket; otherwise only the first RocketCount rockets
        // show, so a stock of 2 with 4 slots shows indices 0 and 1.
        int count = RocketCount <= 0 ? rockets.Length : RocketCount;
        for (int i = 0; i < rockets.Length; i++)
        {
            rockets[i].rocketTr.gameObject.SetActive(count > i);
        }
        for (int i = 0; i < rockets.Length; i++)
        {
            rockets[i].rocketTr.localPosition = rockets[i].defaultPos;
        }
    }
}
