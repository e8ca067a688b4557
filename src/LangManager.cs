/*
 * Loads a key-to-text table for the current language and answers lookups through static calls.
 * Awake stores the instance in self. Start then picks the language, loads the table and sets
 * inited, so GetTranslation returns an empty string with a warning until Start has run. Setting
 * currentLanguage reloads the table once self exists. In the editor, LoadKnownKeys reads a key
 * list, and every lookup stamps its key in knownKeys with the current day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class LangManager : MonoBehaviour
{
	public static LangManager self;
    private static SystemLanguage mCurrentLanguage = SystemLanguage.English;
    public static SystemLanguage[] availableLanguages = {SystemLanguage.English, SystemLanguage.Turkish};
    public SystemLanguage eEditorCurrentLanguaje;

    /// <summary>
    /// Set when an editor lookup adds a key that knownKeys did not have.
    /// </summary>
    bool foundNewKey = false;
    public bool logNotFoundWarnings = false;

    public Dictionary<string, string> knownKeys = new Dictionary<string, string>();
    public Dictionary<string, string> translation = new Dictionary<string, string>();

    public static bool inited = false;

    /// <summary>
    /// The setter reloads the table immediately if an instance exists. Otherwise the choice only
    /// takes effect when Start loads.
    /// </summary>
    public static SystemLanguage currentLanguage
    {
        set
        {
            mCurrentLanguage = value;
			if(self != null)
				self.LoadTranslation();
        }
        get{ return mCurrentLanguage; }
    }

    public static String GetTranslation(String keyword)
    {
        if (inited)
        {
            return self.PrivateGetTranslation(keyword);
        }
        else
        {
            Debug.LogWarning("[LangManager] Se ha pedido una traducción pero LangManager no está inicializado. Recuerda agregar LangManager a un GameObject que esté siempre activo.");
            return string.Empty;
        }
    }

    // Use this for initialization
    void Awake()
    {
		self = this;
    }

	public void Start()
	{
		if (Application.isEditor)
		{
			// This assigns the field, not the property, so the table loads only once below.
			mCurrentLanguage = eEditorCurrentLanguaje;
		}
		else
		{
			// These branches go through the property, which already loads the table, and
			// LoadTranslation below then loads it again. Start checks English and Turkish directly
			// rather than reading availableLanguages.
			if (Application.systemLanguage == SystemLanguage.English)
			{
				currentLanguage = Application.systemLanguage;
			}
			else if (Application.systemLanguage == SystemLanguage.Turkish)
			{
				currentLanguage = Application.systemLanguage;
			}
			else
			{
				currentLanguage = SystemLanguage.English;   //language not found						
			}
		}

        LoadTranslation();
        LoadKnownKeys();
        // Set last, so lookups are refused until both loads have finished.
        inited = true;
    }
	
	// Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Editor only. Each line is key,value, and the value loses its final character, such as a
    /// carriage return left by splitting on '\n'. A line with no comma gets a fixed default value,
    /// and a key repeated in the file makes Add throw.
    /// </summary>
    public void LoadKnownKeys()
    {
        if (Application.isEditor)
        {
            knownKeys.Clear();
            TextAsset txt = Resources.Load("lang/knownKeys") as TextAsset;

            if (txt != null)
            {
                String content = txt.text;
                String[] lines = content.Split('\n');
                String[] split;

                foreach (String line in lines)
                {
                    split = line.Split(',');

                    if (split[0] != String.Empty)
                    {                        
                        if(split.Length > 1)
                        {
                            knownKeys.Add(split[0], split[1].Substring(0, split[1].Length - 1));
                        }
                        else
                        {
                            knownKeys.Add(split[0], "20160101");
                        }
                    }
                }
            }
            else
            {
                Debug.Log("[LangManager] El archivo knownKeys.txt no se encuentra");
            }
        }
    }

	public void LoadTranslation()
	{
        Debug.Log("[LangManager] LoadTranslation " + mCurrentLanguage);
        translation.Clear();

		string textContent = string.Empty;
		// The file is named after the language enum, for example English. It is read either from
		// GameUpdater's expansion folder or from Resources under lang/. If it is missing, this
		// logs and the table stays empty.
		if (GameUpdater.USE_DOWNLOADED_FILES)
		{
			if (File.Exists(GameUpdater.LUCKYMAN_EXPANSION_PATH + "/" + currentLanguage.ToString()))
			{
				textContent = File.ReadAllText(GameUpdater.LUCKYMAN_EXPANSION_PATH + "/" + currentLanguage.ToString());
			}
			else
			{
				Debug.LogError("[LangManager] Not found " + GameUpdater.LUCKYMAN_EXPANSION_PATH + "/" + currentLanguage.ToString());
			}
		}
		else
		{
			TextAsset txt = Resources.Load("lang/" + currentLanguage.ToString()) as TextAsset;
			if (txt == null)
			{
				Debug.Log("[LangManager] El archivo de idioma " + currentLanguage.ToString() + " no se encuentra.");
			}
			else
			{
				textContent = txt.text;
			}
		}

		if(textContent != string.Empty)
		{
			// Entries take the form {KEY} followed by text. The value drops its first two
			// characters, plus a trailing newline if present. For example, "{HELLO}: Hola\n"
			// splits into "HELLO" and ": Hola\n", and Substring(2, 4) stores "Hola".
			string[] lines = textContent.Split('{');                
			string[] split;

			foreach (string line in lines)
			{
				split = line.Split('}');                    

				// The first occurrence of a key wins, and later duplicates are skipped.
				if (split.Length > 1 && !translation.ContainsKey(split[0]))
				{
					if(split[1].Length > 2 && split[1][split[1].Length-1] == '\n')
					{
						translation.Add(split[0], split[1].Substring(2, split[1].Length - 3));
					}
					else
					{
						translation.Add(split[0], split[1].Length > 2 ? split[1].Substring(2) : string.Empty);
					}
				}
				else if (split[0] != String.Empty && !translation.ContainsKey(split[0]))
				{
					// A piece with no closing brace, such as non-empty text before the first '{',
					// becomes a key with an empty value.
					translation.Add(split[0], string.Empty);
				}					
			}
		}
    }

	/// <summary>
	/// A null or missing key yields an empty string, since TryGetValue leaves r null on a miss.
	/// </summary>
	private string PrivateGetTranslation(String keyword)
	{
		String r = String.Empty;

		if (keyword != null)
		{
			translation.TryGetValue(keyword, out r);

			if (Application.isEditor)
			{                
				// The editor stamps each requested key with today's yyyyMMdd, adding it if new, so
				// knownKeys reflects which keys are still in use.
				if (!knownKeys.ContainsKey(keyword))
				{
					knownKeys.Add(keyword, DateTime.Now.ToString("yyyyMMdd"));
					foundNewKey = true;

					Debug.Log("[LangManager] Added new keyword '" + keyword + "'");
				}
				else
				{
					knownKeys[keyword] = DateTime.Now.ToString("yyyyMMdd");
				}

				if (logNotFoundWarnings && string.IsNullOrEmpty(r))
				{
					Debug.LogWarning("[LangManager] Key " + keyword + " has no translation.");
				}
			}
		}

		return r != null ? r : string.Empty;
	}

    private void OnDestroy()
    {
    }
}
