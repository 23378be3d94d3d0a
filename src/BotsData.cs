/*
 * Asset holding the array of bot settings, exposed by index and length; an index past the end
 * throws.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BotsData", menuName = "StaticData/BotsData")]
public class BotsData : ScriptableObject {

    [SerializeField]
    BotData[] botsData;

    public BotData this[int index]
    {
        get { return botsData[index]; }
        set { botsData[index] = value; }
    }

    public int Length { get { return botsData.Length; } }
}
