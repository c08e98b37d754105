/*
 * Keeps one settings holder alive across scenes. The first instance survives scene loads, and any
 * later instance destroys itself. Settings are stored as an OthersInfo serialized to JSON in the
 * persistent data folder. Each setter rewrites the whole file at once, and loading an existing
 * file applies the sound and music mute flags to SoundManager. The localization language is
 * switched to the first supported language whose English name contains the system language's name.
 */
using UnityEngine;
using System.IO;
using SmartLocalization;

public class OthersManager : MonoBehaviour {

	public static OthersManager instance = null;
    public OthersInfo info;
    public LanguageManager languageManager;		


    private void Awake()
	{
		if (instance != null && instance != this) {
			Destroy (gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad (gameObject);
		}
        // These calls still run on a duplicate, because its Destroy only takes effect at the end
        // of the frame.
        InitStartLanguage();
        Load();
	}

	private void Start()
	{		
        InitStartLanguage();
    }    

    public void Save()
    {
        File.WriteAllText(GetSavedFilename(), JsonUtility.ToJson(info));
    }    

    private void InitStartLanguage()
	{
        languageManager = LanguageManager.Instance;
        DontDestroyOnLoad(languageManager);
        string systemLang = languageManager.GetSystemLanguageEnglishName();
        var supported = languageManager.GetSupportedLanguages();


        foreach (var sup in supported)
        {
            if (sup.englishName.Contains(systemLang))
            {
                languageManager.ChangeLanguage(sup.languageCode);
                break;
            }
        }
	}

    private void Load()
    {
        if (File.Exists(GetSavedFilename()))
        {
            try
            {
                // A file that fails to parse with an ArgumentException is replaced by defaults and
                // written back.
                info = JsonUtility.FromJson<OthersInfo>(File.ReadAllText(GetSavedFilename()));
            }
            catch (System.ArgumentException)
            {
                info = new OthersInfo(0);
                Save();
            }

            Debug.Log("load OthersInfo");
            Debug.Log("2. isSound = " + info.isSound);
            // Mute flags are applied only when a file existed. Freshly created defaults leave the
            // mute state untouched.
            SoundManager.instance.soundSource.mute = !info.isSound;

            Debug.Log("2. isMusic = " + info.isMusic);
            SoundManager.instance.bgMusicSource.mute = !info.isMusic;
        }
        else
        {
            info = new OthersInfo(0);
            Save();
        }       
    }

    private string GetSavedFilename()
    {
        return Application.persistentDataPath + "/OtherInfo.gd";
    }

    public void ResetData()
    {
        info = new OthersInfo(0);
        Save();
        // Reloading after the reset applies the mute flags, since the file now exists.
        Load();
    }

    public void UseControlLeftHand(bool value)
    {
        info.useControlLeftHand = value;
        Save();
    }

    public void SetTypeControl(string type)
    {
       info.typeControl = type;
       Save();     
    }

    public void SetQualityLevel(string quality)
    {
       info.quality = quality;
       Save();       
    }

    public static bool IsTouchControl() 
    {
        // Every platform except the Windows and macOS players and editors counts as touch.
        if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.OSXPlayer)
        {
            return true;
        }
        return false;
    }
}
