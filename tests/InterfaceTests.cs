/*
 * Drives the menus and the game screen and checks audio sources and volumes, player and camera
 * controls, lock-on, the events and ads recorded on LANRIDORFlurry and GBNHZshow, and the licence
 * panel. Each test builds a Session directly, some from a JSON save. Tests call Play where they
 * need the game screen and Restart where they need a fresh start on the same save folder. Settings
 * such as volumes and sensitivity are checked again after Restart, which shows they are kept in
 * the save. Output collects what the game logs, and the sound test searches it for audio lines.
 */
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

/// <summary>Sound, controls, ads and analytics, and the licence panel.</summary>
public class InterfaceTests
{
    /// <summary>
    /// Reads the AudioSource on the named object afresh on each call.
    /// </summary>
    static AudioSource Source(string name) => Session.Get<AudioSource>(name);

    [Fact]
    public void EachScreenPlaysItsMusicAndTheSoundPanelSetsVolumesThatAreKept()
    {
        // One first-aid kit is saved so that using it later can make its sound play.
        using var game = new Session("{\"FIRST_AID_KIT\":1}");
        Assert.Equal(("MenuTheme", true), (Source("MusicSource").clip.name, Source("MusicSource").isPlaying));
        // The music slider is set to 0.2 and the sound button mutes effects, which puts both
        // effect sources at 0 and the button sprite at sound_off.
        game.Do("click MenuShopButton", "click ShopCloseButton", "slider MusicSlider 0.2", "click SoundButton");
        // Exactly one log line may announce the menu theme, so going to the shop and back must not
        // start it again.
        Assert.Single(game.Output.ToString().Split('\n'), l => l.Contains("MusicSource plays MenuTheme"));
        Assert.Equal((0.2f, 0f, 0f, "sound_off"), (Source("MusicSource").volume, Source("SoundSource1").volume, Source("OneShotSource").volume, Session.Get<Image>("SoundButton").sprite.name));

        // Entering the game switches the music to the battle theme while the volumes stay as set.
        game.Play();
        Assert.Equal("BattleTheme", Source("MusicSource").clip.name);
        // The kit's sound is still logged as played on SoundSource1 even though that source's
        // volume is 0.
        game.Do("send Player ChangeHealth -50", "click FirstAidButton");
        Assert.Contains("audio: SoundSource1 plays first_aid_kit", game.Output.ToString());

        // After a restart on the same save the sliders and the music volume come back from
        // storage; the sound slider reads 0 because sound was muted.
        game.Restart();
        Assert.Equal((0.2f, 0f), (Session.Get<Slider>("MusicSlider").value, Session.Get<Slider>("SoundSlider").value));
        Assert.Equal(0.2f, Source("MusicSource").volume);
        // Unmuting restores effects to full volume 1, not to the slider's 0.
        game.Do("click SoundButton");
        Assert.Equal(1f, Source("SoundSource1").volume);
    }

    [Fact]
    public void ControlsMoveThePlayerTurnTheCameraAndLockOnAnEnemy()
    {
        using var game = new Session();
        game.Play();
        // Sensitivity 0.8 scales joystick movement: a full push for 1 s is expected to cover 4.5 ×
        // 0.8 = 3.6 units, with 5% slack.
        game.Do("click PauseButton", "slider SensitivitySlider 0.8", "click ResumeButton");
        Vector3 start = Session.Player.transform.position;
        game.Do("joystick 0 100", "wait 1", "joystick 0 0");
        Assert.InRange(Session.Player.transform.position.z - start.z, 4.5f * 0.8f, 4.5f * 0.8f * 1.05f);

        // The forward/backward buttons move along the facing (north here) at running speed.
        start = Session.Player.transform.position;
        game.Do("press ForwardButton", "wait 1");
        // The button does not use the sensitivity, so 1 s covers the full running speed of 4.5.
        Assert.InRange(Session.Player.transform.position.z - start.z, 4.5f, 4.5f * 1.05f);
        game.Do("release ForwardButton", "press BackwardButton", "wait 1", "release BackwardButton");
        // Once the backward button is released the Forward axis is back at 0, and forward then
        // backward leaves the player within 0.2 of where it started.
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Forward"));
        Assert.InRange(Session.Player.transform.position.z - start.z, -0.2f, 0.2f);

        // A drag turns the camera around the player (-0.5 x 90 degrees), and the stick's up turns with it.
        game.Do("press CameraPanel 100 100", "drag CameraPanel 208 100");
        Assert.Equal(-0.5f, Session.Get<ControlsPanel>("CameraPanel").currentVector.x, 2);
        game.Do("release CameraPanel", "wait 2");
        start = Session.Player.transform.position;
        game.Do("joystick 0 100", "wait 1", "joystick 0 0");
        Vector3 walked = (Session.Player.transform.position - start).normalized;
        // The camera is turned by -45 degrees, so pushing the stick up walks the player along
        // (-0.71, 0.71), which is the cosine and sine of 45 degrees.
        Assert.Equal(-0.71f, walked.x, 2);
        Assert.Equal(0.71f, walked.z, 2);
        var follow = Session.Get<SmoothFollow>("MainCamera");
        // The first click follows a top view without wall clip or damping, and the second returns
        // to the player with both turned on.
        game.Do("click CameraButton");
        Assert.Equal(("TopViewPoint", false, false), (follow.target.name, follow.useWallClip, follow.useDamping));
        game.Do("click CameraButton");
        Assert.Equal(("Player", true, true), (follow.target.name, follow.useWallClip, follow.useDamping));

        game.Do("wait 2");
        v_AIController zombie = Object.FindObjectsOfType<v_AIController>().First(z => z.name == "Zombie(Clone)");
        // The zombie is placed 10 units along x from the player so lock-on has a target.
        zombie.transform.position = Session.Player.transform.position + new Vector3(10, 0, 0);
        game.Do("click LockOnButton");
        Assert.True(Session.Shown("LockOnParticle"));
        // The lock-on particle is reparented under the zombie, and the button stays disabled until
        // the 2.1 s wait; the next click then releases the lock.
        Assert.Same(zombie.transform, Session.Find("LockOnParticle").transform.parent);
        Assert.False(Session.Get<Button>("LockOnButton").interactable);
        game.Do("wait 2.1", "click LockOnButton");
        Assert.False(Session.Shown("LockOnParticle"));

        // The sensitivity button sets the joystick's sensitivity to 0, and the restart shows that
        // both the slider and the joystick keep it.
        game.Do("click PauseButton", "click SensitivityButton");
        Assert.Equal(0f, Session.Get<Joystick>("Joystick").sensitivity);
        game.Restart();
        Assert.Equal((0f, 0f), (Session.Get<Slider>("SensitivitySlider").value, Session.Get<Joystick>("Joystick").sensitivity));

        // Set to forward only, the buttons come back the same after the game screen is left and shown again.
        Session.Get<AdditionalControls>("ForwardControls").controlsToUse = AdditionalControls.ControlsOption.OnlyForward;
        // Pausing and resuming rebuild the screen, yet with OnlyForward set only the forward
        // button shows, and pressing it gives a Forward axis of 1.
        game.Play();
        game.Do("click PauseButton", "click ResumeButton", "press ForwardButton");
        Assert.Equal((true, false, 1f), (Session.Shown("ForwardButton"), Session.Shown("BackwardButton"), CrossPlatformInputManager.GetAxis("Forward")));
    }

    [Fact]
    public void AnalyticsAndAdsHearEachOccasion()
    {
        // 500 saved money pays for both purchases made below.
        using var game = new Session(Session.Save(money: 500));
        game.Do("click MenuShopButton", "click BuyButton#2", "click UpgradesTab", "click HEALTHUpgradeButton", "click ShopPlayButton");
        while (Session.Shown("TutorialPanel")) game.Do("click TutorialPanel");
        game.Do("click PauseButton", "click ResumeButton", "wait 2.1");
        // Messages kill the five numbered zombie clones, which wins the mission.
        for (int i = 1; i <= 5; i++) game.Do($"send Zombie(Clone)#{i} ChangeHealth -1000");
        // After the win the next level is started and the player dies, so the log holds a win and
        // then a loss, both named level 1.
        game.Do("wait 2", "click MoreGamesButton", "click NextLevelButton", "send Player ChangeHealth -1000", "wait 2", "click ResultMenuButton");

        // The whole list is compared in order, so any extra, missing or reordered event fails.
        Assert.Equal(new[] { "Tap Play Game MM", "Shop", "Buy Item: Bat", "Buy Upgrade: HEALTH=1", "Close Shop", "Tap Resume PW",
                             "Win Level 1", "Tap More Games WW", "Lose Level 1", "Tap Main Menu LW" },
                     Object.FindObjectOfType<LANRIDORFlurry>().Events);
        // Ads are expected for the purchase, the upgrade, the pause, the win and the loss, in that
        // order, and none for the menu taps, the shop visit or the resume.
        Assert.Equal(new[] { "buyitem", "upgrade", "pause", "win", "lose" }, Object.FindObjectOfType<GBNHZshow>().Shown);
    }

    [Fact]
    public void AnAdComesEveryIntervalOfPlayButNotWhilePaused()
    {
        // HEALTH 5 is the last upgrade level, and health is then raised to 100000 so the zombies
        // cannot end the round during the long waits.
        using var game = new Session("{\"HEALTH\":5}");
        game.Play();
        Session.Player.maxHealth = Session.Player.currentHealth = 100000f;
        // 100 s of play, 100 s paused and 49 s more give 149 s of unpaused play and no mission ad;
        // 2 s more (151 s) brings it, so paused time is not counted.
        game.Do("wait 100", "click PauseButton", "wait 100", "click ResumeButton", "wait 49");
        Assert.DoesNotContain("missiontrigger1", Object.FindObjectOfType<GBNHZshow>().Shown);
        game.Do("wait 2");
        Assert.Contains("missiontrigger1", Object.FindObjectOfType<GBNHZshow>().Shown);
    }

    [Fact]
    public void TheLicenceButtonOpensThePanelCloseReversesItAndTheShopClosesIt()
    {
        using var game = new Session();
        // Opening the licence panel hides its button, and the text check looks only at the opening
        // words.
        game.Do("click LicenseButton");
        Assert.True(Session.Shown("LicensePanel"));
        Assert.False(Session.Shown("LicenseButton"));
        Assert.StartsWith("The game's scripts", Session.Text("LicenseText"));
        game.Do("click LicenseCloseButton");
        Assert.False(Session.Shown("LicensePanel"));
        // Opening the shop while the panel is up, then closing the shop, leaves the panel shut and
        // the button shown again.
        game.Do("click LicenseButton", "click MenuShopButton", "click ShopCloseButton");
        Assert.False(Session.Shown("LicensePanel"));
        Assert.True(Session.Shown("LicenseButton"));
    }
}
