/*
 * Drives the main menu through typed commands and checks the live components and files the game
 * leaves behind. Each test feeds lines to Run, reads controls with Find, and calls Restart to
 * start the game again in the same folder. A value that is still there after Restart is one the
 * game stored itself. The tests cover the nickname, language, settings, screenshots, menu links
 * and toasts, selection groups and the vehicle category lock.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void NicknameIsGivenThenTypedAndKeptAsThePlayersName()
    {
        // A fresh start fills the nickname with Player and digits, and that same string is already
        // the network player name.
        string given = Find<InputField>("NickName").text;
        Assert.Matches(@"^Player\d+$", given);
        Assert.Equal(given, PhotonNetwork.playerName);

        Run("type NickName Bob");
        // After the restart, Bob must come back both in the field and as the network player name.
        Restart();
        Assert.Equal("Bob", Find<InputField>("NickName").text);
        Assert.Equal("Bob", PhotonNetwork.playerName);
    }

    /// <summary>
    /// Russian expects the Russian words, the ru flag and a shown vk icon; any other language
    /// expects the English words, the en flag and a hidden icon.
    /// </summary>
    static void AssertLanguage(Localization.LangType language)
    {
        bool ru = language == Localization.LangType.ru;
        Assert.Equal(language, Find<Localization>().language);
        Assert.Equal(ru ? "Играть" : "Play", Find<Text>("Play").text);
        Assert.Equal(ru ? "ru" : "en", Find<Image>("Language").sprite.name);
        Assert.Equal(ru, Find<LocalizationHelper>().vk_icon.activeSelf);
        Assert.Equal(ru ? "Тени" : "Shadows", Find<Text>("Shadows").text);
        Assert.Equal(ru ? "По умолчанию" : "Default", Find<Text>("Default").text);
    }

    [Fact]
    public void LanguageSwitchesEveryTextFlagAndVkAndIsKept()
    {
        Run("click Settings", "click Language");
        // The first click may land on either language, so the result is read back rather than
        // assumed; the second click must give the other one.
        var first = Find<Localization>().language;
        AssertLanguage(first);
        Run("click Language");
        var second = Find<Localization>().language;
        Assert.NotEqual(first, second);
        AssertLanguage(second);

        Restart();
        Run("click Settings");
        AssertLanguage(second);

        Run("Localization.CreateFileTranslation");
        // The first call writes Localization.xml; a second call must refuse with the Russian error
        // text, and the file must hold an empty Play entry.
        Assert.Contains("Error: Файл Уже Создан", Run("Localization.CreateFileTranslation"));
        Assert.Contains("<Play Ru=\"\" En=\"\" />", File.ReadAllText("Assets/Resources/Localization.xml"));
    }

    [Fact]
    public void SettingsApplyAreKeptAndGoBackToDefaults()
    {
        // The checks that follow expect dropdown index 2 to give quality level 5, and the fps text
        // to end in 50 fps after the one-second wait.
        Run("click Settings", "Settings.graphic_drop_down.value = 2", "Settings.sensitivity_slider.value = 2", "Settings.far_slider.value = 500", "click FpsMeter", "click Shadows", "click ScreenShot", "wait 1");
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(500f, Find<Camera>().farClipPlane);
        Assert.EndsWith("ms (50 fps)", Find<Text>("FpsText").text);
        Assert.Equal(LightShadows.Soft, Find<Light>().shadows);

        Restart();
        Run("click Settings");
        var settings = Find<Settings>();
        Assert.Equal(2, settings.graphic_drop_down.value);
        Assert.Equal(2f, GlobalSettings.sensitivity);
        Assert.Equal(500f, Find<Camera>().farClipPlane);
        Assert.True(settings.fps_meter.activeSelf && settings.screen_shot_button.activeSelf && settings.shadow_toogle.isOn);
        Assert.Equal(LightShadows.Soft, Find<Light>().shadows);

        // Default must restore what the GameTest constructor set, sensitivity 0.9 and far 900,
        // along with quality level 4, both toggled objects hidden and no shadows.
        Run("click Default");
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(0.9f, GlobalSettings.sensitivity);
        Assert.Equal(900f, Find<Camera>().farClipPlane);
        Assert.False(settings.fps_meter.activeSelf || settings.screen_shot_button.activeSelf);
        Assert.Equal(LightShadows.None, Find<Light>().shadows);
    }

    [Fact]
    public void ScreenshotButtonWritesAPngNamedWithItsSizeAndTime()
    {
        Run("click Settings", "click ScreenShot", "click ScreenShotButton");
        // Assert.Single fails unless exactly one png lies anywhere under Assets; the name must
        // carry 1920x1080 and the time down to seconds.
        var file = Assert.Single(Directory.GetFiles(Path.Combine(folder, "Assets"), "*.png", SearchOption.AllDirectories));
        Assert.Matches(@"screen_1920x1080_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$", file);
    }

    [Fact]
    public void MenuOpensLinksShowsToastsAndQuits()
    {
        var output = Run("MainMenu.OpenVk", "click Privacy", "MainMenu.ShowToastMessage hi", "click Quit");
        Assert.Contains("OpenURL: http://vk.com/demo_group", output);
        Assert.Contains("OpenURL: https://developer.example/privacy-policy/", output);
        Assert.Contains("ShowToastMessage: hi", output);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void GroupsMarkTheChoiceAndTheSpinnerTurns()
    {
        Run("click Play", "wait 0.1", "click Private", "click Space");
        Assert.Equal(Color.yellow, Find<Image>("Private").color);
        Assert.Equal(Color.white, Find<Image>("Free").color);
        Assert.Equal(Find<Button>("Space").transform.position, Find<Transform>("Selected").position);

        Find<MainMenu>().connect.SetActive(true);
        float angle = Find<RotateIcon>().transform.eulerAngles.z;
        Run("wait 1");
        // After one second the icon's z angle must have fallen by 51 degrees, compared to one
        // decimal place.
        Assert.Equal(angle - 51f, Find<RotateIcon>().transform.eulerAngles.z, 1);
    }

    [Fact]
    public void SpaceShipIsLockedOffTheSpaceMapAndCategoriesSwitch()
    {
        CreateServer("Desert");
        Run("click ToolMenu", "click Vehicles");
        Assert.False(Find<Button>("SpaceShip").interactable);
        // FirstOrDefault is used because Find throws when nothing matches; the box must not appear
        // in the Vehicles category.
        Assert.Null(Engine.Live<Button>().FirstOrDefault(b => b.name == "Prop_Box"));

        Restart();
        CreateServer("Space");
        Run("click ToolMenu", "click Vehicles");
        Assert.True(Find<Button>("SpaceShip").interactable);
    }
}
