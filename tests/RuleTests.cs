/*
 * Checks the rules the job tests depend on, such as ore bands by tile id, health clamping and a
 * single death, ignoring a transition while one is running, and the next cost for each upgrade
 * stat. Each test sets up its own state through the Play helpers.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The rules that the jobs rest on, where a fault would hide.
/// </summary>
public class RuleTests
{
    [Fact]
    public void ResourceBandsPickTheOreByTileId()
    {
        Boot();
        var spawner = Game.instance.resourceSpawner;
        // Ids 14 to 20 and 42 give type 0, ids 21 and 55 give type 1, ids 28, 34 and 62 give type
        // 2, and ids 13, 35 and 41 spawn nothing.
        foreach (var (tileId, type) in new[] { (13, -1), (35, -1), (41, -1), (14, 0), (20, 0), (42, 0), (21, 1), (55, 1), (28, 2), (34, 2), (62, 2) })
        {
            var before = UnityEngine.Object.FindObjectsOfType<Collectible>();
            spawner.SpawnResourceBasedOnTileId(Vector2.zero, tileId);
            // Pieces from earlier rows stay in the scene, so only the new ones are compared.
            var added = UnityEngine.Object.FindObjectsOfType<Collectible>().Except(before).ToArray();
            if (type < 0)
            {
                Assert.Empty(added);
            }
            else
            {
                Assert.InRange(added.Length, 3, 5);
                Assert.All(added, c => Assert.Equal((Collectible.CollectibleType)type, c.collectibleType));
            }
        }
    }

    [Fact]
    public void KillableClampsHealingAndDiesOnce()
    {
        Ready();
        ClearEnemies();
        var killable = player.GetComponent<Killable>();
        // Negative damage heals, but health stays capped at 20.
        killable.TakeDamage(-10);
        Assert.Equal(20, killable.currentHealth);
        killable.TakeDamage(15);
        killable.TakeDamage(-30);
        Assert.Equal(20, killable.currentHealth);

        killable.TakeDamage(20);
        // Damage after death must not start a second death.
        killable.TakeDamage(5);
        Do("wait 40");
        // One death spin: four turns a second for half a second.
        Assert.InRange(player.transform.rotation.z, 700, 740);
    }

    [Fact]
    public void TransitionCalledMidTransitionIsDropped()
    {
        Boot();
        Game.instance.sceneTransitioner.Transition("GameOver");
        Do("wait 10");
        // The request comes 10 frames into the first transition and is ignored, so the game stays
        // on GameOver even 70 frames later.
        Game.instance.sceneTransitioner.Transition("SampleScene");
        Assert.True(Until(() => Host.sceneName == "GameOver", 70));
        Do("wait 70");
        Assert.Equal("GameOver", Host.sceneName);
    }

    [Fact]
    public void UpgradeCostsGrowByStat()
    {
        Ready();
        ClearEnemies();
        int[] Costs(string stat)
        {
            var r = Find<PlayerUpgrade>(u => u.statToRepair == stat).repairable;
            return new[] { r.ironRequirement, r.silverRequirement, r.goldRequirement };
        }
        foreach (var upgrade in UnityEngine.Object.FindObjectsOfType<PlayerUpgrade>())
        {
            // Every station is marked repaired without spending, and the frame waited next lets
            // the stations react before their costs are read as iron, silver and gold.
            upgrade.repairable.isFunctioning = true;
        }
        Do("wait 1");
        Assert.Equal(new[] { 6, 2, 0 }, Costs("Drill"));
        Assert.Equal(new[] { 6, 0, 1 }, Costs("MoveSpeed"));
        Assert.Equal(new[] { 3, 0, 0 }, Costs("HP"));
        Assert.Equal(new[] { 15, 7, 4 }, Costs("Ship"));
    }
}
