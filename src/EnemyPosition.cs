/*
 * A plain holder pairing a position with an id, with no behaviour.
 */
using UnityEngine;

public class EnemyPosition
{
    public Vector3 position;
    public int id;
}
