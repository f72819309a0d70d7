// Stand-in for the platform SDK (Oculus.Platform): its licence (entitlement) check and user lookup.
// There is no platform service here, so every request is refused: each OnComplete callback gets an
// error message one frame later, as the platform answers asynchronously. Nothing makes it pass.
// (The namespace Oculus, which the game also names in a `using`, exists as the parent of this one.)
using System;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public static class Core
    {
        public static void Initialize(string appId = null)
        {
            Debug.Log("[Oculus.Platform] Core.Initialize(" + appId + ")");
        }
    }

    public static class Entitlements
    {
        public static Request IsUserEntitledToApplication()
        {
            return new Request();
        }
    }

    public static class Users
    {
        public static Request<User> GetLoggedInUser()
        {
            return new Request<User>();
        }
    }

    public class Request
    {
        public Request OnComplete(Action<Message> callback)
        {
            Message msg = new Message();
            RequestRunner.Deliver(() => callback(msg));
            return this;
        }
    }

    public class Request<T>
    {
        public Request<T> OnComplete(Action<Message<T>> callback)
        {
            Message<T> msg = new Message<T>();
            RequestRunner.Deliver(() => callback(msg));
            return this;
        }
    }

    public class Message
    {
        const string Refusal = "No platform service: the stand-in refuses every entitlement and user request";

        public bool IsError
        {
            get { return true; }
        }

        public Error GetError()
        {
            return new Error(Refusal);
        }
    }

    public class Message<T> : Message
    {
        public T Data
        {
            get { return default(T); }
        }
    }

    // Runs the queued callbacks on the frame after they were queued, from a hidden persistent object.
    class RequestRunner : MonoBehaviour
    {
        static RequestRunner instance;
        static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        public static void Deliver(Action callback)
        {
            if (instance == null)
            {
                // A new runner (first use or after the engine was reset): drop what the old one held.
                queue.Clear();
                GameObject go = new GameObject("OculusPlatformRequests");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<RequestRunner>();
            }
            queue.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, callback));
        }

        void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.FindAll(e => e.Key <= Time.frameCount);
            queue.RemoveAll(e => e.Key <= Time.frameCount);
            foreach (KeyValuePair<int, Action> entry in due)
                entry.Value();
        }
    }
}

namespace Oculus.Platform.Models
{
    public class User
    {
        public string OculusID;
    }

    public class Error
    {
        public readonly string Message;

        public Error(string message)
        {
            Message = message;
        }
    }
}
