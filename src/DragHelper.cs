/*
 * Draws the swipe gesture on the UI as a start marker, an end marker and a line stretched between
 * them, driven by Down, BeginDrag, Drag and Up in that order. Every call returns early while the
 * drag display setting is off. Screen points are converted into gamePlay's local space, so all
 * three elements share coordinates. While the first-swipe tutorial is active, it also checks
 * whether the swipe starts and ends inside configured zones. It switches the tutorial animator
 * between white, green and red, and sets gameManager.CompleteDrag while the swipe is green.
 */
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.RectTransformUtility;

public class DragHelper : MonoBehaviour
{
	[SerializeField] private RectTransform up, down, line, gamePlay;
	[SerializeField] private Camera cam;

	[SerializeField] private Animator tutorAnim;
	/// <summary>
	/// Each Vector2 is an open (min, max) range on one axis; a point exactly on a bound counts as
	/// outside.
	/// </summary>
	[SerializeField] private Vector2 zoneUpX, zoneUpY, zoneDownX, zoneDownY;

	private GameObject upGo, downGo, lineGO;

	private GameManager gameManager;

	private DragColor dragColor;
	private bool tutorDownPosInArea;

	private void Awake() {
		gameManager = ServiceProvider.GameManager;

		dragColor = DragColor.White;

		upGo = up.gameObject;
		downGo = down.gameObject;
		lineGO = line.gameObject;
	}

	public void Down(Vector2 pos) {
		if (!gameManager.playerDataU1.drag) {
			return;
		}

		down.anchoredPosition = GetPosition(pos);
		// The line starts at the touch point; Drag later rotates it and lengthens it toward the
		// finger.
		line.anchoredPosition = down.anchoredPosition;

		CheckTutorOnDown();
	}

	public void BeginDrag() {
		if (!gameManager.playerDataU1.drag) {
			return;
		}

		EnableDragElements();
	}

	public void Drag(Vector2 pos) {
		if (!gameManager.playerDataU1.drag) {
			return;
		}

		up.anchoredPosition = GetPosition(pos);
		line.eulerAngles = new Vector3(0, 0, Angle(down.anchoredPosition.x, up.anchoredPosition.x, down.anchoredPosition.y, up.anchoredPosition.y));

		float dist = Vector2.Distance(down.anchoredPosition, up.anchoredPosition);

		// Only the height changes, so the line's length equals the drag distance in local units.
		line.sizeDelta = new Vector2(line.sizeDelta.x, dist);

		CheckTutorOnDrag();
	}

	public void Up() {
		if (!gameManager.playerDataU1.drag) {
			return;
		}

		EnableDragElements(false);
		ChekTutorOnUp();
	}

	private Vector2 GetPosition(Vector2 pos) {
		ScreenPointToLocalPointInRectangle(gamePlay, pos, cam, out Vector2 localPos);
		return localPos;
	}

	/// <summary>
	/// Returns the angle in degrees of the vector from point 2 to point 1, plus 90. For example,
	/// with up directly above down, atan2 gives -90 degrees, so the result is 0 and the line stays
	/// unrotated.
	/// </summary>
	private float Angle(float x1, float x2, float y1, float y2) {
		return (Mathf.Atan2(y1 - y2, x1 - x2) / Mathf.PI) * 180 + 90;
	}

	private void EnableDragElements(bool value = true) {
		downGo.SetActive(value);
		upGo.SetActive(value);
		lineGO.SetActive(value);
	}

	private void CheckTutorOnDown() {
		if (!gameManager.playerData.firstSwipeKnife) {
			return;
		}

		if (dragColor != DragColor.White) {
			tutorAnim.SetTrigger("dragWhite");
			dragColor = DragColor.White;
		}

		// Set once per touch and required by both zone checks, so a swipe that starts outside the
		// down zone can never turn green.
		tutorDownPosInArea = down.anchoredPosition.x > zoneDownX.x && down.anchoredPosition.x < zoneDownX.y && down.anchoredPosition.y > zoneDownY.x && down.anchoredPosition.y < zoneDownY.y;
	}

	private void ChekTutorOnUp() {
		if (!gameManager.playerData.firstSwipeKnife) {
			return;
		}

		bool inZones = up.anchoredPosition.x > zoneUpX.x && up.anchoredPosition.x < zoneUpX.y && up.anchoredPosition.y > zoneUpY.x && up.anchoredPosition.y < zoneUpY.y && tutorDownPosInArea;
		// Releasing outside the zones marks the swipe red; the next Down resets it to white.
		if (!inZones) {
			tutorAnim.SetTrigger("dragRed");
			dragColor = DragColor.Red;
		}
	}

	private void CheckTutorOnDrag() {
		if (!gameManager.playerData.firstSwipeKnife) {
			return;
		}

		bool inZones = up.anchoredPosition.x > zoneUpX.x && up.anchoredPosition.x < zoneUpX.y && up.anchoredPosition.y > zoneUpY.x && up.anchoredPosition.y < zoneUpY.y && tutorDownPosInArea;

		// Red has no case here, so a red swipe stays red until the next Down. Green and white
		// switch back and forth as the finger enters and leaves the up zone, and CompleteDrag
		// follows.
		switch (dragColor) {
			case DragColor.White:
				if (inZones) {
					tutorAnim.SetTrigger("dragGreen");
					dragColor = DragColor.Green;

					gameManager.CompleteDrag = true;
				}
				break;
			case DragColor.Green:
				if (!inZones) {
					tutorAnim.SetTrigger("dragWhite");
					dragColor = DragColor.White;

					gameManager.CompleteDrag = false;
				}
				break;
		}
	}
}
