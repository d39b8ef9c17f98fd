/*
 * Holds translated UI strings for seven language codes, loaded from one XML resource, and hands
 * them out by text ID. The lazily created shared instance is reached through i. init builds the
 * whole table and chooses the current language by mapping a Unity language name to a code. GetText
 * calls init on first use if nothing has run it yet. GetApplicationSystemLanguage supplies that
 * name, trying the Android locale first and falling back to Unity's own setting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class LocalizationManager {

	public static LocalizationManager instance;

	private string _currentLanguage = "en";

    Dictionary<string, Dictionary<string, string>> localizedContent;

    /// <summary>
    /// Each code here must also be a public string field name on the XML node type, because
    /// initStrings looks the fields up by these names.
    /// </summary>
    string[] languages = new string[7] { "en", "de", "fr", "es", "pt", "it","ru" };

	/// <summary>
	/// Maps SystemLanguage names, as produced by ToString on the enum, to language codes; "Slovak"
	/// maps to "en".
	/// </summary>
	Dictionary<string, string> unityLanguages = new Dictionary<string, string> ();
	bool initialized;

	public LocalizationManager() {

		unityLanguages.Add ("English", "en");
		unityLanguages.Add ("German", "de");
		unityLanguages.Add ("French", "fr");
		unityLanguages.Add ("Spanish", "es");
		unityLanguages.Add ("Portuguese", "pt");
		unityLanguages.Add ("Italian", "it");
		unityLanguages.Add ("Russian", "ru");
		unityLanguages.Add ("Slovak", "en");
	}

    /// <summary>
    /// Creates the instance on first access; it is not initialized until init or GetText runs.
    /// </summary>
    public static LocalizationManager i {
        get {
            if(instance == null) {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    public string GetText(string ID) {

		if(!initialized) {
			init (GetApplicationSystemLanguage().ToString ());
		}

        try { 
            // A missing language or ID raises KeyNotFoundException and yields an empty string; a
            // literal backslash-n in the text becomes a real newline.
            return localizedContent[_currentLanguage][ID].Replace("\\n", "\n");
        }
        catch (System.Collections.Generic.KeyNotFoundException) { 
            return string.Empty;
        }
    }

    /// <summary>
    /// Expects localizedContent to be freshly created, as init does first, since adding a language
    /// key twice throws.
    /// </summary>
    public void initStrings() {

		XmlSerializer serializer = new XmlSerializer(typeof(XMLLocalizedStringContainer));
         
        TextAsset _XML = Resources.Load("localized_texts/LStrings") as TextAsset;
         
        System.IO.Stream stream = new System.IO.MemoryStream(_XML.bytes, false);
         
        XMLLocalizedStringContainer container = serializer.Deserialize(stream) as XMLLocalizedStringContainer;
         
        stream.Close();

        for (int i = 0; i < languages.Length; i++) {

            Dictionary<string, string> _tmpContent = new Dictionary<string, string>();
            string _tmpLanguage = languages[i];
             
            // For each language, every node contributes its field for that code, so the
            // per-language tables share the same ID set; a repeated id would make Add throw.
            for (int j = 0; j < container.xmlLocalizedStringNodes.Count; j++) {

                System.Type _tmpType = container.xmlLocalizedStringNodes[j].GetType();
                System.Reflection.FieldInfo _tmpInfo = _tmpType.GetField(_tmpLanguage);
                string _tmpLocale = (string)_tmpInfo.GetValue(container.xmlLocalizedStringNodes[j]);
                 
                _tmpContent.Add(container.xmlLocalizedStringNodes[j].id, _tmpLocale);
            }

            localizedContent.Add(_tmpLanguage, _tmpContent);
        }
    }

	/// <summary>
	/// Returns Unknown when the Android display name is not a SystemLanguage member, and Unity's
	/// systemLanguage when any Android call throws.
	/// </summary>
	public static SystemLanguage GetApplicationSystemLanguage() {

		var result = "English"; 

		try{

			AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
			AndroidJavaObject obj_US = cls_Locale.GetStatic<AndroidJavaObject>("US");
			// Passing Locale.US makes the language name come back in English, such as "German",
			// which can match the SystemLanguage enum names.
			result = obj_Locale.Call<string>("getDisplayLanguage", obj_US);
		}
		catch{
			return Application.systemLanguage;
		}
		
		try {
			return (SystemLanguage) System.Enum.Parse(typeof(SystemLanguage), result);
		} 
		catch {
			return SystemLanguage.Unknown;
		}
	}

	public void init(string currentLanguage) {
		
		// Every call reloads the whole table from the XML resource, not just the language choice.
		initialized = true;
		localizedContent = new Dictionary<string, Dictionary<string, string>>();
        initStrings();
        
		string _tmpLanguage = string.Empty;
		// Any name missing from unityLanguages, Unknown included, falls back to "en".
		if (unityLanguages.TryGetValue(currentLanguage, out _tmpLanguage)) {
			_currentLanguage = _tmpLanguage;
		} else {
			_currentLanguage = "en";
		}
	}
}
