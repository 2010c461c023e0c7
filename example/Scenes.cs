/*
 * Builds in code the objects of each scene the game loads, and registers each builder with
 * Host.scenes under its scene name, so Register must run before the first SceneManager.LoadScene.
 * StartScene makes the Game object with its transitioner, ore spawner, enemy tracker and fresh
 * PlayerData. MainMenu holds a title and two buttons. SampleScene holds the level generator with
 * its player, bot, enemy and station prefabs, plus the camera, the HUD with its pause screen, the
 * tutorial and one rock. Prefabs come from Host.Prefab, and small helpers put each collider,
 * sprite, label or button on a new child object, while SetField fills private fields by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CreativeSpore.SuperTilemapEditor;
using OMM.RDG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What Unity's scene and prefab files would hold: the five scenes that the scripts load, with
/// their objects, prefabs and settings, built in code. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Bots and bullets get these layers below, and Register names them along with layers 9 and 11.
    /// </summary>
    public const int BotLayer = 8;
    public const int EnemyLayer = 10;
    public const int BulletLayer = 12;

    public static void Register()
    {
        LayerMask.layerNames[BotLayer] = "Bot";
        LayerMask.layerNames[9] = "FlyingBot";
        LayerMask.layerNames[EnemyLayer] = "Enemy";
        LayerMask.layerNames[11] = "ShowsOnMinimap";
        LayerMask.layerNames[BulletLayer] = "Bullet";
        // A bullet must not hit the bot that fires it.
        Physics2D.IgnoreLayerCollision(BulletLayer, BotLayer);
        // Builders are stored, not run: Host calls one when a name passed to LoadScene reaches the
        // end of a frame.
        Host.scenes["StartScene"] = StartScene;
        Host.scenes["MainMenu"] = MainMenu;
        Host.scenes["SampleScene"] = SampleScene;
        // Each of these scenes is one object carrying its script and a label with the message.
        Host.scenes["GameOver"] = () => new GameObject("GameOver").AddComponent<GameOver>().gameObject.AddComponent<TextMeshProUGUI>().text = "Game over";
        Host.scenes["GameComplete"] = () => new GameObject("GameComplete").AddComponent<GameComplete>().gameObject.AddComponent<TextMeshProUGUI>().text = "The ship is repaired: you escaped!";
    }

    private static void StartScene()
    {
        var go = new GameObject("Game");
        var game = go.AddComponent<Game>();
        // The Game fields are wired directly to components on the same object rather than looked
        // up.
        game.sceneTransitioner = go.AddComponent<SceneTransitioner>();
        game.sceneTransitioner._overlay = Add<Image>(go, "Overlay");
        // The overlay starts inactive, so Program.Show prints no fade until something activates
        // it.
        game.sceneTransitioner._overlay.gameObject.SetActive(false);
        game.resourceSpawner = go.AddComponent<ResourceSpawner>();
        // One ore prefab per type, listed Iron, Silver, Gold.
        game.resourceSpawner.resourcePrefabs = new List<GameObject> { Ore(Collectible.CollectibleType.Iron), Ore(Collectible.CollectibleType.Silver), Ore(Collectible.CollectibleType.Gold) };
        game.enemyTracker = go.AddComponent<EnemyTracker>();
        // A fresh PlayerData starts with zero iron, silver and gold.
        game.playerData = new PlayerData();
        new GameObject("StartScene").AddComponent<StartScene>();
    }

    private static void MainMenu()
    {
        var menu = new GameObject("MainMenu");
        var buttons = menu.AddComponent<ButtonsScript>();
        Label(menu, "Title", "Drill the cave, repair the ship");
        // Each listener is a ButtonsScript method, so "click play" calls OnPlayGameButton.
        Button(menu, "Play", buttons.OnPlayGameButton);
        Button(menu, "Quit", buttons.OnQuitGameButton);
    }

    private static void SampleScene()
    {
        // The level comes first, so its Start spawns the player before the others start.
        var level = new GameObject("Level");
        var generator = level.AddComponent<LevelGenerator>();
        generator.tileMap = Tilemap(level, "Tiles");
        generator.decorationMap = Tilemap(level, "Decorations");
        generator.shadowMap = Tilemap(level, "Shadows");
        generator.levelGenerationData = new LevelGenerationData
        {
            roomSet = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "RoomSet.txt"))),
            generatorData = new RandomDungeonGenerationData(),
        };
        generator.playerPrefab = Player();
        // Bot arguments are the iron and silver costs: ShootyBot costs 3 iron and 1 silver and
        // fires Bullet prefabs, while HelperBot costs 2 iron and has no gun.
        generator.botPrefabs = new List<GameObject> { Bot("ShootyBot", 3, 1, Bullet()), Bot("HelperBot", 2, 0, null) };
        generator.enemyPrefabs = new List<GameObject> { Biter(), RockBoy() };
        // Station arguments are the stage count, then the iron, silver and gold costs: the Ship
        // has four stage sprites and costs 10 iron, 5 silver and 3 gold, and Drill appears twice
        // with different costs.
        generator.shipParts = new List<GameObject>
        {
            Station("Ship", 4, 10, 5, 3),
            Station("Drill", 1, 4, 2, 0),
            Station("MoveSpeed", 1, 4, 0, 1),
            Station("HP", 1, 3, 0, 0),
            Station("Drill", 1, 6, 3, 1),
        };

        // With the MainCamera tag and an enabled Camera, this is the object Camera.main returns
        // and Program.Map centres on.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<FollowCamera>();
        camera.transform.localPosition = new Vector3(0, 0, -10);

        var hud = new GameObject("HUD").AddComponent<HUD>();
        hud.ironLabel = Label(hud.gameObject, "Iron", "");
        hud.silverLabel = Label(hud.gameObject, "Silver", "");
        hud.goldLabel = Label(hud.gameObject, "Gold", "");
        hud.playerHPBar = Add<Image>(hud.gameObject, "HP bar");
        var pause = Add<PauseScreen>(hud.gameObject, "PauseScreen");
        Label(pause.gameObject, "Paused", "Paused");
        Button(pause.gameObject, "Resume", pause.OnResume);
        Button(pause.gameObject, "Title", pause.OnReturnToTitle);
        Button(pause.gameObject, "Quit", pause.OnQuit);
        hud.pauseScreen = pause.gameObject;
        // The pause screen is deactivated only after its label and three buttons are attached, so
        // it starts hidden with everything already wired.
        pause.gameObject.SetActive(false);

        var tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
        tutorial._typewriter = Add<Typewriter>(tutorial.gameObject, "Typewriter");
        tutorial._typewriter.label = Label(tutorial._typewriter.gameObject, "Tutorial", "");
        // The minimap and its background are empty objects with no components, both starting
        // inactive.
        tutorial.minimap = new GameObject("Minimap");
        tutorial.minimap.SetActive(false);
        tutorial.minimapBG = new GameObject("MinimapBG");
        tutorial.minimapBG.SetActive(false);

        // The generator always puts the start room's 'p' at tile (29, 27); the rock stands on the
        // tile to its right.
        var rock = new GameObject("Rock") { layer = 11 };
        rock.AddComponent<Wall>().hp = 10;
        rock.AddComponent<CircleCollider2D>().radius = 12;
        // Tile (30, 27) spans 960 to 992 in x and 864 to 896 in y, so its centre is 30 * 32 + 16 =
        // 976, 27 * 32 + 16 = 880.
        rock.transform.localPosition = new Vector3(30 * 32 + 16, 27 * 32 + 16);
    }

    private static GameObject Ore(Collectible.CollectibleType type)
    {
        // The prefab is named after the enum value, such as "Iron".
        var prefab = Host.Prefab(type.ToString());
        var collectible = prefab.AddComponent<Collectible>();
        collectible.collectibleType = type;
        // sprite is a non-public field of Collectible; it gets the child object that carries the
        // SpriteRenderer.
        SetField(collectible, "sprite", Add<SpriteRenderer>(prefab, "Sprite").gameObject);
        return prefab;
    }

    private static GameObject Player()
    {
        var player = Host.Prefab("Player");
        player.tag = "Player";
        // A radius 10 circle, 20 units across, fits inside one 32-unit tile.
        Body(player, 10);
        var sprite = Sprite(player);
        var movement = player.AddComponent<PlayerMovement>();
        movement.moveSpeed = 60;
        // Host counts a behaviour as live, and sends it Update, only while it is enabled, so
        // movement stays off until something enables it.
        movement.enabled = false;
        SetField(movement, "mainSprite", sprite);
        var drill = player.AddComponent<DrillController>();
        drill.drill = Child(player, "Drill");
        // The drill head is a trigger circle of radius 6, tagged Drill, on a child that moves with
        // the player.
        drill.drill.tag = "Drill";
        drill.drill.AddComponent<SpriteRenderer>();
        var head = drill.drill.AddComponent<CircleCollider2D>();
        head.radius = 6;
        head.isTrigger = true;
        // East, North, West and South of the player, reaching into the next tile.
        drill.drillPositions = new[] { new Vector3(20, 0), new Vector3(0, 24), new Vector3(-20, 0), new Vector3(0, -16) };
        // The drill starts at the South offset, (0, -16).
        drill.drill.transform.localPosition = drill.drillPositions[3];
        drill.attackPoint = Child(drill.drill, "AttackPoint").transform;
        Add<ParticleSystem>(player, "Dust");
        player.AddComponent<AudioSource>();
        // The player has 20 health, and Killable's flashSprite is the same renderer that
        // PlayerMovement holds as mainSprite.
        var killable = player.AddComponent<Killable>();
        killable.maxHealth = 20;
        killable.flashSprite = sprite;
        return player;
    }

    private static GameObject Bot(string name, int iron, int silver, GameObject bullet)
    {
        var bot = Host.Prefab(name);
        // Register made BotLayer ignore collisions with BulletLayer, so bullets pass through bots.
        bot.layer = BotLayer;
        // Bots cost no gold.
        var repairable = Repairable(bot, iron, silver, 0);
        var follow = bot.AddComponent<FollowPlayer>();
        follow.repairable = repairable;
        follow.rigidBody = Body(bot, 10);
        follow.mainSprite = Sprite(bot);
        // Only a bot given a bullet prefab gets ShootAtNearbyEnemy, a FirePosition child and an
        // AudioSource.
        if (bullet != null)
        {
            var gun = bot.AddComponent<ShootAtNearbyEnemy>();
            gun.repairable = repairable;
            gun.bulletPrefab = bullet;
            gun.firePosition = Child(bot, "FirePosition");
            bot.AddComponent<AudioSource>();
        }
        return bot;
    }

    private static GameObject Bullet()
    {
        var bullet = Host.Prefab("Bullet");
        // Bullets get their own layer and a radius 2 body.
        bullet.layer = BulletLayer;
        bullet.AddComponent<Bullet>();
        Body(bullet, 2);
        return bullet;
    }

    private static GameObject Enemy(string name, int health)
    {
        // Both enemy kinds share this: EnemyLayer, the Enemy script and a Killable with the given
        // health.
        var enemy = Host.Prefab(name);
        enemy.layer = EnemyLayer;
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<Killable>().maxHealth = health;
        return enemy;
    }

    private static GameObject Biter()
    {
        // Biters have 3 health and a radius 10 body; the Blood particle system is a child handed
        // to BitesPlayer.
        var biter = Enemy("Biter", 3);
        var follow = biter.AddComponent<EnemyFollow>();
        follow.rigidBody = Body(biter, 10);
        follow.mainSprite = Sprite(biter);
        biter.GetComponent<Killable>().flashSprite = follow.mainSprite;
        biter.AddComponent<BitesPlayer>().particleSystem = Add<ParticleSystem>(biter, "Blood");
        biter.AddComponent<AudioSource>();
        return biter;
    }

    private static GameObject RockBoy()
    {
        // BigRockBoy has 6 health and a larger radius 14 body.
        var rockBoy = Enemy("BigRockBoy", 6);
        var boy = rockBoy.AddComponent<BigRockBoy>();
        boy.rigidBody = Body(rockBoy, 14);
        boy.mainSprite = Sprite(rockBoy);
        rockBoy.GetComponent<Killable>().flashSprite = boy.mainSprite;
        return rockBoy;
    }

    private static GameObject Station(string stat, int stages, int iron, int silver, int gold)
    {
        // A stat of "HP" gives a prefab named "HP station".
        var station = Host.Prefab(stat + " station");
        var upgrade = station.AddComponent<PlayerUpgrade>();
        upgrade.repairable = Repairable(station, iron, silver, gold);
        upgrade.statToRepair = stat;
        // Stations get a Rigidbody2D but, unlike Body, no collider.
        station.AddComponent<Rigidbody2D>();
        upgrade.mySR = Sprite(station);
        // One blank Sprite per stage, named stat plus index: the Ship's four are Ship0 to Ship3,
        // and a one-stage Drill has only Drill0.
        upgrade.images = Enumerable.Range(0, stages).Select(i => new Sprite { name = stat + i }).ToArray();
        station.AddComponent<AudioSource>();
        return station;
    }

    private static Repairable Repairable(GameObject go, int iron, int silver, int gold)
    {
        var repairable = go.AddComponent<Repairable>();
        repairable.ironRequirement = iron;
        repairable.silverRequirement = silver;
        repairable.goldRequirement = gold;
        // The repair UI is a child object with one container and one cost label per ore.
        var ui = repairable.repairUI = Add<RepairUI>(go, "RepairUI");
        ui.ironContainer = Child(ui.gameObject, "Iron");
        ui.ironCost = Label(ui.ironContainer, "Iron cost", "");
        ui.silverContainer = Child(ui.gameObject, "Silver");
        ui.silverCost = Label(ui.silverContainer, "Silver cost", "");
        ui.goldContainer = Child(ui.gameObject, "Gold");
        ui.goldCost = Label(ui.goldContainer, "Gold cost", "");
        // Two labels share the name Repair: one is the repair prompt and the other is the
        // insufficient-ore notice.
        ui.purchaseContainer = Label(ui.gameObject, "Repair", "activate to repair").gameObject;
        ui.insufficientContainer = Label(ui.gameObject, "Repair", "insufficient ore").gameObject;
        return repairable;
    }

    private static STETilemap Tilemap(GameObject level, string name)
    {
        var map = Add<STETilemap>(level, name);
        // 32-unit cells are the tile size that Program.Map divides by and the rock's position
        // multiplies by.
        map.CellSize = new Vector2(32, 32);
        return map;
    }

    private static Rigidbody2D Body(GameObject go, float radius)
    {
        // The collider goes on first, then the body, which is returned to the scripts that steer
        // it.
        go.AddComponent<CircleCollider2D>().radius = radius;
        return go.AddComponent<Rigidbody2D>();
    }

    private static SpriteRenderer Sprite(GameObject parent)
    {
        var sprite = Add<SpriteRenderer>(parent, "Sprite");
        // The Animator sits on the same child as the SpriteRenderer.
        sprite.gameObject.AddComponent<Animator>();
        return sprite;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static T Add<T>(GameObject parent, string name) where T : Component, new()
    {
        // Each component added this way lives on its own new child with the given name.
        return Child(parent, name).AddComponent<T>();
    }

    private static TextMeshProUGUI Label(GameObject parent, string name, string text)
    {
        var label = Add<TextMeshProUGUI>(parent, name);
        label.text = text;
        return label;
    }

    private static void Button(GameObject parent, string name, Action onClick)
    {
        Add<Button>(parent, name).onClick.AddListener(onClick);
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as Unity's inspector does.
    /// </summary>
    private static void SetField(object target, string field, object value)
    {
        // Only non-public instance fields are searched; a misspelled name makes GetField return
        // null, and SetValue then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
