using UnityEngine;

/// <summary>
/// A line drawn across a text; Enabled shows or hides it.
/// </summary>
public class TextStrikethrough : MonoBehaviour
{
    [SerializeField] private GameObject line;

    public bool Enabled
    {
        get { return line.activeSelf; }
        set { line.SetActive(value); }
    }
}
