/*
 * While enabled, plays the assigned particle system once every five seconds, first five seconds
 * after enabling; disabling stops the loop, so re-enabling restarts the count from zero.
 */
using System.Collections;
using UnityEngine;

public class FightCabelWireControl : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private ParticleSystem ps;

    #endregion


    #region Privates

    WaitForSeconds wait = new WaitForSeconds(5);

    #region MonoBehaviourPrivate

    private void OnEnable()
    {
        StartCoroutine(Wire());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    #endregion

    #region CoroutinesPrivates

    private IEnumerator Wire()
    {
        while (true)
        {
            yield return wait;
            ps.Play();
        }
    }

    #endregion

    #endregion
}
