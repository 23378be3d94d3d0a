/*
 * Golden bag pickup that listens for thrust events. A thrust landing in its column pays the prize,
 * and one landing past it ends it without pay. Either way Exit plays the hit animation and asks
 * the generator for the next bag, guarded by a flag reset on enable.
 */
using Scripts.Utilities;
using UnityEngine;

public class EndlessGoldenBagControl : MonoBehaviour
{
	[SerializeField] private int bagCost;
	
	private Transform thisTransform;
	private Animator anim;
	private Generator generator;
	private GameManager gameManager;
	private bool exit;
	
	private void Awake()
	{
		thisTransform = transform;
		anim = GetComponent<Animator>();
		generator = ServiceProvider.Generator;
		gameManager = ServiceProvider.GameManager;
	}

	private void OnEnable()
	{
		EventManager.onNewThrust += CheckThrust;

		exit = false;
	}

	private void OnDisable()
	{
		EventManager.onNewThrust -= CheckThrust;

		// Once the bag has exited, disabling the component also deactivates the whole object.
		if (exit)
		{
			gameObject.SetActive(false);
		}
	}

	private void CheckThrust(ref Collider col, bool newThrust)
	{
		if (!newThrust) return;
		
		var pos = col.transform.position;
		int thrustX = (int)pos.x;
		int thisX = (int)thisTransform.position.x;
		// Both positions are truncated to ints, so a thrust at x 12.7 and a bag at 12.2 both give
		// 12 and count as a hit.
		if (thrustX == thisX)
		{
			var prize = bagCost * gameManager.GetProfessionalClubCoinsMultiplier();
			SoundManager.Play("goldenBagAction");
			EventManager.GetPrize(ref prize);

			gameManager.playerDataU2.goldenBagCount++;
			
			Singleton<AchivmentsControl>.Instance.CheckGoldenBag();
			
			Singleton<DailyQuestsControl>.Instance.ArcadeGoldenBag();
			
			Exit();
		}
		else if (thrustX > thisX)
		{
			// A thrust beyond the bag's column means it was passed, so it exits with no prize.
			Exit();
		}
	}
	
	private void Exit()
	{
		if (exit) return;
		
		anim.SetTrigger("hit");
		
		generator.SpawnGoldenBag(true);
		exit = true;
	}
}
