/*
 * Lists the XML save files in a platform-dependent folder as UI buttons. A button's action either
 * starts a server (main menu) or overwrites a save (in game). Start picks the mode from the loaded
 * scene name, caches ServerList or the GameManager's SaveAndLoad, chooses the folder and builds
 * the list. GetListSaves rebuilds every button from the disk and runs again after each delete or
 * save. Each button gets the file name, the name without its extension and the file's root element
 * name as its map.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using UnityEngine.UI;

public class SavesList : MonoBehaviour
{
    string folder;
    public Button button;
    public Transform parent_button;
    public InputField save_name_field;
    public GameObject confirm_panel;

    private bool main_menu;
    private SaveAndLoad save_and_load;
    private ServerList server_list;
    private string rewrite_save_name;

    private List<Button> buttons = new List<Button>();

    void Start()
    {
        if (Application.loadedLevelName == "MainMenu")
        {
            server_list = GetComponent<ServerList>();
            main_menu = true;
            // Clears any save picked earlier. LoadOrRewriteFile sets it again when a save is
            // chosen.
            PlayerPrefs.SetString("SaveFile", string.Empty);
        }
        else
        {
            save_and_load = GameObject.FindWithTag("GameManager").GetComponent<SaveAndLoad>();
        }

        // Android and other platforms use different subfolders under the storage directory.
        if (Application.platform == RuntimePlatform.Android) folder = GlobalCommand.GetStorageDirectory() + "/Universal Sandbox/Saves/";
        else folder = GlobalCommand.GetStorageDirectory() + "SavePc/";

        GetListSaves();
    }

    public void GetListSaves()
    {
        // Old buttons are destroyed first so that repeated calls don't stack duplicates.
        foreach(Button remove_button in buttons)
        {
            Destroy(remove_button.gameObject);
        }
        buttons.Clear();

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        DirectoryInfo info = new DirectoryInfo(folder);
        FileInfo[] fileInfo = info.GetFiles("*.xml");

        foreach (FileInfo file in fileInfo)
        {
            Button button_instantiate = Instantiate(button);

            LoadButton load_button = button_instantiate.GetComponent<LoadButton>();
            button_instantiate.transform.SetParent(parent_button);
            button_instantiate.transform.localScale = new Vector3(1f, 1f, 1f);

            load_button.save_name = ReadStringWithoutPoint(file.Name);
            load_button.file_name = file.Name;
            load_button.saveList = this;

            XmlTextReader textReader = new XmlTextReader(folder + file.Name);
            // External resources are not resolved while the save is parsed.
            textReader.XmlResolver = null;
            XmlDocument xmlDocument = new XmlDocument();

            // The using block closes the reader after loading. The whole file is parsed only to
            // read its root element name.
            using (textReader) xmlDocument.Load(textReader);
            XmlNode xmlNode = xmlDocument.DocumentElement;

            // The root element's name serves as the map identifier for this save.
            load_button.map = xmlNode.Name;

            buttons.Add(button_instantiate);
        }
    }

    public void DeleteFile(string filename)
    {
        string file_adress = folder + "/" + filename;
        if (File.Exists(file_adress))
        {
            File.Delete(file_adress);
        }

        GetListSaves();
    }

    public void LoadOrRewriteFile(string file, string map, string save_name)
    {
        // In the main menu the chosen file is stored in PlayerPrefs and a server is created on its
        // map. In game, choosing only opens the confirmation panel, and ConfirmRewrite does the
        // save later.
        if (main_menu)
        {
            PlayerPrefs.SetString("SaveFile", file);
            server_list.SetMap(map);
            server_list.CreateServer();
        }
        else
        {
            confirm_panel.SetActive(true);
            rewrite_save_name = save_name;
        }
    }

    public void ConfirmRewrite()
    {
        save_and_load.Save(rewrite_save_name);
        confirm_panel.SetActive(false);
        GetListSaves();
    }

    public void CreateNewFile()
    {
        save_and_load.Save(save_name_field.text);
        GetListSaves();
    }

    /// <summary>
    /// Returns the text before the first dot. For example, "world.xml" gives "world".
    /// </summary>
    string ReadStringWithoutPoint(string str)
    {
        string get_string = string.Empty;
        for (int i = 0; (str[i] != '.') && (i < str.Length); i++)
        {
            get_string += str[i];
        }
        return get_string;
    }
}
