/*
 * Register gives the engine three builders by name: one for each of the two scenes and one for the
 * audio manager prefab, which Instantiate later rebuilds. The small helpers make named objects
 * placed relative to a parent, texts, hidden groups and box colliders. Each builder sets a
 * component's fields right after adding it, because the engine calls Awake only once the whole
 * builder has run. The stage builder lays out the ground, a GameManager, the bike, a camera rig, a
 * HUD and a CharacterManager with waypoints and doorways along both pavements.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Builds in code what the game's scenes and prefabs hold: the "FrontEnd" scene, the "Stage"
/// scene (a straight street along z with a pavement on each side) and the "[AudioManager]" prefab.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("FrontEnd", BuildFrontEnd);
        Engine.AddScene("Stage", BuildStage);
        Engine.AddResource("[AudioManager]", Engine.Prefab(BuildAudioManager));
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the given values stay local. The Handlebar's (0, 1.2, 0.6)
        // sits under BikeMesh, which sits under the bike at (0, 0, 100) turned 180°, so it lands
        // at world (0, 1.2, 99.4); a null parent leaves the object at the root, where local and
        // world agree.
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = null)
    {
        var t = Make(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Deactivated at once, so FindObjectOfType and the per-frame calls skip the object and
    /// everything under it until SetActive(true).
    /// </summary>
    static GameObject Hidden(string name, GameObject parent)
    {
        var go = Make(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The centre is raised by y so the box stands on the object's origin: the people's box, centre
    /// 0.9 and height 1.8, spans y 0 to 1.8.
    /// </summary>
    static void Box(GameObject go, float y, float sizeX, float sizeY, float sizeZ)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, y, 0f);
        box.size = new Vector3(sizeX, sizeY, sizeZ);
    }

    /// <summary>
    /// Music and one-shot effects get separate AudioSources on one object, and each sound id gets a
    /// clip named after that id.
    /// </summary>
    static GameObject BuildAudioManager()
    {
        var go = Make("[AudioManager]");
        var audio = go.AddComponent<AudioManager>();
        audio.m_musicSource = go.AddComponent<AudioSource>();
        audio.m_oneShotSFXSource = go.AddComponent<AudioSource>();
        audio.m_sfx = new List<AudioManager.SFX>();
        foreach (var id in new[] { "select", "snatch", "loot", "copspawn", "gameover" })
            audio.m_sfx.Add(new AudioManager.SFX { id = id, clip = new AudioClip { name = id } });
        return go;
    }

    static void BuildFrontEnd()
    {
        var frontEnd = Make("FrontEnd");
        frontEnd.AddComponent<FrontEnd>();
        // Three buttons with stage indexes 0 to 2, one per entry of GameManager's title and night
        // tables; Program's "click 2" finds the button whose index is 1.
        for (int i = 0; i < 3; i++)
        {
            var name = "Stage" + (i + 1);
            var button = Make(name + "Button", frontEnd).AddComponent<FrontEndLevelButton>();
            button.m_stageIdx = i;
            button.m_lockedGroup = Make(name + "Locked", button.gameObject);
            button.m_unlockedGroup = Make(name + "Unlocked", button.gameObject);
            // HasScore and NoScore sit under Unlocked, and the stars and score sit under HasScore,
            // so hiding a group hides what it holds.
            button.m_hasScoreGroup = Make(name + "HasScore", button.m_unlockedGroup);
            button.m_noScoreGroup = Make(name + "NoScore", button.m_unlockedGroup);
            button.m_stageNumber = Text(name + "Number", button.gameObject);
            button.m_stageTitle = Text(name + "Title", button.gameObject);
            button.m_stageStars = Text(name + "Stars", button.m_hasScoreGroup);
            button.m_stageScore = Text(name + "Score", button.m_hasScoreGroup);
        }
    }

    static void BuildStage()
    {
        // Centred at z 50 and 600 long, the ground spans z -250 to 350 and x -6 to 6, with its top
        // at y 0 because its centre is 0.5 below.
        Box(Make("Ground", null, 0f, 0f, 50f), -0.5f, 12f, 1f, 600f);
        // It is made before the bike, yet its Awake still finds the bike, since Awake runs after
        // this whole builder.
        Make("GameManager").AddComponent<GameManager>();

        // The bike rides towards -z from the far end of the street.
        var bike = Make("Bike", null, 0f, 0f, 100f);
        bike.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        var controller = bike.AddComponent<BikeController>();
        bike.AddComponent<Rigidbody>();
        Box(bike, 0.85f, 0.8f, 1.3f, 2f);
        // A radius of 0.5, with the wheels placed 0.5 up, puts their bottoms at y 0, the ground's
        // top.
        controller.m_wheelRadius = 0.5f;
        controller.m_bikeMesh = Make("BikeMesh", bike);
        controller.m_handlebarMesh = Make("Handlebar", controller.m_bikeMesh, 0f, 1.2f, 0.6f).transform;
        controller.m_frontWheelMesh = Make("FrontWheelMesh", controller.m_bikeMesh, 0f, 0.5f, 0.8f).transform;
        controller.m_rearWheelMesh = Make("RearWheelMesh", controller.m_bikeMesh, 0f, 0.5f, -0.8f).transform;
        controller.m_frontWheel = Make("FrontWheel", bike, 0f, 0.5f, 0.8f).transform;
        controller.m_rearWheel = Make("RearWheel", bike, 0f, 0.5f, -0.8f).transform;
        controller.m_transformToChase = Make("ChaseTarget", bike, 0f, 1f, 0f).transform;
        controller.m_headlight = Make("Headlight", bike, 0f, 1f, 1f);
        controller.m_lootGetParticles = Make("LootParticles", bike, 0f, 1f, 0f).AddComponent<ParticleSystem>();
        controller.m_engineAudio = bike.AddComponent<AudioSource>();
        controller.m_enginePitch = new AnimationCurve(new Keyframe(0f, 0.8f), new Keyframe(1f, 2f));
        controller.m_engineVol = new AnimationCurve(new Keyframe(0f, 0.4f), new Keyframe(1f, 1f));
        AddRagdoll(Make("Rider", bike, 0f, 1f, 0f));

        // The camera rig's targets are the chase, dead and win views.
        var rig = Make("CameraRig", null, 0f, 1f, 100f);
        var cam = rig.AddComponent<CameraController>();
        var chaseView = Make("ChaseView", rig, -6f, 3f, 4f);
        // Each view looks at the rig's local point (0, 1, 0): here (-6, 3, 4) plus the look
        // direction (6, -2, -4) gives (0, 1, 0), and the dead and win views work out the same.
        chaseView.transform.localRotation = Quaternion.LookRotation(new Vector3(6f, -2f, -4f));
        var deadView = Make("DeadView", rig, 0f, 1.5f, -4f);
        deadView.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, -0.5f, 4f));
        var winView = Make("WinView", rig, -3f, 1.5f, 0f);
        winView.transform.localRotation = Quaternion.LookRotation(new Vector3(3f, -0.5f, 0f));
        // These fields are set by reflection, private ones included; a name with no such field
        // makes GetField return null and the call throw.
        Engine.SetField(cam, "m_camTargetTransform", chaseView.transform);
        Engine.SetField(cam, "m_camTargetTransformDead", deadView.transform);
        Engine.SetField(cam, "m_camTargetTransformWin", winView.transform);
        Engine.SetField(cam, "m_camera", chaseView.AddComponent<Camera>());
        Engine.SetField(cam, "m_nearFov", 50f);
        Engine.SetField(cam, "m_farFov", 70f);

        var hud = Make("HUD").AddComponent<HUD>();
        hud.m_lootPopupText = Text("LootPopup", hud.gameObject);
        hud.m_policeWarning = Hidden("PoliceWarning", hud.gameObject);
        hud.m_gameOverGroup = Hidden("GameOver", hud.gameObject);
        hud.m_gameOverCashText = Text("GameOverCash", hud.m_gameOverGroup);
        Text("GameOverRestart", hud.m_gameOverGroup, "Caught! Press Space to restart");

        // Waypoint groups along both pavements, doorways behind them.
        var characters = Make("Characters");
        var manager = characters.AddComponent<CharacterManager>();
        manager.m_policePrefab = Engine.Prefab(BuildPolice);
        manager.m_victimPrefab = Engine.Prefab(BuildVictim);
        manager.m_targetVictimCount = 8;
        manager.m_victimSpawnInterval = 2f;
        foreach (var side in new[] { -1, 1 })
        {
            // z runs 10, 30, 50, 70, 90: five waypoints a side at x ±1.5, grouped as "left" and
            // "right".
            for (int z = 10; z <= 90; z += 20)
            {
                var waypoint = Make("Waypoint", characters, side * 1.5f, 0f, z).AddComponent<Waypoint>();
                waypoint.m_waypointGroup = side < 0 ? "left" : "right";
                waypoint.m_radius = 1f;
            }

            // z runs 20, 50, 80: three doorways a side at x ±3.
            for (int z = 20; z <= 80; z += 30)
            {
                var spawner = Make("Doorway", characters, side * 3f, 0f, z).AddComponent<Spawner>();
                // Each doorway faces the street: on the left side Euler y 90° turns forward to +x,
                // so FrontPos, 1.5 ahead, is (-1.5, 0, z) on the waypoint line.
                spawner.transform.rotation = Quaternion.Euler(0f, side * -90f, 0f);
                spawner.m_spawnDist = 1.5f;
            }
        }
    }

    /// <summary>
    /// The Body rigidbody starts kinematic; RagdollLauncher later disables the animator and frees
    /// every rigidbody under the character.
    /// </summary>
    static void AddRagdoll(GameObject character)
    {
        character.AddComponent<Animator>();
        character.AddComponent<RagdollLauncher>();
        Make("Body", character).AddComponent<Rigidbody>().isKinematic = true;
    }

    static GameObject BuildPolice()
    {
        var police = Make("Police");
        police.AddComponent<Police>();
        Box(police, 0.9f, 0.6f, 1.8f, 0.6f);
        return police;
    }

    static GameObject BuildVictim()
    {
        var victim = Make("Pedestrian");
        var v = victim.AddComponent<Victim>();
        // At 50 a handbag, the top star score of 500 needs ten snatches.
        v.m_lootValue = 50;
        v.m_lootDesc = "Handbag";
        v.m_lootItem = Make("Handbag", victim, 0.3f, 0.8f, 0f);
        Box(victim, 0.9f, 0.6f, 1.8f, 0.6f);
        AddRagdoll(victim);
        return victim;
    }
}
