using UnityEngine;
using System.Collections;
using Rooster;

/// <summary>
/// The pooled explosion effect returns itself to the pool a moment after it appears.
/// </summary>
public class Explosion : MonoBehaviour {
	public float lifeTime = 0.5f;

	void OnEnable()
	{
		StartCoroutine("Hide");
	}

	IEnumerator Hide()
	{
		yield return new WaitForSeconds(lifeTime);
		PoolUtils.Despawn(transform);
	}
}
