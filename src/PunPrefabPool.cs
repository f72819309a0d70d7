/*
 * Photon's prefab hook: it sends network creation and destruction through PunPooling when an
 * instance exists, and otherwise loads from Resources and destroys normally.
 */
using UnityEngine;

public class PunPrefabPool : IPunPrefabPool
{
	public void Destroy(GameObject gameObject)
	{
		if(PunPooling.Instance == null)
		{
			GameObject.Destroy( gameObject );
			return;
		}
		PunPooling.Instance.ReturnToPool( gameObject );
	}

	public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
	{
		if (PunPooling.Instance == null)
		{
			// prefabId is a Resources path, such as "NetPrefabs/NetPlayer".
			return GameObject.Instantiate( Resources.Load<GameObject>( prefabId ), position, rotation );
		}
		return PunPooling.Instance.GetFromPool( prefabId, position, rotation );
	}
}
