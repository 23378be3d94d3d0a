/*
 * Asset holding the achievement records and two colors. It looks records up by index, by their
 * bound toggle, or as the first in a given state, counts rewarded ones and resets every state to
 * Closed.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "AchivmentsItems", menuName = "Achivments/AchivmentsItems")]
public class AchivmentsItems : ScriptableObject 
{
    public Color32 availableColor;
    public Color32 nonAvailableColor;

    [SerializeField]
    Achivment[] list = new Achivment[53];

    public Achivment this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public int Length
    {
        get { return list.Length; }
    }

    public Achivment GetAchivment(UnityEngine.UI.Toggle toggle)
    {
        // Returns null when no record holds this toggle.
        return list.Where(x => x.toggle == toggle).FirstOrDefault();
    }

    public Achivment GetAchivment(AchivmentState state)
    {
        // Picks the first match in list order, or null if none.
        return list.Where(x => x.state == state).FirstOrDefault();
    }

    public int GetRewardedCount()
    {
        // Counts only Rewarded, not Open.
        return list.Where(x => x.state == AchivmentState.Rewarded).ToArray().Length;
    }

    public void Reset()
    {
        for (int i = 0; i < list.Length; i++)
        {
            list[i].state = AchivmentState.Closed;
        }
    }
}
