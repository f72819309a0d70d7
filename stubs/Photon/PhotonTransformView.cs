// Stand-in for Photon PUN's transform view controls and models (part of the in-process server
// stand-in, not the real networking). Writing sends the current value; reading keeps the received
// value; the update calls move the current value toward it (a plain Lerp by deltaTime, no
// extrapolation).
using System;
using UnityEngine;

[Serializable]
public class PhotonTransformViewPositionModel
{
	public bool SynchronizeEnabled = true;
	public bool DrawErrorGizmo = true;
}

[Serializable]
public class PhotonTransformViewRotationModel
{
	public bool SynchronizeEnabled = true;
}

[Serializable]
public class PhotonTransformViewScaleModel
{
	public bool SynchronizeEnabled = true;
}

// The serialize step the three controls share.
file static class TransformViewStream
{
	internal static void Serialize<T>(bool synchronizeEnabled, T current, ref T network, PhotonStream stream)
	{
		if (!synchronizeEnabled) {
			return;
		}
		if (stream.isWriting) {
			stream.SendNext(current);
		} else {
			network = (T)stream.ReceiveNext();
		}
	}
}

public class PhotonTransformViewPositionControl
{
	const float Speed = 10f;
	readonly PhotonTransformViewPositionModel m_Model;
	Vector3 m_NetworkPosition;

	public PhotonTransformViewPositionControl(PhotonTransformViewPositionModel model)
	{
		m_Model = model;
	}

	// The speeds only serve extrapolation, which this stand-in does not do.
	public void SetSynchronizedValues(Vector3 speed, float turnSpeed) { }

	public Vector3 GetNetworkPosition() { return m_NetworkPosition; }

	public Vector3 UpdatePosition(Vector3 currentPosition)
	{
		return Vector3.Lerp(currentPosition, m_NetworkPosition, Time.deltaTime * Speed);
	}

	public void OnPhotonSerializeView(Vector3 currentPosition, PhotonStream stream, PhotonMessageInfo info)
	{
		TransformViewStream.Serialize(m_Model.SynchronizeEnabled, currentPosition, ref m_NetworkPosition, stream);
	}
}

public class PhotonTransformViewRotationControl
{
	const float Speed = 10f;
	readonly PhotonTransformViewRotationModel m_Model;
	Quaternion m_NetworkRotation = Quaternion.identity;

	public PhotonTransformViewRotationControl(PhotonTransformViewRotationModel model)
	{
		m_Model = model;
	}

	public Quaternion GetNetworkRotation() { return m_NetworkRotation; }

	public Quaternion GetRotation(Quaternion currentRotation)
	{
		return Quaternion.Lerp(currentRotation, m_NetworkRotation, Time.deltaTime * Speed);
	}

	public void OnPhotonSerializeView(Quaternion currentRotation, PhotonStream stream, PhotonMessageInfo info)
	{
		TransformViewStream.Serialize(m_Model.SynchronizeEnabled, currentRotation, ref m_NetworkRotation, stream);
	}
}

public class PhotonTransformViewScaleControl
{
	const float Speed = 10f;
	readonly PhotonTransformViewScaleModel m_Model;
	Vector3 m_NetworkScale = Vector3.one;

	public PhotonTransformViewScaleControl(PhotonTransformViewScaleModel model)
	{
		m_Model = model;
	}

	public Vector3 GetNetworkScale() { return m_NetworkScale; }

	public Vector3 GetScale(Vector3 currentScale)
	{
		return Vector3.Lerp(currentScale, m_NetworkScale, Time.deltaTime * Speed);
	}

	public void OnPhotonSerializeView(Vector3 currentScale, PhotonStream stream, PhotonMessageInfo info)
	{
		TransformViewStream.Serialize(m_Model.SynchronizeEnabled, currentScale, ref m_NetworkScale, stream);
	}
}
