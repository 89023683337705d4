/*
 * Saves and loads the scene's placed objects as XML. Save collects every top-level object tagged
 * Prop, Vehicle or Mechanism and writes one element per object, named after its prefab, under a
 * root named after the level. Each element holds position, Euler rotation, kinematic state and,
 * for vehicles, HP. Load reads the elements back and loads the prefab of the same name from
 * Resources. It checks the room's prop or vehicle limit, spawns the object through Photon and
 * restores its kinematic state and HP. On start, only the master client loads the file named in
 * PlayerPrefs under SaveFile, so the room gets one copy.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;

public class SaveAndLoad : MonoBehaviour 
{
    public List<Transform> objects; //Все объекты, которые хотим сохранить / загрузить

    string folder;

    GameManager game_manager;


    void Start()
    {
        // On Android the folder comes from GlobalCommand and isn't created here; elsewhere a
        // relative folder is created if it doesn't exist.
        if (Application.platform == RuntimePlatform.Android)
        {
            folder = GlobalCommand.GetStorageDirectory() + "/Universal Sandbox/Saves/"; //Папка сохранений в пути /sdcard/Android/data
        }
        else
        {
            folder = "Assets/SavePc/";

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        if (PhotonNetwork.isMasterClient)
        {
            LoadLevelOnStart();
        }
    }

    void LoadLevelOnStart()
    {
        // The name goes to Load as is, so it must include the .xml extension that Save adds.
        string file = PlayerPrefs.GetString("SaveFile");

        if (file != string.Empty)
        {
            Load(file);
        }
    }

    public void Save(string fileName) //Save
    {
        GameObject[] props = GameObject.FindGameObjectsWithTag("Prop"); //Поиск всех тегов
        GameObject[] vehicles = GameObject.FindGameObjectsWithTag("Vehicle");
        GameObject[] mechanisms = GameObject.FindGameObjectsWithTag("Mechanism");

        // Only root objects are added, so a tagged child of another object isn't saved on its own.
        foreach (var i in props)
        {
            if (i.transform.parent == null)
            {
                objects.Add(i.transform);
            }
        }

        foreach (var i in vehicles)
        {
            if (i.transform.parent == null)
            {
                objects.Add(i.transform);
            }
        }

        foreach (var i in mechanisms)
        {
            if (i.transform.parent == null)
            {
                objects.Add(i.transform);
            }
        }

        XmlDocument doc = new XmlDocument();

        XmlNode root = doc.CreateElement(Application.loadedLevelName);
        doc.AppendChild(root);

        for (int i = 0; i < objects.Count; i++) 
		{
            XmlElement element = doc.CreateElement(GetCurrentName(objects[i].name));

            // In Building_Private, only objects this client owns are written; for the others the
            // element is built but never appended.
            if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Private)
            {
                Prop prop = objects[i].GetComponent<Prop>();

                if (prop.photonView.isMine == false)
                {
                    continue;
                }
            }


            Rigidbody rigidbody = objects[i].GetComponent<Rigidbody>();

			element.SetAttributeNode(attribute("Px", doc, objects [i].position.x)); 
			element.SetAttributeNode(attribute("Py", doc, objects [i].position.y));
			element.SetAttributeNode(attribute("Pz", doc, objects [i].position.z));

			element.SetAttributeNode(attribute("Rx", doc, objects [i].eulerAngles.x)); 
			element.SetAttributeNode(attribute("Ry", doc, objects [i].eulerAngles.y));
			element.SetAttributeNode(attribute("Rz", doc, objects [i].eulerAngles.z));

            element.SetAttributeNode(attribute("Kinematic", doc, rigidbody.isKinematic));

            // Only Vehicle-tagged objects get an Hp attribute.
            if(objects[i].tag == "Vehicle")
            {
                element.SetAttributeNode(attribute("Hp", doc, objects[i].GetComponent<Vehicle>().current_hp));
            }

            root.AppendChild(element);
        }
        // objects is reused between saves, so it is emptied after writing.
        objects.Clear();

        doc.Save(folder + fileName + ".xml");
    }

    public void Load(string fileName) //Load
    {
        // Existence is checked on folder + fileName exactly, with no extension added.
        if(!File.Exists(folder + fileName))
        {
            Debug.Log("Файла нет");
            return;
        }

        XmlTextReader reader = new XmlTextReader(folder + fileName);
        // With no resolver, the reader doesn't fetch external resources named in the file.
        reader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();

        using (reader) doc.Load(reader);

        XmlNode root = doc.DocumentElement;

        foreach(XmlNode element in root)
        {
            // Element names are prefab paths in Resources; an element with no matching prefab is
            // skipped before any count changes.
            GameObject prefab_object = Resources.Load<GameObject>(element.Name);

            if (prefab_object == null)
            {
                continue;
            }

            // A name starting with Prop counts against the prop limit; every other name counts
            // against the vehicle limit.
            if(element.Name[0] == 'P' && element.Name[1] == 'r' && element.Name[2] == 'o' && element.Name[3] == 'p')
            {
                if (RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps())
                {
                    // An entry past its kind's limit is skipped; later entries of the other kind
                    // still load.
                    continue;
                }
                // The count is raised before spawning; Prop.OnDisable lowers it again when the
                // object is disabled.
                RoomProperties.AddPropsCount(1);
            }
            else
            {
                if(RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles())
                {
                    continue;
                }
                RoomProperties.AddVehiclesCount(1);
            }

            Vector3 position = new Vector3(GetFloat(element, "Px"), GetFloat(element, "Py"), GetFloat(element, "Pz"));
            Vector3 rotation = new Vector3(GetFloat(element, "Rx"), GetFloat(element, "Ry"), GetFloat(element, "Rz"));

            // Missing or unreadable attributes come back as 0 or false.
            bool kinematic = GetBool(element, "Kinematic");

            GameObject spawned_object;

            // Building_Free spawns room-owned scene objects; other modes spawn objects owned by
            // this client.
            if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
            {
                spawned_object = PhotonNetwork.InstantiateSceneObject(element.Name, position, Quaternion.Euler(rotation), 0, null);
            }
            else
            {
                spawned_object = PhotonNetwork.Instantiate(element.Name, position, Quaternion.Euler(rotation), 0);
            }

            // Only true is applied, so otherwise the prefab's own setting stays; this needs a Prop
            // component on the spawned object.
            if(kinematic)
            {
                spawned_object.GetComponent<Prop>().SetKinematic(kinematic);
            }
            if(spawned_object.tag == "Vehicle")
            {
                float vehicle_hp = GetFloat(element, "Hp");
                Vehicle vehicle = spawned_object.GetComponent<Vehicle>();

                // HP outside (0, max_hp] is ignored: with max_hp 100, a saved 150, or a missing Hp
                // that reads as 0, leaves the prefab's HP.
                if(vehicle_hp <= vehicle.max_hp && vehicle_hp > 0)
                {
                    vehicle.current_hp = vehicle_hp;
                }
            }
        }
    }

    /// <summary>
    /// Copies the name up to the first '(', so a spawned 'Crate(Clone)' is saved as 'Crate', the
    /// name Load uses to find the prefab.
    /// </summary>
    string GetCurrentName(string name)
    {
        string new_name = string.Empty;

        for(int i = 0; i < name.Length; i++)
        {
            if(name[i] == '(')
            {
                break;
            }

            new_name += name[i];
        }

        return new_name;
    }

    XmlAttribute attribute(string name, XmlDocument doc, float value)
	{
		XmlAttribute attribute = doc.CreateAttribute (name);
		// Uses the invariant culture, as GetFloat does, so saves read back under any decimal
		// separator.
		attribute.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return attribute;
	}

    XmlAttribute attribute(string name, XmlDocument doc, int value)
    {
        XmlAttribute attribute = doc.CreateAttribute(name);
        attribute.Value = value.ToString();
        return attribute;
    }

    XmlAttribute attribute(string name, XmlDocument doc, bool value)
    {
        XmlAttribute attribute = doc.CreateAttribute(name);
        // bool.ToString gives True or False, which GetBool parses back.
        attribute.Value = value.ToString();
        return attribute;
    }

    XmlAttribute attribute(string name, XmlDocument doc, string value)
    {
        XmlAttribute attribute = doc.CreateAttribute(name);
        attribute.Value = value;
        return attribute;
    }

    float GetFloat(XmlNode node, string name)
    {
        try
        {
            // A missing attribute or an unparsable value falls through to the catch and gives 0.
            return float.Parse(node.Attributes[name].Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch
        {
            return 0;
        }
    }

    int GetInt(XmlNode node, string name)
    {
        try
        {
            return int.Parse(node.Attributes[name].Value);
        }
        catch
        {
            return 0;
        }
    }

    bool GetBool(XmlNode node, string name)
    {
        try
        {
            return bool.Parse(node.Attributes[name].Value);
        }
        catch
        {
            return false;
        }
    }
}
