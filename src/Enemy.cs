/*
 * Runs a pooled enemy through an entry flight to its formation spot, optional dive attacks that
 * sweep past the ship and come back, and random bullet bursts. It dies once hits drain HPPool.
 * OnEnable refills HPPool from hp and clears IsEndAttack, so a reused instance starts fresh.
 * EnemyMove should run before Attack, because the attack's return leg flies to the endPoint that
 * EnemyMove stored.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using Holoville.HOTween.Path;
using System;
using Rooster;


public class Enemy : MonoBehaviour {

	public int id;
	public float hp;
	public float speed;
	public Bullet bullet;
	public bool haveGift;
	
	public float HPPool{get;set;}
	public bool IsEndAttack{get;set;}
	
	Vector3 endPoint;
	Vector3 pointBack;
	Vector3[] vPath = new Vector3[2];

	#region Comp
	protected Transform trans;
	Tweener tween;
	Vector3 angleBullet;
	#endregion

	private void Awake () {
		this.trans = this.transform;
	}

	#region PoolItem interface

	public virtual void OnEnable () {
		HPPool = hp;
		IsEndAttack = false;
	}
	
	public virtual void OnDisable () {
		
		DOTween.Kill(trans);
		StopAllCoroutines();
	}

	#endregion
    
    public void EnemyMove(HOPath path, Vector3 endPoint)
    {
		this.endPoint = endPoint;
		trans.DOPath(path.Points, 3.5f, PathType.CatmullRom, PathMode.Ignore, 10, Color.green)
			.SetEase(Ease.Linear)
				.OnWaypointChange((int way)=>{
					// The waypoint is Points.Length / 4 in integer division, so 10 points fire at
					// waypoint 2. An rd of 7, 8 or 9 out of 0..9 gives a 30% chance.
					if(way == Mathf.RoundToInt(path.Points.Length/4))
					{
						int rd = UnityEngine.Random.Range(0, 10);
						if(rd > 6) Fire();
					}
				})
				.OnComplete(()=>{
					vPath[0] = transform.position;
					vPath[1] = endPoint;
					trans.DOPath(vPath, 1f, PathType.CatmullRom, PathMode.Ignore, 10, Color.green)
					.SetEase(Ease.Linear)
					.OnComplete(()=>{
						
					});
			
		    });
    }

	public void Attack(HOPath pathFly)
	{
		Attack(pathFly, null);
	}

	public void Attack(HOPath pathFly, Action callback)
	{
		IsEndAttack = false;
		StartCoroutine(EnemyAttack(pathFly, callback));
	}

	IEnumerator EnemyAttack(HOPath pathFly, Action callback)
	{
		yield return new WaitForSeconds(1);
		List<Vector3> list = new List<Vector3>();
		list.Add(trans.position);
		list.Add(pathFly.transform.position);
		list.AddRange(pathFly.Points);
		// The ship position is read once here, so the dive aims where the ship was at launch and
		// then exits through a random entry of pathEnds.
		list.Add(SpawnerManager.Instance.ship.transform.position);
		list.Add(SpawnerManager.Instance.pathEnds[UnityEngine.Random.Range(0, SpawnerManager.Instance.pathEnds.Count)].position);
		// speed is the tween duration in seconds, so a larger value gives a slower dive.
		tween = trans.DOPath(list.ToArray(), speed, PathType.CatmullRom, PathMode.Ignore, 10, Color.cyan)
				.SetEase(Ease.Linear)
				.OnWaypointChange((int way)=>{
					// The enemy fires once, at waypoint list.Count / 6 in integer division; an
					// 8-point list fires at waypoint 1.
					if(way == Mathf.RoundToInt(list.Count/6))
					{
						Fire();	
					}
				})
				.OnComplete(()=>{
					// The enemy is placed at y 6 on the same x and flies back to endPoint in 1 s.
					// IsEndAttack and the callback then tell the caller the dive is over.
					pointBack.x = trans.position.x;
					pointBack.y = 6;
					trans.position = pointBack;
					
					vPath[0] = pointBack;
					vPath[1] = endPoint;
					trans.DOPath(vPath, 1, PathType.CatmullRom, PathMode.Ignore, 10, Color.cyan)
					.SetEase(Ease.Linear)
					.OnComplete(()=>{
						IsEndAttack = true;
						if(callback != null) callback();
					});
		});
	}
	
	public void UpdateHP(float damage)
	{
		HPPool -= damage;
		// At zero or below, the enemy drops a random gift from giftList when haveGift is set,
		// otherwise a coin. It then plays the death effects and returns to the pool.
		if(HPPool <= 0)
		{
			if(haveGift){
				Gift gift = SpawnerManager.Instance.giftList[UnityEngine.Random.Range(0, SpawnerManager.Instance.giftList.Count)];
				PoolUtils.Spawn<Gift>(gift.transform, trans.position, Quaternion.identity);
			}
			else{
				PoolUtils.Spawn<Coin>("Coin", trans.position, Quaternion.identity);
			}
			PoolUtils.Spawn<Explosion>("[Explosion]Dead", trans.position, Quaternion.identity);
			DOTween.Kill(trans);
			PoolUtils.Despawn(trans);
			Rooster.SoundManager.Instance.PlaySound("unit_soldier_death_03");
            Rooster.SoundManager.Instance.PlaySound("explosion_large_01");
		}
	}

	public void Fire()
	{
		// Rotate360 fires a ring of 10 bullets 36° apart, and Single fires one bullet within ±20°
		// of its default heading. Multi fires 6 unrotated bullets scattered up to 1 unit around
		// the enemy.
		if(bullet.type == BulletType.Rotate360)
		{
			for(int i = 0 ; i < 10 ; i ++)
			{
				
				angleBullet.x = 0;
				angleBullet.y = 0;
				angleBullet.z = i*36;
				PoolUtils.Spawn<Bullet>(bullet.transform, trans.position, Quaternion.Euler(angleBullet));
			}
		}
		else if(bullet.type ==  BulletType.Single)
		{
			angleBullet.x = 0;
			angleBullet.y =0;
			angleBullet.z = UnityEngine.Random.Range(-20f, 20f);
			PoolUtils.Spawn<Bullet>(bullet.transform, trans.position, Quaternion.Euler(angleBullet));
		}
		else if(bullet.type ==  BulletType.Multi)
		{
			
			for(int i = 0 ; i < 6 ; i ++)
			{
				angleBullet.x = trans.position.x + UnityEngine.Random.Range(-1f, 1f);
				angleBullet.y = trans.position.y + UnityEngine.Random.Range(-1f, 1f);
				angleBullet.z = 0;
				PoolUtils.Spawn<Bullet>(bullet.transform, angleBullet, Quaternion.identity);
				
			}
		}
	}

	private void OnTriggerEnter2D (Collider2D col)
	{

		// Contact costs a life through the SpaceShip on the collider's parent; the enemy itself
		// stays in play.
		if(col.CompareTag("Ship")){
			col.transform.parent.GetComponent<SpaceShip>().UpdateLife();
		}
	}
}
