/*
 * Drives the game without a window through Program and Engine. Each test resets PlayerPrefs and
 * starts the menu, then sends tap, key, drag and wait commands or steps single frames, and checks
 * both the text screen that Program returns and the state of components. The helpers find live
 * pooled clones by name, find the grid cell nearest each enemy, and spawn bullets or gifts from
 * the pool to set up hits on purpose. The tests share static state (the PlayerPrefs path,
 * Time.timeScale, Console output and the singletons), so the assembly attribute turns off parallel
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using Rooster;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty PlayerPrefs file and the menu as the start builds it, then presses and waits as a user would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects everything the game writes to the Console once the constructor redirects it; tests
    /// search it for printed names such as the clip names checked below.
    /// </summary>
    readonly StringWriter output = new();

    public GameTests()
    {
        // A fixed temp file, deleted here, makes each test see a first launch; timeScale is reset
        // in case an earlier test left it changed.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "spaceshooter-test-prefs");
        File.Delete(PlayerPrefs.path);
        Time.timeScale = 1;
        // The redirect has to come before Program.Start so the start-up output reaches the writer
        // too.
        Console.SetOut(output);
        Program.Start();
    }

    static string Do(string command) => Program.Do(command);
    static void Wait(float seconds) => Engine.Run(seconds);
    /// <summary>
    /// Pool instances carry the "(Clone)" suffix, and inactive ones (despawned back to the pool)
    /// are skipped, so only live objects are returned.
    /// </summary>
    static T[] Active<T>(string name) => Engine.objects.Where(g => g.activeInHierarchy && g.name == name + "(Clone)").Select(g => g.GetComponent<T>()).ToArray();
    static Enemy[] Enemies => Object.FindObjectsOfType<Enemy>();
    /// <summary>
    /// Returns the SelectArea position nearest the enemy in the x-y plane; on a tie, OrderBy keeps
    /// the first one found.
    /// </summary>
    static Vector3 Cell(Enemy e) => Object.FindObjectsOfType<SelectArea>().Select(a => a.transform.position).OrderBy(p => Distance(p, e.transform.position)).First();
    /// <summary>
    /// Planar distance; z is ignored on purpose so that depth offsets don't affect cell matching.
    /// </summary>
    static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    /// <summary>
    /// The stage must be saved before the tap, because play loads the saved stage; fire false sets
    /// SpaceShip.stop so the ship doesn't shoot.
    /// </summary>
    static SpaceShip Play(int stage, bool fire = true)
    {
        GameSharePref.SetCurrentStage(stage);
        Do("tap OnClickPlay");
        SpaceShip.stop = !fire;
        return SpawnerManager.Instance.ship;
    }

    /// <summary>
    /// Spawns a pooled copy of the given bullet at a point, turned by angle degrees about z, so a
    /// hit can be set up without waiting for natural fire.
    /// </summary>
    static Bullet Shoot(Bullet bullet, Vector3 at, float angle = 0) => PoolUtils.Spawn<Bullet>(bullet.transform, at, Quaternion.Euler(new Vector3(0, 0, angle)));
    /// <summary>
    /// The first enemy prefab's bullet serves as the enemy bullet in every test.
    /// </summary>
    static Bullet EnemyBullet => SpawnerManager.Instance.enemyList[0].bullet;

    [Fact]
    public void FirstLaunchSwitchesOnAndLaterLaunchKeepsSwitches()
    {
        // A fresh prefs file means stage 1 and the first-launch flag set.
        Assert.Equal(1, GameSharePref.GetCurrentStage());
        Assert.True(GameSharePref.IsFirst);
        Assert.Equal("MenuScene | Music : On, Sound : On | Main 1", Program.Screen());
        Assert.Contains("rainforest", output.ToString());
        // With sound switched off and stage 4 saved, a second Start must keep both instead of
        // resetting them.
        Do("tap OnClickSound");
        GameSharePref.SetCurrentStage(4);
        Assert.Contains("Music : On, Sound : Off", Program.Start());
        Assert.Equal(4, GameSharePref.GetCurrentStage());
    }

    [Theory]
    [InlineData("OnClickMusic", "Music", "music_on")]
    [InlineData("OnClickSound", "Sound", "sound_on")]
    public void SwitchFlipsLabelAndSetting(string button, string label, string key)
    {
        // Each tap flips the switch and stores it as 0 or 1 under its key.
        Assert.Contains(label + " : Off", Do("tap " + button));
        Assert.Equal(0, PlayerPrefs.GetInt(key));
        Assert.Contains(label + " : On", Do("tap " + button));
        Assert.Equal(1, PlayerPrefs.GetInt(key));
    }

    [Fact]
    public void OptionsAndBackSlideThePanelsOverOneSecond()
    {
        var menu = MenuManager.Instance;
        Do("tap OnClickOptions");
        Wait(0.5f);
        // Halfway through the one-second slide, the options grid is between its off-screen x of
        // 500 and its resting place.
        Assert.InRange(menu.gridOption.localPosition.x, 100, 400);
        Assert.EndsWith("| Options 1", Do("wait 0.5"));
        Assert.Equal(-500, menu.gridMain.localPosition.x);
        Do("tap OnBackMain");
        Assert.EndsWith("| Main 1", Do("wait 1"));
        Assert.Equal(500, menu.gridOption.localPosition.x);
    }

    [Theory]
    [InlineData("OnClickPlay", "MainGame")]
    [InlineData("OnClickMoreGame", "MoreGamePotrait")]
    public void ButtonOpensItsScene(string button, string scene) => Assert.StartsWith(scene, Do("tap " + button));

    [Fact]
    public void EscapeInTheMenuOpensTheExitPopup() => Assert.EndsWith("Main 1, ExitPopup 1", Do("key Escape"));

    [Fact]
    public void GameStartsWithTheSavedStagePopupThenLoadsIt()
    {
        var screen = Do("tap OnClickPlay");
        Assert.Contains("rainforest", output.ToString());
        Assert.StartsWith("MainGame | 0, Stage 1, ", screen);
        Assert.Contains(UIManager.Instance.txtChild.text, UIManager.Instance.descriptions);
        Assert.Contains("Life 5", screen);
        // The stage popup is gone after 3.2 s, and enemies appear within one more second.
        Assert.DoesNotContain("Stage", Do("wait 3.2"));
        Wait(1);
        Assert.NotEmpty(Enemies);
    }

    [Fact]
    public void WavesOfAtMostSixEndAtTheirCells()
    {
        // Firing is off so that none die; on stage 24 the counts go 6, 12, 15, which means waves
        // of six, six and three about five seconds apart.
        Play(24, fire: false);
        Wait(4.5f);
        Assert.Equal(6, Enemies.Length);
        Wait(5);
        Assert.Equal(12, Enemies.Length);
        Wait(5);
        Assert.Equal(15, Enemies.Length);
        Wait(3.7f);
        // After the last wave settles, each enemy must sit on its nearest cell, the level24 grid
        // at that cell's row and column must hold the enemy's id, and no two enemies may share a
        // cell.
        var grid = LevelLoader.ParserDataFromTxtFile<LevelData>("level24").levels;
        foreach (var enemy in Enemies)
        {
            // Single with exact Equals relies on each cell position being unique.
            var area = Object.FindObjectsOfType<SelectArea>().Single(a => a.transform.position.Equals(Cell(enemy)));
            Assert.True(Distance(Cell(enemy), enemy.transform.position) < 0.01f);
            Assert.Equal(grid[area.row][area.column], enemy.id);
        }
        Assert.Equal(15, Enemies.Select(Cell).Distinct().Count());
    }

    [Fact]
    public void AttackRunFliesThroughTheShipAndReturnsToTheCells()
    {
        var ship = Play(1, fire: false);
        Wait(9);
        // At 9 s every enemy is resting, so these positions are the cells they must return to.
        var cells = Enemies.ToDictionary(e => e, e => e.transform.position);
        bool Away(Enemy e) => Distance(e.transform.position, cells[e]) > 0.05f;
        // Steps up to 100 frames until some enemy has moved more than 0.05 from its cell, which
        // marks the start of an attack run.
        for (int frame = 0; frame < 100 && !Enemies.Any(Away); frame++) Engine.Frame();
        var target = ship.transform.position;
        var attackers = Enemies.Where(Away).ToArray();
        Assert.InRange(attackers.Length, 1, 3);
        bool through = false;
        // Frame() runs after the check, so the first test uses the current frame; the ship doesn't
        // move, so its start position stays valid as the target.
        for (int frame = 0; frame < 400 && !through; frame++, Engine.Frame())
            through = attackers.Any(e => Distance(e.transform.position, target) < 0.3f);
        Assert.True(through);
        // Waits up to 500 frames for IsEndAttack, then each attacker must be back within 0.05 of
        // its cell.
        for (int frame = 0; frame < 500 && !attackers.All(e => e.IsEndAttack); frame++) Engine.Frame();
        Assert.All(attackers, e => Assert.False(Away(e)));
    }

    [Fact]
    public void ShipFiresVolleysAndIsDraggedSideways()
    {
        var ship = Play(1);
        Wait(0.9f);
        // Within 0.9 s the ship has 2 or 3 bullets alive, and at least one has climbed above y =
        // -2.
        Assert.InRange(Active<Bullet>("Bullet").Length, 2, 3);
        Assert.Contains(Active<Bullet>("Bullet"), b => b.transform.position.y > -2);
        // While being dragged the ship shows its front sprite; a 100-pixel drag lands it between x
        // = -2.3 and -1.9.
        Assert.Contains("spaceship_front", Do("drag 100"));
        Assert.InRange(ship.transform.position.x, -2.3f, -1.9f);
        // Holding the mouse across two frames and moving it 400 pixels right switches the ship to
        // its right-bank sprite.
        Input.mousePosition = new Vector3(100, 100);
        Input.mouseHeld = true;
        Engine.Frame();
        Input.mousePosition = new Vector3(500, 100);
        Engine.Frame();
        Assert.Equal("spachip_right", ship.shipSprite.spriteName);
        Input.mouseHeld = false;
    }

    [Fact]
    public void EnemyShotDownDropsAndExplodes()
    {
        Play(1);
        // Steps up to 500 frames for the death clip; the explosion clip must be the very next line
        // printed.
        for (int frame = 0; frame < 500 && !output.ToString().Contains("unit_soldier_death_03"); frame++) Engine.Frame();
        Assert.Contains("unit_soldier_death_03" + Environment.NewLine + "explosion_large_01", output.ToString());
        // Stage 1 has three enemies, so one death leaves two and drops exactly one coin or gift.
        Assert.Equal(2, Enemies.Length);
        Assert.Single(Active<Coin>("Coin").Concat<Component>(Active<Gift>("Gift")));
        var explosions = Active<Explosion>("[Explosion]Dead");
        Assert.NotEmpty(explosions);
        // Death explosions deactivate themselves within 0.52 s.
        Wait(0.52f);
        Assert.All(explosions, e => Assert.False(e.gameObject.activeSelf));
    }

    [Fact]
    public void CoinCaughtByTheShipAddsToTheTotal()
    {
        Play(1, fire: false);
        Wait(8);
        // Damage equal to hp kills the id-1 enemy; its coin falls onto the idle ship, and the
        // screen and totalCoin both show 10.
        var enemy = Enemies.Single(e => e.id == 1);
        enemy.UpdateHP(enemy.hp);
        Assert.Contains("| 10 |", Do("wait 2"));
        Assert.Equal(10, GameManager.Instance.totalCoin);
    }

    [Fact]
    public void GiftsChangeTheVolleyUntilALifeIsLost()
    {
        var ship = Play(1);
        var gifts = SpawnerManager.Instance.giftList;
        // Spawns the gifts just above the ship so it catches them, clears the bullets fired in the
        // meantime, and waits 0.42 s for a fresh volley. It returns the distinct x offsets from
        // the ship, rounded to 0.1 and sorted, followed by the distinct damage values; for example
        // {0, 1} means one column on the ship's x with damage 1.
        float[] Volley(params Gift[] caught)
        {
            foreach (var gift in caught) PoolUtils.Spawn<Gift>(gift.transform, ship.transform.position + Vector3.up, Quaternion.identity);
            Wait(1);
            foreach (var b in Active<Bullet>("Bullet")) PoolUtils.Despawn(b.transform);
            Wait(0.42f);
            var bullets = Active<Bullet>("Bullet");
            return bullets.Select(b => MathF.Round(b.transform.position.x - ship.transform.position.x, 1)).Distinct().OrderBy(x => x)
                .Concat(bullets.Select(b => b.damage).Distinct()).ToArray();
        }
        Assert.Equal(new[] { 0, 1f }, Volley());
        // Gifts 0 and 2 give two columns at ±0.4 with damage 2; gifts 1 and 3 then give three
        // columns with damage 3.
        Assert.Equal(new[] { -0.4f, 0.4f, 2 }, Volley(gifts[0], gifts[2]));
        Assert.Equal(new[] { -0.4f, 0, 0.4f, 3 }, Volley(gifts[1], gifts[3]));
        // Losing a life puts the volley back to a single column with damage 1.
        ship.UpdateLife();
        Wait(3);
        Assert.Equal(new[] { 0, 1f }, Volley());
    }

    [Fact]
    public void EnemyBulletsCostLivesUntilGameOver()
    {
        var ship = Play(1, fire: false);
        Wait(4);
        // Five rounds for five lives. Two shots landing together cost one life and put the ship
        // back at y = -8. A single shot 4.2 s later must leave totalLife unchanged.
        for (int life = 4; life >= 0; life--)
        {
            Shoot(EnemyBullet, ship.transform.position);
            Shoot(EnemyBullet, ship.transform.position);
            Wait(0.1f);
            Assert.Equal(-8, ship.transform.position.y);
            Assert.Equal(life, GameManager.Instance.lifes.Count);
            Wait(4.2f);
            Shoot(EnemyBullet, ship.transform.position);
            Wait(0.1f);
            Assert.Equal(life, GameManager.Instance.totalLife);
            Wait(0.4f);
        }
        Wait(1);
        // Game over slides its panel to y = 65 with a score of 0 and removes the enemies; Escape
        // then No keeps the game-over panel.
        Assert.Equal(65, UIManager.Instance.gameOver.localPosition.y);
        Assert.Contains("Total Score : 0", Program.Screen());
        Assert.Empty(Enemies);
        Do("key Escape");
        Assert.EndsWith("GameOver 1", Do("tap OnClickNo"));
    }

    [Fact]
    public void EnemiesFireInThreePatterns()
    {
        Play(1, fire: false);
        Wait(8);
        // Ordered by id, each enemy fires once after earlier enemy bullets are cleared. Rotate360
        // must give ten bullets 36° apart, and Multi six unrotated bullets within 1.5 of the
        // enemy.
        foreach (var enemy in Enemies.OrderBy(e => e.id))
        {
            foreach (var b in Active<Bullet>("BulletEnemy")) PoolUtils.Despawn(b.transform);
            enemy.Fire();
            var bullets = Active<Bullet>("BulletEnemy");
            var angles = bullets.Select(b => b.transform.rotation.eulerAngles.z).ToArray();
            if (enemy.bullet.type == BulletType.Single) Assert.True(bullets.Length == 1 && Math.Abs(angles[0]) <= 20);
            if (enemy.bullet.type == BulletType.Rotate360) Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 36f), angles.OrderBy(a => a));
            if (enemy.bullet.type == BulletType.Multi) Assert.True(bullets.Length == 6 && angles.All(a => a == 0) && bullets.All(b => Distance(b.transform.position, enemy.transform.position) < 1.5f));
            var before = bullets.Select(b => b.transform.position).ToArray();
            Wait(0.1f);
            // Every bullet must move 0.3 in 0.1 s, to two decimals, whatever its pattern.
            Assert.All(bullets.Zip(before), p => Assert.Equal(0.3f, Distance(p.First.transform.position, p.Second), 2));
        }
    }

    [Fact]
    public void BulletsHitOnlyTheOtherSideAndDeadEnemiesDropGiftOrCoin()
    {
        var ship = Play(1, fire: false);
        Wait(8);
        var enemies = Enemies;
        int lives = GameManager.Instance.totalLife;
        // One enemy bullet on each enemy plus one ship bullet on the ship: after a frame none has
        // hit, since bullets only strike the other side.
        var shots = enemies.Select(e => Shoot(EnemyBullet, e.transform.position)).Append(Shoot(ship.bullets[0], ship.transform.position)).ToArray();
        Engine.Frame();
        Assert.All(shots, b => Assert.True(b.gameObject.activeSelf));
        Assert.All(enemies, e => Assert.Equal(e.hp, e.HPPool));
        Assert.Equal(lives, GameManager.Instance.totalLife);
        // hp + 1 kills each of the three enemies; exactly one gift drops, at the position of the
        // enemy whose haveGift is set, and the other two drop coins.
        foreach (var enemy in enemies) enemy.UpdateHP(enemy.hp + 1);
        Assert.Single(Active<Gift>("Gift"));
        Assert.Equal(enemies.Single(e => e.haveGift).transform.position, Active<Gift>("Gift")[0].transform.position);
        Assert.Equal(2, Active<Coin>("Coin").Length);
    }

    [Fact]
    public void StageClearsOnlyWhenNoEnemyBulletIsLeft()
    {
        Play(1, fire: false);
        Wait(4);
        // Kills every enemy at 4 s. A stray enemy bullet fired at 9 s keeps the stage at 1 for 3.4
        // s, and the Stage 2 popup comes 2.6 s later.
        foreach (var enemy in Enemies) enemy.UpdateHP(enemy.hp);
        Wait(5);
        Shoot(EnemyBullet, new Vector3(2, 4.5f));
        Wait(3.4f);
        Assert.Equal(1, GameSharePref.GetCurrentStage());
        Assert.Contains("Stage 2", Do("wait 2.6"));
        Assert.Equal(2, GameSharePref.GetCurrentStage());
    }

    [Fact]
    public void BossFliesInFiresAndEndsTheStage()
    {
        // On stage 10 the boss arrives within 0.7 of (0, 2) after about 5 s.
        Play(10, fire: false);
        Wait(5.06f);
        var boss = Assert.IsType<Boss>(Enemies.Single());
        Assert.InRange(Distance(boss.transform.position, new Vector3(0, 2)), 0, 0.7f);
        Wait(1.4f);
        // A bullet placed beside a bound meets it at once and leaves an egg there.
        Assert.NotEqual(0, Active<Bullet>("BulletEnemy").Length + Active<Explosion>("[Explosion]Egg").Length);
        // After the boss is killed and its bullets cleared, no new bullets appear, and 11 s later
        // the saved stage has moved on to 11.
        boss.UpdateHP(boss.hp);
        foreach (var b in Active<Bullet>("BulletEnemy")) PoolUtils.Despawn(b.transform);
        Wait(1);
        Assert.Empty(Active<Bullet>("BulletEnemy"));
        Wait(11);
        Assert.Equal(11, GameSharePref.GetCurrentStage());
    }

    [Fact]
    public void ClearingTheLastStageShowsVictory()
    {
        // Stage 60 is the last one: clearing it shows the victory panel at y = 65 with the coin
        // total, leaves the saved stage at 60 and removes the ship's bullets.
        Play(60);
        Wait(5.2f);
        Enemies.Single().UpdateHP(1000);
        Wait(12);
        Assert.Equal(65, UIManager.Instance.victory.localPosition.y);
        Assert.Contains("Total Score : " + GameManager.Instance.totalCoin, Program.Screen());
        Assert.Equal(60, GameSharePref.GetCurrentStage());
        Wait(1);
        Assert.Empty(Active<Bullet>("Bullet"));
    }

    [Fact]
    public void PauseHoldsTheGameNoResumesYesAndBackReturnToMenu()
    {
        Play(1);
        Wait(4);
        // Escape during play opens Settings and freezes both Time.time and enemy positions until
        // No resumes.
        Assert.Contains("Settings 1", Do("key Escape"));
        var positions = Enemies.Select(e => e.transform.position).ToArray();
        float time = Time.time;
        Wait(2);
        Assert.Equal(positions, Enemies.Select(e => e.transform.position));
        Assert.Equal(time, Time.time);
        Assert.DoesNotContain("Settings", Do("tap OnClickNo"));
        Wait(0.5f);
        Assert.NotEqual(positions, Enemies.Select(e => e.transform.position));
        Do("key Escape");
        // Yes returns to the menu with timeScale back at 1; Back in the game also returns there.
        Assert.StartsWith("MenuScene", Do("tap OnClickYes"));
        Assert.Equal(1, Time.timeScale);
        Do("tap OnClickPlay");
        Assert.StartsWith("MenuScene", Do("tap OnClickBack"));
    }

    [Fact]
    public void BackgroundScrollsAndWrapsAndShieldSpins()
    {
        var ship = Play(1, fire: false);
        // UpdateLife brings up the shield, whose z angle must drop by more than 50° within 0.5 s.
        ship.UpdateLife();
        Wait(1.1f);
        float angle = ship.protectedObj.transform.localRotation.eulerAngles.z;
        Wait(0.5f);
        Assert.True(ship.protectedObj.transform.localRotation.eulerAngles.z < angle - 50);
        var background = Object.FindObjectOfType<BgScroller>().transform;
        float last = background.position.y, drops = 0;
        // Over 1100 frames the background stays between y = 0 and 9.6, and each fall in y counts
        // as a wrap; one or two wraps are expected.
        for (int frame = 0; frame < 1100; frame++, Engine.Frame())
        {
            Assert.InRange(background.position.y, 0, 9.6f);
            if (background.position.y < last) drops++;
            last = background.position.y;
        }
        Assert.InRange(drops, 1, 2);
    }

    [Fact]
    public void SavedStageAndFirstLaunchMarkPersistAcrossRuns()
    {
        GameSharePref.SetCurrentStage(7);
        // A second run: the first-launch mark keeps the menu from resetting the stage to 1.
        Program.Start();
        Assert.Contains("Stage 7", Do("tap OnClickPlay"));
    }
}
