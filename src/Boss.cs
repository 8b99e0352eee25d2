/*
 * Drives a boss that glides to (0, 2) over 2 s when enabled and then loops: a curved flight to a
 * random spot, one random attack pattern, a 3.2 s pause, then the next flight. The pause and the
 * bullet waves run on sequences that are not tied to trans, so DOTween.Kill(trans) in OnDisable
 * leaves them running. The activeSelf checks are what end the loop.
 */
using UnityEngine;
using DG.Tweening;
using Rooster;
public class Boss : Enemy {

	Vector3[] paths = new Vector3[3];
	Vector3 posBegin ;
	Vector3 posBullet ;

	#region PoolItem implementation

	public override void OnEnable ()
	{
		base.OnEnable ();

		posBegin.x = 0;
		posBegin.y = 2;


		trans.DOMove(posBegin, 2).OnComplete(()=>{
			Move();
		});

	}

	public override void OnDisable ()
	{
		base.OnDisable ();
		DOTween.Kill(trans);
	}

	#endregion

	public void Move()
	{

		if(!gameObject.activeSelf) return;
		posBegin.x = Random.Range(-2.5f, 2.5f);
		posBegin.y = Random.Range(1f, 3f);

		paths[0] = trans.position;
		// The Catmull-Rom curve runs from the current position through a random middle point to a
		// random end point, both inside x -2.5..2.5 and y 1..3.
		paths[1] = new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(1f, 3f));
		paths[2] = posBegin;


		trans.DOPath(paths, 1.2f, PathType.CatmullRom, PathMode.Ignore, 10, Color.green)
						.OnComplete(()=>{
							Fire();

							DOTween.Sequence()
							.AppendInterval(3.2f)
							.AppendCallback(()=>{
								Move();
							});


		});
	}

	public void Fire()
	{
		if(!gameObject.activeSelf) return;
		// rd is 0, 1 or 2 because the int overload excludes the upper bound.
		int rd = Random.Range(0, 3);
		
		switch (rd) {
		case 0:
				// The bound is redrawn at each check, giving 3 or 4 rings 0.5 s apart, each of 10
				// bullets at 36° steps around the full circle.
				for (int i = 0; i < Random.Range(3, 5); i++) {
					int index = i;
					DOTween.Sequence()
					.AppendInterval(index * 0.5f)
					.AppendCallback(()=>{
									if(!gameObject.activeSelf) return;
									for(int j = 0 ; j < 10 ; j ++)
									{
											
											posBullet.x = 0;
											posBullet.y = 0;
											posBullet.z = j*36;
											PoolUtils.Spawn<Bullet>(bullet.transform, trans.position, Quaternion.Euler(posBullet));
							}
					});
			}
			break;
			case 1:
			// Between 14 and 24 single shots go out 0.2 s apart, each turned by a random angle
			// within ±20°.
			for(int i = 0 ; i < Random.Range(14, 25) ; i++)
			{
					int index = i;

					DOTween.Sequence()
					.AppendInterval(index * 0.2f)
					.AppendCallback(()=>{
									if(!gameObject.activeSelf) return;
									posBullet.x = 0;
									posBullet.y = 0;
									posBullet.z = Random.Range(-20f, 20f);
									PoolUtils.Spawn<Bullet>(bullet.transform, trans.position, Quaternion.Euler(posBullet));
					});
			}
			break;
			
		case 2:
				for (int i = 0; i < Random.Range(14, 25); i++) {
					int index = i;
					DOTween.Sequence()
					.AppendInterval(index * 0.2f)
					.AppendCallback(()=>{
						if(!gameObject.activeSelf) return;
						// Case 2 spawns unrotated bullets at random points up to 1 unit from the
						// boss's position at that moment.
						posBullet.x = trans.position.x + Random.Range(-1, 1f);
						posBullet.y = trans.position.y + Random.Range(-1, 1f);
						posBullet.z = 0;
						PoolUtils.Spawn<Bullet>(bullet.transform, posBullet, Quaternion.identity);
					});

				
			}
			break;
		default:
			break;
		}
		
	}
}
