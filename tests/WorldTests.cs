/*
 * Tests cover level objects: the stone-order puzzle and its door, respawn zones, timed
 * self-deactivation, door removal, menu scene buttons and the victory screen cursor. Each test
 * builds bare GameObjects with only the components under test and fills in their public fields. It
 * then advances frames or seconds through the GameTest helpers and asserts on materials,
 * transforms, activity, the active scene or global cursor and application state.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WorldTests : GameTest
{
    [Test]
    public void PuzzleOpensTheDoorOnlyForTheRightOrder()
    {
        // The player starts 10 units behind the stones, so no stone trigger fires until Touch is
        // called.
        PlayerController player = Player(new Vector3(0f, 0f, -10f));
        GameObject door = new GameObject("Door");
        PuzzleManager manager = new GameObject("Puzzle").AddComponent<PuzzleManager>();
        // The stones must be stepped on in the order 1, 2, 3. All stones share the same three
        // material instances, so Is.SameAs can tell which state each stone shows.
        manager.correctSequence.AddRange(new[] { 1, 2, 3 });
        manager.doorToActivate = door;
        Material normal = new Material(), correct = new Material(), incorrect = new Material();
        manager.allPuzzleStones = new PuzzleStone[3];
        for (int id = 1; id <= 3; id++)
        {
            GameObject go = Box("Stone" + id, new Vector3(3f * id, 0f, 0f), isTrigger: true);
            go.AddComponent<MeshRenderer>();
            PuzzleStone stone = manager.allPuzzleStones[id - 1] = go.AddComponent<PuzzleStone>();
            stone.stoneID = id;
            stone.defaultMaterial = normal;
            stone.correctMaterial = correct;
            stone.incorrectMaterial = incorrect;
        }
        // One frame lets the manager and the stones initialise before any touch.
        Engine.RunFrame();
        Material Look(int id) => manager.allPuzzleStones[id - 1].GetComponent<MeshRenderer>().material;

        // Touching 1 and then 3 marks 1 correct and 3 incorrect, which starts the reset delay.
        Touch(player.gameObject, manager.allPuzzleStones[0].gameObject);
        Touch(player.gameObject, manager.allPuzzleStones[2].gameObject);
        Assert.That(Look(1), Is.SameAs(correct));
        Assert.That(Look(3), Is.SameAs(incorrect));
        // Steps within the reset delay count for nothing.
        Touch(player.gameObject, manager.allPuzzleStones[1].gameObject);
        Touch(player.gameObject, manager.allPuzzleStones[2].gameObject);
        Assert.That(Look(2), Is.SameAs(normal));
        // After resetDelay every stone is back on its default material and the sequence starts
        // again from the first step.
        Seconds(manager.resetDelay);
        Assert.That(Look(1), Is.SameAs(normal));
        Assert.That(Look(3), Is.SameAs(normal));

        // Touching 1, 2 and 3 in order moves the door down to y -20 and turns off the stone
        // colliders, as the middle stone shows.
        foreach (PuzzleStone stone in manager.allPuzzleStones) Touch(player.gameObject, stone.gameObject);
        Assert.That(Look(1), Is.SameAs(correct));
        Assert.That(Look(3), Is.SameAs(correct));
        Assert.That(door.transform.position.y, Is.EqualTo(-20f));
        Assert.That(manager.allPuzzleStones[1].GetComponent<Collider>().enabled, Is.False);
    }

    [Test]
    public void PuzzleWithoutSequenceTurnsItselfOff()
    {
        PuzzleManager manager = new GameObject("Puzzle").AddComponent<PuzzleManager>();
        // With an empty correctSequence the manager disables itself on its first frame.
        Engine.RunFrame();
        Assert.That(manager.enabled, Is.False);
    }

    [Test]
    public void RespawnZoneMovesThePlayerToItsDestination()
    {
        PlayerController player = Player(Vector3.zero);
        // The zone overlaps the player at the origin, so one frame of trigger events moves the
        // player to the checkpoint at (5, 2, 5).
        Respawn zone = Box("FallZone", Vector3.zero, isTrigger: true).AddComponent<Respawn>();
        zone.destinoTeleport = new GameObject("Checkpoint").transform;
        zone.destinoTeleport.position = new Vector3(5f, 2f, 5f);
        Engine.RunFrame();
        Assert.That(player.transform.position.x, Is.EqualTo(5f));
        Assert.That(player.transform.position.y, Is.EqualTo(2f));
    }

    [Test]
    public void ObjectTurnsItselfOffAfterItsSpanEachTime()
    {
        GameObject go = new GameObject("Hint");
        // With a 1 second span the object is still active at 0.9 s and off by 1.1 s. Reactivating
        // it starts a fresh 1 second count, as the second half of the test shows.
        go.AddComponent<DeactiveSpan>().timeSpan = 1f;
        Seconds(0.9f);
        Assert.That(go.activeSelf, Is.True);
        Seconds(0.2f);
        Assert.That(go.activeSelf, Is.False);

        go.SetActive(true);
        Seconds(0.9f);
        Assert.That(go.activeSelf, Is.True);
        Seconds(0.2f);
        Assert.That(go.activeSelf, Is.False);
    }

    [Test]
    public void OpenedDoorIsDestroyed()
    {
        DoorController door = new GameObject("Door").AddComponent<DoorController>();
        // Open leaves the door alive for the rest of the current frame, and it is gone once the
        // next frame has run.
        door.Open();
        Assert.That(door == null, Is.False);
        Engine.RunFrame();
        Assert.That(door == null, Is.True);
    }

    [Test]
    public void MenuButtonsLoadScenesAndQuit()
    {
        SceneController buttons = new GameObject("Buttons").AddComponent<SceneController>();
        // Each button loads its scene by the next frame: Menu loads the Menu scene, and
        // RestartGame loads the Game scene.
        buttons.Menu();
        Engine.RunFrame();
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Menu"));

        buttons = new GameObject("Buttons").AddComponent<SceneController>();
        buttons.RestartGame();
        Engine.RunFrame();
        Assert.That(SceneManager.GetActiveScene().name, Is.EqualTo("Game"));

        // QuitGame is checked through Application.quitRequested rather than by the run ending.
        buttons.QuitGame();
        Assert.That(Application.quitRequested, Is.True);
    }

    [Test]
    public void VictoryScreenFreesTheCursor()
    {
        // The cursor is locked and hidden first, so the test shows the victory screen unlocking it
        // and making it visible within its first frame.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        new GameObject("VictoryScreen").AddComponent<VictoryScreenManager>();
        Engine.RunFrame();
        Assert.That(Cursor.lockState, Is.EqualTo(CursorLockMode.None));
        Assert.That(Cursor.visible, Is.True);
    }
}
