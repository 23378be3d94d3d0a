using UnityEngine;

/// <summary>
/// An object of a Boom level that weapons and bullets break.
/// </summary>
public interface IBoomCrashedObjects
{
    void Break(float damage, Collider col);

    void Restart();

    void BulletBreak();
}
