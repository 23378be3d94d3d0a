/*
 * Builds an endless side-scrolling race course from pooled child transforms of several containers.
 * PrepareGenerator collects the inactive children into pools. GenerateRace and CheckRacePool call
 * each other until activePoolRace holds raceModeMinActivePool pieces. Each GenerateRace step
 * places one platform chunk, with an optional stuff piece and coin, just past prevPosRace. It also
 * moves background pieces forward. Pieces that fall raceModeResetDistance behind the knife's x are
 * returned to their pools. SaveRaceParams and LoadRaceParams persist the active pieces by name and
 * position, so restoring depends on matching child names.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Scripts.Utilities;
using UnityEngine;

public class RaceGeneration : MonoBehaviour
{
	[SerializeField]
	private Transform race, raceStuff, raceObstacles;
	[SerializeField]
	private Transform raceNotRandom;
	[SerializeField]
	private Transform raceBg, raceLight;
	[SerializeField]
	private Transform raceTarget, raceAmbient;
	[SerializeField]
	private Transform raceTv;
	[SerializeField]
	private Transform raceCoins;
	[SerializeField, Space(10f)]
	private float raceStuffOffset;
	[SerializeField, Space(10f)]
	private float raceCoinsRatio;
	[SerializeField, Space(10f)]
	private float raceModeResetDistance;
	[SerializeField, Space(10f)]
	private float raceModeMinActivePool;
	[SerializeField, Space(10f)]
	private float raceBgResetDistance, raceBgOffset;
	[SerializeField]
	private int raceTVRepeat;
	[SerializeField]
	private int raceGoldenBagRepeat;
	[SerializeField, Space(10f)]
	private Color raceColor;
	/// <summary>
	/// Pools hold inactive pieces ready for placement, one list per container; CheckRacePool
	/// refills them by checking each piece's parent.
	/// </summary>
	private List<Transform> racePool = new List<Transform>();
	private List<Transform> raceStuffPool = new List<Transform>();
	private List<Transform> raceObstaclesPool = new List<Transform>();
	private List<Transform> raceCoinsPool = new List<Transform>();
	/// <summary>
	/// Platform the player last landed on. It is the respawn point, the start of the thrust range
	/// count, and the reference that saving compares by name.
	/// </summary>
	private Transform lastRaceThrustedPlatform;
	private List<Transform> raceGoldenBagPlatforms = new List<Transform>();
	/// <summary>
	/// Placed pieces in spawn order. SetRaceThrustedPlatfom counts platforms along this order, so
	/// it must stay in placement order.
	/// </summary>
	private List<Transform> activePoolRace = new List<Transform>();
	private GameManager gameManager;
	/// <summary>
	/// Number of chunks generated. At 0 the next chunk is raceTarget, and LoadRaceParams treats 0
	/// as nothing saved.
	/// </summary>
	private int genCountRace;
	private int raceNextThrustRange;
	private bool respawnRace;
	/// <summary>
	/// Next free x after the last placed piece. Null makes the next chunk start at startX and
	/// suppresses the coin.
	/// </summary>
	private float? prevPosRace;
	private float startX;

	public int RaceThrustRange => raceNextThrustRange;

	private void Awake()
	{
		gameManager = ServiceProvider.GameManager;
	}

	/// <summary>
	/// Only children that are inactive at call time are pooled. Call this before any generation, or
	/// GenerateRace finds an empty racePool and only recycles.
	/// </summary>
	public void PrepareGenerator()
	{
		foreach (Transform platform in race)
		{
			if (!platform.gameObject.activeSelf)
			{
				racePool.Add(platform);
			}
		}
		foreach (Transform stuff in raceStuff)
		{
			if (!stuff.gameObject.activeSelf)
			{
				raceStuffPool.Add(stuff);
			}
		}
		foreach (Transform obstacle in raceObstacles)
		{
			if (!obstacle.gameObject.activeSelf)
			{
				raceObstaclesPool.Add(obstacle);
			}
		}
		foreach (Transform coin in raceCoins)
		{
			if (!coin.gameObject.activeSelf)
			{
				raceCoinsPool.Add(coin);
			}
		}
	}

	/// <summary>
	/// When the saved count is 0, this returns before touching positions, leaving the generator in
	/// its fresh state.
	/// </summary>
	public void LoadRaceParams(PlayerDataU2 playerDataU2)
	{
		genCountRace = playerDataU2.genCountRace;
		if (genCountRace == 0)
		{
			return;
		}
		prevPosRace = playerDataU2.prevPosRace;
		string name = playerDataU2.lastRaceThrustedPlatformName;
		foreach (Transform platform in race)
		{
			if (platform.name == name)
			{
				lastRaceThrustedPlatform = platform;
				break;
			}
		}
		// This runs after the race search, so a match in raceNotRandom replaces one found in race.
		foreach (Transform platform in raceNotRandom)
		{
			if (platform.name == name)
			{
				lastRaceThrustedPlatform = platform;
				break;
			}
		}
		List<string> activePoolRaceName = playerDataU2.activePoolRaceName;
		List<SerializableVector3> activePoolRacePos = playerDataU2.activePoolRacePos;
		// Each saved name is searched in every container, and each match is activated at the saved
		// position. Background pieces only get their x restored and are never added to
		// activePoolRace.
		for (int i = 0; i < activePoolRaceName.Count; i++)
		{
			foreach (Transform platform in race)
			{
				if (activePoolRaceName[i] == platform.name)
				{
					activePoolRace.Add(platform);
					platform.position = activePoolRacePos[i];
					platform.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform stuff in raceStuff)
			{
				if (activePoolRaceName[i] == stuff.name)
				{
					activePoolRace.Add(stuff);
					stuff.position = activePoolRacePos[i];
					stuff.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform obstacle in raceObstacles)
			{
				if (activePoolRaceName[i] == obstacle.name)
				{
					activePoolRace.Add(obstacle);
					obstacle.position = activePoolRacePos[i];
					obstacle.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform coin in raceCoins)
			{
				if (activePoolRaceName[i] == coin.name)
				{
					activePoolRace.Add(coin);
					coin.position = activePoolRacePos[i];
					coin.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform bgPiece in raceBg)
			{
				if (activePoolRaceName[i] == bgPiece.name)
				{
					bgPiece.position = new Vector3(activePoolRacePos[i].x, bgPiece.position.y, bgPiece.position.z);
					bgPiece.gameObject.SetActive(value: true);
					break;
				}
			}
			if (activePoolRaceName[i] == raceTv.name)
			{
				activePoolRace.Add(raceTv);
				raceTv.position = activePoolRacePos[i];
				raceTv.gameObject.SetActive(value: true);
			}
			if (activePoolRaceName[i] == raceTarget.name)
			{
				activePoolRace.Add(raceTarget);
				raceTarget.position = activePoolRacePos[i];
				raceTarget.gameObject.SetActive(value: true);
			}
		}
		// Rebuilds the background as an evenly spaced row starting raceBgResetDistance behind the
		// last thrusted platform. With reset 20, offset 50 and three children: x = p-20, p+30,
		// p+80; each piece keeps its own y and z. This needs lastRaceThrustedPlatform to have been
		// found by name above.
		Vector3 bgPosition = new Vector3(lastRaceThrustedPlatform.position.x - raceBgResetDistance, 0f, 0f);
		for (int j = 0; j < raceBg.childCount; j++)
		{
			Transform bgPiece = raceBg.GetChild(j);
			bgPiece.position = new Vector3(bgPosition.x, bgPiece.position.y, bgPiece.position.z);
			bgPosition = new Vector3(bgPosition.x + raceBgOffset, bgPosition.y, bgPosition.z);
		}
	}

	public void SaveRaceParams(PlayerDataU2 playerDataU2)
	{
		// Saving happens only once a platform has been landed on and it differs from the one
		// already saved. Landing repeatedly on the same platform does not rewrite the lists.
		if (lastRaceThrustedPlatform == null || playerDataU2.lastRaceThrustedPlatformName == lastRaceThrustedPlatform.name)
		{
			return;
		}
		playerDataU2.genCountRace = genCountRace;
		playerDataU2.prevPosRace = prevPosRace;
		playerDataU2.lastRaceThrustedPlatformName = lastRaceThrustedPlatform.name;
		List<string> activePoolRaceName = playerDataU2.activePoolRaceName;
		List<SerializableVector3> activePoolRacePos = playerDataU2.activePoolRacePos;
		activePoolRaceName.Clear();
		activePoolRacePos.Clear();
		foreach (Transform piece in activePoolRace)
		{
			activePoolRaceName.Add(piece.name);
			activePoolRacePos.Add(piece.position);
		}
		// Background children are appended after the active pieces so that LoadRaceParams can find
		// them by name and restore their x.
		foreach (Transform bgPiece in raceBg)
		{
			activePoolRaceName.Add(bgPiece.name);
			activePoolRacePos.Add(bgPiece.position);
		}
	}

	public void Continue()
	{
		GenerateRace();
	}

	public void ResetData()
	{
		genCountRace = 0;
		prevPosRace = null;
	}

	public void GenerateStart()
	{
		ChangeActivity();
		GenerateRace();
	}

	/// <summary>
	/// Clearing startX and setting respawnRace makes the next generation call FirstGeneration on
	/// the last landed platform instead of starting fresh.
	/// </summary>
	public void ResetGenerator()
	{
		ChangeActivity(value: false);
		ResetRaceBg();
		startX = 0f;
		respawnRace = true;
	}

	private void ChangeActivity(bool value = true)
	{
		race.gameObject.SetActive(value);
		raceBg.gameObject.SetActive(value);
		raceStuff.gameObject.SetActive(value);
		raceObstacles.gameObject.SetActive(value);
		raceNotRandom.gameObject.SetActive(value);
		raceCoins.gameObject.SetActive(value);
	}

	public void SetRaceThrustedPlatfom(ref Collider col, bool newThrust)
	{
		if (gameManager.GetGeneratorMode() != GameMode.Race)
		{
			return;
		}
		// The collider sits on a child of the platform. For moving platforms the collider's parent
		// is itself a child tagged RaceMovedPlatform, so one more step up is needed.
		Transform platform = col.transform.parent;
		if (platform.CompareTag("RaceMovedPlatform"))
		{
			platform = platform.parent;
		}
		if (platform == raceTv)
		{
			Singleton<DailyQuestsControl>.Instance.RaceLives();
			if (!gameManager.IsNoAdsPurchased() && gameManager.IsRewardedVideoLoaded())
			{
				gameManager.ShowRewardedVideo(delegate
				{
					gameManager.SetLives();
				}, "TVrace");
				gameManager.ShowNoadsPopUp();
			}
			else
			{
				gameManager.SetLives();
			}
		}
		// Counts the race-pool platforms and the TV passed since the previous landing, including
		// the new one. Example with order [A, stuff, B, coin, C], previous A, landing on C: stuff
		// is skipped, B gives 1, coin is skipped, C gives 2 and stops. If the previous platform is
		// not in the list, IndexOf gives -1 and counting starts at index 0.
		if (newThrust)
		{
			raceNextThrustRange = 0;
			for (int i = activePoolRace.IndexOf(lastRaceThrustedPlatform) + 1; i < activePoolRace.Count; i++)
			{
				if (activePoolRace[i] == platform)
				{
					raceNextThrustRange++;
					break;
				}
				if (activePoolRace[i].parent == race || activePoolRace[i] == raceTv)
				{
					raceNextThrustRange++;
				}
			}
			lastRaceThrustedPlatform = platform;
		}
	}

	/// <summary>
	/// EventManager.FirstGeneration receives the moving child when the first child is tagged
	/// RaceMovedPlatform, otherwise the platform itself.
	/// </summary>
	private void FirstGeneration(Transform tr)
	{
		if (tr.childCount > 0)
		{
			Transform child = tr.GetChild(0);
			if (child != null && child.CompareTag("RaceMovedPlatform"))
			{
				tr = child;
			}
		}
		EventManager.FirstGeneration(tr);
	}

	public void RespawnRace()
	{
		FirstGeneration(lastRaceThrustedPlatform);
		respawnRace = false;
	}

	private void GenerateRace()
	{
		// With no free platforms nothing new is placed; only recycling runs.
		if (racePool.Count == 0)
		{
			CheckRacePool();
		}
		else
		{
			// Enough pieces are active, so no chunk is added. A pending respawn is still handled
			// here.
			if (activePoolRace.Count >= raceModeMinActivePool)
			{
				if (respawnRace)
				{
					FirstGeneration(lastRaceThrustedPlatform);
					respawnRace = false;
					GenerateRaceBg(ref raceBg);
				}
				CheckRacePool();
				return;
			}
			Transform tr;
			// Chooses the chunk from genCountRace. With raceTVRepeat 5: count 0 gives raceTarget,
			// counts 1–4 give a random pool platform, and counts 5 and 10 give raceTv.
			if (genCountRace != 0 && genCountRace % raceTVRepeat != 0)
			{
				tr = racePool[UnityEngine.Random.Range(0, racePool.Count)];
			}
			else if (genCountRace == 0)
			{
				tr = raceTarget;
			}
			else
			{
				tr = raceTv;
			}
			racePool.Remove(tr);
			activePoolRace.Add(tr);
			GenerateRaceChunk(ref tr, ref lastRaceThrustedPlatform, ref genCountRace, ref prevPosRace, ref respawnRace, ref raceStuffPool, ref raceObstaclesPool, ref activePoolRace);
			genCountRace++;
			// CheckRacePool calls GenerateRace again while the active count is below the minimum,
			// so generation recurses until the course is filled ahead.
			CheckRacePool();
			GenerateRaceBg(ref raceBg);
		}
	}

	private void GenerateRaceChunk(ref Transform tr, ref Transform lastThrustedPlatform, ref int genCount, ref float? prevPos, ref bool respawn, ref List<Transform> stuffPool, ref List<Transform> obstaclesPool, ref List<Transform> activePool)
	{
		tr.gameObject.SetActive(value: true);
		PlatformControl platformControl = tr.GetComponent<PlatformControl>();
		platformControl.ResetAdd();
		float width = platformControl.width;
		float selfUp = platformControl.selfUp;
		float selfDown = platformControl.selfDown;
		// The integer Random.Range returns 5–9. Example: prevPos 100, width 20, so the centre
		// lands at 115–119.
		float spawnX = (prevPos.HasValue ? GetSpawnRaceX(ref width, ref prevPos) : startX);
		// RaceTop and RaceMiddle get a random y between selfDown and selfUp. RaceBottom keeps its
		// y. Any other tag keeps its whole previous position.
		switch (tr.tag)
		{
			case "RaceTop":
			case "RaceMiddle":
				tr.position = new Vector3(spawnX, UnityEngine.Random.Range(selfDown, selfUp), 0f);
				break;
			case "RaceBottom":
				tr.position = new Vector3(spawnX, tr.position.y, 0f);
				break;
		}
		float spawnYmax = tr.position.y + platformControl.heightUp;
		float spawnYmin = tr.position.y - platformControl.heightDown;
		// Passes the old prevPos, so the coin spans the gap between the previous piece and this
		// platform's left edge.
		GenerateCoin(prevPos, spawnX - width * 0.5f, tr.position.y);
		prevPos = spawnX + width * 0.5f + UnityEngine.Random.Range(5, 10);
		// The very first chunk becomes the landed platform and fires FirstGeneration itself.
		if (genCount == 0)
		{
			FirstGeneration(tr);
			respawn = false;
			lastThrustedPlatform = tr;
		}
		else if (respawn)
		{
			FirstGeneration(lastThrustedPlatform);
			respawn = false;
		}
		GenerateRaceStuff(tr.tag, spawnX, spawnYmax, spawnYmin, ref stuffPool, ref activePool, ref prevPos);
	}

	private void GenerateRaceStuff(string tag, float spawnX, float spawnYmax, float spawnYmin, ref List<Transform> pool, ref List<Transform> activePool, ref float? prevPos)
	{
		// The first chunk (the target) never gets stuff.
		if (pool.Count == 0 || genCountRace == 0)
		{
			return;
		}
		Transform stuff = pool[UnityEngine.Random.Range(0, pool.Count)];
		StuffControl stuffControl = stuff.GetComponent<StuffControl>();
		stuffControl.ResetAdd();
		float minX = spawnX - raceStuffOffset;
		float maxX = spawnX + raceStuffOffset;
		float gap = UnityEngine.Random.Range(0f, raceStuffOffset);
		// A RaceMiddle stuff piece sits after prevPos and pushes prevPos on by its width plus
		// twice the gap, so the next chunk starts beyond it. A RaceBottom piece lands within
		// ±raceStuffOffset of the platform centre and leaves prevPos unchanged.
		switch (stuff.tag)
		{
			case "RaceMiddle":
				stuff.position = new Vector3(prevPos.Value + stuffControl.width * 0.5f + gap, stuffControl.heightDown, stuff.position.z);
				prevPos = prevPos + stuffControl.width + gap * 2f;
				break;
			case "RaceBottom":
				stuff.position = new Vector3(UnityEngine.Random.Range(minX, maxX), stuff.position.y, stuff.position.z);
				break;
		}
		pool.Remove(stuff);
		activePool.Add(stuff);
		stuff.gameObject.SetActive(value: true);
	}

	private void GenerateCoin(float? minX, float maxX, float minY)
	{
		// Skips when there is no previous position, no free coin, or no room in the band up to y
		// 60, or when the roll fails. Range(0, 100) yields 0–99, so raceCoinsRatio 30 passes on
		// 0–30, a 31% chance.
		if (!minX.HasValue || raceCoinsPool.Count == 0 || minY + 15f > 60f || UnityEngine.Random.Range(0, 100) > raceCoinsRatio)
		{
			return;
		}
		Transform coin = raceCoinsPool[0];
		raceCoinsPool.Remove(coin);
		activePoolRace.Add(coin);
		// x is inset 3.5 from each end of the gap, and y falls between the platform y plus 15 and
		// 60.
		coin.position = new Vector3(UnityEngine.Random.Range(minX.Value + 3.5f, maxX - 3.5f), UnityEngine.Random.Range(minY + 15f, 60f), 0f);
		coin.gameObject.SetActive(value: true);
	}

	public void RemoveCoin(ref Transform tr)
	{
		activePoolRace.Remove(tr);
		raceCoinsPool.Add(tr);
		tr.gameObject.SetActive(value: false);
	}

	private float GetSpawnRaceX(ref float width, ref float? prevPos)
	{
		return prevPos.Value + width * 0.5f + UnityEngine.Random.Range(5, 10);
	}

	private void CheckRacePool()
	{
		// Stepping i back after a removal keeps the loop on the element that moved into slot i.
		// Pieces whose parent is none of the four pooled containers are only dropped from the
		// active list.
		for (int i = 0; i < activePoolRace.Count; i++)
		{
			Transform piece = activePoolRace[i];
			if (piece.position.x + raceModeResetDistance < gameManager.GetKnifePositionX())
			{
				activePoolRace.Remove(piece);
				i--;
				if (piece.parent == race)
				{
					racePool.Add(piece);
				}
				else if (piece.parent == raceStuff)
				{
					raceStuffPool.Add(piece);
				}
				else if (piece.parent == raceObstacles)
				{
					raceObstaclesPool.Add(piece);
				}
				else if (piece.parent == raceCoins)
				{
					raceCoinsPool.Add(piece);
				}
			}
		}
		if (activePoolRace.Count < raceModeMinActivePool)
		{
			GenerateRace();
		}
	}

	/// <summary>
	/// Background pieces leapfrog one another. A piece further than raceBgResetDistance behind the
	/// knife jumps ahead by raceBgOffset times the child count, which is the row's full length.
	/// Example: offset 50 with 3 pieces gives +150. At most one jump per piece is made per call.
	/// </summary>
	private void GenerateRaceBg(ref Transform bg)
	{
		float knifePositionX = gameManager.GetKnifePositionX();
		foreach (Transform bgPiece in bg)
		{
			if (bgPiece.position.x + raceBgResetDistance < knifePositionX)
			{
				bgPiece.position = new Vector3(bgPiece.position.x + raceBgOffset * bg.childCount, bgPiece.position.y, bgPiece.position.z);
			}
		}
		raceLight.gameObject.SetActive(value: true);
		raceAmbient.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Only the light and ambient are turned off; background positions are left as they are.
	/// </summary>
	public void ResetRaceBg()
	{
		raceLight.gameObject.SetActive(value: false);
		raceAmbient.gameObject.SetActive(value: false);
	}
}
