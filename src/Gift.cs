/*
 * Falling pickup: while enabled it moves down each physics step; hitting a Ship collider returns
 * it to the pool and passes its type to the parent's SpaceShip, hitting a Bound collider just
 * returns it.
 */
using UnityEngine;
using System.Collections;
using Rooster;

public class Gift : MonoBehaviour
{
    public GiftType type;
    public float speed;

    private Transform trans;

    void Awake()
    {
        trans = transform;
    }

    void OnEnable()
    {
        // Restarted on every enable, so a gift reused from the pool moves again after OnDisable
        // stopped it.
        StartCoroutine("StartMove");
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator StartMove()
    {
        while (true)
        {
            yield return new WaitForFixedUpdate();
            trans.Translate(Vector3.down*speed*Time.deltaTime);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Ship"))
        {
            PoolUtils.Despawn(trans);
            col.transform.parent.GetComponent<SpaceShip>().UpdateBullet(type);
        }
        else if (col.CompareTag("Bound"))
        {
            PoolUtils.Despawn(trans);
        }
    }
}
