/*
 * A horizontal drag carousel over a container's children. Init centres the chosen skin at x = 0
 * and wraps the items into a range [minPos, maxPos] spaced by offset. Dragging moves every item by
 * the pointer's x delta. Releasing picks a direction from the whole drag, and Scroll then eases
 * each item one offset step along the curve, wrapping any item that leaves the range to the other
 * end. isDraged ignores drag events while that animation runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;


public class GameObjectsCarousel : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	#region Variables
	
	[SerializeField]
	private int offset;
	[SerializeField]
	private int lerpZone;
	[SerializeField]
	private AnimationCurve curve;
	

	#endregion

	#region Data
	
	/// <summary>
	/// Shop manager.
	/// </summary>
	/// 
	private ShopManager shopManager;

	private Transform[] items;
    private float[] newPos;
    private float[] startPos;
	private Coroutine scrollCoroutine;
	private float ratioScreenX;
	private float curveLength;
	private bool isDraged;
	private int minPos;
	private int maxPos;
	private int skinIndex;

	#endregion
		
	#region MonoBehaviourPrivate
	
	private void Awake()
	{
        shopManager = ServiceProvider.ShopManager;	
		// Converts pixels to local units so a drag across the full screen width moves items 10
		// units; on a 1080 pixel screen a 100 pixel drag moves about 0.93.
		ratioScreenX = 10f / Screen.width;
		curveLength = curve.keys[curve.length - 1].time;
	}
	
	#endregion
	
	#region MonoBehaviourPublic
	
	/// <summary>
	/// Init the specified ItemsContainer and skinIndex.
	/// </summary>
	/// <param name='itemsContainer'>
	/// Items container.
	/// </param>
	/// <param name='skinIndex'>
	/// Skin index.
	/// </param>
	public void Init(Transform itemsContainer, int skinIndex)
	{
		this.skinIndex = skinIndex;
		items = new Transform[itemsContainer.childCount];
        newPos = new float[items.Length];
        startPos = new float[items.Length];
		var differentOffset = true;
		minPos = 0;
		maxPos = 0;
		// Widens the range by offset for each item after the first, alternating left and right;
		// with 4 items and offset 2 it gives minPos -4 and maxPos 2, slots -4, -2, 0, 2.
		for(int i = 1; i < items.Length; i++)
		{
			if(differentOffset)
			{
				minPos -= offset;
				differentOffset = false;
			}
			else
			{
				maxPos += offset;
				differentOffset = true;
			}
		}

		for(int i = 0; i < items.Length; i++)
		{
			var item = itemsContainer.GetChild(i);
			items[i] = item;
		}
		
		// Shifts every item so the selected skin lands at x = 0; skinIndex must be a valid child
		// index.
		var addValue = items[skinIndex].localPosition.x * -1f;

        for (int i = 0; i < items.Length; i++)
        {
            var item = items[i];
            var itemPos = item.localPosition.x + addValue;
            float x = itemPos;
            if (itemPos > maxPos)
            {
                // Items beyond maxPos wrap to the left end; with range [-4, 2] and offset 2, x = 4
                // gives -4 - (2 - 4 + 2) = -4 and x = 6 gives -2.
                x = (int)(minPos - (maxPos - itemPos + offset));
            }
            else if (itemPos < minPos)
            {
                // Items below minPos wrap to the right end; with the same range, x = -6 gives 2 +
                // (-6 + 4 + 2) = 2.
                x = (int)(maxPos + (itemPos - minPos + offset));
            }

            item.localPosition = new Vector3(x, item.localPosition.y, item.localPosition.z);
            startPos[i] = item.localPosition.x;
        }
    }
	
	#endregion


	#region IBeginDragHandlerPublic
	
	/// <summary>
	/// Raises the begin drag event.
	/// </summary>
	/// <param name='eventData'>
	/// Event data.
	/// </param>
	public void OnBeginDrag(PointerEventData eventData)
	{
        if (isDraged)
            return;

        if (scrollCoroutine != null)
		{
			StopCoroutine(scrollCoroutine);
			for(int i = 0 ; i < items.Length ; i++)
			{
                startPos[i] = newPos[i];
			}
		}
	}

	#endregion

	#region IDragHandlerPublic
	
	/// <summary>
	/// Raises the drag event.
	/// </summary>
	/// <param name='eventData'>
	/// Event data.
	/// </param>
	public void OnDrag(PointerEventData eventData)
	{
        if (isDraged)
            return;

		// Only the x part of the scaled delta is applied below.
		var needOffset = eventData.delta * ratioScreenX;
		for(int i = 0 ; i < items.Length ; i++)
		{
			items[i].localPosition = new Vector3(items[i].localPosition.x + needOffset.x, items[i].localPosition.y, items[i].localPosition.z);
		}
	}
	
	#endregion
	
	#region IEndDragHandlerPublic
	
	/// <summary>
	/// Raises the end drag event.
	/// </summary>
	/// <param name='eventData'>
	/// Event data.
	/// </param>
	public void OnEndDrag(PointerEventData eventData)
	{
        if (isDraged)
            return;

		float posX;
		// Positive means the finger moved right, which moves items right by one slot and selects
		// the previous skin, as the drag moved them.
		posX = (eventData.position.x - eventData.pressPosition.x) * ratioScreenX;
		
		ScrollDirection scrollDirection;
		// A release exactly where the press began counts as Left.
		if(posX > 0)
		{
			scrollDirection = ScrollDirection.Right;
		}
		else
		{
			scrollDirection = ScrollDirection.Left;
		}
		
		SetScrolling(scrollDirection);
	}
	
	#endregion
	
	#region MonoBehaviourPrivate
	
	/// <summary>
	/// Sets the scrolling.
	/// </summary>
	/// <param name='direction'>
	/// Direction.
	/// </param>
	private void SetScrolling(ScrollDirection direction)
	{
		if(direction == ScrollDirection.Right)
		{
			for(int i = 0 ; i < items.Length ; i++)
			{
                // Targets come from startPos, the resting slots, not from the dragged positions,
                // so one release always moves exactly one slot.
                newPos[i] = ChekPosition(startPos[i] + offset);
            }

		    // Items moving right bring the previous skin to the centre.
		    skinIndex--;
		}
		else
		{
			for(int i = 0 ; i < items.Length ; i++)
			{
                newPos[i] = ChekPosition(startPos[i] - offset);
            }

		    skinIndex++;
		}
		
		scrollCoroutine = StartCoroutine(Scroll());
	}
	
	#endregion
	
	#region CoroutinesPrivates
	
	/// <summary>
	/// Scroll this instance.
	/// </summary>
	private IEnumerator Scroll()
	{
        isDraged = true;
		var timer = Time.time;
		float ratio;
		for(int i = 0 ; i < items.Length ; i++)
		{
            // Items dragged to lerpZone or farther from the centre jump straight to their target;
            // only items nearer the centre glide.
            if(items[i].localPosition.x >= lerpZone || items[i].localPosition.x <= -lerpZone)
			{
                items[i].localPosition = new Vector3(newPos[i], items[i].localPosition.y, items[i].localPosition.z);
            }
            
            // Starting from the current, dragged positions makes the glide begin where the finger
            // left each item.
            startPos[i] = items[i].localPosition.x;
		}

		while(Time.time - timer <= curveLength)
		{
            yield return null;

			ratio = curve.Evaluate(Time.time - timer);
			for(int i = 0 ; i < items.Length ; i++)
			{
                // Items that already jumped have equal start and target and are skipped.
                if(startPos[i] == newPos[i])
                    continue;

                var x = Mathf.Lerp(startPos[i], newPos[i], ratio);
                items[i].localPosition = new Vector3(x, items[i].localPosition.y, items[i].localPosition.z);
			}
        }

        // The last frame's curve time can fall short of curveLength, so every item is placed
        // exactly on its target here.
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localPosition = new Vector3(newPos[i], items[i].localPosition.y, items[i].localPosition.z);
        }

        for (int i = 0; i < items.Length; i++)
        {
            startPos[i] = newPos[i];
        }

        isDraged = false;
        scrollCoroutine = null;
    }

    /// <summary>
    /// Wraps a slot that left the range to the opposite end; with range [-4, 2], 4 becomes -4 and
    /// -6 becomes 2.
    /// </summary>
    private float ChekPosition(float x)
    {
        float returnX = x;
        if (x > maxPos)
        {
            returnX = minPos;
        }
        else if (x < minPos)
        {
            returnX = maxPos;
        }

        return returnX;
    }

    #endregion
}
