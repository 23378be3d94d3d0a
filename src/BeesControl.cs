/*
 * Controls a bee swarm that falls when something collides with it. A collision starts the fall
 * once: it fires the fall animation and sound, disables the collider and particles, and stores the
 * fall time in player data so the time carries over between enables. Init runs on every enable and
 * rearms the swarm only after thirty seconds have passed since that stored time.
 */
using UnityEngine;

public class BeesControl : MonoBehaviour
{
    GameManager gameManager;
    Animator anim;
    BoxCollider box;

    [SerializeField] Transform particles;

    bool isFall = false;
    System.TimeSpan beesFallSpan = new System.TimeSpan(0, 0, 30);

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        anim = GetComponent<Animator>();
        box = GetComponent<BoxCollider>();
        isFall = false;
    }

    private void BeginFall()
    {
        isFall = true;
        anim.SetTrigger("fall");

        SoundManager.Play("beesFall");

        box.enabled = false;
        particles.gameObject.SetActive(false);

        gameManager.playerData.lastBeesFalling = System.DateTime.Now;
    }

    public void Init()
    {
        System.DateTime currentTime = System.DateTime.Now;
        System.TimeSpan delta = (currentTime - gameManager.playerData.lastBeesFalling);

        // A fall 29 seconds ago keeps the bees down; at 30 seconds or more they are rearmed.
        if (delta >= beesFallSpan)
        {
            anim.SetTrigger("ready");
            particles.gameObject.SetActive(true);
            box.enabled = true;
            isFall = false;
        }
    }

    private void OnEnable()
    {
        Init();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (isFall)
            return;

        BeginFall();
    }
}
