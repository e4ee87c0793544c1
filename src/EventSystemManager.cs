/*
 * Creates one persistent object that carries an EventSystem and a StandaloneInputModule, so UI
 * input keeps working across scene loads. Awake stores the component in a static reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemManager : MonoBehaviour
{
    public static EventSystemManager _instance;

    public static EventSystemManager getInstance
    {
        get
        {
            if (_instance == null)
            {
                return null;
            }
            return _instance;
        }
    }

    public static bool Initialize()
    {
        // Only an active object with this exact name is found; Initialize returns false when one
        // already exists and true after creating one.
        if (GameObject.Find("EventSystemManager") == null)
        {
            var eventSystemManager = new GameObject("EventSystemManager", typeof(EventSystemManager));
            var eventSystem = eventSystemManager.AddComponent<EventSystem>();
            var input = eventSystemManager.AddComponent<StandaloneInputModule>();
            DontDestroyOnLoad(eventSystemManager);
        }
        else
        {
            return false;
        }

        return true;
    }

    void Awake()
    {
        _instance = this;
    }

}
