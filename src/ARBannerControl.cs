/*
 * Handles a banner button tap: calls Application.OpenURL, then reports the logo tap to
 * achievements.
 */
using UnityEngine;

public class ARBannerControl : MonoBehaviour {
    public void OnButtonPlayARClick () {
        Application.OpenURL( string.Empty );
        Scripts.Utilities.Singleton<AchivmentsControl>.Instance.CheckLogoTap();
    }
}
