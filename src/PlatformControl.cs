/*
 * Makes a platform react to knife events. While enabled, it listens for knife thrusts and fires
 * its animator's Action trigger when playAnim is set, and it forwards colliders tagged
 * HeightTrigger that leave its trigger to EventManager.KnifeForced. ResetAdd passes on to a
 * BasePlatformAdd found in Awake.
 */
using UnityEngine;

public class PlatformControl : MonoBehaviour 
{
    [SerializeField] private Animator anim;

    private GameObject thisGo;

    [SerializeField] private bool playAnim;
    [SerializeField] private bool resetAdd;

    private BasePlatformAdd baseAdd;

    public float width;
    public float heightUp, heightDown;
    public bool canSpawnObstacle;
    public float selfUp, selfDown;
    public float baseAngle;

    void Awake() 
    {
        if (anim == null)
            anim = GetComponent<Animator>();

        thisGo = this.gameObject;

        // The add-on component is looked up only when resetAdd is already set at Awake, so
        // otherwise ResetAdd does nothing.
        if (resetAdd)
        {
            baseAdd = GetComponent<BasePlatformAdd>();
        }
    }

    private void OnEnable() 
    {
        EventManager.onKnifeThrusted += KnifeTrusted;
    }

    private void OnDisable() 
    {
        EventManager.onKnifeThrusted -= KnifeTrusted;
    }

    private void OnTriggerExit(Collider other) 
    {
        if (other.CompareTag("HeightTrigger"))
        {
            EventManager.KnifeForced(ref other);
        }
    }

    private void KnifeTrusted(Vector3 pos, bool newTrust)
    {
        if (!thisGo.activeInHierarchy)
            return;

        if (playAnim)
        {
            anim.SetTrigger("Action");
        }
    }

    public void ResetAdd()
    {
        if (resetAdd && baseAdd != null)
        {
            baseAdd.ResetAdd();
        }
    }
}
