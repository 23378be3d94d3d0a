// Stand-in for the NativeShare plug-in component: plain. The game only holds a reference to it.
using UnityEngine;

public class NativeShare : MonoBehaviour { }
