/*
 * On reset, hides this wheel's GameObject and calls ResetBreak on the linked scissors control.
 */
using UnityEngine;

public class WheelControl : BasePlatformAdd
{
    [SerializeField] private ScissorsControl scissorsControl;

    public override void ResetAdd()
    {
        gameObject.SetActive(false);
        scissorsControl.ResetBreak();
    }
}
