/*
 * Component exposing an inspector flag together with year, month and day fields.
 */
using UnityEngine;

public class Protect : MonoBehaviour
{
    [SerializeField]
    bool protect;
    [SerializeField]
    int year;
    [SerializeField]
    int month;
    [SerializeField]
    int day;

    void Start() { }
}
