/*
 * Checks how mission progress is counted on the MissionText label from zombie kills, food pickups,
 * a notebook download and the boss zombie's death. Each test starts from a save that names the
 * level and mission through Session.Save, plays, and then acts by shooting, sending messages,
 * walking or using the use button. The first test subscribes to WinLevelAction to count how often
 * a win is raised.
 */
using System.Linq;
using Invector;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Living zombie clones only, so a killed one drops out of the next call.
    /// </summary>
    static v_AIController[] Zombies() => Object.FindObjectsOfType<v_AIController>().Where(z => z.name == "Zombie(Clone)" && !z.isDead).ToArray();

    [Fact]
    public void ZombieKillsCountOnceEachAndTheLastWinsOnce()
    {
        using var game = new Session(Session.Save(level: 1, mission: 0));
        game.Play();
        game.Do("wait 3");
        int wins = 0;
        // Subscribed after the 3 s wait, so only wins raised from here on are counted.
        MissionManager.Instance.WinLevelAction += () => wins++;

        // A zombie shot down with the pistol counts; a stalker does not count in this mission.
        game.Do("click ChangeWeaponButton", "wait 1");
        v_AIController target = Zombies()[0];
        Session.PlaceInFront(target);
        game.Do("press ShootButton", "wait 1.5", "release ShootButton");
        Assert.True(target.isDead);
        Assert.Equal("1 / 5", Session.Text("MissionText"));
        EnemyBot stalker = Object.FindObjectOfType<EnemyBot>();
        // 1000 damage goes straight to the stalker's OnReceiveAttack, with a null second argument,
        // and the count must stay at 1.
        stalker.OnReceiveAttack(new vDamage { damageValue = 1000 }, null);
        Assert.Equal("1 / 5", Session.Text("MissionText"));

        // Messages go to all five clones, the one already shot included, yet the count stops at
        // exactly 5 with a single win, so a dead zombie hit again adds nothing.
        for (int i = 1; i <= 5; i++) game.Do($"send Zombie(Clone)#{i} ChangeHealth -1000");
        Assert.Equal("5 / 5", Session.Text("MissionText"));
        Assert.Equal(1, wins);
        // The finished mission is written to the save file as MISSION 1.
        Assert.Contains("\"MISSION\":1", System.IO.File.ReadAllText(game.SavePath));
    }

    [Fact]
    public void FoodCountsInAFoodMissionAndABagDoesNot()
    {
        using var game = new Session(Session.Save(level: 1, mission: 1));
        game.Play();
        Vector3 start = Session.Player.transform.position;
        // Nearest active object of that name measured from the starting point, so the targets do
        // not change as the player moves.
        GameObject Nearest(string name) => Host.Objects.Where(o => o.name == name && o.activeInHierarchy)
            .OrderBy(o => Vector3.Distance(o.transform.position, start)).First();

        // Walking onto a bag picks it up without counting; the food that follows counts 1 of 3 and
        // shows its message.
        game.WalkTo(Nearest("Bag(Clone)").transform.position);
        Assert.Equal("0 / 3", Session.Text("MissionText"));
        game.WalkTo(Nearest("Food(Clone)").transform.position);
        Assert.Equal("1 / 3", Session.Text("MissionText"));
        Assert.Equal("You find a food", Session.Text("MessageText"));
    }

    [Fact]
    public void ANotebookDownloadAfterUseCountsAndWins()
    {
        using var game = new Session(Session.Save(level: 3, mission: 0));
        game.Play();
        Assert.Equal("0 / 1", Session.Text("MissionText"));
        GameObject notebook = Host.Objects.Where(o => o.name == "Notebook(Clone)")
            .OrderBy(o => Vector3.Distance(o.transform.position, Session.Player.transform.position)).First();

        game.WalkTo(notebook.transform.position);
        // 3.5 s after the use button the download has finished: the notebook is hidden, the 1 / 1
        // mission is done and MISSION is saved as 1.
        game.Do("click UseButton", "wait 3.5");
        Assert.False(notebook.activeSelf);
        Assert.Equal("1 / 1", Session.Text("MissionText"));
        Assert.Equal(1, SaveManager.Instance.saveCell.MISSION);
    }

    [Fact]
    public void TheBossZombieWithoutBotDeadCountsThroughDeathEvent()
    {
        using var game = new Session();
        game.Play();
        // With no save, level 1 mission 0 runs, and killing the boss by message counts 1 of its 5.
        game.Do("send BossZombie ChangeHealth -1000");
        Assert.Equal("1 / 5", Session.Text("MissionText"));
    }
}
