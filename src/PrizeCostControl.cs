/*
 * Shows a prize amount, then flies coin particles to a UI target and credits the money. OnGetPrize
 * stores the cost, writes it to the text and fires the "shoot" trigger. ShootParticles starts the
 * collection coroutine, which reads lastCost only when it finishes, so the amount credited is
 * whatever lastCost holds at that moment. The restart, menu and mode-switch events each fire the
 * "exit" trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PrizeCostControl : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve curve;

	[SerializeField]
	private RectTransform coinsTarget;

	[SerializeField]
	private ParticleSystem coinsParticleSystem;

	[SerializeField]
	private Text costText;

	private GameManager gameManager;
	private Animator anim;
	private float curveLenght;
	private int lastCost;
	private WaitForSeconds waits = new WaitForSeconds(0.3f);

	void Awake()
	{
		EventManager.onGetPrize += OnGetPrize;
		EventManager.onSwitchMode += OnSwitchMode;
		EventManager.onMenu += OnMenu;
		EventManager.onRestart += Restart;

		// The flight lasts as long as the time of the curve's last key, so keys at 0 and 0.8 give
		// a 0.8 s flight. This needs the curve to have at least one key.
		curveLenght = curve.keys[curve.length - 1].time;

		gameManager = ServiceProvider.GameManager;

		anim = GetComponent<Animator>();
	}
	
	void Restart()
	{
		anim.SetTrigger("exit");
	}

	void OnMenu()
	{
		anim.SetTrigger("exit");
	}

	void OnSwitchMode(GameMode mode)
	{
		anim.SetTrigger("exit");
	}

	void OnGetPrize(ref int cost)
	{
		costText.text = string.Format("{0}", cost);
		lastCost = cost;
		anim.SetTrigger("shoot");
	}

	public void ShootParticles()
	{
		StartCoroutine(CollectParticles());
	}

	IEnumerator CollectParticles()
	{
		// Particles are sampled only after the 0.3 s wait, so only the ones alive at that moment
		// are moved.
		yield return waits;

		ParticleSystem.Particle[] parts = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];

		int numParticlesAlive = coinsParticleSystem.GetParticles(parts);

		Vector3[] partPos = new Vector3[numParticlesAlive];

		for (int i = 0; i < numParticlesAlive; i++)
			partPos[i] = parts[i].position;

		float start = Time.time;
		while (Time.time - start <= curveLenght)
		{
			for (int i = 0; i < numParticlesAlive; i++)
			{
				// Each particle is lerped from its captured start toward the target's local
				// position by the curve value at the elapsed time. SetParticles writes the changed
				// array back every frame.
				parts[i].position = Vector3.Lerp(partPos[i], coinsTarget.localPosition, curve.Evaluate(Time.time - start));
			}

			coinsParticleSystem.SetParticles(parts, numParticlesAlive);
			yield return null;
		}

		for (int i = 0; i < numParticlesAlive; i++)
		{
			// Setting alpha to zero hides the moved particles without removing them from the
			// system.
			parts[i].startColor = new Color32(255, 255, 255, 0);
		}

		coinsParticleSystem.SetParticles(parts, numParticlesAlive);

		gameManager.SetMoney(lastCost);
	}
}
