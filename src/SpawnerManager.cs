/*
 * Runs the level flow: Start reads the saved stage and, after the level popup, LoadLevel turns a
 * 5×7 grid from a text file into target positions. SpawnerEnemies releases them in batches of up
 * to six every five seconds; once every grid enemy has spawned, waves of one to five random active
 * enemies attack along a shared path, each starting when the last is done. When nothing tagged
 * Enemy or BulletEnemy remains, NextLevel shows an interstitial, resets shared state, and either
 * saves and loads the next stage or shows victory past MAX_LEVEL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween.Path;
using Rooster;

public class SpawnerManager : MonoBehaviour
{
    public const int MAX_LEVEL = 60;
    private static SpawnerManager instance;

    public static SpawnerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SpawnerManager>();
            }

            return instance;
        }
    }

    private int nextLevel = 1;
    private int[][] levels;
    private SelectArea[] maps;
    [HideInInspector]
    public List<EnemyPosition> levelDataList = new List<EnemyPosition>();
    private List<Enemy> enemyActiveList = new List<Enemy>();
    private List<Enemy> enemiesAttacking = new List<Enemy>();

    public List<Enemy> enemyList;
    public List<Boss> bossList;
    public List<SpawnItem> spawnList;
    public List<HOPath> pathFlies;
    public List<Transform> pathEnds;
    public List<Gift> giftList;
    public SpaceShip ship;

    private int numberEnemy;
    /// <summary>
    /// Number of filled grid cells, taken before batches drain levelDataList; compared with
    /// numberEnemy to detect the last spawn.
    /// </summary>
    private int levelCount;

    void Start()
    {
        nextLevel = GameSharePref.GetCurrentStage();
        maps = FindObjectsOfType<SelectArea>();
        UIManager.Instance.ShowLevelPopup(nextLevel, () => { LoadLevel(nextLevel); });
    }

    public void LoadLevel(int level)
    {
        var data = LevelLoader.ParserDataFromTxtFile<LevelData>("level" + level);
        if (data.IsBoss)
        {
            SpawnBoss();
            return;
        }
        levels = data.levels;
        // Grids are read as exactly 5 rows by 7 columns; zero means empty, any other value is an
        // enemy id placed at the SelectArea with that row and column.
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (levels[i][j] != 0)
                {
                    var area = maps.SingleOrDefault(d => d.row == i && d.column == j);
                    levelDataList.Add(new EnemyPosition
                    {
                        position = area.transform.position,
                        id = levels[i][j]
                    });
                }
            }
        }
        levelCount = levelDataList.Count;
        SpawnerEnemies();
    }

    public void SpawnBoss()
    {
        var boss = bossList[UnityEngine.Random.Range(0, bossList.Count)];
        PoolUtils.Spawn<Boss>(boss.transform, new Vector3(0, 7f, 0), Quaternion.identity);
        StartCoroutine("CheckNextLevel");
    }
    
    public void SpawnerEnemies()
    {
        List<EnemyPosition> enemies = new List<EnemyPosition>();
        // Takes from the front of the queue: 8 cells give a batch of 6 now and 2 five seconds
        // later, after which the empty list stops the repetition.
        int count = levelDataList.Count >= 6 ? 6 : levelDataList.Count;
        for (int i = 0; i < count; i++)
        {
            enemies.Add(levelDataList[i]);
        }

        if (levelDataList.Count > 0)
        {
            SpawnItem spawnItem = spawnList[UnityEngine.Random.Range(0, spawnList.Count)];
            HOPath path =
                spawnItem.pathList.ElementAtOrDefault(UnityEngine.Random.Range(0, spawnItem.pathList.Count));
            for (int j = 0; j < enemies.Count; j++)
            {
                Enemy en = enemyList.SingleOrDefault(d => d.id == enemies[j].id);
                // Each enemy in a batch starts 0.2 s after the previous one, all from one spawn
                // point along one path to their own grid positions.
                StartCoroutine(SpawnEnemy(en, j * 0.2f, spawnItem.spawnPoint, path, enemies[j].position));
            }
            foreach (var enemy in enemies)
            {
                levelDataList.Remove(enemy);
            }

            // ReplaySpawn calls back into this method, so batches repeat until levelDataList is
            // empty.
            StartCoroutine("ReplaySpawn");
            enemies.Clear();
        }
    }

    IEnumerator ReplaySpawn()
    {
        yield return new WaitForSeconds(5f);
        SpawnerEnemies();
    }

    IEnumerator SpawnEnemy(Enemy enemy, float time, Transform spawnPoint, HOPath path, Vector3 endPoint)
    {
        yield return new WaitForSeconds(time);
        var enm = PoolUtils.Spawn<Enemy>(enemy.transform, spawnPoint.position, Quaternion.identity);
        enm.EnemyMove(path, endPoint);
        enemyActiveList.Add(enm);
        numberEnemy++;
        // Counts across batches: with levelCount 8, the eighth spawn starts the attack phase five
        // seconds later.
        if (numberEnemy >= levelCount)
        {
            StartCoroutine("Attack");
        }
    }

    private static int count;

    IEnumerator Attack()
    {
        yield return new WaitForSeconds(5f);
        EnemyStartingAttack();
    }

    public void EnemyStartingAttack()
    {
        var enemies = enemyActiveList.Where(d => d.gameObject.activeSelf).ToList();

        if (enemies.Count <= 0)
        {
            StartCoroutine("CheckNextLevel");
            return;
        }

        // The integer overload excludes the maximum, giving 1 to 5 attackers, then capped to the
        // number still active.
        int attackCount = UnityEngine.Random.Range(1, 6);
        attackCount = attackCount > enemies.Count ? enemies.Count : attackCount;
        enemiesAttacking.Clear();
        // Stops the running poller before choosing a new wave so only one CheckEnemyFlyingAttack
        // watches enemiesAttacking.
        StopCoroutine("CheckEnemyFlyingAttack");
        // Ordering by fresh Guids shuffles the list, so Take picks a random subset.
        enemiesAttacking = enemies.OrderBy(d => Guid.NewGuid()).Take(attackCount).ToList();
        HOPath path = pathFlies[UnityEngine.Random.Range(0, pathFlies.Count)];
        for (int i = 0; i < enemiesAttacking.Count; i++)
        {
            enemiesAttacking[i].Attack(path);
        }

        StartCoroutine("CheckEnemyFlyingAttack");
    }

    IEnumerator CheckEnemyFlyingAttack()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.4f);
            // A wave is over when every attacker is inactive, i.e. back in the pool, or reports
            // IsEndAttack.
            var count = enemiesAttacking.Where(d => d.gameObject.activeSelf && !d.IsEndAttack).ToList().Count;
            if (count <= 0)
            {
                EnemyStartingAttack();
            }
        }
    }

    //check end level
    private IEnumerator CheckNextLevel()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            // Checks tags instead of the lists, so boss levels end here too and enemy bullets
            // still in flight delay the next level.
            var enms = GameObject.FindGameObjectsWithTag("Enemy");
            var bullets = GameObject.FindGameObjectsWithTag("BulletEnemy");
            if (enms.Length == 0 && bullets.Length == 0)
            {
                StartCoroutine("NextLevel");
                StopCoroutine("CheckNextLevel");
            }
        }
    }

    IEnumerator NextLevel()
    {
        yield return new WaitForSeconds(2f);
        AdmobManager.Instance.ShowInterstitial(() =>
        {
            // Invoke is not a coroutine, so StopAllCoroutines below does not cancel this request.
            Invoke("RequestAdmob", 2f);
        });

        nextLevel++;
        levelDataList.Clear();
        enemyActiveList.Clear();
        enemiesAttacking.Clear();
        numberEnemy = 0;
        // Ends pollers such as CheckEnemyFlyingAttack and ReplaySpawn that would otherwise run
        // into the next level.
        StopAllCoroutines();
        if (nextLevel > MAX_LEVEL)
        {
            UIManager.Instance.ShowVictory();
        }
        else
        {
            GameSharePref.SetCurrentStage(nextLevel);
            UIManager.Instance.ShowLevelPopup(nextLevel, () => { LoadLevel(nextLevel); });
        }
    }

    void RequestAdmob()
    {
        AdmobManager.Instance.RequestInterstitial();
    }
}
