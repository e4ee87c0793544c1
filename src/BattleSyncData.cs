using UnityEngine;

/// <summary>
/// Editor helper: the context menu items toggle the two inspector flags.
/// </summary>
public class BattleSyncData : MonoBehaviour {

    public bool check = false;
    public bool check2 = false;
    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    [ContextMenu("Check")]
    public void ch()
    {
        check = !check;
    }

    [ContextMenu("Check2")]
    public void ch2()
    {
        check2 = !check2;
    }
}
