using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Модуль помогает обращаться к звуковым файлам не по прямому указанию, а по ссылке ключа.
/// Сделан для упрощения работы со звуками, для избежания ошибок и по скорости.
/// </summary>
[CreateAssetMenu(fileName = "SoundListData", menuName = "SoundListData", order = 2)]
public class SoundList : ScriptableObject
{
    public List<Clip> clips;

    [Serializable]
    public class Clip
    {
        public string name; // Название в панели, даже русскими буквами.
        public string key; // Ключ для идентификации звука
        [HideInInspector]
        public int hash;
        [SerializeField]
        public SoundOptions options; // Класс настроек звука.
        public AudioClip[] variants;
        [Range(0, 1)]
        public float volumeScale = 1;
    }
    
    [HideInInspector]
    public bool changed;

    /// <summary>
    /// The result is null when nothing matches. A clip added since the last Save keeps a stale hash
    /// and cannot be found.
    /// </summary>
    public Clip GetClip(int hash)
    {
        Clip clip = null;
        foreach (Clip c in this.clips)
        {
            if (c.hash == hash)
            {
                clip = c;
                break;
            }
        }
        return clip;
    }

    public void Save()
    {
        CalcHash();
        // Hashes are computed before sorting. Sorting reorders clips by name, so positions in the
        // list are not stable across saves.
        Sort();
    }

    private void CalcHash()
    {
        foreach (Clip clip in this.clips)
        {
            // A null key throws here. String hash codes can differ between runtimes, and two keys
            // may collide, in which case GetClip returns the first one.
            clip.hash = clip.key.GetHashCode();
        }
    }

    private void Sort()
    {
        clips.Sort((x, y) => string.CompareOrdinal(x.name,y.name));
    }

    private void OnValidate()
    {
        // This is set on every inspector edit. Nothing in this class clears it.
        changed = true;
    }
}

[Serializable]
public class SoundOptions
{
    /// <summary>
    /// Свойство тротллинга (или попросту - перекрытия одинаковых звуков). Если больше 0 - перекрытие действует, если 0 - перекрытия нет.
    /// </summary>
    public float trottle;

    /// <summary>
    /// Время задержки до воспроизведения. Не будет использоватся если меньше 0. Чем больше задержка, тем менее эффективен ключ.
    /// </summary>
    public float delay;

    /// <summary>
    /// Это поле содержит время последнего воспроизведения данного звук.
    /// </summary>
    [NonSerialized]
    public float lastPlay;

    /// <summary>
    /// Last played index
    /// </summary>
    [NonSerialized]
    public int lastIndex;

    /// <summary>
    /// Если игнорировать, то будет брать вариант по индексу.
    /// </summary>
    public bool random = true;
}
