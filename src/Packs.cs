using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Packs : MonoBehaviour
{

    public GameObject not_buy_panel;
    
	// Use this for initialization
	private void Awake ()
	{
        // Only pack 0 is checked at startup.
        TryActivePack(0);
	}
	
	// Update is called once per frame
	private void Update () {
		
	}

    public void TryActivePack(int num)
    {
        // Only whether the key exists counts as bought; its stored value is not read.
        if (ObscuredPrefs.HasKey("Pack"+num))
        {
            not_buy_panel.SetActive(false);
        }
        else
        {
            not_buy_panel.SetActive(true);
        }
    }
}
