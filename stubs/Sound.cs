// Stand-in for Wwise sound (AkSoundEngine, AkEvent, AkGameObj), written for this project from what
// the plug-in calls; not Wwise's code. Sound plays nothing here.
public static class AkSoundEngine
{
	public static uint PostEvent(string in_pszEventName, UnityEngine.GameObject in_gameObjectID) => 0;
}

public class AkEvent : UnityEngine.MonoBehaviour { }

public class AkGameObj : UnityEngine.MonoBehaviour { }
