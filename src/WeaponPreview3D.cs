/*
 * Shows a rotatable 3D preview of one weapon. SetWeapon activates the chosen weapon, restyles it
 * with open or closed materials, makes it the rotation target and starts auto-rotation. Dragging
 * turns it by the pointer delta; after a drag it keeps spinning from the last drag speed and eases
 * along the curve to idle speed in the same direction. Enable and Disable swap the scene ambient
 * light and show or hide the weapons root and preview camera. Only SetWeapon assigns the rotation
 * target, so dragging and auto-rotation expect it to have run first.
 */
using Scripts.Utilities;
using UnityEngine;

public class WeaponPreview3D : Singleton<WeaponPreview3D>
{
	//*** Serializable fields ***//
	[SerializeField]
	private GameObject[] weapons;
	[SerializeField]
	private GameObject[] chests;
	[SerializeField]
	private float speed;
	[SerializeField]
	private float idleSpeed;
	[SerializeField]
	private float maxIdlespeed;
	[SerializeField]
	private float swipeSens;
	[SerializeField]
	private AnimationCurve curve;
	[SerializeField]
	private Material openMaterial;
	[SerializeField]
	private Material closeMaterial;
	[SerializeField]
	private Material transparentMaterial;
	[SerializeField]
	private Material unlitMaterial;
	[SerializeField]
	private Color ambientColor;	

	//*** private fields ***//
	private System.Collections.Generic.List<Renderer> curWeaponSwapedRenderers;	
	private Transform rotateTransfrom;
	private GameObject camGameObject;
	private GameObject weaponsGameObject;	
	private Color lastAmbient;
	private float ratioScreenX;
	private float rotX;
	private float startClickTime;
	private float endClickTime;

	//*** Public methods ***//
	#region public methods

	private void Awake()
	{
		WeaponPreview3D wp = WeaponPreview3D.Instance;
		// Normalises pointer deltas to a 1000-pixel-wide screen. On a 2000-pixel screen this is
		// 0.5, so a 40-pixel drag turns as far as a 20-pixel drag would at 1000 pixels.
		ratioScreenX = (1000f/Screen.width);
		weaponsGameObject = weapons[0].transform.parent.gameObject;
		camGameObject = GetComponentInChildren<Camera>(true).gameObject;
		lastAmbient = RenderSettings.ambientLight;
		curWeaponSwapedRenderers = new System.Collections.Generic.List<Renderer>();
	}

	public void OnDrag(UnityEngine.EventSystems.BaseEventData eventData)
	{
		UnityEngine.EventSystems.PointerEventData pointerData=(UnityEngine.EventSystems.PointerEventData)eventData;
		var deltaX = pointerData.delta.x;
        
        // rotX is the angle of this drag step and is kept for the auto-rotation that follows. For
        // example, delta 10, speed 5 and ratio 1 give about 0.87 degrees.
        rotX = deltaX * speed * Mathf.Deg2Rad * ratioScreenX;
        rotateTransfrom.Rotate(Vector3.up, -rotX);
	}

	public void OnBeginDrag(UnityEngine.EventSystems.BaseEventData eventData)
	{
		UnityEngine.EventSystems.PointerEventData pointerData=(UnityEngine.EventSystems.PointerEventData)eventData;
		startClickTime = pointerData.clickTime;
		// Stops auto-rotation so only the drag turns the model.
		End();
	}
	
	public void OnEndDrag(UnityEngine.EventSystems.BaseEventData eventData)
	{
		UnityEngine.EventSystems.PointerEventData pointerData=(UnityEngine.EventSystems.PointerEventData)eventData;
		 endClickTime = pointerData.clickTime;
		bool swipe = true;
		if(swipe)
		{
			// After a drag, spinning restarts from the last clamped step. For example, rotX 3 with
			// maxIdlespeed 2 starts at 2 and eases to +idleSpeed.
			float power = Mathf.Clamp(rotX,-maxIdlespeed,maxIdlespeed);
			float targetSpeed = (rotX > 0)? idleSpeed:-idleSpeed;
			Begin(power, targetSpeed);
		}
		else
		{
		 	Begin(0, 0);
		}
	}    

	/// <summary>
	/// A zero target picks idleSpeed signed by rotX, where a zero or negative rotX gives
	/// -idleSpeed. A new coroutine starts without stopping older ones, so callers call End first.
	/// </summary>
	public void Begin(float startSpeed=0, float targetSpeed=0)
	{
		if(targetSpeed == 0)
		{
			targetSpeed = (rotX > 0)? idleSpeed:-idleSpeed;
		}
		StartCoroutine(AutoRotate(startSpeed, targetSpeed));
	}

	public void End()
	{
		StopAllCoroutines();
	}

	public void Enable()
	{		
		// Saves the scene ambient light so Disable can restore it after the preview colour has
		// been used.
		lastAmbient = RenderSettings.ambientLight;
		RenderSettings.ambientLight = ambientColor;		
		weaponsGameObject.SetActive(true);
		camGameObject.SetActive(true);
		End();
		Begin(0, 0);		
	}

	public void Disable()
	{
		// Only acts while the preview is shown, so repeated calls do not reapply the saved ambient
		// light.
		if(!weaponsGameObject.activeSelf)
			return;
				
		RenderSettings.ambientLight = lastAmbient;
		End();
		weaponsGameObject.SetActive(false);
		camGameObject.SetActive(false);
	}
	#endregion 

	//*** Private methods ***//
	#region private methods	
	#region Auto Rotate
	private System.Collections.IEnumerator AutoRotate(float startSpeed, float targetSpeed)
	{
		// The curve is sampled at the seconds elapsed since start, and Lerp clamps the result to
		// 0..1. A speed of 1 turns about 100 degrees per second. The loop runs until End stops it.
		float time = Time.time;

		while(true)
		{
			float lerpVal = curve.Evaluate(Time.time - time);				
            float currentSpeed = Mathf.Lerp(startSpeed, targetSpeed, lerpVal);		
           	rotateTransfrom.Rotate(Vector3.up, -currentSpeed * Time.deltaTime * 100f);
			yield return null;
		}
	}
	#endregion
    #region setters

    public void SetWeapon(int index, ItemState previewState, ItemState weaponState)
    {
    	End();
    	foreach(GameObject wep in weapons)
    		wep.SetActive(false);

    	// The first child is the model whose renderers and named children are restyled.
    	Transform weaponWork = weapons[index].transform.GetChild(0);
    	curWeaponSwapedRenderers.Clear();
    	curWeaponSwapedRenderers.Add(weaponWork.GetComponent<Renderer>());
    	var renderers = weaponWork.GetComponentsInChildren<SkinnedMeshRenderer>();
    	curWeaponSwapedRenderers.AddRange(renderers);
		SetMaterials(ref curWeaponSwapedRenderers, previewState, index);
		if(weaponWork.childCount > 0)
		{
			foreach(Transform child in weaponWork)
			{
				Transform ch = child;
				// Children with any other name are left unchanged.
				if(child.name == "particles")
					SetParticles(ref ch, previewState);
				else if(child.name == "transparent")
					SetTransparent(ref ch, previewState);
				else if(child.name == "unlit")
					SetUnlit(ref ch, previewState);
			}
		}

    	weapons[index].SetActive(true);
    	rotateTransfrom = weapons[index].transform;
    	// Each weapon starts from the identity rotation, then spins up from rest.
    	rotateTransfrom.rotation = Quaternion.identity;
    	Begin(0,0);
    }

    private void SetMaterials(ref System.Collections.Generic.List<Renderer> renderer, ItemState state, int index)
    {
    	// Only Open and Closed are handled; any other state leaves the materials as they are, as
    	// in the setters below.
    	switch(state)
    	{
    		case ItemState.Open:
    			foreach(Renderer ren in renderer)
    			{
		    		ren.material = openMaterial;
	    		}
	    	break;
	    	case ItemState.Closed:
	    		foreach(Renderer ren in renderer)
    			{
	    			ren.material = closeMaterial;
	    		}
	    	break;
    	}
    }

    private void SetParticles(ref Transform particles, ItemState state)
    {
    	switch(state)
    	{
    		case ItemState.Open:
    			particles.gameObject.SetActive(true);
    			break;
    		case ItemState.Closed:
    			particles.gameObject.SetActive(false);
    			break;
    	}
    }

    private void SetTransparent(ref Transform transparent, ItemState state)
    {
    	switch(state)
    	{
    		case ItemState.Open:
    			transparent.GetComponent<Renderer>().material = transparentMaterial;    			
    			break;
    		case ItemState.Closed:
    			// Closed items use the shared closed material for every part.
    			transparent.GetComponent<Renderer>().material=closeMaterial;    			
    			break;
    	}
    }

    private void SetUnlit(ref Transform unlit, ItemState state)
    {
    	switch(state)
    	{
    		case ItemState.Open:
    			unlit.GetComponent<Renderer>().material = unlitMaterial;
    			break;
    		case ItemState.Closed:
    			unlit.GetComponent<Renderer>().material=closeMaterial;    			
    			break;
    	}
    }
    #endregion
	#endregion
}
