/*
 * Holds a reference to an Enemy that is assigned outside this class.
 */
using UnityEngine;

public class Crystal : MonoBehaviour {
    public Enemy enemy;
}
