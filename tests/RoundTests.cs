/*
 * Plays whole rounds to their end and checks the win and lose panel, the money and mission kept in
 * the save, pause and its save, the mission panel and the cheat panel. Each test opens a Session
 * and calls Play. It then ends the round through messages, the pause buttons or the cheat buttons.
 * Results are read from MenuManager's state, label texts and the save file. The Zombies helper
 * counts clones whether dead or not, so it shows whether a round's enemies are still in the scene.
 */
using System.IO;
using System.Linq;
using Invector;
using UnityEngine;
using Xunit;

/// <summary>Win and lose, pause and the mission panel, and the cheat panel's reset.</summary>
public class RoundTests
{
    /// <summary>
    /// Counts every zombie clone, dead or alive.
    /// </summary>
    static int Zombies() => Object.FindObjectsOfType<v_AIController>().Count(z => z.name == "Zombie(Clone)");

    [Fact]
    public void TheLastTargetShowsWinWithTheRoundsCoinsThenNextLevelStartsTheNextMission()
    {
        using var game = new Session(Session.Save(money: 100));
        game.Play();
        // Walks onto the nearest Coins object so the round has coins to add before the zombies are
        // killed.
        game.WalkTo(Host.Objects.Where(o => o.name == "Coins").OrderBy(o => Vector3.Distance(o.transform.position, Session.Player.transform.position)).First().transform.position);
        game.Do("wait 3");
        for (int i = 1; i <= 5; i++) game.Do($"send Zombie(Clone)#{i} ChangeHealth -1000");

        // The result waits: right after the last kill the panel is not shown, and 2 s later it is.
        Assert.False(Session.Shown("WinLosePanel"));
        game.Do("wait 2");
        Assert.Equal(MenuState.WinLose, MenuManager.Instance.state);
        Assert.Equal("WIN", Session.Text("WinLoseHeaderText"));
        // The round's coins add 25, so the saved 100 becomes 125 in the file.
        Assert.Equal("+25", Session.Text("ScoreText"));
        Assert.True(Session.Shown("NextLevelButton") && Session.Shown("ResultShopButton"));
        Assert.False(Session.Shown("ResultMenuButton"));
        // Every zombie clone is removed once the result shows.
        Assert.Equal(0, Zombies());
        Assert.Contains("\"MISSION\":1", File.ReadAllText(game.SavePath));
        Assert.Contains("\"MONEY\":125", File.ReadAllText(game.SavePath));

        game.Do("click NextLevelButton");
        Assert.Equal(MenuState.Game, MenuManager.Instance.state);
        // 0 / 3 is the food count of mission 1 on level 1, the same label MissionTests checks.
        Assert.Equal("0 / 3", Session.Text("MissionText"));
    }

    [Fact]
    public void DeathShowsLoseWithRestartAndMenuAndTheShopFromTheResultEndsTheRound()
    {
        using var game = new Session();
        game.Play();
        game.Do("send Player ChangeHealth -1000", "wait 2");
        Assert.Equal("LOSE", Session.Text("WinLoseHeaderText"));
        Assert.True(Session.Shown("NextLevelButton") && Session.Shown("ResultMenuButton"));
        Assert.False(Session.Shown("ResultShopButton"));
        // On a loss the next-level button carries the restart icon.
        Assert.Equal("restart", Session.Get<UnityEngine.UI.Image>("NextLevelIcon").sprite.name);

        // Restarting replays the mission and brings 12 zombie clones back after 3 s.
        game.Do("click NextLevelButton", "wait 3");
        Assert.Equal(MenuState.Game, MenuManager.Instance.state);
        Assert.Equal(12, Zombies());
        game.Do("send Player ChangeHealth -1000", "wait 2", "click ResultMenuButton");
        Assert.Equal(MenuState.FirstScreen, MenuManager.Instance.state);
    }

    [Fact]
    public void PauseFreezesAndSavesResumeGoesOnAndMenuFromPauseEndsTheRound()
    {
        using var game = new Session();
        game.Play();
        game.Do("wait 3");
        Assert.True(Session.Shown("AimCursorSprite"));
        // The save is deleted so the check below shows that pausing writes it again.
        File.Delete(game.SavePath);
        Vector3 zombieAt = Object.FindObjectsOfType<v_AIController>().First(z => z.name == "Zombie(Clone)").transform.position;

        game.Do("click PauseButton", "wait 2");
        // Pausing sets time scale 0, and the zombie has not moved after 2 s of waiting.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(File.Exists(game.SavePath));
        Assert.Equal(zombieAt, Object.FindObjectsOfType<v_AIController>().First(z => z.name == "Zombie(Clone)").transform.position);
        Assert.Contains("pause", Object.FindObjectOfType<GBNHZshow>().Shown);

        game.Do("click ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        // Going to the menu from pause clears the round: no zombies, no food bonuses, neither
        // weapon shown and no aim cursor.
        game.Do("click PauseButton", "click PauseMenuButton");
        Assert.Equal(MenuState.FirstScreen, MenuManager.Instance.state);
        Assert.Equal(0, Zombies());
        Assert.DoesNotContain(Object.FindObjectsOfType<BonusObject>(), b => b.name == "Food(Clone)");
        Assert.False(Session.Shown("Pistol") || Session.Shown("Knife"));
        Assert.False(Session.Shown("AimCursorSprite"));
    }

    [Fact]
    public void TheMissionHeaderOpensTheMissionPanelAndSlowsTimeUntilClosed()
    {
        using var game = new Session();
        game.Play();
        game.Do("click MissionHeaderButton");
        Assert.Equal("Kill 5 zombies", Session.Text("MissionPanelText"));
        // The panel slows time to below 0.001 rather than to 0, and closing it restores 1.
        Assert.True(Time.timeScale < 0.001f);
        game.Do("click MissionPanelCloseButton");
        Assert.False(Session.Shown("MissionPanelBackground"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheCheatPanelAddsMoneyToEveryLabelAndClearsTheSaveAndReloadsTheScene()
    {
        // Level 2 mission 1 is saved so the reset can be seen going back to level 1 mission 0.
        using var game = new Session(Session.Save(level: 2, mission: 1));
        MenuManager firstMenu = MenuManager.Instance;
        game.Do("click CheatMoneyButton");
        // The cheat gives each of the three money labels 1000, starting from 0 saved.
        Assert.Equal(new[] { "1000", "1000", "1000" }, Object.FindObjectOfType<GameInterface>().moneyText.Select(t => t.text));

        // 0.1 s lets the scene reload, and the new save holds defaults: no money, level 1, mission
        // 0, 2 ammo packs, a kit cap of 10, and 18 weapon rows of which only 0 and 3 are owned.
        game.Do("click CheatClearButton", "wait 0.1");
        SaveCell save = SaveManager.Instance.saveCell;
        Assert.Equal((0, 1, 0, 2, 10), (save.MONEY, save.LEVEL, save.MISSION, save.AMMO_PACK, save.FIRST_AID_KIT_MAX));
        Assert.Equal(18, save.Weapons.Length);
        Assert.Equal(new[] { 0, 3 }, Enumerable.Range(0, 18).Where(i => save.Weapons[i].state == 2));
        // A different MenuManager instance shows the scene was loaded again.
        Assert.NotSame(firstMenu, MenuManager.Instance);
        Assert.Equal("0", Session.Text("MoneyText"));

        game.Play();
        // Play after the reset starts mission 0 of level 1 at 0 of 5.
        Assert.Equal("0 / 5", Session.Text("MissionText"));
    }
}
