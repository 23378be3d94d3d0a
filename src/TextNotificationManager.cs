/*
 * Shows queued text notifications one at a time through an Animator, with an optional
 * strike-through bar sized to the text. Add enqueues a record with an increasing id and starts
 * showing it if the manager is idle. The head of the queue is the notification on screen. EndShow
 * removes the head and shows the next one or marks the manager idle. It must run once per finished
 * display for the queue to move on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificatinData
{
    public string text;
    public bool striked;
    public int id;

    public NotificatinData(string newText, bool newStriked,int newId)
    {
        text = newText;
        striked = newStriked;
        id = newId;
    }
}

public class TextNotificationManager : Scripts.Utilities.Singleton<TextNotificationManager>
{
    [SerializeField] Text m_text;
    [SerializeField] RectTransform m_strikeImage;
    [SerializeField] Animator m_animator;
    [SerializeField] CanvasScaler m_canvasScaler;

    bool playing = false;
    int m_lastId = 0;
    /// <summary>
    /// The head stays queued while it is on screen and is removed only by EndShow.
    /// </summary>
    [SerializeField] Queue<NotificatinData> m_queue = new Queue<NotificatinData>();
    void Awake()
    {
        var instanse = Scripts.Utilities.Singleton<TextNotificationManager>.Instance;
    }

    public int Add(string text, bool striked)
    {
        // Ids start at 0 and rise by one per Add, so a caller can later change its own entry's
        // text by id.
        var id = m_lastId;
        m_lastId++;
        m_queue.Enqueue(new NotificatinData(text, striked,id));
        if (!playing)
        {
            playing = true;
            ShowNext();
        }
        return id;
    }

    public bool RefreshValue(int id,string value)
    {
        // Any queued match updates its stored text and also the on-screen text at once. It returns
        // false once the item has been dequeued.
        foreach (var item in m_queue)
        {
            if (item.id == id)
            {
                item.text = value;
                m_text.text = item.text;
                return true;
            }
        }
        return false;
    }

    void EndShow()
    {
        m_queue.Dequeue();
        if (m_queue.Count > 0)
        {
            ShowNext();
        }
        else
        {
            playing = false;
        }
    }

    void ShowNext()
    {
        // When the queue is empty, nothing is shown and playing is left as it is.
        if (m_queue.Count == 0)
        {
            return;
        }
        var cur = m_queue.Peek();
        m_text.text = cur.text;
        if (cur.striked)
        {
            SetStrikeWidth();
        }
        m_strikeImage.gameObject.SetActive(cur.striked);
        m_text.gameObject.SetActive(true);
        m_animator.SetTrigger("play");
    }

    void SetStrikeWidth()
    {
        var text = m_text;
        var generationExtents = new Vector2(500.0F, 300.0F);
        var textGenerationSetting = text.GetGenerationSettings(generationExtents);
        var textGenerator = new TextGenerator();
        // The factor is referenceResolution.x divided by Screen.width, for example 1080 / 540 = 2,
        // and it scales the measured text width.
        float scaleFactor = m_canvasScaler.referenceResolution.x / Screen.width;
        float textWidth = textGenerator.GetPreferredWidth(text.text, textGenerationSetting) * scaleFactor;

        // This centres the bar on the text: a 400-wide text rect with 300-wide text gives a left
        // offset of 50.
        float leftOffset = (m_text.rectTransform.rect.width - textWidth) / 2;
        m_strikeImage.offsetMin = new Vector2(leftOffset, m_strikeImage.rect.yMin);
        m_strikeImage.sizeDelta = new Vector2(textWidth, m_strikeImage.sizeDelta.y);
    }
}
