/*
 * Holds a row and column index that are set on this object.
 */
using UnityEngine;

public class SelectArea : MonoBehaviour {

    public int row;
    public int column;
   
}
