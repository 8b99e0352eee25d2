using UnityEngine;

/// <summary>
/// Flies down along its own rotation, so a ring of rotated bullets spreads out in all directions.
/// </summary>
public class BulletEnemy : Bullet {
	protected override Vector3 Direction { get { return Vector3.down; } }
}
