/*
 * Tests drive PlayerController and PlayerTarzan with simulated input and frame time, then check
 * stone pickup, movement, damage and grappling. Each test builds its own player and props with the
 * GameTest helpers. It sets axis or key state, advances time with Seconds or Engine.RunFrame, and
 * asserts on component fields, UI text and the active scene. Grappler shows the setup order the
 * grapple component needs before it first runs.
 */
using NUnit.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerTests : GameTest
{
    [Test]
    public void PlayerWalksIntoStoneAndCarriesIt()
    {
        // The stone sits 3 units along x. At the 5 units per second measured in the movement test,
        // 0.6 seconds of full Horizontal input covers that distance, so the player reaches its
        // trigger.
        PlayerController player = Player(Vector3.zero);
        player.stonesText = Text();
        GameObject stone = Box("Stone", new Vector3(3f, 0f, 0f), isTrigger: true);
        stone.AddComponent<StoneCollectable>();

        Input.SetAxis("Horizontal", 1f);
        Seconds(0.6f);

        Assert.That(stone.activeSelf, Is.False);
        Assert.That(player.currentStones, Is.EqualTo(1));
        // The label shows a limit of 2 although maxStones is never set here, so it reflects the
        // default limit.
        Assert.That(player.stonesText.text, Is.EqualTo("Stones: 1 / 2"));
    }

    [Test]
    public void StoneStaysWhenInventoryIsFull()
    {
        PlayerController player = Player(Vector3.zero);
        // With the limit lowered to 1 and both stones overlapping the player at the origin, one
        // frame of trigger events may take only one stone and must leave the second active.
        player.maxStones = 1;
        GameObject first = Box("Stone1", Vector3.zero, isTrigger: true), second = Box("Stone2", Vector3.zero, isTrigger: true);
        first.AddComponent<StoneCollectable>();
        second.AddComponent<StoneCollectable>();

        Engine.RunFrame();

        Assert.That(first.activeSelf, Is.False);
        Assert.That(second.activeSelf, Is.True);
        Assert.That(player.currentStones, Is.EqualTo(1));
    }

    [Test]
    public void PlayerMovesWhileInControlAndDiesAtZeroHealth()
    {
        PlayerController player = Player(Vector3.zero);
        Input.SetAxis("Vertical", 1f);
        Seconds(1f);
        // One second of full Vertical input moves 5 units along z, which fixes the walking speed
        // the other tests rely on.
        Assert.That(player.transform.position.z, Is.EqualTo(5f).Within(0.01f));

        player.DisablePlayerControl();
        Seconds(1f);
        Assert.That(player.transform.position.z, Is.EqualTo(5f).Within(0.01f));

        // There are two hits of 60. The first leaves the player alive and the Game scene not
        // loaded. The second brings health to 0 and loads the Game scene within a frame.
        player.TakeDamage(60f);
        Engine.RunFrame();
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo(""));
        player.TakeDamage(60f);
        Engine.RunFrame();
        Assert.That(player.currentHealth, Is.EqualTo(0f));
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Game"));
    }

    [Test]
    public void RemovingStonesStopsAtZero()
    {
        PlayerController player = Player(Vector3.zero);
        // Removing twice after a single pickup checks that the count clamps at 0 instead of going
        // negative.
        player.CollectStone();
        player.RemoveStone();
        player.RemoveStone();
        Assert.That(player.currentStones, Is.EqualTo(0));
    }

    /// <summary>
    /// This is the physics layer for grapple anchors; Grappler turns it into the mask 1 &lt;&lt; 9.
    /// </summary>
    const int GrappleLayer = 9;

    static PlayerTarzan Grappler(PlayerController player, TextMeshProUGUI prompt)
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        // The object is deactivated so that Animator and PlayerTarzan do not initialise until
        // every field below is assigned. Reactivating it at the end runs their start-up with the
        // full setup.
        player.gameObject.SetActive(false);
        player.gameObject.AddComponent<Animator>();
        PlayerTarzan tarzan = player.gameObject.AddComponent<PlayerTarzan>();
        tarzan.hookOrigin = player.transform;
        tarzan.lineRenderer = player.gameObject.AddComponent<LineRenderer>();
        tarzan.grappleLayer = 1 << GrappleLayer;
        tarzan.grapplePromptText = prompt;
        player.gameObject.SetActive(true);
        return tarzan;
    }

    [Test]
    public void GrappleHookPullsThePlayerToTheAnchor()
    {
        PlayerController player = Player(Vector3.zero);
        TextMeshProUGUI prompt = Text();
        PlayerTarzan tarzan = Grappler(player, prompt);
        // The anchor is 10 units straight ahead on the grapple layer, and after 0.2 s the prompt
        // shows that it can be grappled.
        Box("Anchor", new Vector3(0f, 0f, 10f), layer: GrappleLayer);

        Seconds(0.2f);
        Assert.That(prompt.gameObject.activeSelf, Is.True);

        // Pressing E draws a two-point rope and disables PlayerController while the pull runs.
        Input.PressKey(KeyCode.E);
        Seconds(0.2f);
        Assert.That(tarzan.lineRenderer.positionCount, Is.EqualTo(2));
        Assert.That(player.enabled, Is.False);

        Seconds(1f);
        // The pull ends 0.5 units short of the anchor at z 10, after which control returns and the
        // rope and prompt are cleared.
        Assert.That(player.transform.position.z, Is.EqualTo(9.5f).Within(0.01f));
        Assert.That(player.enabled, Is.True);
        Assert.That(tarzan.lineRenderer.positionCount, Is.EqualTo(0));
        Assert.That(prompt.gameObject.activeSelf, Is.False);
    }

    [Test]
    public void AnchorOnCooldownCannotBeGrappledAndReleaseStopsThePull()
    {
        PlayerController player = Player(Vector3.zero);
        PlayerTarzan tarzan = Grappler(player, Text());
        // An anchor 20 units away is not reached within one second, so releasing E mid-pull leaves
        // the player short of 19.5 with control restored.
        Box("Anchor", new Vector3(0f, 0f, 20f), layer: GrappleLayer);

        Seconds(0.2f);
        Input.PressKey(KeyCode.E);
        Seconds(1f);
        Input.ReleaseKey(KeyCode.E);
        Engine.RunFrame();
        float stoppedAt = player.transform.position.z;
        Assert.That(stoppedAt, Is.LessThan(19.5f));
        Assert.That(player.enabled, Is.True);

        // Half a second later the same anchor is still on cooldown, so pressing E neither moves
        // the player nor draws a rope.
        Seconds(0.5f);
        Input.PressKey(KeyCode.E);
        Seconds(1f);
        Assert.That(player.transform.position.z, Is.EqualTo(stoppedAt));
        Assert.That(tarzan.lineRenderer.positionCount, Is.EqualTo(0));
    }
}
