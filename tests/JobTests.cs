/*
 * Runs each player-facing job end to end on the scenes the example builds, with every test
 * starting from a fresh boot through the helpers in Play. Each test sends text commands, steps
 * frames, and then reads scene objects, private generator state or tile ids to check the result.
 * Tile checks go through the generator's tile map, where a cell is 32 world units wide and an
 * empty cell reads as id -1. Tests that are not about combat clear all enemies first so that bites
 * cannot change health or positions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CreativeSpore.SuperTilemapEditor;
using OMM.RDG;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// One test a job, through the scenes that the example builds.
/// </summary>
public class JobTests
{
    /// <summary>
    /// The raw uint cell value is cast to a signed id, so the map's empty marker, uint.MaxValue,
    /// comes back as -1, which matches no tile id the tests look for.
    /// </summary>
    private static int TileId(int x, int y)
    {
        return new TileData(Find<LevelGenerator>().tileMap.GetTileData(x, y)).tileId;
    }

    private static Vector2Int Cell(Func<int, int, bool> match)
    {
        // Scans a 60 by 60 grid row by row: index 61 gives (1, 1), so the lowest row with a match
        // wins, and then the lowest x in that row. First throws if no cell matches, which fails
        // the test.
        return Enumerable.Range(0, 3600).Select(i => new Vector2Int(i % 60, i / 60)).First(c => match(c.x, c.y));
    }

    [Fact]
    public void BootKeepsGameAndLandsOnTheMenu()
    {
        Boot();
        // Captured before the asserts so the test can check that the same instance is the one
        // found in the scene.
        var game = Game.instance;
        Assert.Equal("MainMenu", Host.sceneName);
        // Unity's bool conversion on an object is true only while the object is alive.
        Assert.True(game);
        Assert.Same(game, Find<Game>());
    }

    [Fact]
    public void PlayLoadsTheCaveAfterTheFadeAndQuitQuits()
    {
        Boot();
        Do("click Play");
        // 30 frames after the click the menu is still showing; by frame 65 the cave scene has
        // loaded.
        Do("wait 30");
        Assert.Equal("MainMenu", Host.sceneName);
        Do("wait 35");
        Assert.Equal("SampleScene", Host.sceneName);

        // A second boot gives a clean menu for the Quit button, which only sets Host.quit.
        Boot();
        Do("click Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void GenerationPlacesEverythingOnItsTiles()
    {
        Level();
        var generator = Find<LevelGenerator>();
        // The dungeon layout lives in a private field, so reflection reads it to compare spawn
        // tiles with the grid characters.
        var dungeon = (RandomDungeon)typeof(LevelGenerator).GetField("_randomDungeon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(generator);
        // Floors world position over the 32-unit cell size: x = 47 gives tile 1, and x = -1 gives
        // tile -1.
        Vector2Int Tile(Component c) => new Vector2Int(Mathf.FloorToInt(c.transform.position.x / 32), Mathf.FloorToInt(c.transform.position.y / 32));

        Assert.Equal('p', dungeon.TileType(Tile(player.transform)));
        var stations = UnityEngine.Object.FindObjectsOfType<PlayerUpgrade>();
        // Slots a to e each hold exactly one station, and Single fails if a slot has none or more
        // than one.
        Assert.Equal(new[] { "Ship", "Drill", "MoveSpeed", "HP", "Drill" }, "abcde".Select(slot => stations.Single(s => dungeon.TileType(Tile(s)) == slot).statToRepair));
        Assert.Equal(50, UnityEngine.Object.FindObjectsOfType<FollowPlayer>().Length);
        Assert.All(UnityEngine.Object.FindObjectsOfType<FollowPlayer>(), b => Assert.Contains(dungeon.TileType(Tile(b)), "13"));
        var enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
        Assert.InRange(enemies.Length, 1, 40);
        // Every enemy stands on a '1' or '3' tile at least 20 tiles from the first primary path
        // position.
        Assert.All(enemies, e => Assert.True(dungeon.TileType(Tile(e)) is '1' or '3' && Vector2Int.Distance(Tile(e), dungeon.primaryPathPositions[0]) >= 20));
        for (int x = 0; x < dungeon.width; x++)
        {
            for (int y = 0; y < dungeon.height; y++)
            {
                // A cell counts as front when it is on the bottom row or the cell below it is open
                // ground, a spawn or a station slot.
                bool front = y == 0 || "13pabcde".Contains(dungeon.TileType(x, y - 1));
                switch (dungeon.TileType(x, y))
                {
                    case '0':
                    case '2':
                        // Plain wall shows id 7 when front and 35 when not.
                        Assert.Equal(front ? 7 : 35, TileId(x, y));
                        break;
                    case 'r':
                        // Ore-bearing rock uses 14, 21 or 28 when front and 42, 49 or 56
                        // otherwise.
                        Assert.Contains(TileId(x, y), front ? new[] { 14, 21, 28 } : new[] { 42, 49, 56 });
                        break;
                    default:
                        // Every other character must be drawn as a floor tile from 0 to 6.
                        Assert.InRange(TileId(x, y), 0, 6);
                        break;
                }
            }
        }
    }

    [Fact]
    public void TutorialRevealsThenDismissesEachLineThenFreesThePlayer()
    {
        Level();
        var label = Find<Typewriter>().label;
        Assert.StartsWith("R", label.text);
        Assert.NotEqual("Ruh roh, our ship crash landed.", label.text);
        Do("activate");
        Do("wait 2");
        Assert.Equal("Ruh roh, our ship crash landed.", label.text);
        Do("activate");
        Assert.StartsWith("M", label.text);
        Assert.False(player.GetComponent<PlayerMovement>().enabled);
        for (int i = 0; i < 4; i++)
        {
            Do("activate");
            Do("wait 2");
        }
        Assert.True(player.GetComponent<PlayerMovement>().enabled);
        Assert.True(Find<Tutorial>() == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Minimap");
    }

    [Fact]
    public void MovementTurnsTheDrill()
    {
        Ready();
        var drill = player.GetComponent<DrillController>();
        var start = player.transform.position;
        Do("hold D 30");
        Assert.InRange(player.transform.position.x - start.x, 50, 70);
        Assert.Equal(start.y, player.transform.position.y);
        Assert.Equal(drill.drillPositions[0], drill.drill.transform.localPosition);
        Do("hold W 1");
        Assert.Equal(drill.drillPositions[1], drill.drill.transform.localPosition);
        Assert.Equal(4, drill.drill.GetComponent<SpriteRenderer>().sortingOrder);
        start = player.transform.position;
        Do("hold A+S 30");
        Assert.InRange(Vector3.Distance(start, player.transform.position), 50, 70);
        Assert.Equal(drill.drillPositions[3], drill.drill.transform.localPosition);
    }

    [Fact]
    public void DrillingStepsWallsAndOreToFloor()
    {
        Ready();
        ClearEnemies();
        // Finds a front wall with a back wall above it and floor below it, so the player can stand
        // under it.
        var wall = Cell((x, y) => TileId(x, y) == 7 && TileId(x, y + 1) == 35 && TileId(x, y - 1) is >= 0 and < 7);
        // Centres the player on x and puts them 12 units below the wall's bottom edge, inside the
        // floor cell under it.
        player.transform.position = new Vector3(wall.x * 32 + 16, wall.y * 32 - 12);
        Do("hold W 1");
        Assert.True(Until(() => TileId(wall.x, wall.y) == 0, 300));
        // Once the front wall is drilled away, the back wall above it is redrawn as front wall 7.
        Assert.Equal(7, TileId(wall.x, wall.y + 1));

        var vein = Cell((x, y) => TileId(x, y) is 14 or 21 or 28 && TileId(x - 1, y) is >= 0 and < 7);
        int ore = TileId(vein.x, vein.y);
        // Stands at the centre of the floor cell to the left of the vein.
        player.transform.position = new Vector3(vein.x * 32 - 16, vein.y * 32 + 16);
        Do("hold D 1");
        Assert.True(Until(() => TileId(vein.x, vein.y) == 0, 300));
        var pieces = UnityEngine.Object.FindObjectsOfType<Collectible>();
        Assert.InRange(pieces.Length, 3, 5);
        // Maps ore id to piece type: (14 - 14) / 7 = 0, (21 - 14) / 7 = 1, (28 - 14) / 7 = 2.
        Assert.All(pieces, p => Assert.Equal((Collectible.CollectibleType)((ore - 14) / 7), p.collectibleType));
    }

    [Fact]
    public void PiecesFlyToThePlayerAndCount()
    {
        Ready();
        ClearEnemies();
        // Spawns pieces 60 units to the right of the player from ore id 28.
        Game.instance.resourceSpawner.SpawnResourceBasedOnTileId(player.transform.position + new Vector3(60, 0), 28);
        var piece = Find<Collectible>();
        // Counted right after the spawn; the gold check below expects each collected piece to add
        // exactly one gold.
        int count = UnityEngine.Object.FindObjectsOfType<Collectible>().Length;
        Do("wait 40");
        // After 40 frames the pieces are homing, so five more frames must bring this one closer.
        float before = Distance(piece, player.transform);
        Do("wait 5");
        Assert.True(Distance(piece, player.transform) < before);
        Assert.True(Until(() => Find<Collectible>() == null, 120));
        Do("wait 1");
        Assert.Equal(count, Game.instance.playerData.gold);
        Assert.Equal(count.ToString(), Find<HUD>().goldLabel.text);
    }

    [Fact]
    public void HudFollowsHealthAndTheCheatAddsOre()
    {
        Ready();
        ClearEnemies();
        player.GetComponent<Killable>().TakeDamage(5);
        Do("wait 1");
        // Losing 5 of 20 health sets the bar's right anchor to 15 / 20 = 0.75.
        Assert.Equal(0.75f, Find<HUD>().playerHPBar.rectTransform.anchorMax.x);
        // Holding only Q and P gives no ore; the cheat needs Q, P and B held together.
        Do("hold Q+P 1");
        Assert.Equal(0, Game.instance.playerData.iron);
        Do("hold Q+P+B 2");
        Assert.Equal(new[] { 1000, 1000, 1000 }, new[] { Game.instance.playerData.iron, Game.instance.playerData.silver, Game.instance.playerData.gold });
        // The HUD labels are read one frame after the data changes.
        Do("wait 1");
        Assert.Equal("1000", Find<HUD>().silverLabel.text);
    }

    [Fact]
    public void PauseStopsTimeUntilResumeTitleOrQuit()
    {
        Ready();
        ClearEnemies();
        Do("pause");
        Assert.Equal(0, Time.timeScale);
        var start = player.transform.position;
        Do("hold D 10");
        // With timeScale at 0, ten frames of input do not move the player.
        Assert.Equal(start, player.transform.position);
        Do("click Resume");
        Assert.Equal(1, Time.timeScale);
        // The Unity bool conversion turns a missing screen into null, so this passes only once the
        // pause screen is gone.
        Assert.Null(Find<PauseScreen>() ? "shown" : null);

        Do("pause");
        Do("click Quit");
        Assert.True(Host.quit);
        // Quit only sets the flag, so it is reset and the same pause screen can still be used for
        // Title.
        Host.quit = false;
        Do("click Title");
        // Title must restore timeScale before loading the menu, or the menu would load frozen.
        Assert.Equal(1, Time.timeScale);
        Assert.True(Until(() => Host.sceneName == "MainMenu", 70));
    }

    [Fact]
    public void RepairShowsCostsAndSpendsOnlyWhenThereIsEnough()
    {
        Ready();
        ClearEnemies();
        var bot = Lonely(r => r.GetComponent<ShootAtNearbyEnemy>() != null);
        var ui = bot.repairUI;
        player.transform.position = bot.transform.position + new Vector3(40, 0);
        // At 40 units the prompt stays hidden and at 20 it shows, with two frames given for each
        // check.
        Do("wait 2");
        Assert.False(ui.gameObject.activeSelf);
        player.transform.position = bot.transform.position + new Vector3(20, 0);
        Do("wait 2");
        Assert.True(ui.gameObject.activeSelf);
        Assert.Equal(bot.ironRequirement.ToString(), ui.ironCost.text);
        Assert.False(ui.goldContainer.activeSelf);
        Assert.True(ui.insufficientContainer.activeSelf);
        // Activating without enough ore leaves the bot broken.
        Do("activate");
        Assert.False(bot.isFunctioning);

        // One iron over the cost and silver exactly at cost, so the balances left over, 1 and 0,
        // show that exactly the cost was spent.
        Game.instance.playerData.iron = bot.ironRequirement + 1;
        Game.instance.playerData.silver = bot.silverRequirement;
        Do("wait 1");
        Assert.True(ui.purchaseContainer.activeSelf);
        Do("activate");
        Assert.True(bot.isFunctioning);
        Assert.False(ui.gameObject.activeSelf);
        Assert.Equal(1, Game.instance.playerData.iron);
        Assert.Equal(0, Game.instance.playerData.silver);

        // A prompt shared with broken repairables far away, one coming before the near one and one
        // after it, still shows for the near one and repairs it alone.
        var broken = UnityEngine.Object.FindObjectsOfType<Repairable>().Where(r => !r.isFunctioning).ToArray();
        // The near repairable is a lonely one that is neither the first nor the last broken
        // repairable in the found order.
        var near = Lonely(r => !r.isFunctioning && r != broken[0] && r != broken[^1]);
        broken[0].repairUI = near.repairUI;
        broken[^1].repairUI = near.repairUI;
        Repair(near);
        Assert.True(near.isFunctioning);
        Assert.False(broken[0].isFunctioning || broken[^1].isFunctioning);
    }

    [Fact]
    public void UpgradesApplyAndTheShipWins()
    {
        Ready();
        ClearEnemies();
        PlayerUpgrade Station(string stat) => Find<PlayerUpgrade>(u => u.statToRepair == stat);
        Repair(Station("Drill").repairable);
        // Each upgrade is checked right after its repair: drill level 2, then move speed 76.
        Assert.Equal(2, player.GetComponent<DrillController>().drillLevel);
        Repair(Station("MoveSpeed").repairable);
        Assert.Equal(76, player.GetComponent<PlayerMovement>().moveSpeed);
        // Health drops from 20 to 5, and the HP station's repair raises it to 15.
        player.GetComponent<Killable>().TakeDamage(15);
        Repair(Station("HP").repairable);
        Assert.Equal(15, player.GetComponent<Killable>().currentHealth);

        var ship = Station("Ship");
        for (int i = 0; i < 3; i++)
        {
            Repair(ship.repairable);
            // Each ship repair moves the sprite on to the next image, from images[1] up to
            // images[3].
            Assert.Same(ship.images[i + 1], ship.mySR.sprite);
        }
        // The third repair freezes the player and runs GameComplete, then the menu.
        Assert.False(player.GetComponent<PlayerMovement>().enabled);
        Assert.True(Until(() => Host.sceneName == "GameComplete", 420));
        Assert.True(Until(() => Host.sceneName == "MainMenu", 260));
    }

    [Fact]
    public void RepairedBotFollowsThePlayer()
    {
        Ready();
        ClearEnemies();
        var bot = Lonely(r => r.GetComponent<ShootAtNearbyEnemy>() == null);
        Repair(bot);
        // From 200 units away, 180 frames bring the bot to between 16 and 96 units of the player.
        player.transform.position = bot.transform.position + new Vector3(200, 0);
        Do("wait 180");
        Assert.InRange(Distance(bot, player.transform), 16, 96);

        // With the way to the player blocked, it goes along one axis at full speed.
        player.transform.position = bot.transform.position + new Vector3(300, 400);
        // The offset (18, 24) points the same 3:4 way as the player's (300, 400), so the wall sits
        // 30 units away on the direct line.
        Find<Wall>().transform.position = bot.transform.position + new Vector3(18, 24);
        Do("wait 2");
        // A speed of 50 is the bot's full speed along a single axis; the last argument is the
        // decimal precision.
        Assert.Equal(50, ((Vector3)bot.GetComponent<Rigidbody2D>().velocity).magnitude, 3);
    }

    [Fact]
    public void ShootingBotHitsAnEnemyInSight()
    {
        Ready();
        ClearEnemies();
        var bot = Lonely(r => r.GetComponent<ShootAtNearbyEnemy>() != null);
        Repair(bot);
        player.transform.position = bot.transform.position + new Vector3(600, 0);
        // The enemy is placed 60 units above the bot, with the player 600 units away.
        var enemy = Spawn(Find<LevelGenerator>().enemyPrefabs[0], bot.transform.position + new Vector3(0, 60)).GetComponent<Killable>();
        Do("wait 150");
        // After 150 frames the enemy is at 2 health and no bullet is left in the scene.
        Assert.Equal(2, enemy.currentHealth);
        Assert.True(Find<Bullet>() == null);
    }

    [Fact]
    public void EnemiesChaseBiteAndCharge()
    {
        Ready();
        ClearEnemies();
        var prefabs = Find<LevelGenerator>().enemyPrefabs;
        var killable = player.GetComponent<Killable>();
        var biter = Spawn(prefabs[0], player.transform.position + new Vector3(150, 0));
        // Waits for the first bite, which must land within 50 units and cost 5 health.
        Assert.True(Until(() => killable.currentHealth < 20, 200));
        Assert.InRange(Distance(biter.transform, player.transform), 0, 50);
        Assert.Equal(15, killable.currentHealth);
        // A second bite comes 61 frames later, taking health from 15 to 10.
        Do("wait 61");
        Assert.Equal(10, killable.currentHealth);
        UnityEngine.Object.Destroy(biter);

        var boy = Spawn(prefabs[1], player.transform.position + new Vector3(400, 0)).GetComponent<Rigidbody2D>();
        Do("wait 3");
        // Far away, the charger walks toward the player at 50 units per second.
        Assert.Equal(-50, boy.velocity.x, 3);
        boy.transform.position = player.transform.position + new Vector3(150, 0);
        int frames = 0;
        // Counts the windup frames at 150 units away, capped at 240 so the loop always ends.
        while (boy.velocity.x > -100 && frames++ < 240)
        {
            Do("wait 1");
        }
        Assert.InRange(frames, 170, 190);
        Assert.Equal(-300, boy.velocity.x, 3);
        // One windup gives one charge, and the boy stays stopped within 16 units.
        Do("wait 10");
        Assert.Equal(0, boy.velocity.x, 3);
    }

    [Fact]
    public void DrillKillsANearbyEnemy()
    {
        Ready();
        ClearEnemies();
        var drill = player.GetComponent<DrillController>();
        var enemy = Spawn(Find<LevelGenerator>().enemyPrefabs[0], drill.attackPoint.position).GetComponent<Killable>();
        Do("wait 60");
        // Sixty frames at the attack point leave the enemy at 2 health, and further drilling
        // destroys it.
        Assert.Equal(2, enemy.currentHealth);
        Assert.True(Until(() => enemy == null, 150));
    }

    [Fact]
    public void DeathLeadsToGameOverThenTheMenu()
    {
        Ready();
        ClearEnemies();
        player.GetComponent<Killable>().TakeDamage(20);
        // Lethal damage freezes the player at once, then GameOver loads, then the menu.
        Assert.False(player.GetComponent<PlayerMovement>().enabled);
        Assert.True(Until(() => Host.sceneName == "GameOver", 200));
        Assert.True(Until(() => Host.sceneName == "MainMenu", 260));
    }

    [Fact]
    public void PWritesNumberedScreenshots()
    {
        Boot();
        var folder = Directory.CreateTempSubdirectory().FullName;
        var previous = Directory.GetCurrentDirectory();
        // Screenshots are written relative to the working directory, so it is pointed at a
        // temporary folder and restored in the finally block.
        Directory.SetCurrentDirectory(folder);
        try
        {
            Do("press P");
            Do("press P");
            // Each press takes the next number, starting at 1.
            Assert.True(File.Exists(Path.Combine(folder, "screenshot1.png")));
            Assert.True(File.Exists(Path.Combine(folder, "screenshot2.png")));
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
        }
    }

    [Fact]
    public void WallLosesDrillLevelPlusOneEachSecond()
    {
        Ready();
        ClearEnemies();
        var rock = Find<Wall>();
        // One frame of D aims the drill at the first wall found, and the wall's hp is then sampled
        // at two times.
        Do("hold D 1");
        Do("wait 55");
        Assert.Equal(10, rock.hp);
        Do("wait 10");
        // Ten more frames take hp from 10 to 8.
        Assert.Equal(8, rock.hp);
    }
}
