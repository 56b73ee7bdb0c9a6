/*
 * Gives the fight prefabs and the fight scene their components and settings. CreateFightAssets
 * builds one move list through CreateMoves and hands that same array to every character class and
 * to the boss. It runs FighterParts on each character prefab and fits every stage prefab with its
 * background layers. BuildFightObjects adds the camera's depth component and the scene-wide
 * managers, and keeps the reporter it builds in the FightReporter field.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Unity's part of the fights: the fighters' shadow and ground effect on the character prefabs, a
/// flying boss; the stages' backgrounds and lightning; the fighters' moves with the effect and
/// projectile prefabs the engine spawns for them; the main camera's depth texture; and the scene's
/// weather, performance report and (inactive) CPU-versus-CPU fight reporter.
/// </summary>
public partial class GameScene
{
    /// <summary>
    /// Set by BuildFightObjects to the reporter component, whose object it leaves inactive.
    /// </summary>
    public FightReporter FightReporter;

    partial void CreateFightAssets()
    {
        // Built once: every class and the boss share these same MoveInfo objects, so a change to
        // one move shows for all of them.
        MoveInfo[] moves = CreateMoves();
        foreach (GameDatabase.CharacterClassSettings settings in Database.Classes)
        {
            // FighterParts edits the prefab in place and returns it, so its return value is not
            // needed here.
            FighterParts(settings.CharacterInfo.characterPrefab);
            settings.CharacterInfo.moves = moves;
        }
        // A flying boss (no EquipmentBase: the inventory never previews it), a CPU that flies by itself.
        GameObject wraith = FighterParts(Host.CreatePrefab("Wraith Character"));
        // SetFields takes name–value pairs; here the vertical range runs from 0.5 to 4, and the
        // move frequency and duration each come as a minimum and maximum.
        SetFields(wraith.AddComponent<FlyingCharacter>(), "_flySpeed", 3f, "_topLimit", 4f, "_bottomLimit", 0.5f, "_autoControl", true,
            "_minMoveFrequency", 1f, "_maxMoveFrequency", 2f, "_minMoveDuration", 0.5f, "_maxMoveDuration", 1.5f);
        GameDatabase.BossSettings boss = SetFields(new GameDatabase.BossSettings(), "_character", Asset<CharacterInfo>("Wraith", "characterPrefab", wraith, "moves", moves));
        // Replaces the whole boss array, so the Wraith is the only boss.
        Inspector.Set(Database, "_bosses", new GameDatabase.BossSettings[] { boss });

        foreach (StageOptions stage in Database.UfeConfig.stages)
        {
            // The prefab name is derived from the stage name; for example, a stage named Castle
            // gets "Castle Stage".
            stage.prefab = Host.CreatePrefab(stage.stageName + " Stage");
            // Sky and hills layers: the sky at z offset 60 with _movement (1, 1) and set to face
            // the camera, the hills nearer at 30 with (0.5, 0.2).
            SetFields(Child(stage.prefab.transform, "Sky").AddComponent<StageBackground>(), "_movement", new Vector2(1f, 1f),
                "_offset", new Vector2(0f, 8f), "_zOffset", 60f, "_lookAtCamera", true);
            SetFields(Child(stage.prefab.transform, "Hills").AddComponent<StageBackground>(), "_movement", new Vector2(0.5f, 0.2f),
                "_offset", new Vector2(0f, 2f), "_zOffset", 30f);
            // Only a stage named exactly "Forest" gets lightning, and the string match is
            // case-sensitive.
            if (stage.stageName == "Forest")
            {
                SetFields(Child(stage.prefab.transform, "Lightning").AddComponent<LightningEffect>(), "_duration", 0.2f,
                    "_minFrequency", 1f, "_maxFrequency", 3f, "_color", new Color(0.9f, 0.9f, 1f, 1f));
            }
        }
    }

    /// <summary>
    /// Every fighter's moves: a finisher's cinematic (both fighters pinned, a camera on the stunned
    /// one), a freeze on the stunned fighter, and an arrow and an orb cast at the opponent.
    /// </summary>
    private static MoveInfo[] CreateMoves()
    {
        // The cinematic has a caster slot 1.5 units left and a target slot 1.5 units right of its
        // origin, and MoveCinematic receives them as its two containers.
        GameObject finisher = Host.CreatePrefab("Finisher Cinematic");
        finisher.AddComponent<Animator>();
        GameObject caster = Child(finisher.transform, "Caster");
        caster.transform.localPosition = new Vector3(-1.5f, 0f, 0f);
        GameObject target = Child(finisher.transform, "Target");
        target.transform.localPosition = new Vector3(1.5f, 0f, 0f);
        SetFields(finisher.AddComponent<MoveCinematic>(), "_casterContainer", caster.transform, "_targetContainer", target.transform);
        GameObject cinematicCamera = Child(finisher.transform, "Cinematic Camera");
        cinematicCamera.AddComponent<Camera>();
        // The follow offset puts the cinematic camera 1.5 units up and 5 units back from its
        // target.
        SetFields(cinematicCamera.AddComponent<CameraFollower>(), "_target", CameraFollower.playerType.Opponent, "_targetOffset", new Vector3(0f, 1.5f, -5f));

        GameObject freeze = Host.CreatePrefab("Freeze Effect");
        Inspector.Set(freeze.AddComponent<CharacterFreezer>(), "_target", CharacterFreezer.playerType.Opponent);

        // The arrow's reseter gets Spawn as its animation and this two-step sequence: Fly after a
        // delay of 0.1, then Fade after a delay of 1.
        AnimationReseter.AnimationSequence[] flight = { new AnimationReseter.AnimationSequence(), new AnimationReseter.AnimationSequence() };
        SetFields(flight[0], "_delay", 0.1f, "_animationName", "Fly");
        SetFields(flight[1], "_delay", 1f, "_animationName", "Fade");
        GameObject arrow = Host.CreatePrefab("Chasing Arrow");
        Inspector.Set(arrow.AddComponent<ProjectileChaserB>(), "_speed", 6f);
        arrow.AddComponent<Animator>();
        SetFields(arrow.AddComponent<AnimationReseter>(), "_animationName", "Spawn", "_animationsSequence", flight);
        GameObject orb = Host.CreatePrefab("Homing Orb");
        orb.AddComponent<ProjectileChaser>();
        // Other code plays moves by these names; the tutorial's attack button in
        // GameScene.Match.cs plays "Arrow".
        return new MoveInfo[]
        {
            Asset<MoveInfo>("Finisher", "moveName", "Finisher", "totalFrames", 120, "particleEffects", new[] { finisher }),
            Asset<MoveInfo>("Freeze", "moveName", "Freeze", "totalFrames", 60, "particleEffects", new[] { freeze }),
            Asset<MoveInfo>("Arrow", "moveName", "Arrow", "totalFrames", 150, "projectiles", new[] { arrow }),
            Asset<MoveInfo>("Orb", "moveName", "Orb", "totalFrames", 60, "projectiles", new[] { orb }),
        };
    }

    partial void BuildFightObjects(Canvas canvas)
    {
        SceneGameManager.Camera.gameObject.AddComponent<TCP2_CameraDepth>();
        new GameObject("WeatherManager").AddComponent<WeatherManager>();
        new GameObject("PerformanceReport").AddComponent<PerformanceReport>();

        // The reporter pits Sword against Archer on the Castle stage, each with its class's
        // default equipment from ReporterFighter.
        GameObject reporter = new GameObject("FightReporter");
        reporter.SetActive(false);
        // The output path is the persistent data folder plus a trailing separator, so it names a
        // directory.
        FightReporter = SetFields(reporter.AddComponent<FightReporter>(), "_player1", ReporterFighter(GameSetup.characterClass.Sword),
            "_player2", ReporterFighter(GameSetup.characterClass.Archer), "_stage", "Castle",
            "_reportOutputPath", Application.persistentDataPath + Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// Builds one reporter fighter: the given class, plus that class's default equipment looked up
    /// in Database.
    /// </summary>
    private FightReporter.PlayerData ReporterFighter(GameSetup.characterClass value)
    {
        return SetFields(new FightReporter.PlayerData(), "_playerClass", value, "_equipment", Database.GetClassData(value).DefaultEquipment);
    }

    /// <summary>
    /// Adds a shadow child and a ground-dust child (ForceGround with a vertical offset of 0.05) to
    /// a fighter prefab, then returns the same prefab so the call can wrap CreatePrefab, as it does
    /// for the Wraith.
    /// </summary>
    private static GameObject FighterParts(GameObject character)
    {
        Child(character.transform, "Shadow").AddComponent<CharacterShadow>();
        Inspector.Set(Child(character.transform, "Ground Dust").AddComponent<ForceGround>(), "_verticalOffset", 0.05f);
        return character;
    }

}
