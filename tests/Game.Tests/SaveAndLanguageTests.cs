/*
 * Checks the encrypted save store, the plane stat tables, the single persistent music object, the
 * hangar's plane reaching the mission, and the two-language translation system. Each fact drives
 * real scenes through EngineHost, running frames so Awake and Start hooks finish before anything
 * is asserted. Language tests switch GameSettings.Instance.ActiveLanguage or press menu buttons,
 * then read labels back at once with no extra frame, so they expect change handlers to update the
 * UI immediately. RunUntil at the end polls a condition frame by frame, so a stalled scene fails
 * with a message instead of hanging.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Saved data, settings and the two languages.</summary>
public class SaveAndLanguageTests : GameTest
{
    // ------------------------------------------------------------------ encrypted save store

    [Fact]
    public void SecureValuesSurviveSaveAndReloadInAnUnreadableFile()
    {
        // Each setter stores its own type, and after reload the getter of the matching type must
        // give the value back.
        SecurePlayerPrefs.SetInt("Level3B", 3);
        SecurePlayerPrefs.SetFloat("volume", 0.25f);
        SecurePlayerPrefs.SetString("DailyRewardsUnlockDay", "Monday, 2 June 2025");
        // The reload expects 1, not 3, so a second set of the same key must replace the record.
        SecurePlayerPrefs.SetInt("Level3B", 1); // overwritten, not added twice
        SecurePlayerPrefs.SetString("pilot|name", "Biggles|Bigglesworth"); // the record separator inside both
        // Only Save writes the file; without it the existence check and the reload below would
        // find nothing.
        SecurePlayerPrefs.Save();

        string file = Path.Combine(saveFolder, "secureprefs.dat");
        Assert.True(File.Exists(file));
        // Reading the raw bytes as UTF-8 and searching for a key and a value only shows they are
        // not stored as plain text; no cipher is checked.
        string onDisk = Encoding.UTF8.GetString(File.ReadAllBytes(file));
        Assert.DoesNotContain("Level3B", onDisk);
        Assert.DoesNotContain("Monday", onDisk);

        // Memory is emptied first, so every value read below must come back from the file through
        // Reload.
        SecurePlayerPrefs.ClearAllValues();           // memory gone; the file still holds the values
        // Reload is reached through GetInstance while every other call is static, so the statics
        // share one store instance.
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.Equal(1, SecurePlayerPrefs.GetInt("Level3B"));
        Assert.Equal(0.25f, SecurePlayerPrefs.GetFloat("volume"));
        Assert.Equal("Monday, 2 June 2025", SecurePlayerPrefs.GetString("DailyRewardsUnlockDay"));
        Assert.Equal("Biggles|Bigglesworth", SecurePlayerPrefs.GetString("pilot|name"));
        Assert.True(SecurePlayerPrefs.HasKey("volume"));

        // A key never set reads as the type's default, and HasKey says so
        Assert.False(SecurePlayerPrefs.HasKey("Level4B"));
        // A missing key reads as 0, 0f and null for the three types; the string default is null,
        // not empty.
        Assert.Equal(0, SecurePlayerPrefs.GetInt("Level4B"));
        Assert.Equal(0f, SecurePlayerPrefs.GetFloat("Level4B"));
        Assert.Null(SecurePlayerPrefs.GetString("Level4B"));
    }

    [Fact]
    public void SecureStore_DeletesKeysAndSurvivesADamagedFile()
    {
        // The same key holds an int and a string at once; HasKey being false after DeleteKey shows
        // both records went.
        SecurePlayerPrefs.SetInt("ads_removed", 1);
        SecurePlayerPrefs.SetString("ads_removed", "yes");
        SecurePlayerPrefs.SetInt("LootBoxes", 4);
        SecurePlayerPrefs.DeleteKey("ads_removed");  // every type under that key
        SecurePlayerPrefs.Save();
        // Save and then Reload, so the deletion is checked against what was written, and LootBoxes
        // shows that other keys survive.
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.False(SecurePlayerPrefs.HasKey("ads_removed"));
        Assert.Equal(4, SecurePlayerPrefs.GetInt("LootBoxes"));

        // Someone edits the save: it no longer decrypts, the game starts from an empty store instead of failing
        string file = Path.Combine(saveFolder, "secureprefs.dat");
        // This text looks like a plain record but cannot be decrypted; Reload must drop
        // everything, even the LootBoxes value saved before.
        File.WriteAllText(file, "i|LootBoxes|99|");
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.False(SecurePlayerPrefs.HasKey("LootBoxes"));

        SecurePlayerPrefs.SetInt("LootBoxes", 2);
        // The reload afterwards would bring LootBoxes back if DeleteAll only cleared memory.
        SecurePlayerPrefs.DeleteAll();               // clears and saves
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.False(SecurePlayerPrefs.HasKey("LootBoxes"));
    }

    // ------------------------------------------------------------------ plane stat tables

    [Fact]
    public void PlaneManagerLoadsTheStatAndValueTables()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        // One frame lets PlaneManager initialise; Instance is read only after it.
        EngineHost.RunFrames(1);
        PlaneManager planes = PlaneManager.Instance;

        // The stats array is indexed by model type minus one, so the first plane type after the
        // zero value sits at index 0.
        PlaneStats strutter = planes.GetRawStats().data[(int)PlaneModelType.SOPWITH_STRUTTER - 1];
        Assert.Equal(0.5f, strutter.durability);
        Assert.Equal(0.4f, strutter.performance);
        Assert.Equal(0.45f, strutter.turnSpeed);
        Assert.Equal(0.45f, strutter.damage);
        Assert.Equal(1, strutter.levelToUnlock);
        Assert.Equal(3, planes.GetRawStats().data[(int)PlaneModelType.SOPWITH_PUP - 1].levelToUnlock);
        // The length COUNT - 1 matches that indexing: one slot for each type from 1 up to COUNT -
        // 1.
        Assert.Equal((int)PlaneModelType.COUNT - 1, planes.GetRawStats().data.Length);

        PlaneValues values = planes.GetRawValues();
        // Bounds are Vector2 pairs compared exactly with the loaded table values.
        Assert.Equal(new Vector2(60, 140), values.healthBounds);
        Assert.Equal(new Vector2(12, 20), values.moveSpeedBounds);
        Assert.Equal(new Vector2(6, 12), values.weaponSpeedBounds);
        Assert.Equal(2f, values.reloadDuration);
    }

    // ------------------------------------------------------------------ one persistent manager object

    [Fact]
    public void FirstMusicObjectSurvivesSceneLoadsAndCopiesAreDropped()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        EngineHost.RunFrames(1);
        // The first copy is kept so Assert.Same can show later that the survivor is this object,
        // not a newer one.
        DontDestoryOnlyOneInstance first = Object.FindObjectOfType<DontDestoryOnlyOneInstance>();
        Assert.NotNull(first);

        // Reloading the menu creates a fresh copy from the scene; two frames give it time to find
        // the first copy and be destroyed, since Unity's Destroy completes at the end of a frame.
        SceneManager.LoadScene(Scenes.MenuIndex);   // back to the menu: its music copy goes
        EngineHost.RunFrames(2);
        SceneManager.LoadScene(Scenes.CoreIndex);   // the core scene has one too
        EngineHost.RunFrames(2);

        DontDestoryOnlyOneInstance[] all = Object.FindObjectsOfType<DontDestoryOnlyOneInstance>();
        Assert.Single(all);
        // Single alone would pass if the newest copy won; Same requires the original to remain.
        Assert.Same(first, all[0]);
    }

    // ------------------------------------------------------------------ chosen plane carried to the mission

    [Fact]
    public void ThePlaneShownInTheHangarIsFlownInTheMission()
    {
        // Set before the menu loads, so the hangar reads the owned flag when it opens.
        SecurePlayerPrefs.SetInt("BRISTOL", 1);     // owned: the hangar's Start button shows
        Play.Menu();
        MenuActions.PickMission("G", 1);
        EngineHost.RunFrames(2);
        UIPlaneDisplayController hangar = MenuScene.Last.hangar;
        Assert.Equal(PlaneModelType.FOKKER_III, hangar.GetCurrentPlane());       // the side's last used plane
        // The hangar and CachePlayerSelection agree, so showing a plane also writes it to the
        // selection the mission reads.
        Assert.Equal(PlaneModelType.FOKKER_III, CachePlayerSelection.GetPlaneModelTypeSelection());

        MenuActions.PickMission("B", 1);            // the other side: the selection follows the hangar
        EngineHost.RunFrames(2);
        // Stepping back one plane moves off the side's default; a British plane other than the
        // strutter makes the check after the mission start meaningful.
        MenuActions.BrowsePlanes(-1);
        PlaneModelType shown = hangar.GetCurrentPlane();
        Assert.True(GameData.IsBritish(shown));
        Assert.NotEqual(PlaneModelType.SOPWITH_STRUTTER, shown);

        MenuActions.StartMission();
        // The mission loads over many frames; it is ready once MissionManager exists and has a
        // play area, with a cap of 2000 frames.
        RunUntil(() => MissionManager.Instance != null && MissionManager.Instance.GetCenterOfPlayArea() != null, 2000);
        // The player plane's PlaneModelLoader holds the model that was actually built.
        Assert.Equal(shown, PlaneManager.Instance.GetPlayerPlane().GetComponent<PlaneModelLoader>().planeModel);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ translate a key

    [Fact]
    public void KeysAreTranslatedInTheActiveLanguage()
    {
        Play.Menu();
        LanguageManager language = LanguageManager.Instance;
        // ExperienceManager's own script controller lists "total" but not "play", which the last
        // assertion relies on.
        LanguageScriptController xpTexts = ExperienceManager.Instance.GetComponent<LanguageScriptController>();
        Assert.Equal("Back", language.GetTranslation("back"));
        Assert.Equal("Day", MenuScene.Last.dailyReward.rewardIconContainer.GetComponentInChildren<LanguageScriptController>().GetText("day"));

        // GetTranslation without a language follows ActiveLanguage, while the overload with a
        // language ignores it.
        GameSettings.Instance.ActiveLanguage = LanguageType.FRENCH;
        Assert.Equal("Retour", language.GetTranslation("back"));
        Assert.Equal("Back", language.GetTranslation("back", LanguageType.ENGLISH));
        Assert.Equal("Jour", MenuScene.Last.dailyReward.rewardIconContainer.GetComponentInChildren<LanguageScriptController>().GetText("day"));
        Assert.Equal("Total", xpTexts.GetTextFormatted("total", new[] { "5" })); // no %f: the arguments are dropped

        // GetTranslation gives null for an unknown or wrongly cased key, while a script controller
        // gives the literal "NO TRANSLATION".
        Assert.Null(language.GetTranslation("no_such_key"));          // unknown key
        Assert.Null(language.GetTranslation("Back"));                 // keys are case-sensitive
        Assert.Equal("NO TRANSLATION", xpTexts.GetText("play"));      // a key the script does not list
    }

    [Fact]
    public void FormattedTextFillsEachPercentFInTurn()
    {
        LanguageManager language = new GameObject("LanguageManager").AddComponent<LanguageManager>();
        // Each Translation lists its strings in language order, English then French, matching the
        // index of LanguageType.
        language.languageDictionaryFile = new TextAsset("<LanguageData><Translations>"
            + "<Translation><key>kills</key><languageStrings><string>%f kills in %f s</string><string>%f victoires en %f s</string></languageStrings></Translation>"
            + "<Translation><key>half</key><languageStrings><string>English only</string></languageStrings></Translation>"
            + "</Translations></LanguageData>");
        LanguageScriptController texts = language.gameObject.AddComponent<LanguageScriptController>();
        // "gone" is listed here but absent from the XML, which gives the fallback case.
        texts.translationKeys = new[] { "kills", "half", "gone" };
        // One frame lets the manager parse the file and the controller pick up its keys.
        EngineHost.RunFrames(1);

        // Each %f is replaced by the next argument in turn: "3" fills the first and "12" the
        // second.
        Assert.Equal("3 kills in 12 s", texts.GetTextFormatted("kills", new[] { "3", "12" }));
        Assert.Equal("3 kills in %f s", texts.GetTextFormatted("kills", new[] { "3" }));        // too few arguments
        Assert.Equal("3 kills in 12 s", texts.GetTextFormatted("kills", new[] { "3", "12", "x" })); // extra ones dropped
        GameSettings.Instance.ActiveLanguage = LanguageType.FRENCH;
        Assert.Equal("3 victoires en 12 s", texts.GetTextFormatted("kills", new[] { "3", "12" }));
        // "half" has one string, so the French index 1 reads as the padded empty string, not null.
        Assert.Equal(string.Empty, texts.GetText("half"));            // a missing language is padded empty
        Assert.Equal("NO TRANSLATION", texts.GetTextFormatted("gone", new[] { "3" })); // listed, not in the file
    }

    // ------------------------------------------------------------------ player switches language

    [Fact]
    public void LanguageButtonsSwitchSaveAndUpdateEveryLabel()
    {
        Play.Menu();
        // The same Text object is checked after each switch, so the label must be rewritten in
        // place.
        Text play = GameObject.Find("Play").GetComponentInChildren<Text>();
        MenuActions.OpenMenu("Options");
        EngineHost.RunFrames(1);
        UISetLanguageOptions buttons = MenuScene.Last.languageOptions;
        // The button for the active language is disabled; English is active when the menu first
        // opens.
        Assert.False(buttons.englishButton.interactable);

        // Click returns true here and false later, once the French button is disabled.
        Assert.True(buttons.frenchButton.Click());
        Assert.Equal(LanguageType.FRENCH, GameSettings.Instance.ActiveLanguage);
        // The language is still French after a reload from the file, so the click saved it to the
        // store straight away.
        SecurePlayerPrefs.GetInstance().Reload();        // saved: it reads back from the file
        Assert.Equal(LanguageType.FRENCH, GameSettings.Instance.ActiveLanguage);
        Assert.Equal("JOUER", play.text);
        Assert.True(buttons.englishButton.interactable);
        Assert.False(buttons.frenchButton.Click());       // already French: the button does nothing
        // Each switch also records an analytics event whose label is the language name.
        Assert.Contains(GoogleAnalyticsV4.Calls, c => c.Action == "Set Language" && c.Label == "French");

        // A second route to the same switch, through UnbreakableButtonLinker on the UI manager.
        MenuScene.Last.uiManager.GetComponent<UnbreakableButtonLinker>().ChangeLanguageToEnglish();
        Assert.Equal(LanguageType.ENGLISH, GameSettings.Instance.ActiveLanguage);
        Assert.Equal("PLAY", play.text);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void TutorialLanguageButtonsAlsoRefreshFactAndRewardDays()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        // On this run the menu opens in the Tutorial state; up to 600 frames are allowed for that.
        RunUntil(() => UIManager.Instance != null && UIManager.Instance.currentState == "Tutorial", 600);
        TutorialPageActivator last = MenuScene.Last.tutorial.tutorialPages[1];

        // The tutorial buttons must also refresh the loading fact and the reward day labels, not
        // only plain text labels.
        last.SetLanuageFromTutorialFrench();
        Assert.Equal(LanguageType.FRENCH, GameSettings.Instance.ActiveLanguage);
        UILoadingScreenRandomFact fact = MenuScene.Last.loadingScreen.randomFact;
        // Italic tags are stripped so the label can be compared with the plain bodies from
        // Facts.xml.
        Assert.Contains(fact.factLabel.text.Replace("<i>", "").Replace("</i>", ""), Facts(LanguageType.FRENCH));
        Text day = MenuScene.Last.dailyReward.rewardIconContainer.GetComponentInChildren<UIDailyRewardIcon>().DisplayDay;
        // The day label is rebuilt as the translated word plus the day number, here "Jour 1".
        Assert.Equal("Jour 1", day.text);

        last.SetLanuageFromTutorialEnglish();
        Assert.Contains(fact.factLabel.text.Replace("<i>", "").Replace("</i>", ""), Facts(LanguageType.ENGLISH));
        Assert.Equal("Day 1", day.text);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ UI follows the language

    [Fact]
    public void LabelsPicturesAndObjectsFollowTheLanguage()
    {
        Play.Menu();
        Text play = GameObject.Find("Play").GetComponentInChildren<Text>();
        LanguageImageController logo = Object.FindObjectOfType<LanguageImageController>();
        LanguageObjectSwapper banner = Object.FindObjectOfType<LanguageObjectSwapper>();
        Assert.Equal("PLAY", play.text);                            // CapitalizeAllText
        // languageSprites is indexed by language: 0 English, 1 French.
        Assert.Same(logo.languageSprites[0], logo.targetImage.sprite);
        // The swapper turns on only the objects for the active language and turns the other set
        // off.
        Assert.True(banner.englishObjects[0].activeSelf);
        Assert.False(banner.frenchObjects[0].activeSelf);

        MenuActions.ChangeLanguage(LanguageType.FRENCH);
        Assert.Equal("JOUER", play.text);
        Assert.Same(logo.languageSprites[1], logo.targetImage.sprite);
        Assert.False(banner.englishObjects[0].activeSelf);
        Assert.True(banner.frenchObjects[0].activeSelf);

        // The language buttons name each language in itself, whatever the active one
        MenuActions.OpenMenu("Options");
        EngineHost.RunFrames(1);
        Assert.Equal("English", MenuScene.Last.languageOptions.englishButton.GetComponentInChildren<Text>().text);
        Assert.Equal("Français", MenuScene.Last.languageOptions.frenchButton.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void TranslatedLabelBreaksLinesAndKeepsItsTextWhenTheKeyIsMissing()
    {
        Play.Menu();
        // A bare label made for the test, with no parent.
        Text tip = SceneKit.Label("Tip", null);
        LanguageTextController broken = tip.gameObject.AddComponent<LanguageTextController>();
        broken.targetLabel = tip;
        // This key's translation contains <break>, which the controller must turn into a newline.
        broken.translationKey = "bullettimeactive";
        Text old = SceneKit.Label("Old", null);
        old.text = "placeholder";
        LanguageTextController missing = old.gameObject.AddComponent<LanguageTextController>();
        missing.targetLabel = old;
        missing.translationKey = "removed_key";
        EngineHost.RunFrames(1);

        Assert.Equal(LanguageManager.Instance.GetTranslation("bullettimeactive").Replace("<break>", "\n"), tip.text);
        Assert.Contains("\n", tip.text);
        // A key missing from the dictionary leaves the label's existing text untouched.
        Assert.Equal("placeholder", old.text);

        Object.Destroy(tip.gameObject);                  // a destroyed label leaves the handlers
        // One frame lets the destroy complete; the language change after it must not throw on the
        // dead label.
        EngineHost.RunFrames(1);
        MenuActions.ChangeLanguage(LanguageType.FRENCH);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ loading fact and plane

    [Fact]
    public void LoadingScreenShowsAPlaneAndAFactInTheActiveLanguage()
    {
        Play.Menu();
        UILoadingScreenRandomFact fact = MenuScene.Last.loadingScreen.randomFact;
        Assert.Contains(fact.factLabel.text.Replace("<i>", "").Replace("</i>", ""), Facts(LanguageType.ENGLISH));
        // The plane name must be one of the displayName entries in PlaneManager's planeTypeInfo.
        Assert.Contains(fact.planeName.text, System.Linq.Enumerable.Select(PlaneManager.Instance.planeTypeInfo, p => p.displayName));

        MenuActions.ChangeLanguage(LanguageType.FRENCH);
        // Called directly, as a new loading screen would, so a fresh fact is picked in French.
        fact.DisplayPlaneAndFact();                     // the next loading screen
        Assert.Contains(fact.factLabel.text.Replace("<i>", "").Replace("</i>", ""), Facts(LanguageType.FRENCH));
        Assert.True(fact.gameObject.activeSelf);

        // Only some facts carry the italic prefix, and the fact is random, so the check is
        // conditional.
        if (fact.factLabel.text.StartsWith("<i>"))
            Assert.StartsWith("<i>Dicta Boelcke:</i>", fact.factLabel.text);
    }

    /// <summary>
    /// Reads Facts.xml and takes each entry's body at the language's enum index, giving every fact
    /// text in that language.
    /// </summary>
    static System.Collections.Generic.List<string> Facts(LanguageType language)
    {
        System.Collections.Generic.List<string> bodies = new System.Collections.Generic.List<string>();
        foreach (var entry in FactsXMLLoader.Load(SceneKit.Data("Facts.xml").bytes).data)
            bodies.Add(entry.body[(int)language]);
        return bodies;
    }

    // ------------------------------------------------------------------ plane names and side

    [Fact]
    public void PlaneNamesAndSideComeFromTheTypeList()
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        EngineHost.RunFrames(1);
        PlaneManager planes = PlaneManager.Instance;

        // Side and names come from planeTypeInfo; the nickname is a translation key looked up in
        // the active language.
        Assert.True(planes.IsThisPlaneBritish(PlaneModelType.SOPWITH_STRUTTER));
        Assert.False(planes.IsThisPlaneBritish(PlaneModelType.FOKKER_III));
        Assert.Equal("Sopwith 1½ Strutter", planes.GetPlaneDisplayName(PlaneModelType.SOPWITH_STRUTTER));
        Assert.Equal(LanguageManager.Instance.GetTranslation("nickname_fokker_iii", LanguageType.ENGLISH),
            planes.GetPlaneDisplayNickName(PlaneModelType.FOKKER_III));
        GameSettings.Instance.ActiveLanguage = LanguageType.FRENCH;
        Assert.Equal(LanguageManager.Instance.GetTranslation("nickname_fokker_iii", LanguageType.FRENCH),
            planes.GetPlaneDisplayNickName(PlaneModelType.FOKKER_III));

        // A type not in the list (NONE): not British, no name
        Assert.False(planes.IsThisPlaneBritish(PlaneModelType.NONE));
        Assert.Equal(string.Empty, planes.GetPlaneDisplayName(PlaneModelType.NONE));
        Assert.Equal(string.Empty, planes.GetPlaneDisplayNickName(PlaneModelType.NONE));
    }

    // ------------------------------------------------------------------ kit

    static void RunUntil(System.Func<bool> done, int maxFrames)
    {
        // The loop stops as soon as done is true or the cap is reached; the assertion checks again
        // so a timeout fails with the cap in its message.
        for (int i = 0; i < maxFrames && !done(); i++)
            EngineHost.RunFrame();
        Assert.True(done(), "gave up after " + maxFrames + " frames");
    }
}
