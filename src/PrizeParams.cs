/*
 * Holds one prize: its type, a knife index and a coin amount.
 */
using UnityEngine;

public class PrizeParams
{
    public PrizeType prizeType;
    public int knifeIndex;
    public int coinsAmount;
}
