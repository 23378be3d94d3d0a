using UnityEngine;

/// <summary>
/// Forwards a UI or animation event to GameManager.SetPoints; on a score popup, the end of its intro
/// animation is also raised as EventManager.FinishAnimation, so PointsControl flies it to its counter.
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
        EventManager.FinishAnimation(transform);
    }
}
