// The engine's part for the Game scene, on the stand-in of stubs/: builds the scene's objects from
// the game's scripts as the scene file would, then plays the main path with input, frame by frame.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

const int EnemyLayer = 8;
Vector3 swordRest = new Vector3(0f, 4f, 0f); // Over the player's head, clear of the boss.
Engine.Reset("Game");

// Objects are built inactive and woken once the Inspector's references are set, as a scene loads.
GameObject player = Inactive("Player", Vector3.zero);
player.tag = "Player";
player.AddComponent<BoxCollider>();
player.AddComponent<Rigidbody>();
player.AddComponent<Animator>();
PlayerController controller = player.AddComponent<PlayerController>();
controller.stonesText = Text("StonesText");
PlayerTarzan tarzan = player.AddComponent<PlayerTarzan>();
tarzan.hookOrigin = Child("Hand", player, new Vector3(0.5f, 1f, 0f)).transform;
tarzan.lineRenderer = player.AddComponent<LineRenderer>();
tarzan.grapplePromptText = Text("GrapplePrompt");
player.SetActive(true);

GameObject sword = Child("Sword", player, swordRest);
sword.AddComponent<BoxCollider>().isTrigger = true;
SwordDamageDealer swordDamage = sword.AddComponent<SwordDamageDealer>();
swordDamage.enemyLayer = 1 << EnemyLayer;

var mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
mainCamera.AddComponent<Camera>();
mainCamera.transform.position = new Vector3(0f, 2f, -6f);

foreach (int i in new[] { 1, 2 })
{
    GameObject stone = Inactive("Stone" + i, new Vector3(3f * i, 0f, 0f));
    stone.AddComponent<BoxCollider>().isTrigger = true;
    stone.AddComponent<StoneCollectable>();
    stone.SetActive(true);
}

GameObject boss = Inactive("Ancient Guardian", new Vector3(20f, 0f, 0f));
boss.layer = EnemyLayer;
boss.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 2f);
BossController bossController = boss.AddComponent<BossController>();
Animator bossAnimator = bossController.bossAnimator = boss.AddComponent<Animator>();
bossController.bossRenderer = boss.AddComponent<MeshRenderer>();
bossController.healthBarSlider = new GameObject("BossHealthBar").AddComponent<Slider>();
bossController.healthText = Text("BossHealthText");
bossController.raySpawnPointTransform = Child("RaySpawnPoint", boss, new Vector3(0f, 1f, 0f)).transform;
GameObject rayPrefab = bossController.rayPrefab = Inactive("BossRay", Vector3.zero);
rayPrefab.AddComponent<LineRenderer>();
rayPrefab.AddComponent<BoxCollider>().isTrigger = true;
rayPrefab.AddComponent<BossRayLineRenderer>();
boss.SetActive(true);

GameObject altar = Inactive("Altar", new Vector3(10f, 0f, 0f));
BoxCollider altarTrigger = altar.AddComponent<BoxCollider>();
altarTrigger.isTrigger = true;
altarTrigger.size = new Vector3(3f, 2f, 3f);
AltarController altarController = altar.AddComponent<AltarController>();
altarController.bossToActivate = boss;
altarController.stonePlacementPoints = new[]
{
    Child("PlacementPoint1", altar, new Vector3(-0.5f, 1f, 0f)).transform,
    Child("PlacementPoint2", altar, new Vector3(0.5f, 1f, 0f)).transform,
};
altarController.stoneVisualPrefab = Inactive("StoneVisual", Vector3.zero);
altarController.interactionMessageText = Text("InteractionMessage");
altarController.backgroundMusicSource = altar.AddComponent<AudioSource>();
altarController.backgroundMusicSource.clip = new AudioClip { name = "Ambient" };
altarController.bossFightMusic = new AudioClip { name = "BossFight" };
altar.SetActive(true);

// Walk along the axis through both stones into the altar.
Input.SetAxis("Horizontal", 1f);
Frames(2f);
Input.SetAxis("Horizontal", 0f);
Console.WriteLine($"HUD: {controller.stonesText.text} | {altarController.interactionMessageText.text}");

// Place both stones, then summon the boss (no Timeline: the altar's own fallback).
for (int press = 0; press < 3; press++)
{
    Input.PressKey(PlayerController.pushInteractKey);
    Frames(Time.deltaTime);
    Input.ReleaseKey(PlayerController.pushInteractKey);
    Frames(Time.deltaTime);
    Console.WriteLine($"HUD: {altarController.interactionMessageText.text}");
}
Console.WriteLine($"Music: {altarController.backgroundMusicSource.clip.name}");

// The boss wakes after the delay, stirs for 2 s, then comes for the player.
Frames(altarController.postCinematicDelay + 3f);

// Strike until the boss falls: sword into the boss, out again, then the attack animation's event resets it.
for (int swing = 0; swing < 50 && bossController.enabled; swing++)
{
    sword.transform.position = boss.transform.position;
    Frames(Time.deltaTime);
    sword.transform.position = player.transform.position + swordRest;
    Frames(Time.deltaTime);
    swordDamage.ResetDamageDealer();
    Frames(0.5f);
}

// The boss's death plays for 5 s, then the Win scene loads with its objects.
Frames(5f);
new GameObject("VictoryScreen").AddComponent<VictoryScreenManager>();
Frames(Time.deltaTime);
Console.WriteLine($"Scene: {SceneManager.GetActiveScene().name} | stones: {controller.currentStones} | health: {controller.currentHealth}");

// Frames, with the boss's punch animation calling its damage event.
void Frames(float seconds)
{
    for (int i = 0; i < (int)Math.Round(seconds / Time.deltaTime); i++)
    {
        Engine.RunFrame();
        if (boss != null && bossAnimator.GetBool("Punch"))
        {
            bossAnimator.SetBool("Punch", false);
            bossController.ApplyPunchDamageEvent();
        }
    }
}

static GameObject Inactive(string name, Vector3 position)
{
    var go = new GameObject(name);
    go.SetActive(false);
    go.transform.position = position;
    return go;
}

static GameObject Child(string name, GameObject parent, Vector3 offset)
{
    var go = new GameObject(name);
    go.transform.position = parent.transform.position + offset;
    go.transform.parent = parent.transform;
    return go;
}

static TextMeshProUGUI Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();
