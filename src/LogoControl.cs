/*
 * Logo the player can spin by dragging, within per-axis angle limits. After the drag it eases back
 * to the identity rotation along the curve, waits a second and then resumes its idle animation.
 * Beginning a drag cancels any pending reset and turns the animator off, so the animator cannot
 * override the rotation.
 */
using System.Collections;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

public class LogoControl : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
	[SerializeField] private AnimationCurve curve;
	[SerializeField] private float speed;
	[SerializeField] private float maxAngleX;
	[SerializeField] private float maxAngleY;
	[SerializeField] private float maxAngleZ;

	private Transform thisTransform;
	private Animator anim;

	private float curveLenght;
	
	private float ratioScreenX;
	private float ratioScreenY;

	private WaitForSeconds wait1s = new WaitForSeconds(1f);
	
	private void Awake()
	{
		// The logo starts hidden; the rest of Awake still runs, so the fields are ready when it is
		// activated.
		gameObject.SetActive(false);
		
		thisTransform = transform;
		anim = GetComponent<Animator>();

		curveLenght = curve.keys[curve.length - 1].time;
		
		// Drag pixels are scaled to a 1000-unit screen, so a 2000-pixel-wide screen gives 0.5 and
		// halves each horizontal pixel's effect.
		ratioScreenX = 1000f / Screen.width;
		ratioScreenY = 1000f / Screen.height;
	}

	private void OnEnable()
	{
		anim.SetTrigger("idle");
	}

	public void OnDrag(PointerEventData eventData)
	{
		var deltaX = eventData.delta.x;
		var deltaY = eventData.delta.y;
		
		var oneFrameRotateX = deltaX * speed * Mathf.Deg2Rad * ratioScreenX;
		var oneFrameRotateY = deltaY * speed * Mathf.Deg2Rad * ratioScreenY;

		// eulerAngles lie in 0 to 360, so "within the limit" means near 0 or near 360. Once the
		// roll is beyond maxAngleZ, drags are ignored until the reset.
		if (thisTransform.eulerAngles.z > maxAngleZ && thisTransform.eulerAngles.z < 360f - maxAngleZ)
		{
			return;
		}
		
		if (thisTransform.eulerAngles.y <= maxAngleX || thisTransform.eulerAngles.y >= 360f - maxAngleX)
		{
			thisTransform.Rotate(Vector3.up, -oneFrameRotateX);
		}
		
		if (thisTransform.eulerAngles.x <= maxAngleY || thisTransform.eulerAngles.x >= 360f - maxAngleY)
		{
			thisTransform.Rotate(Vector3.right, oneFrameRotateY);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		StartCoroutine(ResetRotate());
		
		SoundManager.Play("logoOff");
		
		Singleton<AchivmentsControl>.Instance.CheckLogoTap();
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		StopAllCoroutines();
		anim.enabled = false;
		
		SoundManager.Play("logoOn");
	}

	private IEnumerator ResetRotate()
	{
		Quaternion start = thisTransform.rotation;
		Quaternion end = Quaternion.identity;

		var time = Time.time;

		while (Time.time - time <= curveLenght)
		{
			// Curve value 0 keeps the dragged rotation and 1 reaches identity, and this runs for
			// the curve's full length.
			thisTransform.rotation = Quaternion.LerpUnclamped(start, end, curve.Evaluate(Time.time - time));
			yield return null;
		}

		yield return wait1s;
		anim.enabled = true;
		anim.SetTrigger("idle");
	}
}
