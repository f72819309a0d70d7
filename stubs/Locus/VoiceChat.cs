// Stand-in for the Locus voice chat plug-in (namespace Locus.VoiceChat): a recorder that hands
// microphone samples to OnSendData and a player that takes samples in OnNewSample. There is no
// microphone or speaker here: the host gives the samples (VoiceRecorder.Microphone) and the player
// keeps what it played (VoicePlayer.Played).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Locus.VoiceChat
{
    public class VoiceRecorder : MonoBehaviour
    {
        // Gets each recorded sample buffer and its length in bytes.
        public Action<byte[], int> OnSendData;

        readonly List<byte[]> pending = new List<byte[]>();

        // Host API: microphone samples for this recorder; sent on its next frame while it is enabled
        // (a disabled recorder does not record, so they are dropped).
        public void Microphone(byte[] data)
        {
            if (enabled)
                pending.Add(data);
        }

        void Update()
        {
            List<byte[]> samples = new List<byte[]>(pending);
            pending.Clear();
            foreach (byte[] data in samples)
            {
                if (OnSendData != null)
                    OnSendData(data, data.Length);
            }
        }
    }

    public class VoicePlayer : MonoBehaviour
    {
        // What this player played: a copy of the first `length` bytes of each sample (read by tests).
        public readonly List<byte[]> Played = new List<byte[]>();

        public void OnNewSample(byte[] data, int length)
        {
            if (!enabled)
                return;
            byte[] sample = new byte[length];
            Array.Copy(data, sample, length);
            Played.Add(sample);
        }
    }
}
