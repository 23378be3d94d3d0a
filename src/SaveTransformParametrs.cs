/*
 * Declares a MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

public class SaveTransformParametrs : MonoBehaviour
{
}
