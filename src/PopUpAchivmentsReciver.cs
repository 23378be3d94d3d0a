/*
 * Forwards a UI or animation event to AchivmentsManager.NextReward through the serialized
 * reference.
 */
using UnityEngine;

public class PopUpAchivmentsReciver : MonoBehaviour
{
    [SerializeField] AchivmentsManager manager;

    public void Send()
    {
        manager.NextReward();
    }
}
