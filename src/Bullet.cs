/*
 * Moves a pooled bullet each physics step along Direction, turned by its own rotation. It despawns
 * the bullet when it hits a bound, an enemy (player bullets only, which deal damage) or the ship
 * (BulletEnemy only, which costs a life).
 */
using UnityEngine;
using System.Collections;
using Rooster;

public class Bullet : MonoBehaviour {
	public float damage;
	public float speed;
	public BulletType type;
	protected Transform trans;
	
	private void Awake() {
		trans = transform;
	}

	#region PoolItem implementation

	public virtual void OnEnable () {
		// The loop starts again on each enable because OnDisable stops it.
		StartCoroutine("StartMove");
	}

	public virtual void OnDisable () {
		StopAllCoroutines();
	}

	#endregion

	/// <summary>
	/// Player bullets fly up the screen; the move turns with the bullet's own rotation.
	/// </summary>
	protected virtual Vector3 Direction { get { return Vector3.up; } }

	IEnumerator StartMove()
	{
		while (true)
		{
			yield return new WaitForFixedUpdate();
			trans.Translate(Direction * speed * Time.deltaTime);
		}
	}

	private void OnTriggerEnter2D (Collider2D col)
	{
		if(col.CompareTag("Bound"))
		{
			// Enemy bullets that reach a bound leave an egg explosion behind.
			if(this is BulletEnemy)
			{
				PoolUtils.Spawn<Explosion>("[Explosion]Egg", trans.position, Quaternion.identity);
			}
			PoolUtils.Despawn(trans);
		}
		else if(col.CompareTag("Enemy") && !(this is BulletEnemy)){
			

			Enemy enemy = col.GetComponent<Enemy>();
			enemy.UpdateHP(damage);
			
			PoolUtils.Despawn(trans);
		}
		else if(col.CompareTag("Ship") && this is BulletEnemy){
			col.transform.parent.GetComponent<SpaceShip>().UpdateLife();
			PoolUtils.Despawn(trans);
		}
	}


}
