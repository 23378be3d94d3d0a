/*
 * Serializable per-bot settings: a list of swipe inputs, each a force, a direction and a distance,
 * plus the bot's weapon sound and a knife-actions flag.
 */
using UnityEngine;
using System;

[Serializable]
public class BotData {
    public SwipeValues[] swipeValues;
    public WeaponsSound sound;
    public bool haveKnivesActions = false;
}


[Serializable]
public class SwipeValues
{
    public Vector3 force;
    public int direction;
    public float distance;

    public SwipeValues(Vector3 force, int direction, float distance)
    {
        this.force = force;
        this.direction = direction;
        this.distance = distance;
    }
}
