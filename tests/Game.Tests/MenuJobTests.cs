using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static HostRun;

/// <summary>
/// The menu's jobs, each run from the start by taps in the host: choosing a name, linking and unlinking social
/// accounts, and the options with the language. The host's "show" lines give the screen's state.
/// </summary>
public class MenuJobTests
{
    const string OpenOptions = "tap FightScreenHandler.OnButtonPressed options\nframes 2\nshow OptionsMenuHandler\n";

    [Fact]
    public void ANameWithASpecialCharacterIsRefusedWithTheErrorPopupAndAGivenNameIsSavedToTheProfile()
    {
        string device = NewDevice();
        List<string> log = RunHost(device, SkipTutorial +
            "tap InputField.set_text Bob!\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 5\nshow PopupMessageHandler\ntap PopupMessageHandler.OnClick true\n" +
            "type input\ntap EnterNamePopup.OnEditComplete\ntap EnterNamePopup.SetPlayerName\nframes 5\nshow PopupMessageHandler\ntap PopupMessageHandler.OnClick true\n" +
            NameAndClanHints + "show EnterNamePopup\ntree HeaderHandler\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        // The name with a special character sends nothing and shows the error popup.
        List<string> refused = log.SkipWhile(line => line != "tap EnterNamePopup.SetPlayerName").TakeWhile(line => !line.StartsWith("tap InputField")).ToList();
        Assert.DoesNotContain(refused, line => line.Contains("CC_UpdateUserDataV3"));
        Assert.Equal("\"That name can't be used.\"", Shown(log, "show PopupMessageHandler", "bodyTF"));
        // An empty name is refused the same way: no empty username is sent and the error popup shows.
        List<string> empty = After(log, "type input").TakeWhile(line => !line.StartsWith("tap InputField")).ToList();
        Assert.DoesNotContain(empty, line => line.Contains("\"eventKey\":\"CC_UpdateUserDataV3\"") && line.Contains("\"username\":\"\""));
        Assert.Contains("show PopupMessageHandler", empty);
        Assert.Equal("  bodyTF: \"That name can't be used.\"", After(empty, "show PopupMessageHandler").First(line => line.StartsWith("  bodyTF: ")));
        // The given name is uploaded with the profile; once saved, the popup closes.
        int named = log.IndexOf("tap InputField.set_text Bob1");
        Assert.Contains(log.Skip(named), line => line.StartsWith("[GameSparks] request") && line.Contains("\"eventKey\":\"CC_UpdateUserDataV3\"") && line.Contains("\"username\":\"Bob1\""));
        Assert.Contains("SAVE SUCCESS", log.Skip(named));
        Assert.Contains("show EnterNamePopup (hidden)", log);
        // The menu's header shows the soft and the hard currency, each on its own display.
        Assert.Equal(new[] { "    scDisplay", "      textField: " + Record(device)["currency1"], "    hcDisplay", "      textField: " + Record(device)["currency2"] },
            After(log, "tree HeaderHandler").SkipWhile(line => line != "    scDisplay").Take(4));
        // Every string the menu shows is in the string table.
        Assert.DoesNotContain(log, line => line.Contains("Missing Loca"));
    }

    [Fact]
    public void SignInsAreRefusedAndUnlinkingAnAccountTheServiceHasNoLinkForIsRefusedByTheService()
    {
        // The saved profile says Facebook is linked, as a client that had linked it uploaded it.
        string device = NewPlayer(SkipTutorial + NameAndClanHints, record => record["custom"]["isFacebookConnected"] = true);

        List<string> log = RunHost(device, OpenOptions +
            "tap OptionsMenuHandler.OnButtonPressed googlePlay\nframes 5\ntap OptionsMenuHandler.OnButtonPressed gameCenter\nframes 5\n" +
            "tap GoogleConnectHandler.OnGoogleConnectPressed\nframes 5\nshow GoogleConnectHandler\n" +
            "tap OptionsMenuHandler.OnButtonPressed facebook\nframes 5\nshow OptionsMenuHandler\n");

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        Assert.Equal("\"Disconnect\"", Shown(log, "show OptionsMenuHandler", "facebookTF"));
        // Google Play and Game Center refuse the sign-in: the buttons take taps again and still offer to connect.
        Assert.Equal(2, log.SkipWhile(line => !line.StartsWith("tap OptionsMenuHandler")).Count(line => line == "[SSLog] Authenticate result:False"));
        Assert.Contains("show GoogleConnectHandler", log);
        string after = "tap OptionsMenuHandler.OnButtonPressed facebook";
        Assert.Equal("\"Connect\"", Shown(log, after, "googlePlayTF"));
        Assert.Equal("takes taps", Shown(log, after, "googlePlayButton"));
        Assert.Equal("takes taps", Shown(log, after, "gameCenterButton"));
        // Unlinking Facebook goes through BackendManager to the service, which has no link to remove.
        List<string> unlink = log.Skip(log.IndexOf(after)).ToList();
        Assert.Contains(unlink, line => line.StartsWith("[GameSparks] request {\"@class\":\".SocialDisconnectRequest\",\"systemId\":\"FB\"}"));
        Assert.Contains(unlink, line => line.StartsWith("[GameSparks] answer {\"error\":{\"systemId\":\"NOT_CONNECTED\"}"));
        Assert.Contains("[SSLog] BackendManager.SocialDisconnect:False", unlink);
        Assert.Equal("\"Disconnect\"", Shown(log, after, "facebookTF"));
        Assert.Equal("takes taps", Shown(log, after, "facebookButton"));
    }

    [Fact]
    public void OptionsToggleSoundRangeAndGraphicsAndAChosenLanguageIsSentAndShownAfterTheMenuReloads()
    {
        string device = NewDevice();
        List<string> log = RunHost(device, SkipTutorial + NameAndClanHints + OpenOptions +
            "tap OptionsMenuHandler.OnButtonPressed sound\ntap OptionsMenuHandler.OnButtonPressed rangeVis\ntap OptionsMenuHandler.OnButtonPressed lowGraphics\n" +
            "show OptionsMenuHandler\nshow PopupMessageHandler\ntap PopupMessageHandler.OnClick true\n" +
            "tap Dropdown.set_value 1\ntap OptionsMenuHandler.OnLanguageChanged\nframes 40\n" + OpenOptions);

        Assert.DoesNotContain(log, line => line.Contains("Exception"));
        Assert.Equal("\"Turn On\"", Shown(log, "tap FightScreenHandler.OnButtonPressed options", "soundTF"));
        Assert.Equal("\"Turn On\"", Shown(log, "tap FightScreenHandler.OnButtonPressed options", "rangeVisTF"));
        Assert.Equal("\"English\"", Shown(log, "tap FightScreenHandler.OnButtonPressed options", "languageSelection"));
        string toggled = "tap OptionsMenuHandler.OnButtonPressed lowGraphics";
        Assert.Equal("\"Turn Off\"", Shown(log, toggled, "soundTF"));
        Assert.Equal("\"Turn Off\"", Shown(log, toggled, "rangeVisTF"));
        Assert.Equal("\"Turn On\"", Shown(log, toggled, "lowGraphicButtonTF"));
        Assert.Equal("\"Restart needed\"", Shown(log, toggled, "headerTF"));
        // The language goes to the service's config, then the menu reloads with the German strings.
        string chosen = "tap OptionsMenuHandler.OnLanguageChanged";
        List<string> change = log.Skip(log.IndexOf(chosen)).ToList();
        Assert.Contains("[GameSparks] request {\"@class\":\".LogEventRequest\",\"eventKey\":\"CC_PartialUpdateUserConfig\",\"path\":\"langID\",\"value\":\"DE\"}", change);
        Assert.Contains("[Engine] Loading scene 2 'IntroScene' (Single)", change);
        Assert.Equal("\"Deutsch\"", Shown(log, chosen, "languageSelection"));
        Assert.Equal("\"Aus\"", Shown(log, chosen, "soundTF"));
        Assert.Equal("\"Ein\"", Shown(log, chosen, "lowGraphicButtonTF"));
        Assert.Equal("\"Verbinden\"", Shown(log, chosen, "facebookTF"));
        Assert.Contains("\"LocalisationID\":3", File.ReadAllText(Path.Combine(device, "PlayerPrefs.json")));
    }
}
