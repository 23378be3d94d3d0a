/*
 * Drives a platform piece with two box colliders. A hit on the left box plays its animation and
 * sound and makes the Rigidbody non-kinematic so the piece falls. A hit on the right box reveals
 * the next coin from a pool of child objects. ResetAdd runs on every enable: it restores the local
 * pose, makes the body kinematic again, hides and recentres every coin and picks a random coin
 * budget. A one-second coroutine holds the pause flag, so right-side hits reveal at most one coin
 * per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utilities;

public class MarioControl : BasePlatformAdd
{
    [SerializeField] private BoxCollider left;
    [SerializeField] private BoxCollider right;
    [SerializeField] private Transform coinsPool;

    private Animator animator;
    private WaitForSeconds wait;
    private Rigidbody thisRig;
    private Transform thisTransform;

    /// <summary>
    /// Coins still to give out in this round; it counts down with each reveal, while indexCoin
    /// counts up through the pool children.
    /// </summary>
    private int coinsCount;
    private int indexCoin;
    private bool pause;
    private bool inited;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// ResetAdd can be reached before Awake has run, for example when it is called on an inactive
    /// object, so both paths go through this guarded setup and it caches components only once.
    /// </summary>
    private void Init()
    {
        if (inited) return;
        animator = GetComponent<Animator>();
        wait = new WaitForSeconds(1f);
        thisRig = GetComponent<Rigidbody>();
        thisTransform = transform;
        inited = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Every collision is reported to the daily quests, including hits that match neither box
        // and hits ignored during the pause.
        Singleton<DailyQuestsControl>.Instance.RaceMario();

        // Only the first contact point decides which box was hit; if a collision touches both
        // boxes, the other one is ignored.
        if (collision.contacts[0].thisCollider == left)
        {
            animator.SetTrigger("left");
            Fall();
            SoundManager.Play("marioLeft");
        }
        else if (collision.contacts[0].thisCollider == right && !pause)
        {
            animator.SetTrigger("right");
            pause = true;
            SpawnCoin();
        }
    }

    private void OnEnable()
    {
        ResetAdd();
    }

    public override void ResetAdd()
    {
        if(!inited) Init();

        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, 0);
        thisTransform.localRotation = Quaternion.identity;


        thisRig.isKinematic = true;

        foreach (Transform coin in coinsPool)
        {
            coin.localPosition = Vector3.zero;
            coin.localRotation = Quaternion.identity;
            coin.gameObject.SetActive(false);
        }

        // The integer overload excludes the maximum, so with 3 coin children this gives 1, 2 or 3
        // coins.
        coinsCount = UnityEngine.Random.Range(1, coinsPool.childCount + 1);
        indexCoin = 0;
        pause = false;
    }

    private void SpawnCoin()
    {
        // Once the picked count is used up, a hit only plays the left sound and leaves the right
        // zone free for the next hit.
        if (coinsCount == 0)
        {
            SoundManager.Play("marioLeft");
            pause = false;
            return;
        }

        SoundManager.Play("marioRight");

        // Coins are shown in child order; since the budget never exceeds childCount, indexCoin
        // stays inside the pool.
        coinsPool.GetChild(indexCoin).gameObject.SetActive(true);
        coinsCount--;
        indexCoin++;

        StartCoroutine(Pause());
    }

    private IEnumerator Pause()
    {
        yield return wait;
        pause = false;
    }

    private void Fall()
    {
        thisRig.isKinematic = false;
    }
}
