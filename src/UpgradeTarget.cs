using UnityEngine;

/// <summary>
/// Marks a tower's upgrade target: an arrow that hits it upgrades this tower (ArrowController).
/// </summary>
public class UpgradeTarget : MonoBehaviour {
    public Tower tower;
}
