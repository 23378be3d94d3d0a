// Stand-in for the DynamicBone component (bone physics): plain, simulates nothing; the game only
// switches it on and off through `enabled`.
using UnityEngine;

public class DynamicBone : MonoBehaviour { }
