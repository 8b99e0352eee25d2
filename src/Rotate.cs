/*
 * Spins the object about its local z axis from a coroutine started in Start, lowering the angle by
 * speed at most 60 times per second.
 */
using UnityEngine;
using System.Collections;

public class Rotate : MonoBehaviour {

    public float speed;
    Transform trans;
    Vector3 rotation;

    void Start()
    {
        trans = transform;
        rotation = trans.localRotation.eulerAngles;
        StartCoroutine("UpdateRotate");
    }


    IEnumerator UpdateRotate()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f / 60f);
            // The angle builds up in a cached Euler vector, so x and y keep their initial values;
            // for example, speed 2 gives up to 120 degrees per second.
            rotation.z -= speed ;
            trans.localRotation = Quaternion.Euler(rotation);
        }
    }
}
