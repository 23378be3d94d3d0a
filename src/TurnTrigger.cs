/*
 * Calls EventManager.KnifeTurned whenever a collider tagged TurnTrigger leaves this trigger.
 */
using UnityEngine;

public class TurnTrigger : MonoBehaviour
{
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("TurnTrigger"))
        {
            EventManager.KnifeTurned();
        }
    }
}
