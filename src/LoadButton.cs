/*
 * Row in a save list whose hidden fields SavesList fills before Start; it shows the save name and
 * map in its first two child Text components and, on click, asks saveList to load or rewrite its
 * file.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoadButton : MonoBehaviour {
    [HideInInspector] public SavesList saveList;
    [HideInInspector] public string save_name;
    [HideInInspector] public string file_name;
    
    public string map;

    void Start ()
    {        
        Text[] texts = GetComponentsInChildren<Text>();
        texts[0].text = save_name;
        texts[1].text = map;
        AddListener(GetComponent<Button>(), file_name);
    }

    public void DeleteSave()
    {
        saveList.DeleteFile(file_name);
    }

    void AddListener(Button b, string file)
    {
        b.onClick.AddListener(() => { saveList.LoadOrRewriteFile(file,map,save_name); });
    }   
}
