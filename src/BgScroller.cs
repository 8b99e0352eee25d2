using UnityEngine;
using Rooster;

/// <summary>
/// Scrolls the background repeatedly ..... 
/// </summary>
public class BgScroller : MonoBehaviour {

    /// <summary>
    /// Speed of scroll
    /// </summary>
    public float scrollSpeed;

    /// <summary>
    /// Max size of tiles
    /// </summary>
    public float tileSizeY;

    Vector3 startPosition;
    Transform bgTransform;

    void Start()
    {
        startPosition = transform.position;
        bgTransform = transform;
    }

    void Update()
    {
        // Repeat wraps the offset into 0 up to tileSizeY, so the background jumps back after each
        // tile and the loop is seamless if the tiles match.
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeY);
        bgTransform.position = startPosition + Vector3.up * newPosition;
    }


}
