/*
 * Swaps a sword between its intact look and a shattered one. Awake caches every child of
 * glassChunksTr with its Rigidbody, Collider and Transform at the same index. Game over hides the
 * blade and handle and hands the chunks to physics. Revive, restart, a mode switch and disabling
 * show the blade and handle again and return every chunk to a kinematic, collider-less rest pose.
 */
using UnityEngine;

public class GlassSwordControl : MonoBehaviour
{
    [SerializeField] private Transform bladeTr;
    [SerializeField] private Transform handleTr;
    [SerializeField] private Transform glassChunksTr;

    /// <summary>
    /// Parallel arrays indexed by child order; every chunk child needs both a Rigidbody and a
    /// Collider, since the loops use them without checks.
    /// </summary>
    private Rigidbody[] rigs;
    private Collider[] colls;
    private Transform[] trs;

    private void Awake()
    {
        // Children are read only once here, so chunks added to or removed from glassChunksTr later
        // are not tracked.
        int count = glassChunksTr.childCount;

        rigs = new Rigidbody[count];
        colls = new Collider[count];
        trs = new Transform[count];

        for (int i = 0; i < count; i++)
        {
            var tr = glassChunksTr.GetChild(i);

            trs[i] = tr;
            rigs[i] = tr.GetComponent<Rigidbody>();
            colls[i] = tr.GetComponent<Collider>();
        }
    }

    private void OnEnable()
    {
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onRestart += OnRestart;

        EventManager.onKnifeRevive += OnKnifeRevive;
    }

    private void OnDisable()
    {
        ResetSword();

        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onRestart -= OnRestart;

        EventManager.onKnifeRevive -= OnKnifeRevive;
    }

    private void OnKnifeRevive()
    {
        ResetSword();
    }

    private void OnGameOver(ref Collider col)
    {
        CrashSword();
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetSword();
    }

    private void OnRestart()
    {
        ResetSword();
    }

    private void ResetSword()
    {
        bladeTr.gameObject.SetActive(true);
        handleTr.gameObject.SetActive(true);

        for (int i = 0; i < rigs.Length; i++)
        {
            // Making the chunk kinematic stops physics from moving it, so the pose set below
            // holds.
            rigs[i].isKinematic = true;
            colls[i].enabled = false;

            // Each chunk goes back to zero local position and identity rotation under
            // glassChunksTr, undoing whatever the fall did.
            trs[i].localPosition = Vector3.zero;
            trs[i].localRotation = Quaternion.identity;
        }
    }

    private void CrashSword()
    {
        bladeTr.gameObject.SetActive(false);
        handleTr.gameObject.SetActive(false);

        for (int i = 0; i < rigs.Length; i++)
        {
            // Chunks start falling and colliding from their rest pose, where the intact sword was.
            rigs[i].isKinematic = false;
            colls[i].enabled = true;
        }
    }
}
