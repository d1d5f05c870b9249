/*
 * Checks how the game starts and how the first round opens, only through what the player sees and
 * the shared singletons. A session made without a save string must write a save file and show zero
 * money. A session built from a JSON save must open on the first screen showing that money. After
 * the play click, the tests check the round's state, the player's spawn point and weapons, and
 * which pickups lie out. Once the tutorial is clicked away and three seconds pass, they count the
 * zombies and bots.
 */
using System.IO;
using System.Linq;
using Invector.CharacterController;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartCreatesTheSaveThenShowsTheSavedMoneyOnTheFirstScreen()
    {
        // Scoped so the first session is disposed before the second starts, since both are read
        // through static lookups such as Session.Text and MenuManager.Instance.
        using (var fresh = new Session())
        {
            Assert.True(File.Exists(fresh.SavePath));
            Assert.Equal("0", Session.Text("MoneyText"));
        }
        using var game = new Session("{\"MONEY\":250,\"LEVEL\":1,\"AMMO_PACK\":2,\"AMMO_PACK_MAX\":10}");
        Assert.Equal(MenuState.FirstScreen, MenuManager.Instance.state);
        Assert.Equal("250", Session.Text("MoneyText"));
        Assert.True(Session.Shown("PlayButton"));
        Assert.False(Session.Shown("LicensePanel"));
        Assert.False(Session.Shown("GamePanel"));
    }

    [Fact]
    public void PlayStartsARoundWithMissionStartPointWeaponsBotsToolsAndTutorial()
    {
        using var game = new Session();
        game.Do("click PlayButton");

        Assert.Equal(MenuState.Game, MenuManager.Instance.state);
        Assert.Equal("0 / 5", Session.Text("MissionText"));
        Assert.True(Session.Shown("TutorialPanel"));
        Vector3 at = vThirdPersonController.instance.transform.position;
        // Unity's Vector3 == compares within a small tolerance, so the player must stand on one of
        // the spawn points of any district.
        Assert.Contains(MissionManager.Instance.missionDistricts.SelectMany(d => d.PlayerSpawnPoints), p => p.position == at);
        // The free knife and pistol are equipped, one in hand.
        Assert.Equal(2, SaveManager.Instance.saveCell.Weapons.Count(w => w.state == 2));
        Assert.True(Session.Shown("ChangeWeaponButton"));
        // Assert.Single with a predicate needs exactly one of the two weapon names shown, which is
        // the one in hand.
        Assert.Single(new[] { "Knife", "Pistol" }, n => Session.Shown(n));
        // Tools lie out in notebook missions only.
        Assert.False(Session.Shown("AXETool(Clone)"));
        Assert.True(Session.Shown("Food(Clone)"));

        // Three clicks page through the tutorial; the wait lets the round populate before enemies
        // are counted.
        game.Do("click TutorialPanel", "click TutorialPanel", "click TutorialPanel", "wait 3");
        Assert.False(Session.Shown("TutorialPanel"));
        // Only clones named "Zombie(Clone)" are counted, so other AI controllers in the scene
        // don't change the total.
        Assert.Equal(12, Object.FindObjectsOfType<Invector.v_AIController>().Count(z => z.name == "Zombie(Clone)"));
        Assert.InRange(Object.FindObjectsOfType<EnemyBot>().Length, 3, 5);
    }
}
