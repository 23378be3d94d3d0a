/*
 * Runs the climbing mode's drone. On each knife thrust the drone eases up toward the knife height
 * plus offsetY, dropping rows of pooled coins along the way. Once the knife climbs above height1,
 * the drone and chest stop being triggers so they can be hit. A drone hit reported through
 * SetCollision makes the drone fall under physics, raises heightOffset to the knife height and
 * opens the chest for a prize. A few thrusts later, ResetDrone(false) brings a fresh drone back
 * while keeping the coins and the offset. Coins move between freeCoinsPool and activeCoinsPool,
 * and collected coins return through RemoveCoin.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.Utilities;
using UnityEngine;

public class DroneControl : MonoBehaviour
{
	[SerializeField] private float offsetY;
	[SerializeField] private AnimationCurve[] curveUp;
	[SerializeField] private Transform droneTransform, chestTransform, coinSpawnPoint;
	[SerializeField] private float height1, height2;
	[SerializeField] private ParticleSystem[] particles;
	[SerializeField] private GameObject coinsParticlesGo, chestParticlesGo, droneFallParticlesGo, droneMessage;
	[SerializeField] private int droneCost, chestCost;

	[SerializeField] private Transform coinsContainerTransfrom;
	[SerializeField] private float coinsSpawnRatio, coinsXYoffset, coinsResetDistance;

	[SerializeField] private Color baseDroneColorParticles;

	private List<Transform> activeCoinsPool = new List<Transform>();
	private List<Transform> freeCoinsPool = new List<Transform>();

	private Vector3 startDronePos, startChestPos;
	private Quaternion startDroneRot, startChestRot;

	private Rigidbody droneRig, chestRig;

	private AudioSource aSource;

	private BoxCollider droneCol, chestCol;

	private GameManager gameManager;
	private ParticlesManager particlesManager;

	private Transform chestStartParent, chestFlyParent;

	private Animator chestAnim;

	/// <summary>
	/// Duration of each curveUp entry, read from its last key; Move picks an entry by height band.
	/// </summary>
	private float[] curveUpLength;
	private Coroutine moveCoroutine;
	/// <summary>
	/// heightOffset raises the height1 and height2 thresholds after each kick; lastCoinsPosY is the
	/// spawn point's height at the last coin row.
	/// </summary>
	private float heightOffset, lastCoinsPosY;
	private bool canKick, kickedDrone, kickedChest, autoMove;
	private int thrustAfterKick;

	private int? soundlink;

	private void Awake() {
		gameManager = ServiceProvider.GameManager;
		particlesManager = ServiceProvider.ParticlesManager;

		chestAnim = chestTransform.GetComponent<Animator>();

		curveUpLength = new float[curveUp.Length];
		for (int i = 0; i < curveUp.Length; i++) {
			curveUpLength[i] = curveUp[i].keys[curveUp[i].length - 1].time;
		}

		startDronePos = droneTransform.localPosition;
		startChestPos = chestTransform.localPosition;

		startDroneRot = droneTransform.localRotation;
		startChestRot = chestTransform.localRotation;

		droneRig = droneTransform.GetComponent<Rigidbody>();
		chestRig = chestTransform.GetComponent<Rigidbody>();

		droneCol = droneTransform.GetComponent<BoxCollider>();
		chestCol = chestTransform.GetComponent<BoxCollider>();

		aSource = GetComponentInChildren<AudioSource>();

		chestStartParent = chestTransform.parent;
		chestFlyParent = transform;

		// Every child of the container starts out free, and the pool never holds more coins than
		// these children.
		foreach (Transform tr in coinsContainerTransfrom) {
			freeCoinsPool.Add(tr);
		}
	}

	private void OnEnable() {
		EventManager.onKnifeThrusted += KnifeThrusted;
		EventManager.onRestart += Restart;

		autoMove = false;
		droneMessage.SetActive(true);

		// Enabling always performs a full reset, coins included.
		Restart();
	}

	private void OnDisable() {
		EventManager.onKnifeThrusted -= KnifeThrusted;
		EventManager.onRestart -= Restart;

		if (soundlink != null) {
			SoundManager.Stop(soundlink);
			soundlink = null;
		}

		aSource.enabled = false;
	}

	private void Restart() {
		ResetDrone();
	}

	/// <summary>
	/// With full set to false, heightOffset, lastCoinsPosY and the active coins are kept, so a
	/// respawned drone continues the climb.
	/// </summary>
	private void ResetDrone(bool full = true) {
		foreach (ParticleSystem system in particles) {
			var main = system.main;
			main.startColor = baseDroneColorParticles;
		}

		droneRig.isKinematic = true;
		chestRig.isKinematic = true;
		droneRig.velocity = Vector3.zero;
		droneCol.isTrigger = true;
		chestCol.isTrigger = true;

		// The chest is reparented before its local pose is restored, so startChestPos applies in
		// its original parent's space.
		chestTransform.SetParent(chestStartParent);

		droneTransform.localRotation = startDroneRot;
		chestTransform.localRotation = startChestRot;

		droneTransform.localPosition = startDronePos;
		chestTransform.localPosition = startChestPos;

		canKick = false;
		kickedDrone = false;
		kickedChest = false;

		chestAnim.SetTrigger("idle");

		if (full) {
			heightOffset = 0;
			lastCoinsPosY = 0;

			ResetCoins();
		}

		thrustAfterKick = 0;

		coinsParticlesGo.SetActive(false);
		chestParticlesGo.SetActive(true);

		autoMove = false;
	}

	private void KnifeThrusted(Vector3 pos, bool newThrust) {
		CheckCanKick();
		MoveUp();
		CheckCanSpawnNewDrone();
	}

	private void CheckCanSpawnNewDrone() {
		if (!kickedDrone) {
			return;
		}

		AchivmentsControl.Instance.CheckAfterKickDroneThrust();

		thrustAfterKick++;
		// The int Random.Range excludes its max, so needCounter is 2, 3 or 4 and is drawn again on
		// every thrust. A respawn is therefore possible from the third thrust and certain by the
		// fifth.
		int needCounter = Random.Range(2, 5);

		if (thrustAfterKick > needCounter) {
			SpawnNewDrone();
		}
	}

	private void SpawnNewDrone() {
		ResetDrone(false);
	}

	private void CheckCanKick() {
		if (canKick) {
			return;
		}

		// This is a one-way switch per drone: the colliders stay solid until the next reset.
		if (gameManager.GetKnifePositionY() > height1 + heightOffset) {
			droneCol.isTrigger = false;
			chestCol.isTrigger = false;

			canKick = true;
		}
	}

	private void MoveUp() {
		if (kickedDrone) {
			return;
		}

		// Each thrust replaces any running climb, so the new climb starts from the drone's current
		// height.
		if (moveCoroutine != null) {
			StopCoroutine(moveCoroutine);
		}
		moveCoroutine = StartCoroutine(Move());
	}

	private IEnumerator Move() {
		float knifeHeight = gameManager.GetKnifePositionY();
		int index;

		// The height band picks the curve. For example, with height1 10, height2 20, offset 0 and
		// the knife at 15, curveUp[1] is used.
		if (knifeHeight < height1 + heightOffset) {
			index = 0;
		} else if (knifeHeight >= height1 + heightOffset && knifeHeight < height2 + heightOffset) {
			index = 1;
		} else {
			index = 2;
		}

		float dronePosY = droneTransform.position.y;
		float moveToY = knifeHeight + offsetY;

		float startTime = Time.time;
		float newPos;

		while (Time.time - startTime <= curveUpLength[index]) {
			newPos = Mathf.Lerp(dronePosY, moveToY, curveUp[index].Evaluate(Time.time - startTime));
			droneTransform.position = new Vector3(droneTransform.position.x, newPos, droneTransform.position.z);
			// A new row appears each time the spawn point rises more than coinsXYoffset above the
			// last row; rows stop once the chest is kicked.
			if (coinSpawnPoint.position.y - lastCoinsPosY > coinsXYoffset && !kickedChest) {
				GenerateCoins(coinSpawnPoint.position.y);
			}

			yield return null;
		}
	}

	private void GenerateCoins(float y) {
		lastCoinsPosY = y;
		// Each of the three columns spawns on its own when a roll of 0..99 exceeds
		// coinsSpawnRatio. For example, a ratio of 70 gives each coin 29 chances in 100.
		if (Random.Range(0, 100) > coinsSpawnRatio) {
			SpawnCoin(-coinsXYoffset, y);
		}
		if (Random.Range(0, 100) > coinsSpawnRatio) {
			SpawnCoin(0, y);
		}
		if (Random.Range(0, 100) > coinsSpawnRatio) {
			SpawnCoin(coinsXYoffset, y);
		}
	}

	private void SpawnCoin(float x, float y) {
		// With no free coin, this coin is skipped, but coins far below the drone are reclaimed for
		// later rows.
		if (freeCoinsPool.Count == 0) {
			CheckCoins();
			return;
		}
		var coin = freeCoinsPool[0];
		freeCoinsPool.Remove(coin);
		activeCoinsPool.Add(coin);

		// x is an absolute world X, so the columns sit at -offset, 0 and +offset whatever the
		// drone's X.
		coin.position = new Vector3(x, y, 0);
		coin.gameObject.SetActive(true);
	}

	public void RemoveCoin(ref Transform tr) {
		activeCoinsPool.Remove(tr);
		freeCoinsPool.Add(tr);

		tr.gameObject.SetActive(false);
	}

	private void ResetCoins() {
		for (int i = 0; i < activeCoinsPool.Count; i++) {
			freeCoinsPool.Add(activeCoinsPool[i]);
			activeCoinsPool[i].gameObject.SetActive(false);
		}

		activeCoinsPool.Clear();
	}

	private void CheckCoins() {
		for (int i = 0; i < activeCoinsPool.Count; i++) {
			var tr = activeCoinsPool[i];
			if (tr.position.y + coinsResetDistance < droneTransform.position.y) {
				activeCoinsPool.Remove(tr);
				freeCoinsPool.Add(tr);
				tr.gameObject.SetActive(false);

				// Steps back because Remove shifted the next element into index i.
				i--;
			}
		}
	}

	public void SetCollision(Collider col) {
		if (col.CompareTag("Drone")) {
			Action();
		} else if (col.CompareTag("DroneChest")) {
			Action(false);
		}
	}

	public void DroneStart() {
		// The first call starts a climb. The rest runs only while droneMessage is showing: it
		// hides the message, enables audio according to the sound setting and starts the climb
		// again.
		if (!autoMove) {
			autoMove = true;
			MoveUp();
		}
		if (!droneMessage.activeSelf) {
			return;
		}
		droneMessage.SetActive(false);
		autoMove = true;

		aSource.enabled = gameManager.playerDataU1.sound;

		MoveUp();
	}

	private void Action(bool full = true) {
		// Once the drone has fallen, all hits are ignored until a reset. A drone hit also opens
		// the chest in the same call if it is still closed.
		if (kickedDrone) {
			return;
		}

		if (full) {
			kickedDrone = true;

			if (soundlink != null) {
				SoundManager.Stop(soundlink);
				soundlink = null;
			}

			SoundManager.Play("droneAction");
			SoundManager.Play("droneFalls");

			particlesManager.EmitSystem(droneFallParticlesGo, true);

			// From now on, the height bands and the kick threshold are measured above the knife
			// height at this kick.
			heightOffset = gameManager.GetKnifePositionY();

			foreach (ParticleSystem system in particles) {
				var main = system.main;
				main.startColor = Color.black;
			}

			if (moveCoroutine != null) {
				StopCoroutine(moveCoroutine);
			}

			droneRig.isKinematic = false;
			// Applies a random sideways push of -50..49 and a spin of -10..9 as direct velocity
			// changes.
			droneRig.AddForce(Random.Range(-50, 50), 0, 0, ForceMode.VelocityChange);
			droneRig.AddTorque(0, Random.Range(-10, 10), 0, ForceMode.VelocityChange);

			gameManager.playerDataU2.droneKickedCount++;
			AchivmentsControl.Instance.CheckDroneKicked();

			DailyQuestsControl.Instance.ClimbDrone();
		}

		if (kickedChest) {
			return;
		}

		kickedChest = true;

		chestAnim.SetTrigger("open");

		SoundManager.Play("droneChestAction");

		chestRig.isKinematic = false;
		coinsParticlesGo.SetActive(true);
		chestParticlesGo.SetActive(false);

		chestTransform.SetParent(chestFlyParent);

		// The prize is chestCost times the club multiplier; for example, 100 with a multiplier of
		// 2 gives 200. It is passed by ref to EventManager.GetPrize.
		int prizeToGive = chestCost * gameManager.GetProfessionalClubCoinsMultiplier();
		EventManager.GetPrize(ref prizeToGive);

		gameManager.SetSmile(true, false);

		DailyQuestsControl.Instance.ClimbBox();
	}
}
