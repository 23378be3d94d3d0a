using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Places race platforms, props, coins, the start target and the TV stand from pools of inactive
/// children, recycles pieces that fall behind the knife, and saves or restores the active layout by
/// object name.
/// </summary>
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
	private List<Transform> racePool = new List<Transform>();
	private List<Transform> raceStuffPool = new List<Transform>();
	private List<Transform> raceObstaclesPool = new List<Transform>();
	private List<Transform> raceCoinsPool = new List<Transform>();
	private Transform lastRaceThrustedPlatform;
	private List<Transform> raceGoldenBagPlatforms = new List<Transform>();
	private List<Transform> activePoolRace = new List<Transform>();
	private GameManager gameManager;
	private int genCountRace;
	private int raceNextThrustRange;
	private bool respawnRace;
	private float? prevPosRace;
	private float x;

	public int RaceThrustRange => raceNextThrustRange;

	private void Awake()
	{
		gameManager = ServiceProvider.GameManager;
	}

	/// <summary>
	/// Only children that start inactive become pool members; active children are left alone.
	/// Calling this twice adds each item twice.
	/// </summary>
	public void PrepareGenerator()
	{
		foreach (Transform item in race)
		{
			if (!item.gameObject.activeSelf)
			{
				racePool.Add(item);
			}
		}
		foreach (Transform item2 in raceStuff)
		{
			if (!item2.gameObject.activeSelf)
			{
				raceStuffPool.Add(item2);
			}
		}
		foreach (Transform item3 in raceObstacles)
		{
			if (!item3.gameObject.activeSelf)
			{
				raceObstaclesPool.Add(item3);
			}
		}
		foreach (Transform item4 in raceCoins)
		{
			if (!item4.gameObject.activeSelf)
			{
				raceCoinsPool.Add(item4);
			}
		}
	}

	/// <summary>
	/// A saved genCountRace of 0 means no layout was stored, so nothing is restored and generation
	/// starts fresh.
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
		foreach (Transform item in race)
		{
			if (item.name == name)
			{
				lastRaceThrustedPlatform = item;
				break;
			}
		}
		// raceNotRandom is searched after race, so a name present under both resolves to the
		// raceNotRandom child.
		foreach (Transform item2 in raceNotRandom)
		{
			if (item2.name == name)
			{
				lastRaceThrustedPlatform = item2;
				break;
			}
		}
		// Names and positions are parallel lists written by SaveRaceParams. Each name is matched
		// by equality against every group, and a name found in none is skipped.
		List<string> activePoolRaceName = playerDataU2.activePoolRaceName;
		List<SerializableVector3> activePoolRacePos = playerDataU2.activePoolRacePos;
		for (int i = 0; i < activePoolRaceName.Count; i++)
		{
			foreach (Transform item3 in race)
			{
				if (activePoolRaceName[i] == item3.name)
				{
					activePoolRace.Add(item3);
					item3.position = activePoolRacePos[i];
					item3.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform item4 in raceStuff)
			{
				if (activePoolRaceName[i] == item4.name)
				{
					activePoolRace.Add(item4);
					item4.position = activePoolRacePos[i];
					item4.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform item5 in raceObstacles)
			{
				if (activePoolRaceName[i] == item5.name)
				{
					activePoolRace.Add(item5);
					item5.position = activePoolRacePos[i];
					item5.gameObject.SetActive(value: true);
					break;
				}
			}
			foreach (Transform item6 in raceCoins)
			{
				if (activePoolRaceName[i] == item6.name)
				{
					activePoolRace.Add(item6);
					item6.position = activePoolRacePos[i];
					item6.gameObject.SetActive(value: true);
					break;
				}
			}
			// Background pieces are repositioned on x only and are not added to activePoolRace;
			// their own y and z are kept.
			foreach (Transform item7 in raceBg)
			{
				if (activePoolRaceName[i] == item7.name)
				{
					item7.position = new Vector3(activePoolRacePos[i].x, item7.position.y, item7.position.z);
					item7.gameObject.SetActive(value: true);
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
		Vector3 vector = new Vector3(lastRaceThrustedPlatform.position.x - raceBgResetDistance, 0f, 0f);
		for (int j = 0; j < raceBg.childCount; j++)
		{
			Transform bgPiece = raceBg.GetChild(j);
			bgPiece.position = new Vector3(vector.x, bgPiece.position.y, bgPiece.position.z);
			vector = new Vector3(vector.x + raceBgOffset, vector.y, vector.z);
		}
	}

	public void SaveRaceParams(PlayerDataU2 playerDataU2)
	{
		// Skips the save when no platform has been thrusted yet, or when the stored platform name
		// has not changed since the last save.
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
		foreach (Transform item in activePoolRace)
		{
			activePoolRaceName.Add(item.name);
			activePoolRacePos.Add(item.position);
		}
		// Background children are appended after the active pieces so LoadRaceParams can place
		// them by name in the same pass.
		foreach (Transform item2 in raceBg)
		{
			activePoolRaceName.Add(item2.name);
			activePoolRacePos.Add(item2.position);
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

	public void ResetGenerator()
	{
		ChangeActivity(value: false);
		ResetRaceBg();
		x = 0f;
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

	/// <summary>
	/// Returns at once outside race mode. The hit collider's parent is the platform, one level
	/// higher when the parent is tagged RaceMovedPlatform.
	/// </summary>
	public void SetRaceThrustedPlatfom(ref Collider col, bool flag)
	{
		if (gameManager.GetGeneratorMode() != GameMode.Race)
		{
			return;
		}
		Transform transform = col.transform.parent;
		if (transform.CompareTag("RaceMovedPlatform"))
		{
			transform = transform.parent;
		}
		if (transform == raceTv)
		{
			// Touching the TV stand grants lives. When a rewarded video plays, lives come from the
			// video callback rather than directly.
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
		// Counts platforms (children of race, or the TV) between the previous thrusted platform
		// and the hit one, including the hit one. If the previous one is not in the list, IndexOf
		// gives -1 and the count starts at index 0.
		if (flag)
		{
			raceNextThrustRange = 0;
			for (int i = activePoolRace.IndexOf(lastRaceThrustedPlatform) + 1; i < activePoolRace.Count; i++)
			{
				if (activePoolRace[i] == transform)
				{
					raceNextThrustRange++;
					break;
				}
				if (activePoolRace[i].parent == race || activePoolRace[i] == raceTv)
				{
					raceNextThrustRange++;
				}
			}
			lastRaceThrustedPlatform = transform;
		}
	}

	/// <summary>
	/// A platform whose first child is tagged RaceMovedPlatform reports that child, matching the
	/// unwrapping in SetRaceThrustedPlatfom.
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

	/// <summary>
	/// CheckRacePool calls back into GenerateRace while activePoolRace is below
	/// raceModeMinActivePool, so one call can spawn several chunks in a row.
	/// </summary>
	private void GenerateRace()
	{
		if (racePool.Count == 0)
		{
			CheckRacePool();
		}
		else
		{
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
			// Chunk 0 is always the target. After that, every raceTVRepeat-th chunk is the TV
			// stand and the rest are random pool platforms. raceTVRepeat must be nonzero or the
			// modulo throws.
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
			CheckRacePool();
			GenerateRaceBg(ref raceBg);
		}
	}

	private void GenerateRaceChunk(ref Transform tr, ref Transform lastThrustedPlatform, ref int genCount, ref float? prevPos, ref bool respawn, ref List<Transform> stuffPool, ref List<Transform> obstaclesPool, ref List<Transform> activePool)
	{
		tr.gameObject.SetActive(value: true);
		PlatformControl component = tr.GetComponent<PlatformControl>();
		component.ResetAdd();
		float width = component.width;
		float selfUp = component.selfUp;
		float selfDown = component.selfDown;
		// Without a previous end position (first chunk after reset), the chunk is placed at x.
		float spawnX = (prevPos.HasValue ? GetSpawnRaceX(ref width, ref prevPos) : x);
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
		float spawnYmax = tr.position.y + component.heightUp;
		float spawnYmin = tr.position.y - component.heightDown;
		GenerateCoin(prevPos, spawnX - width * 0.5f, tr.position.y);
		// The next chunk starts 5 to 9 units after this chunk's right edge; the integer
		// Random.Range excludes 10.
		prevPos = spawnX + width * 0.5f + UnityEngine.Random.Range(5, 10);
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
		// No props on the first chunk.
		if (pool.Count == 0 || genCountRace == 0)
		{
			return;
		}
		Transform obj = pool[UnityEngine.Random.Range(0, pool.Count)];
		StuffControl component = obj.GetComponent<StuffControl>();
		component.ResetAdd();
		float num = spawnX - raceStuffOffset;
		float num2 = spawnX + raceStuffOffset;
		float num3 = UnityEngine.Random.Range(0f, raceStuffOffset);
		switch (obj.tag)
		{
			case "RaceMiddle":
				// Middle props shift prevPos forward by their width plus twice the random gap,
				// pushing the next chunk further along.
				obj.position = new Vector3(prevPos.Value + component.width * 0.5f + num3, component.heightDown, obj.position.z);
				prevPos = prevPos + component.width + num3 * 2f;
				break;
			case "RaceBottom":
				obj.position = new Vector3(UnityEngine.Random.Range(num, num2), obj.position.y, obj.position.z);
				break;
		}
		pool.Remove(obj);
		activePool.Add(obj);
		obj.gameObject.SetActive(value: true);
	}

	private void GenerateCoin(float? minX, float maxX, float minY)
	{
		// Coins spawn only where their minimum height, platform y + 15, stays at or below 60. The
		// chance is about raceCoinsRatio percent, since the roll is 0 to 99.
		if (!minX.HasValue || raceCoinsPool.Count == 0 || minY + 15f > 60f || UnityEngine.Random.Range(0, 100) > raceCoinsRatio)
		{
			return;
		}
		Transform transform = raceCoinsPool[0];
		raceCoinsPool.Remove(transform);
		activePoolRace.Add(transform);
		// The x range runs from the previous end to this chunk's left edge, each narrowed by 3.5.
		transform.position = new Vector3(UnityEngine.Random.Range(minX.Value + 3.5f, maxX - 3.5f), UnityEngine.Random.Range(minY + 15f, 60f), 0f);
		transform.gameObject.SetActive(value: true);
	}

	public void RemoveCoin(ref Transform tr)
	{
		activePoolRace.Remove(tr);
		raceCoinsPool.Add(tr);
		tr.gameObject.SetActive(value: false);
	}

	private float GetSpawnRaceX(ref float ratio, ref float? prevPos)
	{
		return prevPos.Value + ratio * 0.5f + (float)UnityEngine.Random.Range(5, 10);
	}

	private void CheckRacePool()
	{
		// After a Remove, i is decremented so the element that shifts into slot i is not skipped.
		// Items whose parent matches no pool, such as the TV or the target, are dropped from the
		// active list without being pooled.
		for (int i = 0; i < activePoolRace.Count; i++)
		{
			Transform transform = activePoolRace[i];
			if (transform.transform.position.x + raceModeResetDistance < gameManager.GetKnifePositionX())
			{
				activePoolRace.Remove(transform);
				i--;
				if (transform.parent == race)
				{
					racePool.Add(transform);
				}
				else if (transform.parent == raceStuff)
				{
					raceStuffPool.Add(transform);
				}
				else if (transform.parent == raceObstacles)
				{
					raceObstaclesPool.Add(transform);
				}
				else if (transform.parent == raceCoins)
				{
					raceCoinsPool.Add(transform);
				}
			}
		}
		if (activePoolRace.Count < raceModeMinActivePool)
		{
			GenerateRace();
		}
	}

	private void GenerateRaceBg(ref Transform bg)
	{
		float knifePositionX = gameManager.GetKnifePositionX();
		foreach (Transform item in bg)
		{
			if (item.transform.position.x + raceBgResetDistance < knifePositionX)
			{
				// A background piece that falls behind wraps forward by a full row length. With 3
				// pieces and offset 50, it jumps +150.
				item.position = new Vector3(item.position.x + raceBgOffset * (float)bg.childCount, item.position.y, item.position.z);
			}
		}
		raceLight.gameObject.SetActive(value: true);
		raceAmbient.gameObject.SetActive(value: true);
	}

	public void ResetRaceBg()
	{
		raceLight.gameObject.SetActive(value: false);
		raceAmbient.gameObject.SetActive(value: false);
	}
}
