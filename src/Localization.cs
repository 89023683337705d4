/*
 * Singleton that loads translations from an XML TextAsset in Resources and applies them to UI
 * Text. Words holds one list per LangType, filled in parallel so that one index gives an element
 * name in key and its Ru and En attributes in ru and en. Awake picks the language from PlayerPrefs
 * or the system language, and Start builds the lists, loads them and translates translate_text.
 * NextLanguage or the T key cycle the language and save the choice.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;
using System;
using System.Text;
using System.IO;

public class Localization : MonoBehaviour {
    public static Localization Instance { get; private set; }
     /// <summary>
     /// Язык
     /// </summary>
    public enum LangType {key,ru, en };
    public LangType language = LangType.ru;
   
    /// <summary>
    /// Имя Файла
    /// </summary>
    public string file_name = "Localization";
     /// <summary>
     /// Путь к папке сохранения файла
     /// </summary>
    public string path = "Assets/Resources/";

    /// <summary>
    /// Все слова на каждом языке
    /// </summary>
    public Dictionary<LangType, List<string>> Words;

    /// <summary>
    /// Текст UI для перевода
    /// </summary>
    public Text[] translate_text;

    void Awake()
    {
        Instance = this;
        SetSystemLanguage();  
    }

    void Start () {
        Words = new Dictionary<LangType, List<string>>();
        
        // A list is created for every LangType value, including key, so LoadWords can add to all
        // three without checks.
        Array all = Enum.GetValues(typeof(LangType));
        foreach (var i in all)
        {            
            Words[(LangType)i] = new List<string>();
        }
        LoadWords();
        Translation();
    }
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.T))
        {
            NextLanguage();
        }
	}

    //Устанавливаем язык
    void SetSystemLanguage()
    {
        if (PlayerPrefs.HasKey("language"))
        {
            // The stored int is cast straight back to LangType, matching what SetLanguage writes.
            language = (LangType)PlayerPrefs.GetInt("language");
        }

        else
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            { 
                language = LangType.ru;
            }
            else
            {
                language = LangType.en;
            }
        }
    }

    //Заменяем текст
    void SetLanguage(LangType lang)
    {
        language = lang;
        PlayerPrefs.SetInt("language", (int)lang);
        Translation();
    }

    //Создание файла перевода, открывать при удалении или добавлении текста UI
    public void CreateFileTranslation()
    {
        // The output path is path plus file_name plus .xml; LoadWords reads the same name through
        // Resources.Load without an extension.
        string file = path + file_name + ".xml";
        //Если файл уже создан
        if (File.Exists(file))
        {
            // Refuses to overwrite, so filled-in translations are never replaced with empty ones.
            Debug.LogError("Файл Уже Создан");
            return;
        }

        XmlTextWriter textWriter = new XmlTextWriter(file, Encoding.GetEncoding("utf-8"));
        textWriter.Formatting = Formatting.Indented;

        #region Вставка текста

        XmlDocument doc = new XmlDocument();
        XmlNode node = doc.CreateElement("Words");
        doc.AppendChild(node);
        //Вставляем все имена UI
        foreach (Text text in translate_text)
        {            
            // Each element is named after the Text object's name, which is the key GetWord later
            // matches; Ru and En start empty to be filled by hand.
            XmlElement sub = doc.CreateElement(text.name);
            XmlAttribute ru = doc.CreateAttribute("Ru");
            ru.Value = String.Empty;
            XmlAttribute en = doc.CreateAttribute("En");
            en.Value = String.Empty;
            sub.SetAttributeNode(ru);
            sub.SetAttributeNode(en);
            node.AppendChild(sub);
        }
        #endregion

        doc.Save(textWriter);
        textWriter.Close();
    }

    //Сторочка с нужным языком перевода для каждого UI
    //Id Ru En
    //Download Скачать Download
    //Upload Загрузить Upload
    //Загружаем все
    public void LoadWords()
    {
        TextAsset data = Resources.Load(file_name) as TextAsset;
        XmlTextReader textReader = new XmlTextReader(new System.IO.StringReader(data.text));
        // Null resolvers stop the reader from fetching external entities or DTDs.
        textReader.XmlResolver = null;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        xmldoc.Load(textReader);

        XmlNode node = xmldoc.DocumentElement;
        //Перебор всех вложений
        foreach (XmlNode subnode in node.ChildNodes)
        {
            // The three Add calls stay together so all lists keep the same length and the same
            // index alignment.
            Words[LangType.key].Add(subnode.Name);
            Words[LangType.ru].Add(GetString(subnode,"Ru"));
            Words[LangType.en].Add(GetString(subnode,"En"));

        }
        textReader.Close();
    }

    //Ищем по нашему Id слово для перевода
    public string GetWord(string key)
    {
        // Linear search in which the first matching key wins; an unknown key returns an empty
        // string.
        for(int i = 0; i < Words[LangType.key].Count; i++)
        {
            if(Words[LangType.key][i] == key)
            {
                return Words[language][i];
            }
        }
        return string.Empty;
    }

    //Перевести все UI
    void Translation()
    {
        foreach (Text text in translate_text)
        {            
            text.text = GetWord(text.name);
        }    
    }

    //Следующий язык
    public void NextLanguage()
    {
        Array all = Enum.GetValues(typeof(LangType));
        // key is 0, ru 1 and en 2, so cycling wraps past the last value to 1 and skips key: en (2)
        // becomes 3, which is not below the length 3, so ru is chosen.
        int current = (int)language;
        current++;
        if (current >= all.Length)
        {
            current = 1;
        }
        SetLanguage((LangType)current);
    }

    XmlAttribute attribute(string name, XmlDocument doc, string value)
    {
        XmlAttribute attr = doc.CreateAttribute(name);
        attr.Value = value;
        return attr;
    }

    string GetString(XmlNode node, string name)
    {
        try
        {
            // A missing attribute yields null from the indexer, so the dereference throws and
            // "None" is returned instead.
            return node.Attributes[name].Value;
        }
        catch
        {
            return "None";
        }
    }
}
