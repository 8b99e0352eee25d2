/*
 * Moves a pooled coin down the screen while it is enabled; touching the ship credits numberCoin to
 * the game manager, and touching either the ship or a bound despawns it.
 */
using UnityEngine;
using System.Collections;
using Rooster;

public class Coin : MonoBehaviour {

    

    public int numberCoin;
    Transform trans;

	// Use this for initialization
    private void Awake()
    {
        trans = transform;
    }

    void OnEnable()
    {
        // Started on every enable and stopped in OnDisable, so a coin taken from the pool again
        // falls from where it was spawned.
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
            // After each physics step it moves down at 4 units per second.
            trans.Translate(Vector3.down * 4 * Time.deltaTime);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Ship"))
        {
            GameManager.Instance.UpdateCoin(numberCoin);
            PoolUtils.Despawn(trans);
        }
        else if(col.CompareTag("Bound"))
        {
            
            PoolUtils.Despawn(trans);
        }
    }
}
