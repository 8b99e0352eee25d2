public class BulletEnemy : Bullet {
}
