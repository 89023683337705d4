// Stand-in for the Google Play sign-in plug-in: Connect moves to connecting and, on a later
// frame, to connected with a local account, raising ActionPlayerConnected.
using System;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)new GameObject(typeof(T).Name).AddComponent(typeof(T));
                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }

        public static bool IsDestroyed => instance == null;
    }
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static GPConnectionState State { get; private set; }
    public static event Action ActionPlayerConnected, ActionPlayerDisconnected;
    int connect_frame;

    static GooglePlayConnection()
    {
        Engine.onReset += () =>
        {
            State = GPConnectionState.STATE_DISCONNECTED;
            ActionPlayerConnected = ActionPlayerDisconnected = null;
        };
    }

    public void Connect()
    {
        if (State != GPConnectionState.STATE_DISCONNECTED) return;
        State = GPConnectionState.STATE_CONNECTING;
        connect_frame = Time.frameCount;
    }

    void Update()
    {
        if (State != GPConnectionState.STATE_CONNECTING || Time.frameCount <= connect_frame) return;
        // Here the connection succeeds one frame after Connect, with a fixed local account and no
        // sign-in screen. The real plug-in goes through Google Play Games sign-in, which can fail.
        State = GPConnectionState.STATE_CONNECTED;
        SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.currentAccount = "player@local";
        ActionPlayerConnected?.Invoke();
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public string currentAccount;
}
