/*
 * Keeps a shared table of knife parameter sets read from JSON. When the enabled flag is set, Awake
 * parses the bundled KnifesParametrs resource and then starts a download that replaces the table
 * if it succeeds. Every menu event starts another download unless one is still running. Get looks
 * up a set in the table by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class KnifesJsonParametrs : MonoBehaviour
{
    [SerializeField] private bool enabled;
    [SerializeField] private string url = "http://203.0.113.13:1234/Knifes/KnifesParametrs.txt";

    /// <summary>
    /// Static so Get works without an instance. A successful download replaces the whole table.
    /// </summary>
    private static KnifesJson knifesParams;

    private Coroutine load;

    private void Awake()
    {
        if (enabled)
        {
            EventManager.onMenu += () =>
            {
                LoadRemoteParametrs();
            };
            LoadLocalParametrs();
            LoadRemoteParametrs();
        }
    }

    private void LoadRemoteParametrs()
    {
        // Only one download runs at a time, because Load clears the handle when it finishes.
        if(load == null)load = StartCoroutine(Load());
    }

    private void LoadLocalParametrs()
    {
        // Calling ToString on a TextAsset yields its text, which is parsed as the wrapper object.
        string json = Resources.Load("KnifesParametrs").ToString();
        knifesParams = JsonUtility.FromJson<KnifesJson>(json);
    }

    IEnumerator Load()
    {
        WWW www = new WWW(url);
        yield return www;
        // Cleared even on error or an unreadable reply, so the next menu visit retries.
        load = null;
        // A failed request keeps the previous table.
        if (string.IsNullOrEmpty(www.error))
        {
            knifesParams = JsonUtility.FromJson<KnifesJson>(www.text);
        }
    }

    /// <summary>
    /// Linear search that returns the first exact name match as the stored instance, so changes to
    /// it affect the table. When nothing matches, a fresh instance from the parameterless
    /// constructor is returned. A table must already be loaded.
    /// </summary>
    public static KnifeParametrs Get(string name)
    {
        for (int i = 0; i < knifesParams.Length; i++)
        {
            if(knifesParams[i].GetName() == name)
            {
                return knifesParams[i];
            }
        }
        return new KnifeParametrs();
    }
}

[System.Serializable]
class KnifesJson
{
    [SerializeField] KnifeParametrs[] knifes;

    public KnifesJson(int length)
    {
        knifes = new KnifeParametrs[length];
    }

    public KnifeParametrs this[int index]
    {
        get
        {
            return knifes[index];
        }
        set
        {
            knifes[index] = value;
        }
    }

    public int Length
    {
        get
        {
            return knifes.Length;
        }
    }
}

/// <summary>
/// One knife's tuning, either read from JSON or built by KnifeControl.GetParametrs.
/// </summary>
[System.Serializable]
public class KnifeParametrs
{
    [SerializeField] private string name;
    [SerializeField] private float forceRatio;
    [SerializeField] private float torqueRatio;
    [SerializeField] public float minLeftThrustAngle;
    [SerializeField] public float maxLeftThrustAngle;
    [SerializeField] public float minRightThrustAngle;
    [SerializeField] public float maxRightThrustAngle;
    [SerializeField] private int particlesAmount; 
    [SerializeField] private float addAngle;
    [SerializeField] private float minCabbageStalkAngle;
    [SerializeField] private float maxCabbageStalkAngle;

    public KnifeParametrs(string _name, float _force, float _torque, float _minLeftAngle, float _maxLeftAngle, float _minRightAngle, float _maxRightAngle, int _particlesAmount, float _addAngle)
    {
        name = _name;
        forceRatio = _force;
        torqueRatio = _torque;
        minLeftThrustAngle = _minLeftAngle;
        maxLeftThrustAngle = _maxLeftAngle;
        minRightThrustAngle = _minRightAngle;
        maxRightThrustAngle = _maxRightAngle;
        particlesAmount = _particlesAmount;
        addAngle = _addAngle;
    }

    public KnifeParametrs()
    {
        name = string.Empty;
        forceRatio = 0;
        torqueRatio = 0;
        minLeftThrustAngle = 0;
        maxLeftThrustAngle = 0;
        minRightThrustAngle = 0;
        maxRightThrustAngle = 0;
        particlesAmount = 0;
        addAngle = 0;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Copies the stored values out through the ref arguments, in constructor order.
    /// </summary>
    public void GetParametrs(ref float _force, ref float _torque, ref float _minLeftAngle, ref float _maxLeftAngle, ref float _minRightAngle, ref float _maxRightAngle, ref int _particlesAmount, ref float _addAngle)
    {
        _force = forceRatio;
        _torque = torqueRatio;
        _minLeftAngle = minLeftThrustAngle;
        _maxLeftAngle = maxLeftThrustAngle;
        _minRightAngle = minRightThrustAngle;
        _maxRightAngle = maxRightThrustAngle;
        _particlesAmount = particlesAmount;
        _addAngle = addAngle;
    }
}
