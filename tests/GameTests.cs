using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scenes that host/ builds, from the front end, stepping frames with held keys and
/// reading what the game prints.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Holds all output since construction, so counts add up over a whole test.
    /// </summary>
    readonly StringWriter m_out = new StringWriter();

    static GameTests()
    {
        // Set before any test touches PlayerPrefs, so scores go to a temp file rather than to
        // playerprefs.txt.
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt"));
    }

    public GameTests()
    {
        Console.SetOut(m_out);
        // Clears only the cached keys; the file changes at the next Save, so earlier tests' scores
        // and unlocks are no longer seen.
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        SceneManager.LoadScene("FrontEnd");
        // The stub's LoadScene only records the name for Engine, so frames are stepped before the
        // scene is read.
        Run(0.04f);
    }

    static void Run(float seconds, params KeyCode[] keys)
    {
        Engine.SetKeys(keys);
        // The frame count is seconds over the fixed step, rounded: 3 s gives 150 frames and 0.04
        // gives 2, while 0.01 gives 0.5, which Math.Round takes to 0.
        for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++)
            Engine.Step();
        Engine.SetKeys();
    }

    // Runs until the game has printed a line matching the pattern that many times, returning
    // the seconds taken.
    float RunUntil(string pattern, float limit, int times = 1)
    {
        var seconds = 0f;
        // Checks before each 0.02 s step, so the result is a whole number of frames and equals
        // limit when the pattern never shows.
        while (Count(pattern) < times && seconds < limit)
        {
            Run(0.02f);
            seconds += 0.02f;
        }

        return seconds;
    }

    int Count(string pattern)
    {
        // Patterns are regexes matched against whole lines; \r? admits Windows line ends, since
        // Multiline $ matches only before \n.
        return Regex.Matches(m_out.ToString(), "^" + pattern + "\r?$", RegexOptions.Multiline).Count;
    }

    static BikeController Bike { get { return GameManager.Instance.PlayerBike; } }

    static Transform Named(string name)
    {
        return Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name);
    }

    static FrontEndLevelButton Button(int stage)
    {
        // Buttons keep zero-based indices while tests count stages from 1; Single throws unless
        // exactly one button matches.
        return Object.FindObjectsOfType<FrontEndLevelButton>().Single(b => b.m_stageIdx == stage - 1);
    }

    // Starts the stage as its button does, with no pedestrians but those a test places.
    static void StartStage(int stage)
    {
        Object.FindObjectOfType<FrontEnd>().StartLevel(stage - 1);
        // Lets the deferred scene load happen before CharacterManager.Instance is read.
        Run(0.04f);
        CharacterManager.Instance.m_targetVictimCount = 0;
    }

    // A pedestrian brought out as CharacterManager does, then placed beside the bike.
    static Victim PlaceVictim(float x, float z)
    {
        var victim = Object.Instantiate(CharacterManager.Instance.m_victimPrefab).GetComponent<Victim>();
        victim.Spawn(Object.FindObjectOfType<Spawner>());
        // Offsets are from the bike: (0, -2) is two units straight ahead while it faces -z.
        victim.transform.position = Bike.transform.position + new Vector3(x, 0f, z);
        return victim;
    }

    [Fact]
    public void SpaceOnTheFrontEndStartsStageOne()
    {
        Run(0.02f, KeyCode.Space);

        Assert.Equal(1, Count("sound select"));
        Assert.Equal("Stage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StageButtonsShowTheirStageAndOnlyAnUnlockedOneStarts()
    {
        Assert.Equal(1, Count("Stage2Number: Stage 2"));
        Assert.Equal(1, Count("Stage2Title: Market Day"));
        Assert.True(Button(1).m_unlockedGroup.activeSelf && Button(1).m_noScoreGroup.activeSelf);
        Assert.True(Button(2).m_lockedGroup.activeSelf && !Button(2).m_unlockedGroup.activeSelf);

        // Stage 2 is locked under empty prefs, so starting it leaves the front end loaded.
        StartStage(2);
        Assert.Equal("FrontEnd", SceneManager.GetActiveScene().name);
        StartStage(1);
        Assert.Equal("Stage", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AudioManagerIsMadeOnceAndPlaysEveryClipOfAnId()
    {
        var audio = AudioManager.Instance;
        StartStage(1);
        Assert.Same(audio, AudioManager.Instance);
        Assert.Single(Object.FindObjectsOfType<AudioManager>());

        // Two entries share one id and both must play; the unknown id must not throw.
        audio.m_sfx.Add(new AudioManager.SFX { id = "twice", clip = new AudioClip { name = "first" } });
        audio.m_sfx.Add(new AudioManager.SFX { id = "twice", clip = new AudioClip { name = "second" } });
        audio.PlayOneShot("twice");
        audio.PlayOneShot("unknown");
        Assert.Equal(1, Count("sound first"));
        Assert.Equal(1, Count("sound second"));
        Assert.Equal(3, Count("sound .*"));
    }

    [Fact]
    public void BikeDrivesReversesAndSteersOnlyOnTheGround()
    {
        StartStage(1);
        var rb = Bike.GetComponent<Rigidbody>();
        Run(3f, KeyCode.W);
        Assert.InRange(rb.velocity.magnitude, 8.9f, 9f);
        Assert.True(Bike.m_engineAudio.pitch > 1.9f && Bike.m_engineAudio.volume > 0.9f);
        // A dot under 0.9 after one frame means the wheel spun more than about 26 degrees, as acos
        // 0.9 is 25.8.
        var wheel = Bike.m_frontWheelMesh.localRotation * Vector3.forward;
        Run(0.02f, KeyCode.W);
        Assert.True(Vector3.Dot(wheel, Bike.m_frontWheelMesh.localRotation * Vector3.forward) < 0.9f);

        // Facing -z, steering left turns towards +x; so does the handlebar.
        Run(0.2f, KeyCode.W, KeyCode.A);
        Assert.True(Bike.transform.forward.x > 0.1f);
        Assert.True((Bike.m_handlebarMesh.localRotation * Vector3.forward).x < -0.4f);

        // Four seconds of S must reverse the bike to below -2 along its facing, while its speed
        // stays at 5 or less.
        Run(4f, KeyCode.S);
        Assert.True(Vector3.Dot(rb.velocity, Bike.transform.forward) < -2f && rb.velocity.magnitude <= 5f);

        // Five units up, with no gravity in the stub, the bike is off the ground, so W and D must
        // change neither its speed nor its heading.
        Bike.transform.position += Vector3.up * 5f;
        var forward = Bike.transform.forward;
        var velocity = rb.velocity;
        Run(1f, KeyCode.W, KeyCode.D);
        Assert.Equal(velocity.magnitude, rb.velocity.magnitude, 3);
        Assert.Equal(forward.x, Bike.transform.forward.x, 3);
    }

    [Fact]
    public void PedestrianBesideTheBikeIsRobbedOnceAndLeavesByAnExit()
    {
        StartStage(1);
        var victim = PlaceVictim(1.2f, -0.6f);
        Run(0.02f);
        Assert.Equal(1, Count("sound snatch"));
        victim.enabled = false;

        Run(2f);
        Assert.Equal(50, GameManager.Instance.Cash);
        Assert.Equal(1, Count("LootPopup: Handbag \\+£50"));
        Assert.Equal(1, Count("sound loot"));
        Assert.True(Bike.m_lootGetParticles.isPlaying);
        // Still one snatch after two more seconds beside the bike: a pedestrian is robbed only
        // once.
        Assert.Equal(1, Count("sound snatch"));

        victim.enabled = true;
        Run(6f);
        Assert.True(victim == null);
    }

    [Fact]
    public void RidingIntoAPedestrianKnocksItDownAndBringsThePoliceForward()
    {
        StartStage(1);
        GameManager.Instance.AddCash(50);
        var victim = PlaceVictim(0f, -2f);
        victim.enabled = false;
        Run(1f, KeyCode.W);

        Assert.False(victim.IsRobbable);
        Assert.False(victim.GetComponent<Animator>().enabled);
        Assert.False(victim.GetComponentInChildren<Rigidbody>().isKinematic);
        // With cash already held, the first spawn comes about 24 s after the ride, against 30 s in
        // the cash-only test.
        Assert.InRange(RunUntil("sound copspawn", 40f), 23.9f, 24.1f);
    }

    [Fact]
    public void PedestriansSpawnUpToTheTargetAndWalkBetweenWaypoints()
    {
        StartStage(1);
        CharacterManager.Instance.m_targetVictimCount = 4;
        var waypoints = Object.FindObjectsOfType<Waypoint>();
        var reached = new System.Collections.Generic.HashSet<Waypoint>();
        for (int i = 0; i < 3000; i++)
        {
            Run(0.02f);
            // A waypoint counts as reached only when a pedestrian is more than 0.37 inside its
            // radius, not just at its edge.
            foreach (var victim in Object.FindObjectsOfType<Victim>())
                reached.UnionWith(waypoints.Where(w => (w.transform.position - victim.transform.position).magnitude < w.m_radius - 0.37f));
        }

        Assert.Equal(4, Object.FindObjectsOfType<Victim>().Length);
        Assert.True(reached.Count >= 5);
    }

    [Fact]
    public void PoliceComeOnceThereIsCashAndCatchingTheBikeEndsTheRun()
    {
        StartStage(1);
        Run(31f);
        Assert.Equal(0, Count("sound copspawn"));

        GameManager.Instance.AddCash(50);
        Assert.InRange(RunUntil("sound copspawn", 40f), 29.9f, 30.1f);
        Assert.Equal(1, Count("PoliceWarning shown"));
        RunUntil("sound gameover", 10f);
        Assert.True(Bike.IsDead);
        Assert.Equal(1, Count("GameOverCash: £50"));
        Assert.False(Bike.GetComponentInChildren<RagdollLauncher>().GetComponentInChildren<Rigidbody>().isKinematic);
        Assert.Equal(50, GameManager.GetStageScore(0));

        Run(5f);
        Assert.InRange((Object.FindObjectOfType<Camera>().transform.position - Named("DeadView").position).magnitude, 0f, 0.1f);

        // Space restarts the run: a second select sound plays, cash goes back to 0 and the bike is
        // alive.
        Run(0.04f, KeyCode.Space);
        Assert.Equal(2, Count("sound select"));
        Assert.Equal(0, GameManager.Instance.Cash);
        Assert.False(Bike.IsDead);
    }

    [Fact]
    public void InjuryWithLessThanHalfAnIntervalLeftHalvesTheNextInterval()
    {
        StartStage(1);
        GameManager.Instance.AddCash(50);
        Run(26f);
        CharacterManager.Instance.VictimInjured();
        RunUntil("sound copspawn", 5f);
        // With this police disabled, the second spawn can be timed from the first; it must come 5
        // s later, give or take one frame.
        Object.FindObjectOfType<Police>().enabled = false;

        Assert.InRange(RunUntil("sound copspawn", 10f, 2), 4.9f, 5.1f);
    }

    [Fact]
    public void CaughtRunKeepsTheBestScoreWhichGivesStarsAndOpensTheNextStage()
    {
        StartStage(1);
        GameManager.Instance.AddCash(250);
        RunUntil("sound gameover", 40f);
        Run(0.02f, KeyCode.Space);
        GameManager.Instance.AddCash(100);
        // This 100 is less than the 250 already saved, so the button below still shows £250 and
        // two stars.
        GameManager.Instance.SaveScore();

        SceneManager.LoadScene("FrontEnd");
        Run(0.04f);
        Assert.Equal("£250", Button(1).m_stageScore.text);
        Assert.Equal("<sprite name=\"star\"><sprite name=\"star\">", Button(1).m_stageStars.text);
        Assert.True(Button(2).m_unlockedGroup.activeSelf);
    }

    [Fact]
    public void StarsComeFromTheStarScoresAndTheThirdStageIsAtNight()
    {
        StartStage(1);
        // Each pair sits just below or exactly at one of the thresholds 100, 250 or 500.
        foreach (var (cash, stars) in new[] { (99, 0), (100, 1), (249, 1), (250, 2), (499, 2), (500, 3) })
        {
            PlayerPrefs.DeleteAll();
            GameManager.Instance.AddCash(cash - GameManager.Instance.Cash);
            GameManager.Instance.SaveScore();
            Assert.Equal(stars, GameManager.GetStageStars(0));
        }

        GameManager.StartLevel(2);
        Run(0.04f);
        Assert.Equal(1, Count("Headlight shown"));
    }

    [Fact]
    public void CameraSweepsInFromTheWinViewThenChasesFlipsAndWidens()
    {
        StartStage(1);
        var camera = Object.FindObjectOfType<Camera>();
        Run(0.02f);
        Assert.InRange((camera.transform.position - Named("WinView").position).magnitude, 0f, 0.01f);
        Run(3f);
        var rig = camera.transform.parent;
        // After 3 s the camera rests at (-6, 3, 4) from its parent rig.
        Assert.InRange((camera.transform.position - rig.position - new Vector3(-6f, 3f, 4f)).magnitude, 0f, 0.01f);

        // Turned round and riding fast along +z, the view is mirrored and wider.
        Run(0.8f, KeyCode.W, KeyCode.A);
        Run(3f, KeyCode.W);
        Assert.True(Bike.transform.forward.z > 0.5f);
        // Facing +z, the z offset flips from 4 to -4, and the view widens past the stub's default
        // of 60.
        Assert.InRange((camera.transform.position - rig.position - new Vector3(-6f, 3f, -4f)).magnitude, 0f, 0.01f);
        Assert.True(camera.fieldOfView > 65f);

        // At ten frames a second the win view is still reached in five seconds.
        GameManager.Instance.AddCash(500);
        // Fifty steps at 0.1 s make 5 s of frame time; deltaTime is put back afterwards because
        // Time is shared with later tests.
        Time.deltaTime = 0.1f;
        for (int i = 0; i < 50; i++)
            Engine.Step();
        Time.deltaTime = Time.fixedDeltaTime;
        Assert.InRange((camera.transform.position - Named("WinView").position).magnitude, 0f, 0.1f);
    }

    [Fact]
    public void WaypointGizmosLinkTheirGroupAndShowFacingAndRadius()
    {
        StartStage(1);
        Engine.DrawGizmos();

        // Gizmos print through the stub: ten spheres of radius 1, six lines leaving (-1.5, 0, 10),
        // none from x -1.5 to x 1.5, and one to (-1.5, 0, 12) for its facing.
        Assert.Equal(10, Count("gizmo sphere .* 1"));
        Assert.Equal(6, Count(Regex.Escape("gizmo line (-1.50, 0.00, 10.00) (") + ".*"));
        Assert.Equal(0, Count(Regex.Escape("gizmo line (-1.50, ") + ".*" + Regex.Escape(" (1.50, ") + ".*"));
        Assert.Equal(1, Count(Regex.Escape("gizmo line (-1.50, 0.00, 10.00) (-1.50, 0.00, 12.00)")));
    }
}
