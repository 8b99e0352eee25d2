/*
 * Builds each scene in code and registers the builder under the scene name for Engine. Engine runs
 * a builder with building set, so no Awake or OnEnable fires until the whole scene exists and
 * every field is filled in. Make is the shared helper for name, parent, local position, tag,
 * optional box collider and active state. Inactive objects made here serve as prefabs, which the
 * game clones or spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween.Path;
using Rooster;

/// <summary>
/// What the scene files would hold: the objects of each scene, their fields, and the inactive prefabs.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Register("MenuScene", Menu);
        Engine.Register("MainGame", Game);
        // The maker's more-games page is not in this project: an empty scene stands in for it.
        Engine.Register("MoreGamePotrait", () => { });
    }

    /// <summary>
    /// The parent is set before localPosition, so x and y are offsets from the parent. A width of 0
    /// adds no collider, and a height of 0 makes the box square, so width 0.2 gives a 0.2 by 0.2
    /// box.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, Transform parent = null, string tag = "Untagged",
        float width = 0, float height = 0, bool active = true)
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y);
        if (width > 0) g.AddComponent<Collider2D>().size = new Vector3(width, height > 0 ? height : width);
        g.SetActive(active);
        return g;
    }

    static void Menu()
    {
        var menu = Make("Menu").AddComponent<MenuManager>();
        menu.gridMain = Make("Main").transform;
        // Options starts at x 500, outside Screen's window of |x| < 500, so it is not counted
        // until something moves it in.
        menu.gridOption = Make("Options", 500).transform;
        menu.txtMusic = Make("Music", 0, 50, menu.gridOption).AddComponent<UILabel>();
        menu.txtSound = Make("Sound", 0, -50, menu.gridOption).AddComponent<UILabel>();
        menu.popupExit = Make("ExitPopup", active: false).AddComponent<RoosterPopupExit>();
    }

    static void Game()
    {
        // 640 x 960 pixels over a 6.4 x 9.6 world centred on 0.
        var camera = Make("Camera");
        camera.AddComponent<Camera>();
        var game = Make("GameManager").AddComponent<GameManager>();
        game.cameraGame = camera.AddComponent<tk2dCamera>();
        game.txtCoin = Make("CoinLabel", 2.5f, 4.5f).AddComponent<tk2dTextMesh>();
        // Five Life icons in a row at x -3, -2.6, -2.2, -1.8 and -1.4, all at y 4.5.
        game.lifes = Enumerable.Range(0, 5).Select(i => Make("Life", -3 + 0.4f * i, 4.5f)).ToList();

        var ui = Make("UIManager").AddComponent<UIManager>();
        // UIRoot starts inactive, so nothing under it is active in the hierarchy until something
        // activates it.
        var root = Make("UIRoot", active: false).transform;
        ui.UIRoot = root.gameObject;
        // Title at y 695 and result panels at y 1200 sit beyond Screen's 500 window, so they stay
        // off the summary until moved in.
        ui.txtLevel = Make("StageTitle", 0, 695, root).AddComponent<UILabel>();
        ui.txtChild = Make("StageText", 0, -50, ui.txtLevel.transform).AddComponent<UILabel>();
        ui.descriptions = new[] { "Here they come", "Hold the line", "Watch the skies" };
        ui.gameOver = Make("GameOver", 0, 1200, root).transform;
        ui.txtScore = Make("Score", 0, 0, ui.gameOver).AddComponent<UILabel>();
        ui.victory = Make("Victory", 0, 1200, root).transform;
        ui.txtScoreVictory = Make("Score", 0, 0, ui.victory).AddComponent<UILabel>();
        ui.setting = Make("Settings", 0, 0, root, active: false);

        var spawner = Make("SpawnerManager").AddComponent<SpawnerManager>();
        // One enemy bullet prefab per BulletType, in this order; the next line picks one by enemy
        // id minus 1.
        var bullets = new[] { BulletType.Single, BulletType.Rotate360, BulletType.Multi }.Select(type =>
        {
            var bullet = Make("BulletEnemy", tag: "BulletEnemy", width: 0.2f, active: false).AddComponent<BulletEnemy>();
            bullet.type = type;
            bullet.speed = 3;
            return bullet;
        }).ToArray();
        // Enemy1 to Enemy3 get ids 1 to 3, hp 2 and size 0.6, and fire Single, Rotate360 and Multi
        // in turn.
        spawner.enemyList = Enumerable.Range(1, 3).Select(id => Enemy<Enemy>("Enemy" + id, id, 2, 0.6f, bullets[id - 1])).ToList<Enemy>();
        spawner.enemyList[2].haveGift = true;
        // The boss has id 0, hp 40 and a 1.5 box, and shares the Single bullet.
        spawner.bossList = new List<Boss> { Enemy<Boss>("Boss", 0, 40, 1.5f, bullets[0]) };
        // Spawn points above the screen, left and right, each with a 10-point path across it.
        spawner.spawnList = new[] { -1, 1 }.Select(side => new SpawnItem
        {
            spawnPoint = Make("SpawnPoint", 2.5f * side, 6).transform,
            pathList = new List<HOPath> { Path("SpawnPath", 0, 10, i => new Vector3(side * (2.5f - 0.6f * i), 4 - 2.5f * MathF.Sin(i * MathF.PI / 9))) }
        }).ToList();
        // Cosine of the index in radians: for side 1, point 0 is (2, 1) and point 7 is about (1.5,
        // -2.5). The points are absolute, so the object's y of 1 does not move them.
        spawner.pathFlies = new[] { -1, 1 }.Select(side => Path("AttackPath", 1, 8, i => new Vector3(side * 2 * MathF.Cos(i), 1 - 0.5f * i))).ToList();
        // Three end points below the screen at y -6, at x -2, 0 and 2.
        spawner.pathEnds = new[] { -2f, 0, 2 }.Select(x => Make("PathEnd", x, -6).transform).ToList();
        // One gift prefab per GiftType except None.
        spawner.giftList = new[] { GiftType.Bullet1, GiftType.Bullet2, GiftType.BulletDouble, GiftType.BulletThree }.Select(type =>
        {
            var gift = Make("Gift", width: 0.4f, active: false).AddComponent<Gift>();
            gift.type = type;
            gift.speed = 2;
            return gift;
        }).ToList();

        // The ship is dragged by a touch collider on itself and hit through the child tagged Ship.
        var ship = spawner.ship = Make("Ship", 0, -3.8f, width: 1.2f).AddComponent<SpaceShip>();
        // The hitbox is a 0.5 box, smaller than the 1.2 touch box on the ship itself.
        Make("ShipHitbox", 0, 0, ship.transform, "Ship", 0.5f);
        // Screen prints this sprite name next to the ship's position.
        ship.shipSprite = ship.gameObject.AddComponent<tk2dSprite>();
        ship.shipSprite.SetSprite("spaceship_front");
        ship.timeMove = 8;
        // Three ship bullet prefabs with damage 1, 2 and 3, all at speed 10.
        ship.bullets = new[] { 1f, 2, 3 }.Select(damage =>
        {
            var bullet = Make("Bullet", width: 0.2f, active: false).AddComponent<Bullet>();
            bullet.damage = damage;
            bullet.speed = 10;
            return bullet;
        }).ToArray();
        // The shield is an inactive child, so it follows the ship whenever something turns it on.
        ship.protectedObj = Make("Shield", 0, 0, ship.transform, active: false);
        ship.protectedObj.AddComponent<Rotate>().speed = 3;

        // A 5 by 7 grid: columns at x -2.4 to 2.4 in steps of 0.8, rows from y 4.2 down to 1.8.
        for (int row = 0; row < 5; row++)
            for (int column = 0; column < 7; column++)
            {
                var area = Make("Area", 0.8f * (column - 3), 4.2f - 0.6f * row).AddComponent<SelectArea>();
                area.row = row;
                area.column = column;
            }
        // Four boxes frame the 6.4 by 9.6 view just outside it: the top and bottom ones have inner
        // edges at y ±4.9, the side ones at x ±3.3.
        foreach (var (x, y, width, height) in new[] { (0f, 5.4f, 8f, 1f), (0f, -5.4f, 8f, 1f), (-3.8f, 0f, 1f, 12f), (3.8f, 0f, 1f, 12f) })
            Make("Bound", x, y, tag: "Bound", width: width, height: height);
        var background = Make("Background").AddComponent<BgScroller>();
        background.scrollSpeed = 0.5f;
        // One tile matches the 9.6 world height of the view.
        background.tileSizeY = 9.6f;

        // These inactive prefabs have no field pointing to them, so a lookup by name is the only
        // way to reach them.
        Make("Coin", width: 0.4f, active: false).AddComponent<Coin>().numberCoin = 10;
        Make("[Explosion]Egg", active: false).AddComponent<Explosion>();
        Make("[Explosion]Dead", active: false).AddComponent<Explosion>();
    }

    /// <summary>
    /// Generic so that Boss shares the setup: an inactive prefab tagged Enemy with a square box of
    /// the given size and speed 6.
    /// </summary>
    static T Enemy<T>(string name, int id, float hp, float size, Bullet bullet) where T : Enemy
    {
        var enemy = Make(name, tag: "Enemy", width: size, active: false).AddComponent<T>();
        enemy.id = id;
        enemy.hp = hp;
        enemy.speed = 6;
        enemy.bullet = bullet;
        return enemy;
    }

    /// <summary>
    /// The HOPath object sits at (0, y); its points are the function applied to indices 0 to count
    /// - 1.
    /// </summary>
    static HOPath Path(string name, float y, int count, Func<int, Vector3> point)
    {
        var path = Make(name, 0, y).AddComponent<HOPath>();
        path.Points = Enumerable.Range(0, count).Select(point).ToArray();
        return path;
    }
}
