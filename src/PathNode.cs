using UnityEngine;

/// <summary>
/// Plain data holder with no behaviour; other scripts set and read both flags.
/// </summary>
public class PathNode : MonoBehaviour {
    public bool finalNode; // states whether this is the last pathnode on the list
    public bool occupied; //states whether a tower is covering this pathnode
}
