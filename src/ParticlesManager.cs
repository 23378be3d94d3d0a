/*
 * Drives the particle effects for the game modes from one scene component. SetContainers and
 * EmitModeParticles choose which per-mode container and idle effect objects are active. EmitKnife
 * picks a ParticlesEffects set from the GameManager's current mode, then picks a thrust or fall
 * system, which a per-collider entry can override, and places and fires it. EmitCoins and
 * EmitSystem turn objects on and start DisableSystem to turn them off again after the system's
 * main duration. gameManager is only assigned in Start, so EmitKnife needs Start to have run
 * first.
 */
using System.Collections;
using UnityEngine;

public class ParticlesManager : MonoBehaviour
{
    /// <summary>
    /// One container object per mode; SetContainers keeps at most one of them active.
    /// </summary>
    [SerializeField] private GameObject mediationContainer;
    [SerializeField] private GameObject endlessContainer;
    [SerializeField] private GameObject treesContainer;
    [SerializeField] private GameObject targetContainer;
    [SerializeField] private GameObject raceContainer;
    [SerializeField] private GameObject fightContainer;
    [SerializeField] private GameObject boomContainer;

    [Header("Knife particles")]
    [SerializeField] private ParticlesEffects mediation;
    [SerializeField] private ParticlesEffects endless;
    [SerializeField] private ParticlesEffects trees;
    [SerializeField] private ParticlesEffects target;
    [SerializeField] private ParticlesEffects race;
    [SerializeField] private ParticlesEffects fight;
    [SerializeField] private ParticlesEffects boom;

    /// <summary>
    /// The tree, race, fight, target leaf and endless idle systems are the five that
    /// EmitModeParticles switches; the zen combo, race increase and decrease, and race final knife
    /// systems are fired by other methods.
    /// </summary>
    [Header("Trees mode idle particles")]
    [SerializeField] private ParticleSystem treesModeIdleParticles;

    [Header("Race particles")]
    [SerializeField] private ParticleSystem raceModeIdleParticles;
    [SerializeField] private ParticleSystem raceIncreaseParticles;
    [SerializeField] private ParticleSystem raceDecreaseParticles;

    [Header("Target mode leafs particles")]
    [SerializeField] private ParticleSystem targetModeLeafsParticles;

    [Header("Zen combo unique particles")]
    [SerializeField] private ParticleSystem zenComboUniqueParticles;

    [Header("Endless mode idle particles")]
    [SerializeField] private ParticleSystem endlessModeIdleParticles;

    [Header("Race final knife unique particles")]
    [SerializeField] private ParticleSystem raceFinalKnifeUniqueParticles;

    [Header("Fight particles")]
    [SerializeField] private ParticleSystem fightModeIdleParticles;

    private GameManager gameManager;

    /// <summary>
    /// Holds only the timer most recently started by EmitSystem; EmitCoins timers are not stored,
    /// so they are never stopped early.
    /// </summary>
    private Coroutine disableSystemCoroutine;

    /// <summary>
    /// Euler angles given to knife effects: rot1 for most modes, and rot2 or rot3 for Trees and
    /// Target depending on the knife's Z rotation.
    /// </summary>
    private Vector3 rot1 = new Vector3(-90f, 194, 0f);
    private Vector3 rot2 = new Vector3(180f, 90, 0f);
    private Vector3 rot3 = new Vector3(180f, -90f, 0f);

    void Start() 
    {
        // Assigned in Start, so a call to EmitKnife before this runs dereferences a null
        // gameManager.
        gameManager = ServiceProvider.GameManager;
    }

    public void SetContainers(GameMode? mode = null)
    {
        // Everything is switched off first, so a call leaves at most one container active; passing
        // null, the default, leaves them all off.
        mediationContainer.SetActive(false);
        endlessContainer.SetActive(false);
        treesContainer.SetActive(false);
        targetContainer.SetActive(false);
        raceContainer.SetActive(false);
        fightContainer.SetActive(false);
        boomContainer.SetActive(false);

        if (mode != null)
            switch (mode.Value)
            {
                case GameMode.Endless: 
                    endlessContainer.SetActive(true);
                break;
                case GameMode.Meditation: 
                    mediationContainer.SetActive(true);
                break;
                case GameMode.Trees:
                    treesContainer.SetActive(true);
                break;
                case GameMode.Target:
                    targetContainer.SetActive(true);
                break;
                case GameMode.Race:           
                    raceContainer.SetActive(true);
                break;
                case GameMode.Fight:
                    fightContainer.SetActive(true);
                break;
                case GameMode.Boom:
                    boomContainer.SetActive(true);
                break;
            }
    }

    public void EmitKnife(int amount, ref Vector3 pos, float rotZ, ref Collider col, ParticlesType type)
    {
        // The mode picks both the effect set and the rotation; a mode not listed uses the
        // mediation set with rot1.
        GameMode mode = gameManager.GetGeneratorMode();
        ParticlesEffects effects;
        Vector3 rot;

        switch (mode)
        {
            case GameMode.Endless: 
                rot = rot1;
                effects = endless;
            break;
            case GameMode.Race:        
                rot = rot1;         
                effects = race;
            break;
            case GameMode.Fight:
                rot = rot1;
                effects = fight;
            break;
            case GameMode.Meditation: 
                rot = rot1;
                effects = mediation;
            break;
            case GameMode.Trees: 
                // With rotZ 90 the effect gets rot2; with rotZ 180 or more, e.g. 270, it gets
                // rot3.
                rot = rotZ < 180f ? rot2 : rot3;
                effects = trees;
            break;
            case GameMode.Target: 
                rot = rotZ < 180f ? rot2 : rot3;
                effects = target;
            break;
            case GameMode.Boom:
                rot = rot1;         
                effects = boom;
            break;
            default:
                rot = rot1;
                effects = mediation;
            break;
        }

        // Only a starting value: both ParticlesType cases below reassign it, so it stands only for
        // a type with no case.
        ParticleSystem particles = effects.fallParticles;

        switch (type)
        {
            case ParticlesType.Thrust:
                particles = effects.thrustParticles;

                // Mode-specific replacements: Target rescales the default thrust system, while a
                // Meditation zen combo or the last Race weapon swaps in a unique system.
                if (gameManager.GetGeneratorMode() == GameMode.Target)
                {
                    ParticleSystem.MainModule main = particles.main;
                    // (attempt + 1) * (1 - attempt * 0.1); an attempt of 2 gives 3 * 0.8 = 2.4 as
                    // the size multiplier.
                    float sizeMultiplier = (gameManager.TargetAttempt + 1f) * (1f - gameManager.TargetAttempt * 0.1f);
                    // startSizeMultiplier is stored on the system itself, so the value stays in
                    // effect for later emits until the next Target thrust sets it again.
                    main.startSizeMultiplier = sizeMultiplier;
                }
                else if (gameManager.GetGeneratorMode() == GameMode.Meditation && gameManager.InZenCombo())
                {
                    particles = zenComboUniqueParticles;
                }
                else if (gameManager.GetGeneratorMode() == GameMode.Race && gameManager.RaceWeaponIndex == gameManager.GetAllWeaponsCount() - 1)
                {
                    particles = raceFinalKnifeUniqueParticles;
                }

                // A special entry whose collider matches the hit collider overrides every choice
                // above, including the zen and race unique systems; the first match in array order
                // wins.
                if (effects.specialThrustParticles.Length > 0)
                {
                    foreach (SpecialParticles special in effects.specialThrustParticles)
                    {
                        if (special.collider == col)
                        {
                            particles = special.particles;
                            break;
                        }
                    }
                }
            break;
            case ParticlesType.Fall:
                // Fall skips the mode-specific replacements and only checks the per-collider fall
                // overrides.
                particles = effects.fallParticles;

                if (effects.specialFallParticles.Length > 0)
                {
                    foreach (SpecialParticles special in effects.specialFallParticles)
                    {
                        if (special.collider == col)
                        {
                            particles = special.particles;
                            break;
                        }
                    }
                }
            break;
        }

        particles.transform.position = pos;
        particles.transform.eulerAngles = rot;

        // With play off, exactly amount particles are emitted as one burst; with play on, the
        // whole system is started and amount is not used.
        if (!effects.play)
            particles.Emit(amount);
        else
            particles.Play();
    }

    /// <summary>
    /// Each call starts its own timer, so overlapping calls on one system each disable it after
    /// their own delay.
    /// </summary>
    public void EmitCoins(ParticleSystem particles)
    {
        GameObject go = particles.gameObject;
        go.SetActive(true);

        StartCoroutine(DisableSystem(particles.main.duration, go));
    }

    public void EmitSystem(GameObject system, bool restart = true)
    {
        // Turning the object off first makes the following SetActive(true) a fresh enable, and
        // stopping the stored timer keeps an earlier run from disabling the object before the new
        // duration ends.
        if (restart)
        {
            system.SetActive(false);

            if (disableSystemCoroutine != null)
            {
                StopCoroutine(disableSystemCoroutine);
            }
        }

        system.SetActive(true);

        // The root object of system must carry a ParticleSystem, because its main duration sets
        // how long the object stays on.
        disableSystemCoroutine = StartCoroutine(DisableSystem(system.GetComponent<ParticleSystem>().main.duration, system));
    }

    public void RaceUpParticles(Vector3 pos, bool increase = true)
    {
        if (increase)
        {
            raceIncreaseParticles.transform.position = pos;
            raceIncreaseParticles.Play();
        }
        else
        {
            raceDecreaseParticles.transform.position = pos;
            raceDecreaseParticles.Play();
        }
    }

    public void EmitModeParticles(GameMode mode, bool disable = false)
    {
        // All five idle systems go off first, so disable = true leaves them all off, and
        // Meditation or any mode without a case, such as Boom, also leaves none active.
        treesModeIdleParticles.gameObject.SetActive(false);
        raceModeIdleParticles.gameObject.SetActive(false);
        fightModeIdleParticles.gameObject.SetActive(false);
        targetModeLeafsParticles.gameObject.SetActive(false);
        endlessModeIdleParticles.gameObject.SetActive(false);

        if (disable)
            return;

        switch (mode)
        {
            case GameMode.Race: 
                raceModeIdleParticles.gameObject.SetActive(true);
            break;
            case GameMode.Endless: 
                endlessModeIdleParticles.gameObject.SetActive(true);
            break;
            case GameMode.Meditation:
                
            break;
            case GameMode.Trees: 
                treesModeIdleParticles.gameObject.SetActive(true);
                break;
            case GameMode.Target: 
                targetModeLeafsParticles.gameObject.SetActive(true);
            break;
            case GameMode.Fight: 
                fightModeIdleParticles.gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// Emits five leaf particles at pos; the overload below emits five at the position the system
    /// already has.
    /// </summary>
    public void EmitTargetLeafs(ref Vector3 pos)
    {
        targetModeLeafsParticles.transform.position = pos;
        targetModeLeafsParticles.Emit(5);
    }

    public void EmitTargetLeafs() => targetModeLeafsParticles.Emit(5);

    IEnumerator DisableSystem(float t, GameObject go)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the disable is held back.
        yield return new WaitForSeconds(t);
        go.SetActive(false);
    }


}
/// <summary>
/// Effect set for one mode, filled in the inspector; play makes EmitKnife call Play instead of
/// Emit.
/// </summary>
[System.Serializable]
internal class ParticlesEffects
{
    public ParticleSystem thrustParticles;
    public SpecialParticles[] specialThrustParticles;
    public ParticleSystem fallParticles;
    public SpecialParticles[] specialFallParticles;
    public bool play;
}

/// <summary>
/// Pairs a collider with the system EmitKnife uses when the knife hits that exact collider.
/// </summary>
[System.Serializable]
internal class SpecialParticles
{
    public ParticleSystem particles;
    public Collider collider;
}
