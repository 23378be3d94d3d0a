/*
 * Keeps a moving platform animated and audible until a thrust lands on its own child collider,
 * which stops it with a stop sound. Thrusts onto other colliders set it moving again.
 * FirstGeneration freezes it silently when the passed transform is its collider's.
 */
using UnityEngine;

public class EndlessMovedPlatformControl : MonoBehaviour
{
	private Animator anim;
	private Collider curCollider;
	private Transform colliderTransform;
	private AudioSource aSource;
	private GameManager gameManager;
	
	private void Awake()
	{
		anim = GetComponent<Animator>();
		aSource = GetComponent<AudioSource>();
		curCollider = GetComponentInChildren<Collider>();
		colliderTransform = curCollider.transform;
		gameManager = ServiceProvider.GameManager;
	}

	private void OnEnable()
	{
		EventManager.onNewThrust += OnNewThrust;
		EventManager.onFirstGeneration += FirstGeneration;
		
		aSource.enabled = gameManager.playerDataU1.sound;
	}

	private void OnDisable()
	{
		EventManager.onNewThrust -= OnNewThrust;
		EventManager.onFirstGeneration -= FirstGeneration;
	}

	private void OnNewThrust(ref Collider col, bool newThrust)
	{
		if (curCollider != col)
		{
			anim.enabled = true;
			// Sound follows the player's setting again, since a stop switches the source off.
			aSource.enabled = gameManager.playerDataU1.sound;
		}
		else
		{
			anim.enabled = false;
			aSource.enabled = false;
			
			SoundManager.Play("movedPlatformStop");
	    }
	}
	
	private void FirstGeneration(Transform tr)
	{
		if (colliderTransform == tr)
		{
			anim.enabled = false;
			aSource.enabled = false;
		}
	}

	public void AnimationSound()
	{
		aSource.Play();
	}
}
