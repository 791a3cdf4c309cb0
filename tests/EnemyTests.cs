/*
 * Tests the sword's damage rules and two enemies, the exploding enemy and the slime. Sword parks a
 * trigger box far above the scene, at y = 50, so it touches nothing until a test brings it to a
 * target with Touch. Slime adds the agent, animator, body and renderer while its object is
 * inactive and activates it last. The tests then read health texts, renderer colours, agent state
 * and whether objects still exist.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class EnemyTests : GameTest
{
    static SwordDamageDealer Sword()
    {
        SwordDamageDealer sword = Box("Sword", new Vector3(0f, 50f, 0f), isTrigger: true).AddComponent<SwordDamageDealer>();
        sword.enemyLayer = 1 << EnemyLayer;
        return sword;
    }

    static SlimeMeleeController Slime(Vector3 position, params Transform[] patrolPoints)
    {
        GameObject go = Box("Slime", position, layer: EnemyLayer);
        go.SetActive(false);
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody>();
        SlimeMeleeController slime = go.AddComponent<SlimeMeleeController>();
        slime.slimeRenderer = go.AddComponent<MeshRenderer>();
        slime.patrolPoints = patrolPoints;
        slime.playerLayer = 1 << PlayerLayer;
        go.SetActive(true);
        return slime;
    }

    [Test]
    public void SwordHitsOncePerActivation()
    {
        Player(new Vector3(0f, 0f, 100f));
        SwordDamageDealer sword = Sword();
        GameObject bossObject = Box("Boss", new Vector3(-10f, 0f, 0f), layer: EnemyLayer);
        BossController boss = bossObject.AddComponent<BossController>();
        boss.healthText = Text();
        // The boss is woken first, since damage before WakeUpBoss is ignored.
        boss.WakeUpBoss();
        SlimeMeleeController slime = Slime(new Vector3(10f, 0f, 0f));
        Engine.RunFrame();

        Touch(sword.gameObject, bossObject);
        Assert.That(boss.healthText.text, Is.EqualTo("Ancient Guardian 9 / 10"));
        // The sword hits once per activation: a second Touch on the boss and one on the slime do
        // nothing until ResetDamageDealer. After each reset a hit costs the boss 1 of its 10
        // health or turns the slime red.
        Touch(sword.gameObject, bossObject);
        Touch(sword.gameObject, slime.gameObject);
        Assert.That(boss.healthText.text, Is.EqualTo("Ancient Guardian 9 / 10"));
        Assert.That(slime.slimeRenderer.material.color, Is.EqualTo(Color.white));

        sword.ResetDamageDealer();
        Touch(sword.gameObject, slime.gameObject);
        Assert.That(slime.slimeRenderer.material.color, Is.EqualTo(Color.red));
        sword.ResetDamageDealer();
        Touch(sword.gameObject, bossObject);
        Assert.That(boss.healthText.text, Is.EqualTo("Ancient Guardian 8 / 10"));
    }

    [Test]
    public void SwordIgnoresWhatIsNotOnTheEnemyLayer()
    {
        Player(new Vector3(0f, 0f, 100f));
        SwordDamageDealer sword = Sword();
        // Left off the enemy layer, this enemy survives a hit even with maxHealth 1.
        EnemyExplosionController enemy = Box("Enemy", Vector3.zero).AddComponent<EnemyExplosionController>();
        enemy.maxHealth = 1f;
        Engine.RunFrame();
        Touch(sword.gameObject, enemy.gameObject);
        Assert.That(enemy == null, Is.False);
    }

    [Test]
    public void SwordDestroysExplosionEnemyInMaxHealthHits()
    {
        SwordDamageDealer sword = Sword();
        EnemyExplosionController enemy = Box("Enemy", Vector3.zero, layer: EnemyLayer).AddComponent<EnemyExplosionController>();
        Engine.RunFrame();

        // With maxHealth left unset, the enemy survives two hits and is gone after the third, with
        // the sword reset between hits.
        for (int hit = 1; hit <= 3; hit++)
        {
            Assert.That(enemy == null, Is.False);
            Touch(sword.gameObject, enemy.gameObject);
            sword.ResetDamageDealer();
        }
        Assert.That(enemy == null, Is.True);
    }

    [Test]
    public void SlimePatrolsChasesJumpAttacksFlashesAndDies()
    {
        PlayerController player = Player(new Vector3(0f, 0f, 50f));
        Transform first = new GameObject("Point1").transform, second = new GameObject("Point2").transform;
        first.position = new Vector3(4f, 0f, 0f);
        second.position = new Vector3(4f, 0f, -4f);
        SlimeMeleeController slime = Slime(Vector3.zero, first, second);
        NavMeshAgent agent = slime.GetComponent<NavMeshAgent>();

        // After 2 seconds the slime has left the first point at (4, 0, 0) behind and is heading
        // for the second, at z = -4.
        Seconds(2f);
        Assert.That(agent.destination.z, Is.EqualTo(-4f));
        Assert.That(slime.transform.position.z, Is.LessThan(0f));

        // A player 8 units ahead draws the slime more than 1 unit towards it within 0.5 seconds.
        player.transform.position = slime.transform.position + new Vector3(0f, 0f, 8f);
        Vector3 before = slime.transform.position;
        Seconds(0.5f);
        Assert.That(slime.transform.position.z, Is.GreaterThan(before.z + 1f));

        // At 1.2 units the slime attacks within 0.5 seconds, and the hit costs 10 health.
        player.transform.position = slime.transform.position + new Vector3(0f, 0f, 1.2f);
        Seconds(0.5f);
        Assert.That(player.currentHealth, Is.EqualTo(90f));
        Assert.That(slime.GetComponent<Animator>().GetBool("Attack"), Is.True);

        // A hit turns the slime red, and it is white again within a second.
        slime.TakeDamage(10f);
        Assert.That(slime.slimeRenderer.material.color, Is.EqualTo(Color.red));
        Seconds(1f);
        Assert.That(slime.slimeRenderer.material.color, Is.EqualTo(Color.white));

        // A further 20 damage turns the agent off at once; the object is destroyed between 1.9 and
        // 2.1 seconds later.
        slime.TakeDamage(20f);
        Assert.That(agent.enabled, Is.False);
        Seconds(1.9f);
        Assert.That(slime == null, Is.False);
        Seconds(0.2f);
        Assert.That(slime == null, Is.True);
    }
}
