/*
 * Scene singleton that supplies the PlayerId sent with ladder requests. The id is built lazily
 * from the profile's online uid and the connection helper's uuid and nickname, and it is rebuilt
 * when the uid no longer matches or the name is empty. A disconnect event clears it, and nickname
 * changes are written into it. The component also exposes the configured service address and port,
 * and OnValidate logs an error when either time address is blank.
 */
using com.cyrevex.dragracing.protocol.common;
using JetBrains.Annotations;
using UnityEngine;

/**
 * Holds a PlayerId and minor things potentially shown in the UI.
 */
public class SessionInfo : MonoBehaviour {
	private static SessionInfo _instance = null;

	public string productionAddr_time;
	public string testAddr_time;
	public string dummyUserId = "https://plus.google.com/dummy";
	[SerializeField]
	private string serviceAddr;
	[SerializeField]
	private int servicePort;

    private PlayerId playerId;

    public string ServerAddr_time {
        get{ return productionAddr_time; }
    }
    public string ServiceAddr{
        get{ return serviceAddr; }
    }
	public int ServicePort {
		get {
			return servicePort;
		}
	}
    
    public string testAddrTTV_time = "https://test-tv.stories.example/time";

    public static SessionInfo Instance {
		get {	
			// Without a scene instance, a new GameObject is created; Awake on the added component
			// registers it.
			if(_instance == null) {
				Debug.LogWarning("This line of code  should never be called from release builds !!");
				_instance = new GameObject("SessionInfo").AddComponent<SessionInfo>();
			}
			return _instance;
		}
	}
	
	public static SessionInfo SafeInstance {
		get {	
			return _instance;
		}
	}

	private void Awake() {
		// A later duplicate leaves the first one registered and doesn't subscribe to disconnects.
		if(_instance != null && _instance != this) {
			return;
		}
        _instance = this;
		JcLoginServiceWorkerAbstract.OnDisconnect.AddListener(OnDisconnect);
	}
	
	private void OnDestroy() {
		if(_instance == this) {
			JcLoginServiceWorkerAbstract.OnDisconnect.RemoveListener(OnDisconnect);
			_instance = null;
		}
	}
	
	void OnDisconnect (bool onDisconnectArgs)
	{
		Debug.Log ("playerId = null");
		playerId = null;
	}
        
    public PlayerId GetPlayerId() {
		// Any failed PlayerValid check builds a fresh id.
		if (!PlayerValid())
			playerId = CreatePlayer ();
        return playerId;
    }

    public string SocialId()
    {
        return SocialHelper.instance.userId;
    }
    
    private bool PlayerValid(){
		if (playerId == null)
			return false;
        if (playerId.Uid != Settings.Instance.profile.Version.OnlineUid)
            return false;
        if (string.IsNullOrEmpty(playerId.Name))
            return false;
        return true;
	}

	/// <summary>
	/// Copies the UTF-16 code units as they lie in memory, two bytes per character: "ab" gives 4
	/// bytes.
	/// </summary>
	private static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length*2];
		System.Buffer.BlockCopy (str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}

	public PlayerId CreatePlayer()
	{
        PlayerId playerId = new PlayerId();
        playerId.Uid = Settings.Instance.profile.Version.OnlineUid;
        playerId.Uuid = JcConnectionHelper.JcUUID;
		playerId.Name = JcConnectionHelper.NickName;

		// Each call adds another nickname listener.
		JcConnectionHelper.AddNickNameChangedListener(OnNickNameChanged);
      
        playerId.DeviceId = null;
        return playerId;
	}
	
	private void OnNickNameChanged(string nickName) {
		// Goes through GetPlayerId, so an invalid id is rebuilt before the name is set.
		GetPlayerId().Name = nickName;
	}

	private void OnValidate() {
		if(productionAddr_time.IsNullOrEmpty()) {
			Debug.LogError("productionAddr must be a link to production server");
		}
		if(testAddr_time.IsNullOrEmpty()) {
			Debug.LogError("testAddr must be a link to test server");
		}
	}
}
