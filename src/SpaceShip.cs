/*
 * The player ship fires pooled bullets on a timer, follows a mouse or touch drag sideways, and
 * handles power-ups and death. Each volley in Update spawns one, two or three bullets from
 * bullets[bulletType], depending on giftType. UpdateBullet changes these two values and UpdateLife
 * resets them on a hit. A death moves the ship off screen, and NextLife then tweens it back to the
 * position saved in Awake while it stays protected.
 */
using UnityEngine;
using System.Collections;
using Rooster;
using DG.Tweening;


public class SpaceShip : MonoBehaviour {

    /// <summary>
    /// This flag is static, so every ship shares it. Awake clears it and UIManager.ShowVictory sets
    /// it to halt firing.
    /// </summary>
    static public bool stop;
    Vector3 offset;				// Offset from the touch point that we're not going to move the object to
    Camera cameraMain;				// Cache our camera reference
    tk2dCamera cmr;

    public float fireRate = 0.4f;
    public tk2dSprite shipSprite;
    public float timeMove;
    public Bullet[] bullets;
    public GameObject protectedObj;

    Transform trans;
    float nextTime;
    int bulletType;
    GiftType giftType;
    Vector3 bulletTrans;

    bool IsProtected;
    /// <summary>
    /// Holds the position recorded in Awake, which NextLife returns the ship to after a death.
    /// </summary>
    Vector3 currentPos;

    private void Awake()
    {
        trans = transform;
        cmr = GameManager.Instance.cameraGame;
        cameraMain = cmr.GetComponent<Camera>();
        currentPos = trans.position;
        stop = false;
    }

    void Update()
    {
        // With fireRate 0.4, at most 2.5 volleys are fired per second.
        if (Time.time > nextTime && !stop)
        {
            nextTime = Time.time + fireRate;
            // Spread bullets are spaced 0.4 units apart at the ship's height. Once UpdateBullet
            // sets index 2, bullets must hold at least three prefabs.
            if(giftType == GiftType.BulletDouble)
            {
                bulletTrans.x = trans.position.x - 0.4f;
                bulletTrans.y = trans.position.y;
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, bulletTrans, Quaternion.identity);
                bulletTrans.x = trans.position.x + 0.4f;
                bulletTrans.y = trans.position.y;
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, bulletTrans, Quaternion.identity);
            }
            else if(giftType == GiftType.BulletThree)
            {
                bulletTrans.x = trans.position.x - 0.4f;
                bulletTrans.y = trans.position.y;
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, bulletTrans, Quaternion.identity);
                bulletTrans.x = trans.position.x;
                bulletTrans.y = trans.position.y;
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, bulletTrans, Quaternion.identity);
                bulletTrans.x = trans.position.x + 0.4f;
                bulletTrans.y = trans.position.y;
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, bulletTrans, Quaternion.identity);
            }
            else
            {
                PoolUtils.Spawn<Bullet>(bullets[bulletType].transform, transform.position, Quaternion.identity);
            }
        }
    }

    void OnMouseDown()
    {
        // Grab a reference offset vector between the object's position and the touch input    

        offset = transform.position - cameraMain.ScreenToWorldPoint(Input.mousePosition);

    }

    void OnMouseDrag()
    {
        // This local is separate from the currentPos field. Pinning y to the ship's own y keeps
        // dragging horizontal, and offset stops the ship from snapping its grab point to the
        // cursor.
        Vector3 currentPos = cameraMain.ScreenToWorldPoint(Input.mousePosition) + new Vector3(offset.x, offset.y, 0);
        currentPos.z = 0;
        currentPos.y = transform.position.y;
        if (currentPos.x < trans.position.x)
        {
            shipSprite.SetSprite("spaceship_left");
        }
        if(currentPos.x > trans.position.x)
        {
            shipSprite.SetSprite("spachip_right");
        }

        // This comparison runs after the left/right checks, so a gap that rounds away wins: 1.24
        // and 1.16 both round to 1.2, which shows the front sprite.
        if(System.Math.Round(currentPos.x, 1) ==  System.Math.Round(trans.position.x,1))
        {
            shipSprite.SetSprite("spaceship_front");
        }
        // Lerp a move of the target object from its current position to the new position based off touch input
        trans.position = Vector3.Lerp(trans.position, currentPos, timeMove * Time.deltaTime);

    }

    void OnMouseUp()
    {
        shipSprite.SetSprite("spaceship_front");
    }

    /// <summary>
    /// Bullet1 and Bullet2 change only the prefab index, while BulletDouble and BulletThree change
    /// only the spread pattern, so the two effects stack. Any other type leaves both unchanged.
    /// </summary>
    public void UpdateBullet(GiftType type)
    {
        if(type == GiftType.Bullet1)
        {
            bulletType = 1;   
        }
        else if(type == GiftType.Bullet2)
        {
            bulletType = 2;
        }
        else if (type == GiftType.BulletDouble)
        {
            giftType = type;
        }
        else if (type == GiftType.BulletThree)
        {
            giftType = type;
        }
    }

    public void UpdateLife()
    {
        // While IsProtected is set, further hits do nothing, and this lasts until NextLife's
        // sequence clears it.
        if(!IsProtected)
        {
            PoolUtils.Spawn<Explosion>("[Explosion]Dead", trans.position, Quaternion.identity);
            trans.position = new Vector3(0, -8, 0);
            IsProtected = true;
            StartCoroutine("NextLife");
            GameManager.Instance.UpdateLife();
            // Every power-up is dropped on death and firing goes back to a single bullet of prefab
            // 0.
            bulletType = 0;
            giftType = GiftType.None;
            SoundManager.Instance.PlaySound("explosion_large_01");
        }
       
    }

    /// <summary>
    /// The ship waits 1 s, then shows the shield and tweens back over 1.5 s. Protection ends 3.5 s
    /// after the sequence starts, which is about 4.5 s after the hit.
    /// </summary>
    IEnumerator NextLife()
    {
        yield return new WaitForSeconds(1.0f);
        protectedObj.SetActive(true);
        trans.DOMove(currentPos, 1.5f);
        DOTween.Sequence().AppendInterval(3.5f)
            .AppendCallback(delegate
            {
                IsProtected = false;
                protectedObj.SetActive(false);
            });
    }
}
