/*
 * Settings screen that reads and writes options through OthersManager. Awake syncs the left-hand
 * toggle and control highlight, then turns on the one quality toggle matching the saved quality
 * name and applies it. Control buttons store a control type name and redraw, mirroring the four
 * panels for left-handed play and drawing only the chosen button group fully opaque.
 * ClickToggleQuality clears the quality toggles, RefreshToggle applies whichever is on, and
 * ClickClose unloads the Settings scene and tells whichever menu is found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour
{
    public Toggle toggle;

    public RectTransform panelControl1;
    public RectTransform panelControl2;
    public RectTransform panelControl3;
    public RectTransform panelControl4;

    public Image[] imagesButton1;

    public Image[] imagesButton2;

    public Image[] imagesButton3;

    public Image[] imagesButton4;

    public Text textButton1;

    public Text textButton2;

    public Text textButton3;

    public Text textButton4;

    public Toggle toggleLow;

    public Toggle toggleMedium;

    public Toggle toggleHigh;

    void Awake()
    {
        RefreshOptionsView();

        // All three are cleared first so at most one ends up on; a saved name matching none leaves
        // all off, and RefreshQuality then changes nothing.
        toggleLow.isOn = false;
        toggleMedium.isOn = false;
        toggleHigh.isOn = false;

        if (OthersManager.instance.info.quality.CompareTo("Low") == 0)
        {
            toggleLow.isOn = true;
        }
        else if (OthersManager.instance.info.quality.CompareTo("Medium") == 0)
        {
            toggleMedium.isOn = true;
        }
        else if (OthersManager.instance.info.quality.CompareTo("High") == 0)
        {
            toggleHigh.isOn = true;
        }
        RefreshQuality();
    }

    /// <summary>
    /// Кнопка управления - ControlPadTap
    /// </summary>
    public void ClickControlPadTap()
    {
        OthersManager.instance.SetTypeControl("PadTap");
        RefreshOptionsView();

        SoundManager.instance.PlayButton();
    }

    /// <summary>
    /// Кнопка управления - Control2PadsNeedShoot
    /// </summary>
    public void ClickControl2PadsNeedShoot()
    {
        OthersManager.instance.SetTypeControl("2PadsNeedShoot");
        RefreshOptionsView();

        SoundManager.instance.PlayButton();
    }

    /// <summary>
    /// Кнопка управления - Control2PadsAutoShoot
    /// </summary>
    public void ClickControl2PadsAutoShoot()
    {
        OthersManager.instance.SetTypeControl("2PadsAutoShoot");
        RefreshOptionsView();

        SoundManager.instance.PlayButton();
    }

    public void ClickControlPadShootAutoAim()
    {
        OthersManager.instance.SetTypeControl("PadShootAutoAim");
        RefreshOptionsView();

        SoundManager.instance.PlayButton();
    }

    /// <summary>
    /// Кнопка - UseLeftHanded
    /// </summary>
    public void ClickUseLeftHanded()
    {
        // Stores the toggle state, then redraws; unlike the control buttons, it plays no button
        // sound.
        OthersManager.instance.UseControlLeftHand(toggle.isOn);
        RefreshOptionsView();
    }

    private void RefreshOptionsView()
    {
        toggle.isOn = OthersManager.instance.info.useControlLeftHand;

        if (OthersManager.instance.info.useControlLeftHand == true)
        {
            // An x scale of -1 mirrors each panel for left-handed layout.
            panelControl1.localScale = new Vector3(-1, 1, 1);
            panelControl2.localScale = new Vector3(-1, 1, 1);
            panelControl3.localScale = new Vector3(-1, 1, 1);
            panelControl4.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            panelControl1.localScale = new Vector3(1, 1, 1);
            panelControl2.localScale = new Vector3(1, 1, 1);
            panelControl3.localScale = new Vector3(1, 1, 1);
            panelControl4.localScale = new Vector3(1, 1, 1);
        }

        //Отключаем все - потом включим то что надо
        SetColorForArray(imagesButton1, textButton1, false);
        SetColorForArray(imagesButton2, textButton2, false);
        SetColorForArray(imagesButton3, textButton3, false);
        SetColorForArray(imagesButton4, textButton4, false);

        // The stored name selects one group to light; an unknown name leaves all four dimmed.
        switch (OthersManager.instance.info.typeControl)
        {
            case "PadTap":
                SetColorForArray(imagesButton1, textButton1, true);
                break;
            case "2PadsNeedShoot":
                SetColorForArray(imagesButton2, textButton2, true);
                break;
            case "2PadsAutoShoot":
                SetColorForArray(imagesButton3, textButton3, true);
                break;
            case "PadShootAutoAim":
                SetColorForArray(imagesButton4, textButton4, true);
                break;
            default:
                break;
        }
    }

    private void SetColorForArray(Image[] images, Text text, bool isActive)
    {
        // White at alpha 50/255, about 0.2, for inactive items; active items get alpha 1.
        Color startColor = new Color(1f, 1f, 1f, 50f / 255f);

        if (isActive == true)
        {
            startColor.a = 1;
        }

        foreach (var item in images)
        {
            item.color = startColor;
        }
        text.color = startColor;
    }

    /// <summary>
    /// Leaves no quality toggle on; RefreshQuality applies a level only when one of them is on.
    /// </summary>
    public void ClickToggleQuality()
    {
        toggleLow.isOn = false;
        toggleMedium.isOn = false;
        toggleHigh.isOn = false;
        SoundManager.instance.PlayButton();
    }

    public void RefreshToggle()
    {
        RefreshQuality();
    }


    /// <summary>
    /// Кнопка закрыть настройки
    /// </summary>
    public void ClickClose()
    {

        // The unload is asynchronous, and the menu lookups below run right after starting it.
        SceneManager.UnloadSceneAsync("Settings");

        MainMenu menu = FindObjectOfType<MainMenu>();               // Находим Menu.cs через его класс
        if (menu)
        {
            menu.ClickCloseSettings();
        }

        // Both lookups run independently, so each menu found is notified.
        MenuInGame inGameMenu = FindObjectOfType<MenuInGame>();
        if (inGameMenu)
        {
            inGameMenu.ClickPause();
        }

        SoundManager.instance.PlayButton();
    }

    /// <summary>
    /// Установка графики сцены
    /// </summary>
    private void RefreshQuality()
    {
        // Checked in order Low, Medium, High, so the first toggle on wins; they map to quality
        // levels 0, 2 and 4, and the chosen name is saved.
        if (toggleLow.isOn == true)
        {
            QualitySettings.SetQualityLevel(0);
            OthersManager.instance.SetQualityLevel("Low");
        }
        else if (toggleMedium.isOn == true)
        {
            QualitySettings.SetQualityLevel(2);
            OthersManager.instance.SetQualityLevel("Medium");
        }
        else if (toggleHigh.isOn == true)
        {
            QualitySettings.SetQualityLevel(4);
            OthersManager.instance.SetQualityLevel("High");
        }
    }
}
