/*
 * Tests the altar summoning, the boss fight and the boss's beam on scenes built in code. The
 * helpers build a boss, its beam prefab and an altar on objects from Inactive, set every field and
 * only then call SetActive(true), so in the stub Awake and OnEnable run after all references are
 * in place. Each test then drives frames, key presses and Seconds through the GameTest base. It
 * asserts on texts, animator flags, positions, player health and the active scene. Whether the
 * player has control is read from whether a held Horizontal axis moves it along x.
 */
using System.Linq;
using NUnit.Framework;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AltarBossTests : GameTest
{
    /// <summary>
    /// One shared clip, so Is.SameAs can show that the altar switched its music source to exactly
    /// the clip it was given.
    /// </summary>
    static readonly AudioClip BossTrack = new AudioClip { name = "BossFight" };

    /// <summary>
    /// The trigger box matters: BeamWithoutColliderTurnsItselfOff builds the same prefab without it
    /// and expects the script to switch itself off.
    /// </summary>
    static GameObject BeamPrefab()
    {
        GameObject beam = Inactive("BossRay", Vector3.zero);
        beam.AddComponent<LineRenderer>();
        beam.AddComponent<BoxCollider>().isTrigger = true;
        beam.AddComponent<BossRayLineRenderer>();
        return beam;
    }

    /// <summary>
    /// The boss is on EnemyLayer and spawns its beams from its own transform, so a beam starts
    /// where the boss stands.
    /// </summary>
    static BossController Boss(Vector3 position)
    {
        GameObject go = Inactive("Boss", position);
        go.layer = EnemyLayer;
        go.AddComponent<BoxCollider>();
        BossController boss = go.AddComponent<BossController>();
        boss.bossAnimator = go.AddComponent<Animator>();
        boss.healthBarSlider = new GameObject("HealthBar").AddComponent<Slider>();
        boss.healthText = Text();
        boss.rayPrefab = BeamPrefab();
        boss.raySpawnPointTransform = go.transform;
        go.SetActive(true);
        return boss;
    }

    /// <summary>
    /// The 4 by 2 by 4 trigger centred on the origin contains a player standing at the origin. The
    /// second placement point is at x = 1 so a test can tell which point a stone went to. With
    /// cinematic set, the timeline lasts 3.0, and the cinematic test waits that out before control
    /// returns.
    /// </summary>
    static AltarController Altar(BossController boss, bool cinematic = false)
    {
        GameObject go = Inactive("Altar", Vector3.zero);
        BoxCollider trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(4f, 2f, 4f);
        AltarController altar = go.AddComponent<AltarController>();
        altar.bossToActivate = boss.gameObject;
        altar.stonePlacementPoints = new[] { new GameObject("Point1").transform, new GameObject("Point2").transform };
        altar.stonePlacementPoints[1].position = new Vector3(1f, 1f, 0f);
        altar.stoneVisualPrefab = Inactive("StoneVisual", Vector3.zero);
        altar.activationEffectPrefab = Inactive("Effect", Vector3.zero);
        altar.activationSound = new AudioClip();
        altar.interactionMessageText = Text();
        altar.backgroundMusicSource = go.AddComponent<AudioSource>();
        altar.bossFightMusic = BossTrack;
        if (cinematic)
        {
            altar.bossCinematicVCam = new GameObject("CinematicCamera").AddComponent<CinemachineCamera>();
            altar.cinematicTimeline = go.AddComponent<PlayableDirector>();
            altar.cinematicTimeline.duration = 3.0;
        }
        go.SetActive(true);
        return altar;
    }

    /// <summary>
    /// Clones are counted by their "(Clone)" name, which Instantiate appends to the original's
    /// name.
    /// </summary>
    static int Count(string name) => Engine.sceneObjects.Count(o => o.name == name);

    static PlayerController PlayerWithStones(int stones)
    {
        PlayerController player = Player(Vector3.zero);
        for (int i = 0; i < stones; i++) player.CollectStone();
        return player;
    }

    /// <summary>Places both stones and summons, with the axis held so that control shows in the player's motion.</summary>
    static void PlaceAndSummon()
    {
        // The frame run first sends the trigger messages between player and altar before any
        // press. Then two presses place the two stones and the third summons.
        Engine.RunFrame();
        for (int press = 0; press < 3; press++) Press(PlayerController.pushInteractKey);
        // The axis is held after the summon, so x stays 0 while control is withheld and grows once
        // it returns.
        Input.SetAxis("Horizontal", 0.1f);
    }

    [Test]
    public void StonesMoveFromPlayerToAltarOnePressAtATime()
    {
        AltarController altar = Altar(Boss(new Vector3(30f, 0f, 0f)));
        PlayerController player = PlayerWithStones(0);
        Seconds(0.04f);
        Assert.That(altar.interactionMessageText.text, Is.EqualTo("You need 2 stones to activate the altar"));

        player.CollectStone();
        player.CollectStone();
        // One press places one stone, whether its frame holds two physics steps or none.
        Input.PressKey(PlayerController.pushInteractKey);
        Engine.RunFrame(physicsSteps: 2);
        Engine.RunFrame(physicsSteps: 2);
        Assert.That(player.currentStones, Is.EqualTo(1));
        // The first stone lands on the first point, at x = 0; the second lands on the point at x =
        // 1.
        Assert.That(Engine.sceneObjects.Single(o => o.name == "StoneVisual(Clone)").transform.position.x, Is.EqualTo(0f));

        Input.PressKey(PlayerController.pushInteractKey);
        Engine.RunFrame(physicsSteps: 0);
        Seconds(0.04f);
        Assert.That(player.currentStones, Is.EqualTo(0));
        Assert.That(Engine.sceneObjects.Last(o => o.name == "StoneVisual(Clone)").transform.position.x, Is.EqualTo(1f));
        // With both stones placed, the message changes from the count still needed to the ready
        // text.
        Assert.That(altar.interactionMessageText.text, Does.StartWith("The altar is ready"));
    }

    [Test]
    public void SummonWithoutTimelineWakesBossAfterDelay()
    {
        BossController boss = Boss(new Vector3(30f, 0f, 0f));
        AltarController altar = Altar(boss);
        PlayerController player = PlayerWithStones(2);
        PlaceAndSummon();

        // One summon gives one effect clone and one clip played at a point, and it swaps in the
        // looping boss track at once, before the boss wakes.
        Assert.That(Count("Effect(Clone)"), Is.EqualTo(1));
        Assert.That(AudioSource.clipsPlayedAtPoint, Has.Count.EqualTo(1));
        Assert.That(altar.backgroundMusicSource.clip, Is.SameAs(BossTrack));
        Assert.That(altar.backgroundMusicSource.isPlaying && altar.backgroundMusicSource.loop, Is.True);
        // Seconds(0.8f) and then Seconds(0.3f) place the boss's wake and the return of control
        // between 0.8 and 1.1 seconds after the summon.
        Seconds(0.8f);
        Assert.That(player.transform.position.x, Is.EqualTo(0f));
        Assert.That(boss.bossAnimator.GetBool("Awaken"), Is.False);

        Seconds(0.3f);
        Assert.That(boss.bossAnimator.GetBool("Awaken"), Is.True);
        Assert.That(player.transform.position.x, Is.GreaterThan(0f));

        // A later press neither summons a second time nor brings the message back.
        Press(PlayerController.pushInteractKey);
        Assert.That(Count("Effect(Clone)"), Is.EqualTo(1));
        Assert.That(altar.interactionMessageText.text, Is.Empty);
    }

    [Test]
    public void CinematicSummonHoldsControlUntilTimelineAndDelayEnd()
    {
        BossController boss = Boss(new Vector3(30f, 0f, 0f));
        AltarController altar = Altar(boss, cinematic: true);
        PlayerController player = PlayerWithStones(2);
        Engine.RunFrame();
        // The cinematic camera starts switched off and is only turned on by the summon.
        Assert.That(altar.bossCinematicVCam.gameObject.activeSelf, Is.False);
        PlaceAndSummon();

        Assert.That(altar.bossCinematicVCam.gameObject.activeSelf, Is.True);
        Assert.That(altar.cinematicTimeline.state, Is.EqualTo(PlayState.Playing));
        Assert.That(altar.backgroundMusicSource.clip, Is.SameAs(BossTrack));
        // Control is still withheld at 3.8 seconds, past the 3.0 timeline, and returns by 4.1. The
        // wake delay of 0.8 to 1.1 seconds therefore runs after the timeline ends, not alongside
        // it.
        Seconds(3.8f);
        Assert.That(player.transform.position.x, Is.EqualTo(0f));
        Assert.That(boss.bossAnimator.GetBool("Awaken"), Is.False);

        Seconds(0.3f);
        Assert.That(boss.bossAnimator.GetBool("Awaken"), Is.True);
        Assert.That(altar.bossCinematicVCam.gameObject.activeSelf, Is.False);
        Assert.That(player.transform.position.x, Is.GreaterThan(0f));
    }

    [Test]
    public void BossWakesChasesPunchesFiresBeamsAndLoadsWin()
    {
        PlayerController player = Player(Vector3.zero);
        BossController boss = Boss(new Vector3(10f, 0f, 0f));
        Engine.RunFrame();
        // Damage taken before WakeUpBoss is ignored, so the text still reads 10 of 10.
        boss.TakeDamage(3f);
        Assert.That(boss.healthText.text, Is.EqualTo("Ancient Guardian 10 / 10"));

        boss.WakeUpBoss();
        Assert.That(boss.healthBarSlider.gameObject.activeSelf, Is.True);
        // For 2 seconds after waking, the boss stays at x = 10; by 3 seconds it has started
        // towards the player.
        Seconds(2f);
        Assert.That(boss.transform.position.x, Is.EqualTo(10f));
        Seconds(1f);
        Assert.That(boss.transform.position.x, Is.LessThan(10f));

        // By 5 seconds the boss has closed in and is punching, and the punch event costs the
        // player 1 health, from 100 to 99.
        Seconds(2f);
        Assert.That(boss.bossAnimator.GetBool("Punch"), Is.True);
        boss.ApplyPunchDamageEvent();
        Assert.That(player.currentHealth, Is.EqualTo(99f));

        boss.TakeDamage(5f);
        // 5 of 10 health gives the slider 5 / 10 = 0.5. Within 2.2 seconds of this hit, one beam
        // clone exists.
        Assert.That(boss.healthBarSlider.value, Is.EqualTo(0.5f));
        Assert.That(boss.healthText.text, Is.EqualTo("Ancient Guardian 5 / 10"));
        Seconds(2.2f);
        Assert.That(Count("BossRay(Clone)"), Is.EqualTo(1));
        // With the flag cleared by hand, no new ray attack starts within rayAttackInterval, but
        // one does start within 2 seconds after that.
        boss.bossAnimator.SetBool("RayAttack", false);
        Seconds(boss.rayAttackInterval);
        Assert.That(boss.bossAnimator.GetBool("RayAttack"), Is.False);
        Seconds(2f);
        Assert.That(boss.bossAnimator.GetBool("RayAttack"), Is.True);

        // The last 5 damage brings health to 0, and the Win scene is loaded between 4.9 and 5.1
        // seconds later.
        boss.TakeDamage(5f);
        Seconds(4.9f);
        Assert.That(SceneManager.GetActiveScene().name, Is.Not.EqualTo("Win"));
        Seconds(0.2f);
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Win"));
    }

    [Test]
    public void PunchOutOfRangeDoesNoDamage()
    {
        PlayerController player = Player(Vector3.zero);
        BossController boss = Boss(new Vector3(10f, 0f, 0f));
        Engine.RunFrame();
        // With the boss 10 units away and never woken, the punch event leaves the player at 100.
        boss.ApplyPunchDamageEvent();
        Assert.That(player.currentHealth, Is.EqualTo(100f));
    }

    [Test]
    public void BeamGrowsHurtsThePlayerOnceAndIsGone()
    {
        PlayerController player = Player(new Vector3(0f, 0f, 10f));
        // LookRotation of a +z vector gives yaw 0 and pitch 0, the identity, so the beam points
        // along +z at the player 10 units ahead.
        GameObject beam = Object.Instantiate(BeamPrefab(), Vector3.zero, Quaternion.LookRotation(new Vector3(0f, 0f, 10f)));
        LineRenderer line = beam.GetComponent<LineRenderer>();

        // At 0.1 seconds the line's end is part way out and the player is unhurt. By 0.3 seconds
        // the end has reached its full 30 and the player has lost 2 health.
        Seconds(0.1f);
        Assert.That(line.GetPosition(1).z, Is.InRange(1f, 29f));
        Assert.That(player.currentHealth, Is.EqualTo(100f));

        Seconds(0.2f);
        Assert.That(line.GetPosition(1).z, Is.EqualTo(30f));
        Assert.That(player.currentHealth, Is.EqualTo(98f));

        // After the Touch with an object far behind, health stays at 98, so the beam hurts only
        // once. The beam still exists at 0.7 seconds and is gone by 1.2.
        Touch(player.gameObject, Inactive("Away", new Vector3(0f, 0f, -30f)));
        Seconds(0.4f);
        Assert.That(player.currentHealth, Is.EqualTo(98f));
        Assert.That(beam == null, Is.False);
        Seconds(0.5f);
        Assert.That(beam == null, Is.True);
    }

    [Test]
    public void BeamWithoutColliderTurnsItselfOff()
    {
        GameObject prefab = Inactive("BrokenRay", Vector3.zero);
        prefab.AddComponent<LineRenderer>();
        prefab.AddComponent<BossRayLineRenderer>();
        GameObject beam = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);

        // Without a collider, the beam switches its own script off within 2 seconds but is not
        // destroyed.
        Seconds(2f);
        Assert.That(beam.GetComponent<BossRayLineRenderer>().enabled, Is.False);
        Assert.That(beam == null, Is.False);
    }

    [Test]
    public void RayDamageHurtsOnlyThePlayerLayerOncePerEntry()
    {
        PlayerController player = Player(new Vector3(0f, 0f, 10f));
        GameObject ray = Box("Ray", new Vector3(0f, 0f, 10f), isTrigger: true);
        // The mask holds only the player's layer bit.
        ray.AddComponent<BossRayDamage>().playerLayer = 1 << PlayerLayer;
        Seconds(0.5f);
        // Within 0.5 seconds the overlapping player loses 1 health. A Touch counts as a new entry
        // and costs 1 more, but only while the player is on the masked layer; on layer 0 it costs
        // nothing.
        Assert.That(player.currentHealth, Is.EqualTo(99f));

        GameObject away = Inactive("Away", new Vector3(0f, 0f, 30f));
        Touch(player.gameObject, away);
        Assert.That(player.currentHealth, Is.EqualTo(98f));

        player.gameObject.layer = 0;
        Touch(player.gameObject, away);
        Assert.That(player.currentHealth, Is.EqualTo(98f));
    }
}
