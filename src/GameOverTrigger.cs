/*
 * Receives Unity's collision-entry callback on this object and does nothing with it.
 */
using UnityEngine;

public class GameOverTrigger : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
    }
}
