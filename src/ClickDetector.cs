/*
 * Turns pointer input on the object it sits on into knife control: presses and drags are forwarded
 * to a DragHelper and the game manager, and releasing the pointer throws the current knife.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler
{
    [SerializeField] private DragHelper dragHelper;

    private GameManager gameManager;

    private void Awake()
    {
        // Cached once, so ClassProvider must already hold a GameManager when this component wakes;
        // a null here fails on the first touch.
        gameManager = ServiceProvider.GameManager;
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        // The knife is told about the touch before DragHelper records the start position and
        // before the game manager hears of the press.
        gameManager.GetCurrentKnifeControl().OnKnifeTouched();
        dragHelper.Down(eventData.position);
        gameManager.ClickDetectorPointerDown();
    }

    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        dragHelper.Up();
        // DragHelper is released first in every case; only in Boom mode with BoomAttempt at 0 is
        // the throw skipped.
        if (gameManager.GetGeneratorMode() == GameMode.Boom && gameManager.BoomAttempt == 0)
        {
            return;
        }
        gameManager.GetCurrentKnifeControl().ThrowKnife();
    }
    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        dragHelper.Drag(eventData.position);
    }

    #endregion

    #region IBeginDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragHelper.BeginDrag();
    }

    #endregion
}
