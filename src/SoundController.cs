/*
 * Turns game events and the saved sound settings into SoundManager calls. A weapon change picks a
 * WeaponsSound category, and that category then picks the clip names for swipe, hit and game-over
 * fail sounds. The looped themes and the ambience are held as nullable SoundManager handles, which
 * are cleared when they are stopped. The main theme or the guitar theme is the resting music, and
 * the golden rush and fight themes replace it for a while and bring it back when they stop. Start
 * has to run SoundManager.Init before any looped sound is requested.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    /// <summary>
    /// Colliders that count as grass; when the game-over collider is one of these, the grass
    /// variant of the fail sound plays.
    /// </summary>
    [SerializeField]
    private BoxCollider[] grassColliders;

    /// <summary>
    /// Both flags are seeded from the saved player settings in Start. playMainTheme is read only
    /// there, while playAmbient is also changed by StopAmbientSounds and gates SwitchSoundMode.
    /// </summary>
    private bool playMainTheme;
    private bool playAmbient;
    /// <summary>
    /// Set when the guitar theme, not the main theme, is the resting music, so that golden rush and
    /// the fight theme bring the guitar theme back when they stop.
    /// </summary>
    private bool needPlayGuitarTheme;

    private GameManager gameManager;
    /// <summary>
    /// Weapon sound category read by every event handler below; ChangeWeapon sets it, and until the
    /// first weapon change it holds the enum's default value.
    /// </summary>
    private WeaponsSound curSound;

    /// <summary>
    /// SoundManager handles of the looped sounds; null means no sound of that kind is held, and
    /// SoundManager.Stop does nothing with a null handle.
    /// </summary>
    private int? mainThemeLink;
    private int? ambienceLink;
    private int? goldenRushThemeLink;
    private int? guitarThemeLink;
    private int? fightModeThemeLink;

    /// <summary>
    /// Handlers are attached here, before Start runs. The two lambdas drop their arguments, so a
    /// thrust and a target hit both play the same hit sound for curSound.
    /// </summary>
    private void Awake()
    {
        EventManager.onMenu += DisableAmbientSound;
        EventManager.onKnifeSwiped += KnifeSwipedSound;
        EventManager.onKnifeThrusted += delegate (Vector3 pos, bool newThrust) { KnifeThrustedSound(); };
        EventManager.onKnifeTarget += (ref int points) => KnifeThrustedSound();
        EventManager.onGameOver += KnifeFailSound;
        // The event's index is raised by one before the lookup, so event index 0 reaches case 1 in
        // ChangeWeapon.
        EventManager.onChangeWeapon += delegate (int index, CoinsRatio ratio, Weight weight) { ChangeWeapon(index + 1); };

        gameManager = ServiceProvider.GameManager;
    }

    private void Start()
    {
        playAmbient = gameManager.playerDataU1.sound;
        playMainTheme = gameManager.playerDataU1.music;

        // SoundManager.Sound gates only Play and PlayOneShoot. The looped themes and the ambience
        // are gated by this class's music and ambient flags instead. Init makes 10 pooled sources,
        // so at most 10 sounds that take a pool entry can play at once.
        SoundManager.Sound = gameManager.playerDataU1.sound;
        SoundManager.Init(10);

        if (playMainTheme)
            PlayMainTheme();
    }

    public void PlayMainTheme(bool play = true, bool fade = false)
    {
        if (play)
        {
            // The null check keeps a repeat call from starting a second copy while a main theme
            // handle is still held.
            if (mainThemeLink == null)
                mainThemeLink = SoundManager.PlayLooped("mainTheme", needFade: fade);
        }
        else if (!play)
        {
            // Clearing the handle lets the next PlayMainTheme start the theme again. Stopping
            // twice does nothing more, because Stop ignores a null handle.
            SoundManager.Stop(mainThemeLink, fade);
            mainThemeLink = null;
        }
    }

    public void PlayGoldenRushTheme(bool play = true, bool fade = false)
    {
        // With music off, both the play and the stop branch are skipped.
        if (!gameManager.playerDataU1.music) return;

        if (play)
        {
            // Stopping the guitar theme with save false keeps needPlayGuitarTheme set and does not
            // restart the main theme, so the resting music is remembered while golden rush plays.
            if (!needPlayGuitarTheme)
                PlayMainTheme(false);
            else
                PlayGuitarTheme(false, save: false);

            // The opening sting uses Play, which takes no pool entry and is silenced when
            // SoundManager.Sound is off; the looped theme below is not silenced by that flag.
            SoundManager.Play("goldenRushStart");

            goldenRushThemeLink = SoundManager.PlayLooped("goldenRushTheme", needFade: fade);
        }
        else if (!play)
        {
            SoundManager.Stop(goldenRushThemeLink, fade);
            goldenRushThemeLink = null;

            // Brings back the resting music: the main theme fades in, and the guitar theme starts
            // without a fade.
            if (!needPlayGuitarTheme)
                PlayMainTheme(fade: true);
            else
                PlayGuitarTheme();
        }
    }

    public void PlayGuitarTheme(bool play = true, bool fade = false, bool save = true)
    {
        if (!gameManager.playerDataU1.music) return;

        if (play)
        {
            // The main theme is stopped and its handle cleared first, so the two themes don't
            // overlap.
            PlayMainTheme(false);

            guitarThemeLink = SoundManager.PlayLooped("guitarTheme", needFade: fade);
            needPlayGuitarTheme = save;
        }
        else if (!play)
        {
            SoundManager.Stop(guitarThemeLink, fade);
            guitarThemeLink = null;

            // Example: golden rush starts while the guitar theme is resting.
            // PlayGuitarTheme(false, save: false) sets the flag to !false, which is true, so when
            // golden rush stops the else branch calls PlayGuitarTheme() and the guitar theme plays
            // again.
            needPlayGuitarTheme = !save;

            // After the guitar theme stops, the main theme starts again, except with save false,
            // when golden rush or the fight theme is about to take over.
            if (save)
                PlayMainTheme();
        }
    }

    public void PlayFightTheme(bool play = true, bool fade = false)
    {
        if (!gameManager.playerDataU1.music) return;

        if (play)
        {
            // Stops whichever theme is resting, as golden rush does.
            if (!needPlayGuitarTheme)
                PlayMainTheme(false);
            else
                PlayGuitarTheme(false, save: false);

            // Whichever theme was stopped above stays silent until the stop branch below restores
            // it.
            fightModeThemeLink = SoundManager.PlayLooped("fightModeTheme", needFade: fade);
        }
        else if (!play)
        {
            SoundManager.Stop(fightModeThemeLink, fade);
            fightModeThemeLink = null;

            // Brings back the resting music in the same way golden rush does when it stops.
            if (!needPlayGuitarTheme)
                PlayMainTheme(fade: true);
            else
                PlayGuitarTheme();
        }
    }

    /// <summary>
    /// value true stops the current ambience and blocks later SwitchSoundMode calls. value false
    /// only allows them again and starts no sound until the next SwitchSoundMode.
    /// </summary>
    public void StopAmbientSounds(bool value = true)
    {
        if (value)
        {
            SoundManager.Stop(ambienceLink);
            ambienceLink = null;
        }

        playAmbient = !value;
    }

    /// <summary>
    /// Swaps the ambience loop for the one that matches the mode. Meditation and Race share
    /// "ambienceZen", and Trees and Boom share "ambienceSeq". A mode with no case is left with no
    /// ambience, since the old loop has already been stopped.
    /// </summary>
    public void SwitchSoundMode(GameMode mode)
    {
        if (!playAmbient) return;

        DisableAmbientSound();

        switch (mode)
        {
            case GameMode.Endless: case GameMode.EndlessMultiPlayer:
                    ambienceLink = SoundManager.PlayLooped("ambienceCabin"); break;
            case GameMode.Meditation:
                    ambienceLink = SoundManager.PlayLooped("ambienceZen"); break;
            case GameMode.Trees: case GameMode.Boom:
                    ambienceLink = SoundManager.PlayLooped("ambienceSeq"); break;
            case GameMode.Target:
                    ambienceLink = SoundManager.PlayLooped("ambienceTarget"); break;
            case GameMode.Race:
                    ambienceLink = SoundManager.PlayLooped("ambienceZen"); break;
            case GameMode.Fight:
                    ambienceLink = SoundManager.PlayLooped("ambienceFight"); break;
        }

    }

    /// <summary>
    /// Also runs on the menu event. That stops the ambience but leaves playAmbient as it is, so the
    /// next SwitchSoundMode starts an ambience again.
    /// </summary>
    private void DisableAmbientSound()
    {
        SoundManager.Stop(ambienceLink);
        ambienceLink = null;
    }
    public void PlayKnifeSwipedSound(WeaponsSound weaponsSound)
    {
        // Swipes make no sound once the game is over.
        if (gameManager.gameState == GameState.GameOver) return;

        // A category with no case leaves the name empty. PrepareAudioClip rejects empty names, so
        // only the combo layer at the end can still sound.
        string soundName = string.Empty;
        switch (weaponsSound)
        {
            case WeaponsSound.Light: case WeaponsSound.Utility: soundName = "lightUp"; break;
            case WeaponsSound.Middle: case WeaponsSound.Glass: case WeaponsSound.Snowman: case WeaponsSound.Tree: soundName = "midUp"; break;
            case WeaponsSound.Heavy: case WeaponsSound.Destiny: soundName = "heavyUp"; break;
            case WeaponsSound.CS: soundName = "csUp"; break;
            case WeaponsSound.FF: soundName = "ffUp"; break;
            case WeaponsSound.Homa: soundName = "homaUp"; break;
            case WeaponsSound.Hot: soundName = "hotUp"; break;
            case WeaponsSound.Mine: soundName = "mineUp"; break;
            case WeaponsSound.Axe: soundName = "axeUp"; break;
            case WeaponsSound.Frozen: soundName = "frozenUp"; break;
            case WeaponsSound.Wolf: soundName = "wolfUp"; break;
            case WeaponsSound.DarkSide: soundName = "darkSideUp"; break;
            case WeaponsSound.LightSide: soundName = "lightSideUp"; break;
            case WeaponsSound.Frodo: soundName = "frodoUp"; break;
            case WeaponsSound.Wolve: soundName = "wolveUp"; break;
            case WeaponsSound.Wand: soundName = "wandUp"; break;
            case WeaponsSound.Riki: soundName = "rikiUp"; break;
            case WeaponsSound.Saw: soundName = "sawUp"; break;
            case WeaponsSound.Katana: soundName = "katanaUp"; break;
            case WeaponsSound.Ak: soundName = "akUp"; break;
            case WeaponsSound.Iceaxe: soundName = "iceaxeUp"; break;
            case WeaponsSound.Flamethrower: soundName = "flamethrowerUp"; break;
            case WeaponsSound.Tukan: soundName = "tukanUp"; break;
            case WeaponsSound.Guitar: soundName = "guitarUp"; break;
            case WeaponsSound.Scythe: soundName = "scytheUp"; break;
            // The shuriken also plays a separate rotation clip on the shared source, together with
            // its swipe clip.
            case WeaponsSound.Shuriken:
                soundName = "suriUp";
                SoundManager.Play("suriRot");
                break;
            case WeaponsSound.Skull: soundName = "skullUp"; break;
            case WeaponsSound.Power: soundName = "powerUp"; break;
            case WeaponsSound.Perf: soundName = "perfUp"; break;
            case WeaponsSound.BG: soundName = "bgUp"; break;
        }

        SoundManager.Play(soundName);

        // During a zen combo, a golden rush layer plays on top of the weapon clip.
        if (gameManager.InZenCombo())
            SoundManager.Play("goldenRushUp");
    }

    /// <summary>
    /// The event's value is not used; the clip depends only on curSound.
    /// </summary>
    private void KnifeSwipedSound(ref float value)
    {
        PlayKnifeSwipedSound(curSound);
    }

    /// <summary>
    /// Unlike the swipe, hits have no game-over check. Utility, Destiny, Glass and Tree have hit
    /// clips of their own, although their swipes share a clip with other categories.
    /// </summary>
    public void PlayKnifeThrustedSound(WeaponsSound weaponsSound)
    {
        string soundName = string.Empty;
        switch (weaponsSound)
        {
            case WeaponsSound.Light: case WeaponsSound.Shuriken: soundName = "lightHit"; break;
            case WeaponsSound.Middle: case WeaponsSound.Snowman: soundName = "midHit"; break;
            case WeaponsSound.Heavy: soundName = "heavyHit"; break;
            case WeaponsSound.CS: soundName = "csHit"; break;
            case WeaponsSound.FF: soundName = "ffHit"; break;
            case WeaponsSound.Homa: soundName = "homaHit"; break;
            case WeaponsSound.Hot: soundName = "hotHit"; break;
            case WeaponsSound.Mine: soundName = "mineHit"; break;
            case WeaponsSound.Axe: soundName = "axeHit"; break;
            case WeaponsSound.Frozen:
                soundName = "frozenHit";
                // Random.Range with int bounds leaves out the upper bound, so it returns 0 to 4,
                // and the after-hit clip plays on about one hit in five. Frodo and Riki use the
                // same roll.
                if (Random.Range(0, 5) == 0) SoundManager.Play("frozenAfterHit");
                break;
            case WeaponsSound.Wolf: soundName = "wolfHit"; break;
            case WeaponsSound.DarkSide: soundName = "darkSideHit"; break;
            case WeaponsSound.LightSide: soundName = "lightSideHit"; break;
            case WeaponsSound.Frodo:
                soundName = "frodoHit";
                if (Random.Range(0, 5) == 0) SoundManager.Play("frodoAfterHit");
                break;
            case WeaponsSound.Wolve:
                soundName = "wolveHit";
                break;
            case WeaponsSound.Wand:
                soundName = "wandHit";
                break;
            case WeaponsSound.Riki:
                soundName = "rikiHit";
                if (Random.Range(0, 5) == 0) SoundManager.Play("rikiAfterHit");
                break;
            case WeaponsSound.Saw:
                soundName = "sawHit";
                break;
            case WeaponsSound.Katana:
                soundName = "katanaHit";
                break;
            case WeaponsSound.Ak:
                soundName = "akHit";
                break;
            case WeaponsSound.Iceaxe:
                soundName = "iceaxeHit";
                break;
            case WeaponsSound.Flamethrower:
                soundName = "flamethrowerHit";
                break;
            case WeaponsSound.Tukan:
                soundName = "tukanHit";
                break;
            case WeaponsSound.Guitar:
                soundName = "guitarHit";
                break;
            case WeaponsSound.Utility:
                soundName = "utilityHit"; break;
            case WeaponsSound.Destiny:
                soundName = "destinyHit";
                break;
            case WeaponsSound.Glass:
                soundName = "glassHit";
                break;
            case WeaponsSound.Tree:
                soundName = "treeHit";
                break;
            case WeaponsSound.Scythe:
                soundName = "scytheHit";
                break;
            case WeaponsSound.Skull:
                soundName = "skullHit";
                break;
            case WeaponsSound.Power:
                soundName = "powerHit";
                break;
            case WeaponsSound.Perf:
                soundName = "perfHit";
                break;
            case WeaponsSound.BG:
                soundName = "bgHit";
                break;
        }

        SoundManager.Play(soundName);

        if(gameManager.InZenCombo())
            SoundManager.Play("goldenRushHit");
    }

    private void KnifeThrustedSound()
    {
        PlayKnifeThrustedSound(curSound);
    }

    /// <summary>
    /// grassFall picks the grass variant. Some categories reuse another one's grass clip: Wolf uses
    /// "ffFailGrass", Glass, Snowman, Tree, Scythe and Skull use "midFailGrass", Power uses
    /// "lightFailGrass" and Perf uses "sawFailGrass". Frozen, DarkSide and LightSide play the same
    /// clip either way.
    /// </summary>
    public void PlayKnifeFailSound(WeaponsSound weaponsSound, bool grassFall = false)
    {
        string soundName = string.Empty;
        switch (weaponsSound)
        {
            case WeaponsSound.Light: case WeaponsSound.Shuriken: soundName = !grassFall ? "lightFail" : "lightFailGrass"; break;
            case WeaponsSound.Middle: case WeaponsSound.BG: soundName = !grassFall ? "midFail" : "midFailGrass"; break;
            case WeaponsSound.Heavy: case WeaponsSound.Destiny: soundName = !grassFall ? "heavyFail" : "heavyFailGrass"; break;
            case WeaponsSound.CS: soundName = !grassFall ? "csFail" : "csFailGrass"; break;
            case WeaponsSound.FF: soundName = !grassFall ? "ffFail" : "ffFailGrass"; break;
            case WeaponsSound.Homa: soundName = !grassFall ? "homaFail" : "homaFailGrass"; break;
            case WeaponsSound.Hot: soundName = !grassFall ? "hotFail" : "hotFailGrass"; break;
            case WeaponsSound.Mine: soundName = !grassFall ? "mineFail" : "mineFailGrass"; break;
            case WeaponsSound.Axe: soundName = !grassFall ? "axeFail" : "axeFailGrass"; break;
            case WeaponsSound.Frozen: soundName = !grassFall ? "frozenFail" : "frozenFail"; break;
            case WeaponsSound.Wolf: soundName = !grassFall ? "wolfFail" : "ffFailGrass"; break;
            case WeaponsSound.DarkSide: soundName = !grassFall ? "darkSideFail" : "darkSideFail"; break;
            case WeaponsSound.LightSide: soundName = !grassFall ? "lightSideFail" : "lightSideFail"; break;
            case WeaponsSound.Frodo: soundName = !grassFall ? "frodoFail" : "frodoFailGrass"; break;
            case WeaponsSound.Wolve: soundName = !grassFall ? "wolveFail" : "wolveFailGrass"; break;
            case WeaponsSound.Wand: soundName = !grassFall ? "wandFail" : "wandFailGrass"; break;
            case WeaponsSound.Riki: soundName = !grassFall ? "rikiFail" : "rikiFailGrass"; break;
            case WeaponsSound.Saw: soundName = !grassFall ? "sawFail" : "sawFailGrass"; break;
            case WeaponsSound.Katana: soundName = !grassFall ? "katanaFail" : "katanaFailGrass"; break;
            case WeaponsSound.Ak: soundName = !grassFall ? "akFail" : "akFailGrass"; break;
            case WeaponsSound.Iceaxe: soundName = !grassFall ? "iceaxeFail" : "iceaxeFailGrass"; break;
            case WeaponsSound.Flamethrower: soundName = !grassFall ? "flamethrowerFail" : "flamethrowerFailGrass"; break;
            case WeaponsSound.Tukan: soundName = !grassFall ? "tukanFail" : "tukanFailGrass"; break;
            case WeaponsSound.Guitar: soundName = !grassFall ? "guitarFail" : "guitarFailGrass"; break;
            case WeaponsSound.Utility: soundName = !grassFall ? "utilityFail" : "utilityFailGrass"; break;
            case WeaponsSound.Glass: soundName = !grassFall ? "glassFail" : "midFailGrass"; break;
            case WeaponsSound.Snowman: soundName = !grassFall ? "snowmanFail" : "midFailGrass"; break;
            case WeaponsSound.Tree: soundName = !grassFall ? "treeFail" : "midFailGrass"; break;
            case WeaponsSound.Scythe: soundName = !grassFall ? "scytheFail" : "midFailGrass"; break;
            case WeaponsSound.Skull: soundName = !grassFall ? "skullFail" : "midFailGrass"; break;
            case WeaponsSound.Power: soundName = !grassFall ? "powerFail" : "lightFailGrass"; break;
            case WeaponsSound.Perf: soundName = !grassFall ? "perfFail" : "sawFailGrass"; break;
        }

        SoundManager.Play(soundName);
    }

    /// <summary>
    /// Runs on game over with the collider involved. A match against any entry of grassColliders
    /// plays the grass variant; otherwise the plain fail clip plays.
    /// </summary>
    private void KnifeFailSound(ref Collider col)
    {
        bool isGrassFall = false;
        foreach (var grassCollider in grassColliders)
        {
            if (grassCollider == col)
            {
                isGrassFall = true;
                break;
            }
        }

        PlayKnifeFailSound(curSound, isGrassFall);
    }

    /// <summary>
    /// Receives the weapon index plus one. Example: event index 24 gives 25, which maps to Hot.
    /// </summary>
    private void ChangeWeapon(int index)
    {
        int allWeaponsCount = gameManager.GetAllWeaponsCount();

        // This check runs before the switch. If the last index also has a case below, that case's
        // category replaces Perf. An index that has no case and is not the last keeps the previous
        // curSound.
        if (index == allWeaponsCount)
        {
            curSound = WeaponsSound.Perf;
        }

        switch (index)
        {
            case 1: case 2: case 4: case 5: case 6: case 8: case 13: case 14: case 15: case 16: case 17: case 18: case 19: case 22: case 23: case 31: case 49: case 50: case 51: case 52: case 53: case 54: case 55: case 56: case 58: case 59: case 68: case 69: case 72: case 75: case 77: case 78: case 79: case 80: case 82: case 83: case 84: case 85: case 88: case 89: case 91: case 92: case 95: case 96: case 97: case 99: case 101: case 103: case 104: case 105: case 109: case 112: case 115: case 117: case 118: case 119: case 120: case 121: case 122: case 123: case 125: 
                curSound = WeaponsSound.Light; break;
            case 3: case 7: case 9: case 12: case 20: case 24: case 32: case 33: case 35: case 57: case 71: case 76: case 87: case 90: case 93: case 100: case 106: case 111: case 124: 
                curSound = WeaponsSound.Middle; break;
            case 10: case 21: case 26: case 34: case 36: case 70: case 81: case 86: case 94: case 110: 
                curSound = WeaponsSound.Heavy; break;
            case 11: case 27: case 28: case 30: case 67: case 116: 
                curSound = WeaponsSound.Axe; break;
            case 25:    curSound = WeaponsSound.Hot; break;
            case 29:    curSound = WeaponsSound.CS; break;
            case 37:    curSound = WeaponsSound.Homa; break;
            case 38:    curSound = WeaponsSound.Mine; break;
            case 39:    curSound = WeaponsSound.FF; break;
            case 40:    curSound = WeaponsSound.Frozen; break;
            case 41:    curSound = WeaponsSound.Wolf; break;
            case 42:    curSound = WeaponsSound.DarkSide; break;
            case 43:    curSound = WeaponsSound.LightSide; break;
            case 44:    curSound = WeaponsSound.Frodo; break;
            case 45:    curSound = WeaponsSound.Wolve; break;
            case 46:    curSound = WeaponsSound.Wand; break;
            case 47:    curSound = WeaponsSound.Riki; break;
            case 48:    curSound = WeaponsSound.Saw; break;
            case 60:    curSound = WeaponsSound.Utility; break;
            case 61:    curSound = WeaponsSound.Katana; break;
            case 62:    curSound = WeaponsSound.Ak; break;
            case 63:    curSound = WeaponsSound.Iceaxe; break;
            case 64:    curSound = WeaponsSound.Flamethrower; break;
            case 65:    curSound = WeaponsSound.Tukan; break;
            case 66:    curSound = WeaponsSound.Guitar; break;
            case 102:   curSound = WeaponsSound.Destiny; break;
            case 98:    curSound = WeaponsSound.Glass; break;
            case 73:    curSound = WeaponsSound.Snowman; break;
            case 74:    curSound = WeaponsSound.Tree; break;
            case 107:   curSound = WeaponsSound.Skull; break;
            case 108:   curSound = WeaponsSound.Power; break;
            case 113:   curSound = WeaponsSound.Scythe; break;
            case 114:   curSound = WeaponsSound.Shuriken; break;
            case 126:   curSound = WeaponsSound.BG; break;
        }
    }
}
