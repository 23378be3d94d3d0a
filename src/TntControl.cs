/*
 * Runs a detonator button that grants a golden rush. After a reload delay, and once a rewarded
 * video is loaded or no-ads is owned, the handle rises and a reminder pulses every ten seconds. A
 * tap whose vertical drag stays under the threshold stops the reminder, plays the fuse and then
 * the explosion over two seconds, grants the reward and starts the next reload. The ready flag and
 * the collider block taps between these phases.
 */
using Scripts.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TntControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    [SerializeField]
    private Animator handleAnimator;
    [SerializeField]
    private Animator treesAnimator;
    [SerializeField]
    private Animator cloudsAnimator;
    [SerializeField]
    private GameObject particlesGo;
    [SerializeField]
    private BoxCollider collider;
    [SerializeField]
    private float touchSens;

    private float ratioScreenY;
    private int timeOut;
    private GameManager gameManager;
    private WaitForSeconds waits;
    private WaitForSeconds wait10s;

    private bool ready;

    private Coroutine readyForGrCoroutine;
    private Coroutine reloadCoroutine;
    private Coroutine reminderCoroutine;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        // This is integer division: a 1920-pixel screen gives 19, so touchSens counts roughly
        // hundredths of the screen height.
        ratioScreenY = Screen.height / 100;
        waits = new WaitForSeconds(1.0f);
        wait10s = new WaitForSeconds(10.0f);

        timeOut = 5;
    }

    private void OnEnable()
    {
        if (!ready && !gameManager.playerData.newModsTutor)
        {
            reloadCoroutine = StartCoroutine(Reload(true));
        }
    }

    private void OnDisable()
    {
        particlesGo.SetActive(false);
        ready = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Only vertical travel between press and release is compared, so a swipe longer than
        // touchSens * ratioScreenY counts as a scroll and is ignored.
        if (ready && ((gameManager.IsRewardedVideoLoaded() || gameManager.IsNoAdsPurchased())
            && !(Mathf.Abs(eventData.position.y - eventData.pressPosition.y) > touchSens * ratioScreenY)))
        {
            StopCoroutine(reminderCoroutine);
            readyForGrCoroutine = StartCoroutine(ReadyForGR());
        }
    }

    private void GetGoldenRushReward()
    {
        gameManager.SetGoldenRushImmediately();
        // Skips starting a second reload when one is already pending.
        if (reloadCoroutine == null)
        {
            reloadCoroutine = StartCoroutine(Reload(false));
        }
    }

    private IEnumerator ReadyForGR()
    {
        ready = false;

        collider.enabled = false;

        if (handleAnimator != null)
            handleAnimator.SetTrigger("down");

        SoundManager.Play("tntStart");

        yield return waits;

        SoundManager.Play("tntExplosion");

        particlesGo.SetActive(true);

        treesAnimator.SetTrigger("action");
        cloudsAnimator.SetTrigger("action");
        gameManager.CameraShake();

        yield return waits;

        GetGoldenRushReward();
    }

    private IEnumerator Reload(bool now)
    {
        yield return new WaitForSeconds(timeOut);
        // Each reload lengthens the next wait by ten seconds, up to a minute: 5, 15, 25, 35, 45,
        // 55, then 60.
        timeOut = Mathf.Clamp(timeOut + 10, 0, 60);

        particlesGo.SetActive(false);

        // Arming waits here until the ad or no-ads condition holds, checking every ten seconds, so
        // the handle can stay down indefinitely.
        while (!gameManager.IsRewardedVideoLoaded() && !gameManager.IsNoAdsPurchased())
        {
            yield return wait10s;
        }


        ready = true;
        if (handleAnimator != null)
            handleAnimator.SetTrigger("up");
        SoundManager.Play("tntReady");
        collider.enabled = true;

        reminderCoroutine = StartCoroutine(Reminder());

        reloadCoroutine = null;
    }

    private IEnumerator Reminder()
    {
        while (true)
        {
            yield return wait10s;

            if (handleAnimator != null)
                handleAnimator.SetTrigger("ready");
        }
    }

}
