// Stand-in for the WeaponTrail component of a trail asset: plain, draws nothing; holds whether the
// trail is on (Activate) or off (Deactivate, StopSmoothly).
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    public bool Active { get; private set; }

    public void Init() { Active = false; }
    public void Activate() { Active = true; }
    public void Deactivate() { Active = false; }
    public void StopSmoothly(float fadeTime) { Active = false; }
}
