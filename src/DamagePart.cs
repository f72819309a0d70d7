/*
 * Records as Owner the NetPlayer found on this object or a parent, alongside the damage amount
 * this part carries.
 */
using UnityEngine;

public class DamagePart : MonoBehaviour {
    public NetPlayer Owner { get; private set; }
    public int DamangeAmount;

	// Use this for initialization
	void Awake ()
    {
        Owner = GetComponentInParent<NetPlayer>();
	}
}
