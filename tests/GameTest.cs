using NUnit.Framework;
using TMPro;
using UnityEngine;

/// <summary>Each test starts on an empty scene and builds what it needs, as the scene file would.</summary>
public abstract class GameTest
{
    protected const int EnemyLayer = 8, PlayerLayer = 3;

    [SetUp]
    public void ResetEngine() => Engine.Reset();

    /// <summary>Built inactive, so the test sets the Inspector's fields before Awake.</summary>
    protected static GameObject Inactive(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        return go;
    }

    protected static GameObject Box(string name, Vector3 position, bool isTrigger = false, int layer = 0)
    {
        GameObject go = Inactive(name, position);
        go.layer = layer;
        go.AddComponent<BoxCollider>().isTrigger = isTrigger;
        go.SetActive(true);
        return go;
    }

    protected static PlayerController Player(Vector3 position)
    {
        GameObject go = Box("Player", position, layer: PlayerLayer);
        go.tag = "Player";
        go.AddComponent<Rigidbody>();
        return go.AddComponent<PlayerController>();
    }

    protected static TextMeshProUGUI Text() => new GameObject("Text").AddComponent<TextMeshProUGUI>();

    protected static void Seconds(float seconds) => Engine.RunSeconds(seconds);

    protected static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Engine.RunFrame();
        Input.ReleaseKey(key);
        Engine.RunFrame();
    }

    /// <summary>Moves the object in, runs a frame, and out again.</summary>
    protected static void Touch(GameObject mover, GameObject target)
    {
        Vector3 rest = mover.transform.position;
        mover.transform.position = target.transform.position;
        Engine.RunFrame();
        mover.transform.position = rest;
        Engine.RunFrame();
    }
}
