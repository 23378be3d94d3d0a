/*
 * Keeps separate running totals for player and enemy, each clamped to 0..10, and activates that
 * many of the matching bar objects while hiding the rest. Restart zeroes both totals and refreshes
 * both rows.
 */
using UnityEngine;

public class FightPositionCounter : MonoBehaviour
{
    [SerializeField]
    private GameObject[] enemyCount;

    [SerializeField]
    private GameObject[] playerCount;    

    private int curEnemy;
    private int curPlayer;

    public void Restart()
    {
        curEnemy = 0;
        curPlayer = 0;
        SetEnemyCounter(0);
        SetPlayerCounter(0);
    }

    private void OnEnable()
    {
    }

    public void SetPlayerCounter(int range)
    {
        // Range is a delta added to the total, so 8 plus 5 clamps to 10.
        curPlayer += range;
        curPlayer = Mathf.Clamp(curPlayer, 0, 10);
        EnableBars(playerCount, curPlayer);
    }

    public void SetEnemyCounter(int range)
    {
        curEnemy += range;
        curEnemy = Mathf.Clamp(curEnemy, 0, 10);
        EnableBars(enemyCount, curEnemy);
    }

    private void EnableBars(GameObject[] pool, int count)
    {
        for (int i = 0; i < count; i++)
        {
            pool[i].SetActive(true);
        }
        for (int i = count; i < pool.Length; i++)
        {
            pool[i].SetActive(false);
        }
    }
}
