using UnityEngine;

/// <summary>
/// Forwards a UI or animation event to GameManager.SetPoints.
/// </summary>
public class PointsReciever : MonoBehaviour
{
    GameManager gm;

    void Awake()
    {
        gm = ServiceProvider.GameManager;
    }

    public void GetPoints()
    {
        gm.SetPoints();
    }
}
