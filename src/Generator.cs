/*
 * Builds and recycles the playfield for each game mode by moving pooled scene objects instead of
 * creating new ones. Awake installs lightmaps and subscribes to the mode, thrust, menu and restart
 * events. Start resolves services and fills the free pools from the children of the mode roots.
 * GenerateStart hides everything through ResetGenerator, then enables and builds the chosen mode.
 * Race, Fight and Boom hand off to their own generators. Endless lays chunks along X and Trees
 * stacks groups along Y, and each thrust tops them up and returns pieces left behind the knife to
 * their pools.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Scripts.Utilities;
using UnityEngine;

/// <summary>
/// The serialized Transforms are container roots whose direct children are the pooled pieces. The
/// parent of each piece is what the recycle code uses to choose the free pool it goes back to.
/// </summary>
public class Generator : MonoBehaviour
{
    /// <summary>
    /// Current game mode. Start sets it to Meditation and SwitchMode replaces it. It decides which
    /// branch GenerateStart, Continue, Restart and the thrust handler take.
    /// </summary>
    [HideInInspector]
	public GameMode mode;

    private GuiManager guiManager;
    private GameManager gameManager;
    private SoundController soundController;
    private ParticlesManager particlesManager;
    private RaceGeneration raceGenerator;
	private FightGeneration fightGeneration;
	private BoomGeneration boomGeneration;

    [Header("EndlessMultiplayer mode")]
    [Space(10)]
	[SerializeField] private Transform endlessMultiplayer;
	[SerializeField] private Transform endlessStuffMultiplayer;
	[SerializeField] private Transform endlessObstaclesMultiplayer;
	[SerializeField] private Transform endlessBgMultiplayer;

    /// <summary>
    /// Free multiplayer pools. They only get children that are inactive when PrepareGenerator runs,
    /// and GenerateEndlessMultiplayer draws from them.
    /// </summary>
    private List<Transform> endlessPoolMultiplayer = new List<Transform>();
	private List<Transform> endlessStuffPoolMultiplayer = new List<Transform>();
	private List<Transform> endlessObstaclesPoolMultiplayer = new List<Transform>();
	/// <summary>
	/// Multiplayer counterpart of lastEndlessThrustedPlatform. It is passed by ref to
	/// GenerateEnglessChunk, which sets it to the first chunk of the run.
	/// </summary>
	private Transform lastEndlessMultiplayerThrustedPlatform;
    
    [Header("Endless mode")]
    [Space(10)]
	[SerializeField] private Transform endless;
    [SerializeField] private Transform endlessStuff;
	[SerializeField] private Transform endlessObstacles;
    [SerializeField] private Transform endlessCoins;
    [SerializeField] private Transform endlessBg;
    [SerializeField] private Transform endlessNotRandom;
    [SerializeField] private Transform endlessLight;
    [SerializeField] private Transform endlessGoldenBag;
    [SerializeField] private Transform endlessTv;

    [Space(10)]
    [SerializeField] private float endlessStuffOffset;
    /// <summary>
    /// Half-width of the no-obstacle zone around a chunk centre. If an obstacle's rolled X lands
    /// inside it, that obstacle is dropped.
    /// </summary>
    [SerializeField] private float endlessObstacleZone;
    /// <summary>
    /// This and endlessCoinsRatio are compared with Random.Range(0, 100), which returns 0 to 99. A
    /// roll above the value skips spawning, so a value of 30 passes 31 rolls out of 100.
    /// </summary>
    [SerializeField] private float endlessObstacleRatio;
    [SerializeField] private float endlessCoinsRatio;
    /// <summary>
    /// Distance along X behind the knife after which an active endless piece goes back to its free
    /// pool.
    /// </summary>
    [SerializeField] private int endlessModeResetDistance;
    /// <summary>
    /// Target size of activePoolEndless. That list also counts stuff, obstacles, coins and the TV,
    /// so fewer chunks than this may be active.
    /// </summary>
    [SerializeField] private int endlessModeMinActivePool;
    /// <summary>
    /// Every endlessGoldenBagRepeat-th generated chunk is queued for a golden bag, and every
    /// endlessTVRepeat-th one is replaced by the TV. Generation count 0 never takes either.
    /// </summary>
    [SerializeField] private int endlessGoldenBagRepeat;
    [SerializeField] private int endlessTVRepeat;

    [Space(10)]
    [SerializeField] private Color endlessColor;

    /// <summary>
    /// Free endless chunks. Only children of endless that were inactive at start are added, so
    /// children already active stay out of the random draw.
    /// </summary>
    private readonly List<Transform> endlessPool = new List<Transform>();
	private List<Transform> endlessStuffPool = new List<Transform>();
    private List<Transform> endlessObstaclesPool = new List<Transform>();
    /// <summary>
    /// Free coins. GenerateCoin always takes index 0, and RemoveCoin appends to the end.
    /// </summary>
    private readonly List<Transform> endlessCoinsPool = new List<Transform>();
    /// <summary>
    /// Platforms queued to carry the golden bag, oldest first. SpawnGoldenBag places the bag on
    /// entry 0 after dropping entries at or behind the last thrusted platform.
    /// </summary>
    private readonly List<Transform> endlessGoldenBagPlatforms = new List<Transform>();

    /// <summary>
    /// Platform the knife last stuck in during endless mode. It is used to measure thrust range, to
    /// re-fire first-generation after a reset, and it is saved by name.
    /// </summary>
    private Transform lastEndlessThrustedPlatform;
    /// <summary>
    /// X from which the next chunk's spacing is measured. Null means no chunk has been placed yet,
    /// so GenerateCoin skips and the chunk uses firstChunkX.
    /// </summary>
    private float? prevPosEndless;
    /// <summary>
    /// Number of endless chunks generated in the run. It drives the TV and golden bag cadence and
    /// is saved and restored through PlayerData.
    /// </summary>
    private int genCountEndless;
    /// <summary>
    /// Counts CheckTreesPool calls since the last reset. Zero marks the first trees group, which
    /// fires first-generation and shows the background and flag.
    /// </summary>
    private int genCountTrees;
    /// <summary>
    /// Number of counted platforms covered by the latest new thrust, computed in
    /// SetEndlessThrustedPlatfom.
    /// </summary>
    private int endlessNextThrustRange;
    /// <summary>
    /// Running sum of thrust ranges for the golden bag cycle. SpawnGoldenBag with respawn subtracts
    /// endlessGoldenBagRepeat from it.
    /// </summary>
    private int endlessThrustCountFromGoldenBag;
    /// <summary>
    /// Set by ResetGenerator. It tells the next endless generation to re-fire first-generation on
    /// the last thrusted platform.
    /// </summary>
    private bool respawnEndless;
    /// <summary>
    /// True while the golden bag sits on a queued platform. SetGoldenBagPlatform only spawns the
    /// bag when this is false.
    /// </summary>
    private bool spawnedGoldenBag;
    /// <summary>
    /// Cached on-state of the TV's first child, so EndlessTVInit can skip toggles that change
    /// nothing.
    /// </summary>
    private bool endlessTvMessage;

    [Space(10)]
    [Header("Meditation mode")]
    [SerializeField] private Transform meditation;

    [Space(10)] [Header("Meditation mode")] [SerializeField]
    private Transform mediationDayStump;

    [Space(10)] [Header("Meditation mode")] [SerializeField]
    private Transform mediationNightStump;
    [SerializeField] private Transform meditationBg;
    [SerializeField] private Transform mediationDayPart;
    [SerializeField] private Transform mediationNightPart;
    [SerializeField] private Transform mediationFlare;
    [SerializeField] private Transform meditationLight;

    [Space(10)]
    [SerializeField] private Color meditationColor;

    private readonly List<Transform> meditationPool = new List<Transform>();

    [Space(10)]
    [Header("Trees mode")]
    [SerializeField] private Transform trees;
    [SerializeField] private Transform treesBg;
    [SerializeField] private Transform treesLight;
    [SerializeField] private Transform treesTrunkLeft;
    [SerializeField] private Transform treesTrunkRight;
    [SerializeField] private Transform treesFlag;
    [SerializeField] private Transform treesPoolStart;

    [Space(10)]
    [SerializeField] private int treesModeGroupHeight;
    [SerializeField] private int treesModeResetDistance;
    [SerializeField] private int treesModeSpawnDistance;
    [SerializeField] private int treesModeMinActivePool;
    [SerializeField] private int treesModeTrunksOffset;

    [Space(10)]
    [SerializeField] private Color treesColor;
    [Space(10)]
    [SerializeField] private Color treesColor2;
    [Space(10)]
    [SerializeField] private Color treesColor3;
    [Space(10)]
    [SerializeField] private Color treesColor4;

    /// <summary>
    /// Trees group and trunk pools. Unlike the endless pools, they take every child whether active
    /// or not.
    /// </summary>
    private readonly List<Transform> treesPool = new List<Transform>();
    private readonly List<Transform> treesTrunkLeftPool = new List<Transform>();
    private readonly List<Transform> treesTrunkRightPool = new List<Transform>();
    /// <summary>
    /// Top edge Y of the last stacked trees group. It is null before the first group.
    /// </summary>
    private float? prevPosTrees;
    /// <summary>
    /// Knife height in flag units (world Y divided by 30), recorded on each trees thrust.
    /// SaveFlagPos keeps it only if it beats the stored best.
    /// </summary>
    private float treesFlagPos;

    [Space(10)]
    [Header("Target mode")]
    [Space(10)]
    [SerializeField] private Transform target;
    [SerializeField] private Transform targetLight;

    [Space(10)]
    [SerializeField] private Color targetColor;

    private readonly List<Transform> targetPool = new List<Transform>();

    [Header("Menu")]
    [Space(10)]
    [SerializeField] private Transform menu;

    /// <summary>
    /// Active pieces shared by the meditation, trees and target modes. ResetGenerator sends each
    /// back to its pool by tag and parent.
    /// </summary>
    private readonly List<Transform> activePool = new List<Transform>();
    /// <summary>
    /// Active endless chunks, stuff, obstacles, coins and TV, in generation order; the thrust range
    /// count walks this order. Background tiles are never in it. ResetGenerator leaves it
    /// untouched, so an endless run survives mode switches.
    /// </summary>
    private List<Transform> activePoolEndless = new List<Transform>();
    private List<Transform> activePoolEndlessMultiplayer = new List<Transform>();
    /// <summary>
    /// X of the first chunk of a run. ResetGenerator sets it to -10.
    /// </summary>
    private float firstChunkX;

	#region Initialization

	/// <summary>
	/// Handlers are attached here, but SwitchMode, Restart and the others use fields that Start
	/// assigns from ServiceProvider.
	/// </summary>
	private void Awake()
	{
		LoadLightMapsData();
		EventManager.onSwitchMode += SwitchMode;
	    EventManager.onKnifeThrusted += Continue;
		EventManager.onMenu += MenuOn;
	    EventManager.onRestart += Restart;
		EventManager.onNewThrust += SetEndlessThrustedPlatfom;
	}

	private void Start ()
	{
	    guiManager = ServiceProvider.GuiManager;
	    gameManager = ServiceProvider.GameManager;
        soundController = ServiceProvider.SoundController;
	    particlesManager = ServiceProvider.ParticlesManager;
		raceGenerator = ServiceProvider.RaceGeneration;
		fightGeneration = ServiceProvider.FightGeneration;
		boomGeneration = ServiceProvider.BoomGeneration;

        // Meditation is the default mode until a SwitchMode event arrives. PrepareGenerator must
        // fill the pools before any generation can draw from them.
        mode = GameMode.Meditation;
        endlessTvMessage = false;
        PrepareGenerator();
	}

	public void LoadGeneratorParams(PlayerData playerData, PlayerDataU2 playerDataU2)
	{
		// Race and fight generators are fetched here in case this runs before Start has assigned
		// them.
		if(raceGenerator == null)
		{
			raceGenerator = ServiceProvider.RaceGeneration;
		}

		if(fightGeneration == null)
		{
			fightGeneration = ServiceProvider.FightGeneration;
		}

		raceGenerator.LoadRaceParams(playerDataU2);
		fightGeneration.LoadFightParams();

		genCountEndless          = playerData.genCountEndless;
		endlessThrustCountFromGoldenBag    = playerData.endlessThrustCountFromGoldenBag;

		// A zero count means no endless run was saved. Only the two counters are restored, and the
		// scene is left as it is.
		if(genCountEndless == 0)
			return;

		prevPosEndless           = playerData.prevPosEndless;
        var lastThrustedPlatform = playerData.lastEndlessThrustedPlatformName;

        // The last thrusted platform is looked up by name, first among the random chunks and then
        // among the fixed ones. A match in the second loop overrides the first.
        foreach (Transform platform in endless)
        {
            if (platform.name == lastThrustedPlatform)
            {
                lastEndlessThrustedPlatform = platform;
                break;
            }
        }

        foreach (Transform platform in endlessNotRandom)
        {
            if (platform.name == lastThrustedPlatform)
            {
                lastEndlessThrustedPlatform = platform;
                break;
            }
        }

        // The two saved lists are parallel: name i belongs with position i.
        List<String> poolEndless = playerData.activePoolEndlessName;
        List<SerializableVector3> poolEndlessPos = playerData.activePoolEndlessPos;
        List<String> goldenBagPlatforms = playerData.endlessGoldenBagPlatformsName;

        foreach (Transform platform in endless)
        {
            if (goldenBagPlatforms.Contains(platform.name))
            {
                endlessGoldenBagPlatforms.Add(platform);
            }
        }

        // Each saved name is searched in every container, and a piece is restored wherever its
        // name occurs. Restored pieces join activePoolEndless in saved order, which keeps the
        // thrust range walk consistent. They are not taken out of the free pools. PrepareGenerator
        // skips active children, so if this runs before Start they stay out of those pools.
        for (int i = 0; i < poolEndless.Count; i++)
        {
            foreach (Transform platform in endless)
            {
                if (poolEndless[i] == platform.name)
                {
                    activePoolEndless.Add(platform);
                    platform.position = poolEndlessPos[i];
                    platform.gameObject.SetActive(true);
                    break;
                }
            }

            foreach (Transform platform in endlessStuff)
            {
                if (poolEndless[i] == platform.name)
                {
                    activePoolEndless.Add(platform);
                    platform.position = poolEndlessPos[i];
                    platform.gameObject.SetActive(true);
                    break;
                }
            }

            foreach (Transform platform in endlessObstacles)
            {
                if (poolEndless[i] == platform.name)
                {
                    activePoolEndless.Add(platform);
                    platform.position = poolEndlessPos[i];
                    platform.gameObject.SetActive(true);
                    break;
                }
            }

            foreach (Transform platform in endlessCoins)
            {
                if (poolEndless[i] == platform.name)
                {
                    activePoolEndless.Add(platform);
                    platform.position = poolEndlessPos[i];
                    platform.gameObject.SetActive(true);
                    break;
                }
            }

            // Background tiles only get their X back and are not added to the active list. This
            // matches SaveGeneratorParams, which appends them after the active entries.
            foreach (Transform platform in endlessBg)
            {
                if (poolEndless[i] == platform.name)
                {
                    platform.position = new Vector3(poolEndlessPos[i].x, platform.position.y, platform.position.z);
                    platform.gameObject.SetActive(true);
                    break;
                }
            }

            if (poolEndless[i] == endlessTv.name)
            {
                activePoolEndless.Add(endlessTv);
                endlessTv.position = poolEndlessPos[i];
                endlessTv.gameObject.SetActive(true);
            }
        }

        // Places the golden bag on the first restored queued platform that lies ahead of the last
        // thrusted platform.
        SpawnGoldenBag();
	}

	public void SaveGeneratorParams(PlayerData playerData, PlayerDataU2 playerDataU2)
	{
		if(raceGenerator == null)
		{
			raceGenerator = ServiceProvider.RaceGeneration;
		}

		if(fightGeneration == null)
		{
			fightGeneration = ServiceProvider.FightGeneration;
		}

		raceGenerator.SaveRaceParams(playerDataU2);
		fightGeneration.SaveFightParams();

	    // Endless state is not saved before the first thrust of a run, or in multiplayer mode.
	    if (lastEndlessThrustedPlatform == null || mode == GameMode.EndlessMultiPlayer) return;

	    // If the stored last platform name already matches, the endless lists in PlayerData are
	    // left unchanged.
	    if (playerData.lastEndlessThrustedPlatformName == lastEndlessThrustedPlatform.name) return;

	    playerData.genCountEndless = genCountEndless;
	    playerData.endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag;
        playerData.prevPosEndless = prevPosEndless;
        playerData.lastEndlessThrustedPlatformName = lastEndlessThrustedPlatform.name;

        List<String> poolEndless = playerData.activePoolEndlessName;
        List<SerializableVector3> poolEndlessPos = playerData.activePoolEndlessPos;
        List<String> goldenBagPlatforms = playerData.endlessGoldenBagPlatformsName;

        // The lists are cleared and refilled in place, so PlayerData keeps the same list objects.
        poolEndless.Clear();
        poolEndlessPos.Clear();
        goldenBagPlatforms.Clear();

        foreach (Transform platform in activePoolEndless)
        {
            poolEndless.Add(platform.name);
            poolEndlessPos.Add(platform.position);
        }

        // Background tiles go after the active entries. LoadGeneratorParams tells them apart by
        // searching endlessBg.
        foreach (Transform platform in endlessBg)
        {
            poolEndless.Add(platform.name);
            poolEndlessPos.Add(platform.position);
        }

        foreach (Transform platform in endlessGoldenBagPlatforms)
        {
            goldenBagPlatforms.Add(platform.name);
        }
    }

	/// <summary>
	/// Zeroes the endless counters and the spacing origin, so the next endless chunk counts as
	/// generation 0. Active pieces and pools are left as they are.
	/// </summary>
	public void ResetData()
	{
	    genCountEndless    = 0;
	    endlessThrustCountFromGoldenBag = 0;
        prevPosEndless     = null;

		if(raceGenerator == null)
		{
			raceGenerator = ServiceProvider.RaceGeneration;
		}

		raceGenerator.ResetData();

		if(fightGeneration == null)
		{
			fightGeneration = ServiceProvider.FightGeneration;
		}

		fightGeneration.ResetData();
	}

	/// <summary>
	/// Zero until the first new endless thrust.
	/// </summary>
	public int GetEndlessThrustRange()
	{
		return endlessNextThrustRange;
	}

	public int GetRaceThrustRange()
	{
		return raceGenerator.RaceThrustRange;
	}

	public int GetFightThrustRange()
	{
		return fightGeneration.FightThrustRange;
	}

    #endregion

    #region Generation

    /// <summary>
    /// The endless and multiplayer pools take only children that are inactive now, while
    /// meditation, trees and target take all children. Race and fight prepare their own pools after
    /// this.
    /// </summary>
    private void PrepareGenerator()
    {
		foreach (Transform platform in endlessMultiplayer)
		{
			if (platform.gameObject.activeSelf) continue;
			
			endlessPoolMultiplayer.Add(platform);
		}

		foreach (Transform platform in endlessStuffMultiplayer)
		{
			if (platform.gameObject.activeSelf) continue;
			
			endlessStuffPoolMultiplayer.Add(platform);
		}

		foreach (Transform platform in endlessObstaclesMultiplayer)
		{
			if (platform.gameObject.activeSelf) continue;
			
			endlessObstaclesPoolMultiplayer.Add(platform);
		}

        foreach (Transform platform in endless)
        {
            if (platform.gameObject.activeSelf) continue;

            endlessPool.Add(platform);
        }

		foreach (Transform platform in endlessStuff)
		{
			if (platform.gameObject.activeSelf) continue;
			
			endlessStuffPool.Add(platform);
		}

		foreach (Transform platform in endlessObstacles)
		{
			if (platform.gameObject.activeSelf) continue;
			
			endlessObstaclesPool.Add(platform);
		}


        foreach (Transform coin in endlessCoins)
        {
            if (coin.gameObject.activeSelf) continue;

            endlessCoinsPool.Add(coin);
        }

        foreach (Transform platform in meditation)
        {
            meditationPool.Add(platform);
        }

        foreach (Transform platform in trees)
        {
            treesPool.Add(platform);
        }

        foreach (Transform trunk in treesTrunkLeft)
        {
            treesTrunkLeftPool.Add(trunk);
        }

        foreach (Transform trunk in treesTrunkRight)
        {
            treesTrunkRightPool.Add(trunk);
        }

        foreach (Transform platform in target)
        {
            targetPool.Add(platform);
        }

		raceGenerator.PrepareGenerator();
		fightGeneration.PrepareGenerator();
	}

    /// <summary>
    /// In the menu only the mode and its particles change. The playfield is built only outside the
    /// menu state.
    /// </summary>
    private void SwitchMode(GameMode newMode)
    {
        mode = newMode;
        particlesManager.EmitModeParticles(mode);

        if (gameManager.gameState != GameState.Menu)
        {
            GenerateStart();
        }
    }

    /// <summary>
    /// Order matters. ResetGenerator first hides every root and returns active pieces, then the
    /// ambient colour and menu are set, and only then are the mode's roots enabled and filled.
    /// EndlessMultiPlayer only enables its roots here; its chunks come from
    /// GenerateEndlessMultiplayer.
    /// </summary>
    public void GenerateStart()
    {
        ResetGenerator();
		SetAmbientColor();
        MenuOff();

        switch (mode)
        {
            case GameMode.Endless:
                {
                    endless.gameObject.SetActive(true);
                    endlessBg.gameObject.SetActive(true);
                    endlessStuff.gameObject.SetActive(true);
	                endlessObstacles.gameObject.SetActive(true);
	                endlessCoins.gameObject.SetActive(true);
                    endlessNotRandom.gameObject.SetActive(true);

                    GenerateEndless();
                    break;
                }
            case GameMode.Meditation:
                {
                    meditation.gameObject.SetActive(true);

                    GenerateMeditation();
                    break;
                }
            case GameMode.Trees:
                {
                    trees.gameObject.SetActive(true);
                    treesTrunkRight.gameObject.SetActive(true);
                    treesTrunkLeft.gameObject.SetActive(true);

                    GenerateTrees();
                    break;
                }
            case GameMode.Target:
                {
                    target.gameObject.SetActive(true);

                    GenerateTarget();

                    break;
                }
            case GameMode.EndlessMultiPlayer:
                {
                    endlessMultiplayer.gameObject.SetActive(true);
                    endlessBgMultiplayer.gameObject.SetActive(true);
                    endlessStuffMultiplayer.gameObject.SetActive(true);
                    endlessObstaclesMultiplayer.gameObject.SetActive(true);

                    break;
                }
			case GameMode.Race:
                {
                    raceGenerator.GenerateStart();
					break;
				}
			case GameMode.Fight:
                {
                    fightGeneration.GenerateStart();
					break;
			    }
		    case GameMode.Boom:
		    {
			    boomGeneration.GenerateStart();
				break;
		    }
        }

        // GUI and sound switch to the mode after the scene is built.
        guiManager.SetMode();

        soundController.SwitchSoundMode(mode);
	}

    /// <summary>
    /// Race respawns inside its own generator. Every other mode rebuilds completely through
    /// GenerateStart.
    /// </summary>
    public void RespawnGenerator()
    {
	    switch (mode)
	    {
		    case GameMode.Race:
		        raceGenerator.RespawnRace();
				return;
        }

	    GenerateStart();
    }
    
	/// <summary>
	/// Ignored in the menu. Only Trees and Boom react: Trees returns all groups and trunks and
	/// stacks a fresh column from Y 0, and Boom asks its generator to check attempts.
	/// </summary>
	private void Restart()
	{
        if (gameManager.gameState == GameState.Menu) return;

	    switch (mode)
	    {
	        case GameMode.Endless:
	            break;

	        case GameMode.Meditation:
	            break;

	        case GameMode.Trees:
	            RestartForTreesMode();
	            GenerateTrees();
	            break;

	        case GameMode.Target:
	            break;

			case GameMode.Race:
				break;

			case GameMode.Fight:
				break;

		    case GameMode.Boom:
		        boomGeneration.CheckAttempts();
			    break;
	    }
	}
    
    #endregion

    #region FirstGeneration

    /// <summary>
    /// Race and fight record the collider first. Then, in endless mode only, the hit platform is
    /// resolved and the thrust range is counted.
    /// </summary>
    private void SetEndlessThrustedPlatfom(ref Collider col, bool newThrust)
	{
		raceGenerator.SetRaceThrustedPlatfom(ref col, newThrust);
		fightGeneration.SetFightThrustedPlatfom(ref col, newThrust);

		if (mode != GameMode.Endless) return;

	    // The tag sits on a moving sub-platform, so the chunk it belongs to is its parent, which
	    // is what the pools and active list hold.
	    var tr = col.transform;
	    if (tr.CompareTag("EndlessMovedPlatform"))
	    {
	        tr = tr.parent;
	    }

        // Hitting the TV counts toward a daily quest. When no-ads was not bought and a rewarded
        // video is loaded and within its limit, a video granting 30 money is offered, followed by
        // the no-ads pop-up.
        if (tr == endlessTv)
        {
            DailyQuestsControl.Instance.ArcadeThrustTV();
            if (!gameManager.IsNoAdsPurchased() && gameManager.IsRewardedVideoLoaded() && gameManager.CheckVideoLimit())
            {
                gameManager.ShowRewardedVideo(() =>
                {
                    gameManager.SetMoney(30);
                }, "TVarcade");

                gameManager.ShowNoadsPopUp();
            }
        }

        // The TV reward check above runs even when newThrust is false. Range counting and the
        // last-platform update only happen for a new thrust.
        if (!newThrust) return;

        // Counts chunks and the TV after the previous platform in activePoolEndless, up to and
        // including the new one; stuff, obstacles and coins are skipped. Example: list [A chunk, S
        // stuff, B chunk, C chunk], last A, hit C gives S skipped, B 1, C 2. If the last platform
        // is absent, IndexOf gives -1 and the walk starts at 0.
        endlessNextThrustRange = 0;

        int lastPlatform = activePoolEndless.IndexOf(lastEndlessThrustedPlatform);
        for (int i = lastPlatform + 1; i < activePoolEndless.Count; i++)
        {
            if (activePoolEndless[i] == tr)
            {
                endlessNextThrustRange++;
                break;
            }

            if (activePoolEndless[i].parent == endless || activePoolEndless[i] == endlessTv)
            {
                endlessNextThrustRange++;
            }
        }

	    // This is the value that GetDistanceToGoldenBug returns.
	    endlessThrustCountFromGoldenBag += endlessNextThrustRange;

		lastEndlessThrustedPlatform = tr;

		AchivmentsControl.Instance.CheckEndlessThrustRange(endlessNextThrustRange);
	}

	// Generate for all modes
	private void Continue(Vector3 pos, bool newTrust)
	{
		// Only Endless, Trees and Race grow on a thrust, and Trees also records the knife height
		// for the flag after topping up.
		switch(mode)
		{
			case GameMode.Endless:
				GenerateEndless();
				return;

			case GameMode.Trees:
                GenerateTrees();
				SetFlagPos(pos);
				return;

			case GameMode.Race:
				raceGenerator.Continue();
				return;
		}
	}
    
    #endregion

    #region GenerateAmbientColor

    private void SetAmbientColor()
    {
        // While the weapons GUI is open, the ambient colour is left as it is. Race and Fight share
        // the endless colour, and Boom shares the target colour.
        if (guiManager.GetCurrentGuiState() == GuiState.Weapons) return;

        switch (mode)
        {
            case GameMode.Endless:
            case GameMode.EndlessMultiPlayer:
            case GameMode.Race:
			case GameMode.Fight:
                RenderSettings.ambientLight = endlessColor;
				return;

			case GameMode.Meditation:
                RenderSettings.ambientLight = meditationColor;
				return;

			case GameMode.Trees:
                RenderSettings.ambientLight = treesColor;
				return;

			case GameMode.Target:
			case GameMode.Boom:
                RenderSettings.ambientLight = targetColor;
				return;
        }
    }

    #endregion

    #region GenerateLightMaps

    /// <summary>
    /// Installs a fixed 13-entry lightmap table loaded from Resources. Baked renderers find their
    /// texture by index in this array, so the entry order must match the bake. Only the colour
    /// lightmap is set for each entry.
    /// </summary>
    private void LoadLightMapsData()
    {
        var lightMaps = new LightmapData[13];

        lightMaps[0] = new LightmapData();
        lightMaps[0].lightmapColor = Resources.Load("LightMaps/Zen/Lightmap-0_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[1] = new LightmapData();
        lightMaps[1].lightmapColor = Resources.Load("LightMaps/Zen/Lightmap-1_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[2] = new LightmapData();
        lightMaps[2].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-2_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[3] = new LightmapData();
        lightMaps[3].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-3_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[4] = new LightmapData();
        lightMaps[4].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-4_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[5] = new LightmapData();
        lightMaps[5].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-5_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[6] = new LightmapData();
        lightMaps[6].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-6_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[7] = new LightmapData();
        lightMaps[7].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-7_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[8] = new LightmapData();
        lightMaps[8].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-8_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[9] = new LightmapData();
        lightMaps[9].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-9_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[10] = new LightmapData();
        lightMaps[10].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-10_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[11] = new LightmapData();
        lightMaps[11].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-11_comp_light", typeof(Texture2D)) as Texture2D;

        lightMaps[12] = new LightmapData();
        lightMaps[12].lightmapColor = Resources.Load("LightMaps/Target/Lightmap-12_comp_light", typeof(Texture2D)) as Texture2D;

        LightmapSettings.lightmaps = lightMaps;
    }

    #endregion

    #region GenerateEndlessTV

    /// <summary>
    /// Shows or hides the TV's first child, and does nothing when the requested state is already
    /// set.
    /// </summary>
    public void EndlessTVInit(bool value)
    {
        if (endlessTvMessage == value) return;
        endlessTvMessage = value;
        endlessTv.GetChild(0).gameObject.SetActive(value);
    }

    #endregion

    #region GenerateEndlessMode

    /// <summary>
    /// Raises the first-generation event for a piece. If its first child is tagged as a moving
    /// sub-platform, that child is passed instead.
    /// </summary>
    private void FirstGeneration(Transform tr)
    {
        if (tr.childCount > 0)
        {
            var firstChild = tr.GetChild(0);

            if (firstChild != null && firstChild.CompareTag("EndlessMovedPlatform"))
            {
                tr = firstChild;
            }
        }

        EventManager.FirstGeneration(tr);
    }

	/// <summary>
	/// Builds a run of 10 random multiplayer chunks, passing the loop index as the generation
	/// count. Chunk 0 therefore fires first-generation and becomes the multiplayer last thrusted
	/// platform. Spacing starts from firstChunkX through a local prevPos. Each draw removes one
	/// chunk, so at least 10 free chunks are needed.
	/// </summary>
	public void GenerateEndlessMultiplayer()
	{
		float? prevPos = null;
		bool respawn = false;

        for (int i = 0; i < 10; i++)
        {
			var tr = endlessPoolMultiplayer[UnityEngine.Random.Range(0, endlessPoolMultiplayer.Count)];

			endlessPoolMultiplayer.Remove(tr);
			activePoolEndlessMultiplayer.Add(tr);

			GenerateEnglessChunk(ref tr, ref lastEndlessMultiplayerThrustedPlatform, ref i, ref prevPos, ref respawn, 
				ref endlessStuffPoolMultiplayer, ref endlessObstaclesPoolMultiplayer, ref activePoolEndlessMultiplayer);
		}

		// The multiplayer background is recycled around the knife the same way as the
		// single-player one.
		GenerateEndlessBg(ref endlessBgMultiplayer);
	}

    /// <summary>
    /// Adds at most one chunk per call. CheckEndlessPool then recycles pieces behind the knife and
    /// calls back here while the active list is below the minimum and chunks remain, so one call
    /// can fill the whole lookahead.
    /// </summary>
    private void GenerateEndless()
    {
        GenerateEndlessBg(ref endlessBg);

        if (endlessPool.Count == 0)
        {
            CheckEndlessPool();
            return;
        }

        // When enough pieces are already active, first-generation is re-fired on the last thrusted
        // platform only after a reset, so the run resumes where the knife was.
        if (activePoolEndless.Count >= endlessModeMinActivePool)
        {
            if (respawnEndless)
            {
            	FirstGeneration(lastEndlessThrustedPlatform);
				respawnEndless = false;
            }

            CheckEndlessPool();
            return;
        }

        Transform tr;

        // Every endlessTVRepeat-th chunk is the TV instead of a random one; with a repeat of 10
        // that is generations 10, 20 and 30.
        if (genCountEndless == 0 || genCountEndless % endlessTVRepeat != 0)
        {
            tr = endlessPool[UnityEngine.Random.Range(0, endlessPool.Count)];
        }
        else
        {
            tr = endlessTv;
        }

        endlessPool.Remove(tr);
        activePoolEndless.Add(tr);

        GenerateEnglessChunk(ref tr, ref lastEndlessThrustedPlatform, ref genCountEndless, ref prevPosEndless, ref respawnEndless, 
			ref endlessStuffPool, ref endlessObstaclesPool, ref activePoolEndless);

        // Incremented after the chunk is built, so GenerateEnglessChunk and SetGoldenBagPlatform
        // still see 0 for the first chunk of a run.
        genCountEndless++;

        CheckEndlessPool();
    }

    /// <summary>
    /// Shared by single-player and multiplayer through ref arguments. The caller's last thrusted
    /// platform, spacing origin, respawn flag and pools are updated in place.
    /// </summary>
    private void GenerateEnglessChunk(ref Transform tr, ref Transform lastThrustedPlatform, ref int genCount, ref float? prevPos, ref bool respawn,
		ref List<Transform> stuffPool, ref List<Transform> obstaclesPool, ref List<Transform> activePool)
    {
        tr.gameObject.SetActive(true);

        var platformControl = tr.GetComponent<PlatformControl>();
        platformControl.ResetAdd();

        float width = platformControl.width;
        float spawnYmax = platformControl.selfUp;
        float spawnYmin = platformControl.selfDown;

        // The first chunk is placed at firstChunkX, which ResetGenerator sets to -10. Later chunks go after
        // the previous right edge.
        float spawnX = prevPos != null
                        ? GetSpawnEndlessX(ref width, ref prevPos)
                        : firstChunkX;

        // Top and Middle chunks get a random Y between their selfDown and selfUp. Bottom chunks
        // keep their current Y and move only along X.
        switch (tr.tag)
        {
            case ("EndlessTop"):
            case ("EndlessMiddle"):
                tr.position = new Vector3(spawnX, UnityEngine.Random.Range(spawnYmin, spawnYmax), 0);
                break;
            case ("EndlessBottom"):
                tr.position = new Vector3(spawnX, tr.position.y, 0);
                break;
        }

        // Stuff placement bounds: heightUp above and heightDown below the chunk's final Y.
        float spawnYMaxForStuff = tr.position.y + platformControl.heightUp;
        float spawnYMinForStuff = tr.position.y - platformControl.heightDown;

        if (mode == GameMode.Endless)
        {
            // The coin goes into the gap between the old spacing origin and this chunk's left
            // edge, so it must run before prevPos moves.
            GenerateCoin(prevPos, spawnX - width * 0.5f, tr.position.y);
        }
        
        // New origin is the right edge plus 5 to 9, since the integer Range excludes its max.
        // GetSpawnEndlessX adds another 5 to 9, so chunks sit 10 to 18 apart edge to edge.
        // Example: spawnX 57, width 20 and roll 7 give 74.
        prevPos = spawnX + width * 0.5f + UnityEngine.Random.Range(5, 10);
        
        bool goldenBagSpawned = mode == GameMode.Endless && SetGoldenBagPlatform(ref tr);
        
        // The first chunk of a run fires first-generation and becomes the last thrusted platform.
        // After a reset, first-generation is re-fired on the last thrusted platform instead.
        // Otherwise an obstacle is rolled only on chunks that allow one and did not just get the
        // golden bag.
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
        else if (platformControl.canSpawnObstacle && !goldenBagSpawned)
        {
            GenerateEndlessObstacle(spawnX, width, tr.position.y, ref obstaclesPool, ref activePool);
        }

        // Stuff comes last because Middle stuff can push prevPos further right before the next
        // chunk.
        GenerateEndlessStuff(tr.tag, spawnX, spawnYMaxForStuff, spawnYMinForStuff, ref stuffPool, ref activePool, ref prevPos);
    }

    /// <summary>
    /// Skips the first chunk (no origin), an empty pool, a platform too high (Y plus 15 above 60)
    /// and failed rolls. Otherwise the oldest free coin goes 3.5 inside the gap. Example: origin
    /// 74, left edge 90 and Y 20 give X 77.5 to 86.5 and Y 35 to 60.
    /// </summary>
    private void GenerateCoin(float? minX, float maxX, float minY)
    {
        if (minX == null || endlessCoinsPool.Count == 0 || (minY + 15f) > 60f ||
            UnityEngine.Random.Range(0, 100) > endlessCoinsRatio)
        {
            return;
        }

        var coin = endlessCoinsPool[0];

        endlessCoinsPool.Remove(coin);
        activePoolEndless.Add(coin);

        coin.position = new Vector3(UnityEngine.Random.Range(minX.Value + 3.5f, maxX - 3.5f), UnityEngine.Random.Range(minY + 15f, 60f), 0);
        coin.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves a coin from the active list back to the free pool and hides it.
    /// </summary>
    public void RemoveCoin(ref Transform tr)
    {
        activePoolEndless.Remove(tr);
        endlessCoinsPool.Add(tr);
        tr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads genCountEndless, so the cadence follows single-player generation. Returns true when
    /// this call spawned the bag, and the caller then skips this chunk's obstacle. The bag goes to
    /// the oldest queued platform, which may be earlier than targetPlatform.
    /// </summary>
    private bool SetGoldenBagPlatform(ref Transform targetPlatform)
    {
        bool targetIsGoldenBag = false;

        if(genCountEndless == 0)
            return targetIsGoldenBag;

        if ((genCountEndless) % endlessGoldenBagRepeat == 0)
        {
            endlessGoldenBagPlatforms.Add(targetPlatform);
        }

        if (endlessGoldenBagPlatforms.Count > 0 && !spawnedGoldenBag)
        {
            SpawnGoldenBag();
            targetIsGoldenBag = true;
        }

        return targetIsGoldenBag;
    }

    /// <summary>
    /// With respawn set, one bag cycle is consumed and the oldest queued platform dropped. Then
    /// platforms at or behind the last thrusted X are discarded, and the bag is attached to the
    /// first remaining one.
    /// </summary>
    public void SpawnGoldenBag(bool respawn = false)
    {
        if (respawn)
        {
            // Example with repeat 10: a count of 23 becomes 13 and then 3 by the modulo, while a
            // count of 7 becomes -3 and stays there.
            endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag - endlessGoldenBagRepeat;
            if (endlessGoldenBagPlatforms.Count > 0)
            {
                endlessGoldenBagPlatforms.RemoveAt(0);
            }
            if (endlessThrustCountFromGoldenBag >= endlessGoldenBagRepeat)
            {
                endlessThrustCountFromGoldenBag = endlessThrustCountFromGoldenBag % endlessGoldenBagRepeat;
            }
        }

        if (lastEndlessThrustedPlatform != null)
        {
            for (int i = 0; i < endlessGoldenBagPlatforms.Count; i++)
            {
                if (endlessGoldenBagPlatforms[i].position.x <= lastEndlessThrustedPlatform.position.x)
                {
                    // Stepping i back after RemoveAt keeps the entry that shifted into slot i from
                    // being skipped.
                    endlessGoldenBagPlatforms.RemoveAt(i);
                    i--;
                }
            }
        }

        if (endlessGoldenBagPlatforms.Count == 0)
        {
            spawnedGoldenBag = false;
            return;
        }

        var tr = endlessGoldenBagPlatforms[0];

        // The bag becomes a child of the moving sub-platform when there is one, so it travels with
        // it.
        if (tr.childCount > 0)
        {
            var firstChild = tr.GetChild(0);

            if (firstChild != null && firstChild.CompareTag("EndlessMovedPlatform"))
            {
                endlessGoldenBag.SetParent(firstChild, true);
                endlessGoldenBag.transform.position = firstChild.position;
            }
            else
            {
                endlessGoldenBag.SetParent(tr, true);
                endlessGoldenBag.transform.position = tr.position;
            }
        }

        // Deactivating first makes the following activation run the bag's enable callbacks again,
        // even if it was already shown.
        if (endlessGoldenBag.gameObject.activeSelf)
        {
            endlessGoldenBag.gameObject.SetActive(false);
        }

        endlessGoldenBag.gameObject.SetActive(true);

        spawnedGoldenBag = true;
    }

    public int GetDistanceToGoldenBug()
    {
        return endlessThrustCountFromGoldenBag;
    }

    /// <summary>
    /// Centre X for the next chunk is the origin plus half its width plus 5 to 9. Example: origin
    /// 40, width 20 and roll 7 give 57.
    /// </summary>
    private float GetSpawnEndlessX(ref float width, ref float? prevPos)
    {
        return prevPos.Value + width * 0.5f +
               UnityEngine.Random.Range(5, 10);
    }

    /// <summary>
    /// tag is the chunk's tag, while the switch goes on the drawn stuff piece's own tag. Cases that
    /// return early leave the piece in the pool.
    /// </summary>
    private void GenerateEndlessStuff(string tag, float spawnX, float spawnYmax, float spawnYmin,
		ref List<Transform> pool, ref List<Transform> activePool, ref float? prevPos)
    {
        if (pool.Count == 0)
            return;

        var tr = pool[UnityEngine.Random.Range(0, pool.Count)];
        var stuff = tr.GetComponent<StuffControl>();
        stuff.ResetAdd();

        float minStuffX = spawnX - endlessStuffOffset;
        float maxStuffX = spawnX + endlessStuffOffset;
        float tempOffset = UnityEngine.Random.Range(0, endlessStuffOffset);
        
        switch (tr.tag)
        {
            case "EndlessTop":
                {
                    float stuffY = 0.0f;

                    // Top stuff goes above the chunk up to Y 60 when there is room. Otherwise it
                    // goes between Y 20 and the chunk's lower bound less its heightUp, and if
                    // neither fits it is not placed.
                    if (spawnYmax + stuff.heightDown < 60f)
                    {
                        stuffY = UnityEngine.Random.Range(spawnYmax + stuff.heightDown, 60f);
                    }
                    else if (spawnYmin - stuff.heightUp > 20)
                    {
                        stuffY = UnityEngine.Random.Range(spawnYmin - stuff.heightUp, 20);
                    }
                    else
                    {
                        return;
                    }

                    tr.position = new Vector3(UnityEngine.Random.Range(minStuffX, maxStuffX),
                        stuffY, tr.position.z);
                    break;
                }
            case "EndlessMiddle":
                {
                    // Middle stuff takes the X lane after the spacing origin and advances it by
                    // its width plus twice the random offset. Example: origin 80, width 6 and
                    // offset 2 give X 85 and a new origin of 90.
                    tr.position = new Vector3(prevPos.Value + stuff.width * 0.5f + tempOffset, UnityEngine.Random.Range(stuff.heightDown, stuff.heightUp), tr.position.z);
                    prevPos = prevPos + stuff.width + tempOffset * 2;
                    break;
                }
            case "EndlessBottom":
                {
                    // Bottom stuff is never placed with a Bottom chunk. It is placed only where
                    // the chunk's lower stuff bound is not below the stuff's top.
                    if (tr.tag == tag) return;

                    if (spawnYmin < tr.position.y + stuff.heightUp) return;

                    tr.position = new Vector3(UnityEngine.Random.Range(minStuffX, maxStuffX),
                        tr.position.y, tr.position.z);
                    break;
                }
        }

        pool.Remove(tr);
        activePool.Add(tr);
        tr.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rolls once against endlessObstacleRatio, then picks X within 38% of the width either side of
    /// the centre, at the platform's Y. An X inside the central zone drops the obstacle without a
    /// retry. Example: centre 50 and width 20 give 42.4 to 57.6, and a zone of 3 rejects 47 to 53.
    /// </summary>
    private void GenerateEndlessObstacle(float center, float width, float height,
		ref List<Transform> pool, ref List<Transform> activePool)
    {
        if (pool.Count == 0)
            return;

        if (UnityEngine.Random.Range(0, 100) > endlessObstacleRatio)
            return;

        var tr = pool[UnityEngine.Random.Range(0, pool.Count)];
        var tempPos = new Vector3(UnityEngine.Random.Range(center - width * 0.38f, center + width * 0.38f),
            height, tr.transform.position.z);

        if (tempPos.x > center - endlessObstacleZone && tempPos.x < center + endlessObstacleZone)
            return;

        tr.position = tempPos;

        pool.Remove(tr);
        activePool.Add(tr);
        tr.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pieces more than endlessModeResetDistance behind the knife leave the active list and return
    /// to the pool matching their parent; a piece under none of the four parents just leaves the
    /// list. Returned pieces are not hidden and stay in place until drawn again.
    /// </summary>
    private void CheckEndlessPool()
    {
        for (int i = 0; i < activePoolEndless.Count; i++)
        {
            var tr = activePoolEndless[i];

            if (tr.transform.position.x + endlessModeResetDistance < gameManager.GetKnifePositionX())
            {
                activePoolEndless.Remove(tr);

				if(tr.parent == endless) endlessPool.Add(tr);
                else if (tr.parent == endlessStuff) endlessStuffPool.Add(tr);
				else if (tr.parent == endlessObstacles) endlessObstaclesPool.Add(tr);
                else if (tr.parent == endlessCoins) endlessCoinsPool.Add(tr);
            }
        }

        // This recursion with GenerateEndless ends once the active count reaches the minimum or no
        // free chunk is left.
        if (activePoolEndless.Count < endlessModeMinActivePool && endlessPool.Count > 0)
        {
            GenerateEndless();
        }
    }

    private void GenerateEndlessBg(ref Transform bg)
    {
        var knifePosX = gameManager.GetKnifePositionX();

        foreach (Transform tile in bg)
        {
            // A tile more than 150 behind the knife jumps 325 ahead. Example: with the knife at
            // 160, a tile at 0 moves to 325.
            if (tile.transform.position.x + 150 < knifePosX)
            {
                tile.position = new Vector3(tile.position.x + 325, tile.position.y, tile.position.z);
            }
        }

        endlessLight.gameObject.SetActive(true);
    }

    private void ResetEndlessBg()
    {
        endlessLight.gameObject.SetActive(false);
    }

    #endregion

    #region GenerateTreesMode

    /// <summary>
    /// Groups are stacked upward, and spawnY 0 marks the first group, which is always
    /// treesPoolStart. Later groups are drawn at random, one treesModeGroupHeight apart: with 40
    /// they sit at 0, 40 and 80. Nothing is added while the next Y is more than
    /// treesModeSpawnDistance above the knife.
    /// </summary>
    private void GenerateTrees()
    {
        if (treesPool.Count == 0)
        {
            CheckTreesPool();
            return;
        }

        float spawnY = prevPosTrees == null ? 0.0f : prevPosTrees.Value + treesModeGroupHeight * 0.5f;

        if (spawnY != 0.0f && (gameManager.GetKnifePositionY() + treesModeSpawnDistance) < spawnY)
        {
            CheckTreesPool();
            return;
        }

        var tr = spawnY != 0.0f ? treesPool[UnityEngine.Random.Range(0, treesPool.Count)] : treesPoolStart;

        treesPool.Remove(tr);
        activePool.Add(tr);

        tr.position = new Vector3(0.0f, spawnY, 0.0f);

        prevPosTrees = spawnY + treesModeGroupHeight * 0.5f;

        // Only the first group of a run fires first-generation on its first child and shows the
        // background and best-height flag.
        if (genCountTrees == 0)
        {
            FirstGeneration(tr.GetChild(0));
            GenerateTreesBg();
            GenerateFlag();
        }

        tr.gameObject.SetActive(true);

        // Trunks are placed after prevPosTrees moves, because GenerateTrunks uses that value to
        // recognise the first group.
        GenerateTrunks(treesTrunkLeftPool, tr.position.y);
        GenerateTrunks(treesTrunkRightPool, tr.position.y);

        CheckTreesPool();
    }
    
    
    /// <summary>
    /// The stored best height is in units of 30 world Y, and below 1 the flag stays hidden.
    /// Example: 3.4 puts it at Y 102 with the label 3.
    /// </summary>
    private void GenerateFlag()
    {
        var flagPos = gameManager.TreesFlagHeight;

        if (flagPos < 1) return;

        treesFlag.position = new Vector3(treesFlag.position.x, (flagPos * 30f), treesFlag.position.z);

        var textMesh = treesFlag.GetComponentInChildren<TextMesh>(true);
        textMesh.text = String.Format("{0}", (int)flagPos);
        treesFlag.gameObject.SetActive(true);
    }

    /// <summary>
    /// Converts world Y to flag units, so a knife at Y 95 gives about 3.17.
    /// </summary>
    private void SetFlagPos(Vector3 pos)
    {
        treesFlagPos = pos.y / 30f;
    }

    /// <summary>
    /// Writes the recorded height back only when it is higher than the stored best.
    /// </summary>
    public void SaveFlagPos()
    {
        var bestHeight = gameManager.TreesFlagHeight;

        if (treesFlagPos > bestHeight )
        {
            gameManager.TreesFlagHeight = treesFlagPos;
        }
    }

    /// <summary>
    /// Spreads 1 to 4 trunks (the integer Range excludes 5) between treesModeTrunksOffset above the
    /// group's bottom and below its top. Each trunk goes in its own equal band, in rising order.
    /// Example: height 40, offset 5 and two trunks split 5 to 35 into 5 to 20 and 20 to 35.
    /// </summary>
    private void GenerateTrunks(List<Transform> trunksPool, float y)
    {
        float minPosY = y + treesModeTrunksOffset;
        float maxPosY = y + treesModeGroupHeight - treesModeTrunksOffset;

        // prevPosTrees equals half the group height only right after the first group at Y 0, so
        // that group's trunk range starts 20% of the height higher.
        if (prevPosTrees == treesModeGroupHeight * 0.5f && prevPosTrees != null)
        {
            minPosY = minPosY + treesModeGroupHeight * 0.2f;
        }

        int trunkCount = UnityEngine.Random.Range(1, 5);
        float bandHeight = (maxPosY - minPosY) / trunkCount;

        for (int i = 0; i < trunkCount; i++)
        {
            if(trunksPool.Count == 0)
                return;

            float spawnTrunkPosY = UnityEngine.Random.Range(minPosY, minPosY + bandHeight);
            var tr = trunksPool[UnityEngine.Random.Range(0, trunksPool.Count)];

            trunksPool.Remove(tr);
            activePool.Add(tr);

            tr.position = new Vector3(tr.position.x, spawnTrunkPosY, tr.position.z);
            tr.gameObject.SetActive(true);

            minPosY += bandHeight;
        }
    }

    /// <summary>
    /// Counts the call, returns pieces more than treesModeResetDistance below the knife to their
    /// pools without hiding them, and calls GenerateTrees while fewer than treesModeMinActivePool
    /// are active.
    /// </summary>
    private void CheckTreesPool()
    {
        genCountTrees++;

        for (int i = 0; i < activePool.Count; i ++)
        {
            var tr = activePool[i];

            if (tr.transform.position.y + treesModeResetDistance  < gameManager.GetKnifePositionY())
            {
                activePool.Remove(tr);
                
                if(tr.parent == trees) treesPool.Add(tr);
                else if(tr.parent == treesTrunkLeft) treesTrunkLeftPool.Add(tr);
                else if(tr.parent == treesTrunkRight) treesTrunkRightPool.Add(tr);
            }
        }

        if (activePool.Count < treesModeMinActivePool)
        {
            GenerateTrees();
        }
    }

    private void GenerateTreesBg()
    {
        treesBg.gameObject.SetActive(true);
        treesLight.gameObject.SetActive(true);
    }

    private void ResetTreesBg()
    {
        treesBg.gameObject.SetActive(false);
        treesLight.gameObject.SetActive(false);
    }

    public void GetTreesColors(out Color color, out Color color2, out Color color3, out  Color color4)
    {
        color = treesColor;
        color2 = treesColor2;
        color3 = treesColor3;
        color4 = treesColor4;
    }

    #endregion

    #region GenerateMeditationMode

    /// <summary>
    /// Shows one random meditation layout with a coin-flip day or night dressing: day enables the
    /// day stump, day part and flare, and night enables the night stump and part. ResetGenerator
    /// later returns the layout by its Meditation tag.
    /// </summary>
    private void GenerateMeditation()
    {
        var tr = meditationPool[UnityEngine.Random.Range(0, meditationPool.Count)];
        bool day = UnityEngine.Random.Range(0, 2) == 0;

        mediationDayStump.gameObject.SetActive(day);
        mediationNightStump.gameObject.SetActive(!day);
        mediationDayPart.gameObject.SetActive(day);
        mediationFlare.gameObject.SetActive(day);
        mediationNightPart.gameObject.SetActive(!day);

        meditationPool.Remove(tr);
        activePool.Add(tr);
        tr.gameObject.SetActive(true);

        FirstGeneration(tr);
        GenerateMeditationBg();
    }

    private void GenerateMeditationBg()
    {
        meditationBg.gameObject.SetActive(true);
        meditationLight.gameObject.SetActive(true);
    }

    private void ResetMeditationBg()
    {
        meditationBg.gameObject.SetActive(false);
        meditationLight.gameObject.SetActive(false);
    }

    #endregion

    #region GenerateTargetMode

    /// <summary>
    /// Activates one random target layout and its light, and fires first-generation on the layout's
    /// first child.
    /// </summary>
    private void GenerateTarget()
    {
        var tr = targetPool[UnityEngine.Random.Range(0, targetPool.Count)];

        targetPool.Remove(tr);
        activePool.Add(tr);
        tr.gameObject.SetActive(true);
        targetLight.gameObject.SetActive(true);

        FirstGeneration(tr.GetChild(0));
    }

    private void RandomiseTarget()
    {
        if(mode != GameMode.Target)
            return;

        Transform tr = activePool[0].GetChild(1).transform;

        tr.position = new Vector3(tr.position.x, UnityEngine.Random.Range(-10, 50), tr.position.z);
    }

    #endregion

    #region Helpers
    /// <summary>
    /// Clears the playfield, shows the menu root with menu particles for the current mode, and sets
    /// a fixed ambient colour.
    /// </summary>
    private void MenuOn()
    {
        ResetGenerator();

        menu.gameObject.SetActive(true);
        particlesManager.EmitModeParticles(mode, true);

        RenderSettings.ambientLight = new Color(0.37f, 0.40f, 0.45f, 1.0f);
    }

    private void MenuOff()
    {
        menu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides all single-mode roots and pooled pieces and returns active ones to their pools:
    /// activePool by tag and then parent, multiplayer pieces by parent. activePoolEndless and its
    /// pools are left untouched, and respawnEndless is set so the next endless generation resumes
    /// on the last thrusted platform.
    /// </summary>
    private void ResetGenerator()
    {
        endless.gameObject.SetActive(false);
        endlessBg.gameObject.SetActive(false);
        endlessStuff.gameObject.SetActive(false);
        endlessObstacles.gameObject.SetActive(false);
        endlessCoins.gameObject.SetActive(false);
        endlessNotRandom.gameObject.SetActive(false);
        meditation.gameObject.SetActive(false);
        trees.gameObject.SetActive(false);
        treesTrunkRight.gameObject.SetActive(false);
        treesTrunkLeft.gameObject.SetActive(false);
        treesFlag.gameObject.SetActive(false);
        target.gameObject.SetActive(false);
        targetLight.gameObject.SetActive(false);
        endlessMultiplayer.gameObject.SetActive(false);
        endlessBgMultiplayer.gameObject.SetActive(false);
        endlessStuffMultiplayer.gameObject.SetActive(false);
        endlessObstaclesMultiplayer.gameObject.SetActive(false);

        raceGenerator.ResetGenerator();
        fightGeneration.ResetGenerator();
        boomGeneration.ResetGenerator();

        foreach (Transform tr in meditationPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (Transform tr in treesPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (Transform tr in treesTrunkLeftPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (Transform tr in treesTrunkRightPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (Transform tr in targetPool)
        {
            tr.gameObject.SetActive(false);
        }

        // Pieces whose tag matches none of the cases are still hidden, and the Clear below drops
        // them from the list.
        foreach (Transform tr in activePool)
        {
            switch (tr.tag)
            {
                case "Meditation":
                    meditationPool.Add(tr);
                    break;

                case "Trees":
                case "TreesTrunk":
                    {
                        if (tr.parent == trees) treesPool.Add(tr);
                        else if (tr.parent == treesTrunkLeft) treesTrunkLeftPool.Add(tr);
                        else if (tr.parent == treesTrunkRight) treesTrunkRightPool.Add(tr);

                        break;
                    }

                case "Target":
                    targetPool.Add(tr);
                    break;
            }

            tr.gameObject.SetActive(false);
        }

        activePool.Clear();

        foreach (Transform tr in activePoolEndlessMultiplayer)
        {
            switch (tr.tag)
            {
				case "EndlessTop":
                case "EndlessBottom":
                case "EndlessMiddle":
                case "EndlessObstacles":
				case "EndlessCoins":
                {
                    if (tr.parent == endlessMultiplayer)
                    {
                        endlessPoolMultiplayer.Add(tr);
                    }
                    else
                    {
                        if (tr.parent == endlessStuffMultiplayer) endlessStuffPoolMultiplayer.Add(tr);
                        else if (tr.parent == endlessObstaclesMultiplayer) endlessObstaclesPoolMultiplayer.Add(tr);
                    }
					break;
                }
            }

            tr.gameObject.SetActive(false);
        }

        activePoolEndlessMultiplayer.Clear();

        ResetEndlessBg();
        ResetMeditationBg();
        ResetTreesBg();

        genCountTrees = 0;
        // These values make the next endless multiplayer run and the next trees column start from
        // their first positions.
        firstChunkX = -10;

        prevPosTrees = null;
        respawnEndless = true;
    }

    /// <summary>
    /// Returns only trees groups and trunks to their pools and resets the trees counters, so
    /// GenerateTrees starts again with treesPoolStart at Y 0. Every entry in activePool is hidden
    /// and the list is cleared.
    /// </summary>
    private void RestartForTreesMode()
    {
		SetAmbientColor();

        foreach (var tr in treesPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (var tr in treesTrunkLeftPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (var tr in treesTrunkRightPool)
        {
            tr.gameObject.SetActive(false);
        }

        foreach (var tr in activePool)
        {
            switch (tr.tag)
            {
                case "Trees":
                case "TreesTrunk":
                    {
                        if (tr.parent == trees) treesPool.Add(tr);
                        else if (tr.parent == treesTrunkLeft) treesTrunkLeftPool.Add(tr);
                        else if (tr.parent == treesTrunkRight) treesTrunkRightPool.Add(tr);

                        break;
                    }
            }

            tr.gameObject.SetActive(false);
        }

        activePool.Clear();

        genCountTrees = 0;
        prevPosTrees = null;
    }
    #endregion
}
