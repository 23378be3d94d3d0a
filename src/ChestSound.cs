/*
 * Animation-event targets that play the chest jump sound and the chest close sound.
 */
using UnityEngine;

public class ChestSound : MonoBehaviour
{
    public void SoundJump()
    {
        SoundManager.Play("chestJump");
    }

    public void SoundClose()
    {
        SoundManager.Play("chestClose");
    }
}
