/*
 * Asset holding the daily prize entries and four shared colors. Entries are read and replaced by
 * index, and Length gives their count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DailyPrizeItems", menuName = "DailyPrize/DailyPrizeItems")]
public class DailyPrizeItems : ScriptableObject 
{
    public Color32 whiteFullColor;
    public Color32 whiteAlphaColor;
    public Color32 greenFullColor;
    public Color32 goldColorFull;    

    [SerializeField]
    DailyPrizeItem[] list;

    public DailyPrizeItem this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public int Length { get { return list.Length; } }
}
