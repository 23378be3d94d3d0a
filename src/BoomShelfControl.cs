/*
 * Runs a breakable shelf through four looks by switching which of its first four children is
 * active: child 0 is whole, child 1 is damaged, and children 2 and 3 are two pieces. Knife hits
 * arrive through the global thrust event. They are matched against the shelf's own colliders and
 * passed to Break with the knife's damage, while BulletBreak passes a fixed 1.5. Break takes
 * damage from a health pool that starts at 2 and acts on the current stage: it poses the pieces,
 * plays particles kept under child 4, reports to the game manager and may tell the knife to fall.
 * Break does nothing until Init has run.
 */
using UnityEngine;
using UnityEngine.Events;

public class BoomShelfControl : MonoBehaviour, IBoomCrashedObjects
{
	private enum ShelfStage
	{
		Full,
		Broked,
		Crached,
		Destroy
	}

	/// <summary>
	/// Set to 2 on every reset; Break shows the damaged model for as long as this stays above zero.
	/// </summary>
	private float health;

	private Collider[] childColliders;

	private GameObject[] childGameObjects;

	private ParticleSystem[] particles;

	private Transform thisTransform;

	private GameManager gameManager;

	private bool inited;

	private ShelfStage shelfStage;

	private void Awake()
	{
		ResetStages();
		Init();
	}

	private void Init()
	{
		if (!inited)
		{
			thisTransform = base.transform;
			// Includes inactive children, so the colliders of the hidden pieces are found too.
			childColliders = GetComponentsInChildren<Collider>(true);
			gameManager = ServiceProvider.GameManager;
			childGameObjects = new GameObject[thisTransform.childCount];
			int i = 0;
			for (int childCount = thisTransform.childCount; i < childCount; i++)
			{
				childGameObjects[i] = thisTransform.GetChild(i).gameObject;
			}
			// Needs at least five children; each child of child 4 holds a ParticleSystem on its
			// own first child, and EmitParticles moves that holder.
			particles = new ParticleSystem[childGameObjects[4].transform.childCount];
			int j = 0;
			for (int particleCount = particles.Length; j < particleCount; j++)
			{
				particles[j] = childGameObjects[4].transform.GetChild(j).GetChild(0).GetComponent<ParticleSystem>();
			}
			inited = true;
		}
	}

	private void OnEnable()
	{
		EventManager.onNewThrust += OnNewThrust;
	}

	private void OnDisable()
	{
		EventManager.onNewThrust -= OnNewThrust;
	}

	public void Restart()
	{
		ResetStages();
		Init();
		// Only brings back the whole model; particles are left as they are, and Break poses the
		// pieces again before showing them.
		childGameObjects[0].SetActive(true);
		childGameObjects[1].SetActive(false);
		childGameObjects[2].SetActive(false);
		childGameObjects[3].SetActive(false);
	}

	private void ResetStages()
	{
		health = 2f;
		shelfStage = ShelfStage.Full;
	}

	private void OnNewThrust(ref Collider col, bool newThrust)
	{
		foreach (Collider collider in childColliders)
		{
			// Every shelf listens to the same global event, so only a collider that belongs to
			// this shelf passes.
			if (collider == col)
			{
				Break(gameManager.GetKnifeWeightDamage(), col);
			}
		}
	}

	public void BulletBreak()
	{
		// Bullets act only on a whole or split shelf. For example, a bullet drops a whole shelf
		// from 2 to 0.5 and it turns damaged, so the next bullet is ignored.
		if (shelfStage != ShelfStage.Full && shelfStage != ShelfStage.Crached)
		{
			return;
		}
		Break(1.5f);
	}

	public void Break(float damage, Collider col = null)
	{
		if (!inited)
		{
			return;
		}
		// A damage of exactly 2 becomes 3 or 1 with even odds, because Random.Range(0, 2) returns
		// 0 or 1 and 1 picks 3. From full health, 3 splits the shelf at once and 1 leaves it
		// damaged at 1.
		damage = ((damage == 2f) ? ((Random.Range(0, 2) != 0) ? 3 : 1) : damage);
		health -= damage;
		if (health > 0f)
		{
			// While health is above zero, the damaged model takes the whole one's pose, whatever
			// the stage. This path returns before the knife fall event.
			childGameObjects[1].transform.position = childGameObjects[0].transform.position;
			childGameObjects[1].transform.rotation = childGameObjects[0].transform.rotation;
			childGameObjects[0].SetActive(false);
			childGameObjects[1].SetActive(true);
			EmitParticles(0, 0);
			shelfStage = ShelfStage.Broked;
			// Only damage of 10 or 1.5 passes a real position; any other value passes
			// Vector3.zero.
			gameManager.BoomSpawnPoints(10, (damage == 10f || damage == 1.5f) ? childGameObjects[0].transform.position : Vector3.zero);
			return;
		}
		childGameObjects[0].SetActive(false);
		childGameObjects[1].SetActive(false);
		// Once health is at or below zero, both pieces are placed where the model on show was, and
		// the stage becomes split.
		if (shelfStage == ShelfStage.Full)
		{
			childGameObjects[2].transform.position = childGameObjects[0].transform.position;
			childGameObjects[2].transform.rotation = childGameObjects[0].transform.rotation;
			childGameObjects[3].transform.position = childGameObjects[0].transform.position;
			childGameObjects[3].transform.rotation = childGameObjects[0].transform.rotation;
			childGameObjects[2].SetActive(true);
			childGameObjects[3].SetActive(true);
			gameManager.BoomSpawnPoints(10, (damage == 10f || damage == 1.5f) ? childGameObjects[0].transform.position : Vector3.zero);
			shelfStage = ShelfStage.Crached;
			// With no collider, as from a bullet, all particles are cleared and the knife fall
			// event is skipped.
			if (col == null)
			{
				StopParticles();
				return;
			}
			else
			{
				EmitParticles(0, 0);
				Scripts.Utilities.Singleton<DailyQuestsControl>.Instance.BoomBoard();
			}
		}
		else if (shelfStage == ShelfStage.Broked)
		{
			childGameObjects[2].transform.position = childGameObjects[1].transform.position;
			childGameObjects[2].transform.rotation = childGameObjects[1].transform.rotation;
			childGameObjects[3].transform.position = childGameObjects[1].transform.position;
			childGameObjects[3].transform.rotation = childGameObjects[1].transform.rotation;
			childGameObjects[2].SetActive(true);
			childGameObjects[3].SetActive(true);
			gameManager.BoomSpawnPoints(10, (damage == 10f || damage == 1.5f) ? childGameObjects[1].transform.position : Vector3.zero);
			shelfStage = ShelfStage.Crached;
			if (col == null)
			{
				StopParticles();
				return;
			}
			else
			{
				EmitParticles(0, 1);
				Scripts.Utilities.Singleton<DailyQuestsControl>.Instance.BoomBoard();
			}
		}
		else if (shelfStage == ShelfStage.Crached || shelfStage == ShelfStage.Destroy)
		{
			gameManager.BoomSpawnPoints(10, (damage == 10f || damage == 1.5f) ? childGameObjects[2].transform.position : Vector3.zero);
			shelfStage = ShelfStage.Destroy;
			// A bullet hides both pieces at once with their particles; a knife hides only the
			// piece whose collider it hit.
			if (damage == 1.5f)
			{
				childGameObjects[2].SetActive(false);
				childGameObjects[3].SetActive(false);
				EmitParticles(1, 2);
				EmitParticles(2, 3);
				return;
			}
			else if (col == null)
			{
				StopParticles();
				return;
			}
			else
			{
				col.gameObject.SetActive(false);
				if (childGameObjects[2] == col.gameObject)
				{
					EmitParticles(1, 2);
				}
				else
				{
					EmitParticles(2, 3);
				}
			}
		}
		// Reached only by a knife hit that splits the shelf or takes a piece away.
		EventManager.KnifeNeedFall();
	}

	private void SetBasePositions()
	{
		childGameObjects[1].transform.position = childGameObjects[0].transform.position;
		childGameObjects[2].transform.position = childGameObjects[0].transform.position;
		childGameObjects[3].transform.position = childGameObjects[0].transform.position;
	}

	private void StopParticles()
	{
		foreach (ParticleSystem particleSystem in particles)
		{
			particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
	}

	private void EmitParticles(int baseIndex, int setIndex)
	{
		// baseIndex picks the particle system and setIndex picks the child whose pose it takes;
		// the parent of the system is moved so the effect plays at that child.
		particles[baseIndex].transform.parent.position = childGameObjects[setIndex].transform.position;
		particles[baseIndex].transform.parent.rotation = childGameObjects[setIndex].transform.rotation;
		particles[baseIndex].Play();
	}
}
