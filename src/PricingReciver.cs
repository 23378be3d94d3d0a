/*
 * Forwards an event call to GameManager.SetPricing, cached in Awake.
 */
using UnityEngine;

public class PricingReciver : MonoBehaviour
{
    GameManager gm;

    void Awake()
    {
        gm = ServiceProvider.GameManager;
    }

    public void GetPricing()
    {
        gm.SetPricing();
    }
}
