/*
 * Tests pickups, tools with their barricades, and the minimap arrow in a running round. QuietRound
 * starts a round, then stops every zombie and hides every bot, so WalkTo paths are not cut short
 * by attacks. DropAtPlayer spawns one bonus on the player and waits for it to be collected. The
 * tool tests share a level 3 save, which opens a DOWNLOAD_DATA mission with the tools laid out.
 */
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using Xunit;

/// <summary>Pickups, tools and barricades, and the minimap.</summary>
public class WorldTests
{
    /// <summary>A round with the bots standing still, so the player can walk about.</summary>
    static Session QuietRound(string save = null)
    {
        var game = Session.Round(save);
        // Both the controller and its NavMeshAgent are disabled, so a zombie neither decides nor
        // moves.
        foreach (v_AIController z in Object.FindObjectsOfType<v_AIController>()) { z.enabled = false; z.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false; }
        foreach (EnemyBot s in Object.FindObjectsOfType<EnemyBot>()) s.gameObject.SetActive(false);
        return game;
    }

    /// <summary>Level 3 opens with a DOWNLOAD_DATA mission, the one where the tools lie out.</summary>
    static readonly string NotebookMission = Session.Save(level: 3);

    /// <summary>
    /// Spawns one bonus of the given type at the player's transform, then waits 3.1 seconds before
    /// the caller checks the result.
    /// </summary>
    static void DropAtPlayer(Session game, BonusType type)
    {
        BonusesController.Instance.CreateBonus(type, 1, Session.Player.transform);
        game.Do("wait 3.1");
    }

    [Fact]
    public void PickupsGiveCoinsAnAmmoCageKitsAndDrinksUpToTheirCapsWithAMessage()
    {
        using var game = QuietRound("{\"MONEY\":10,\"ENERGY_DRINK\":10}");
        // Takes the nearest Coins object to keep the walk short.
        GameObject coin = Host.Objects.Where(o => o.name == "Coins").OrderBy(o => Vector3.Distance(o.transform.position, Session.Player.transform.position)).First();
        game.WalkTo(coin.transform.position);
        // The save starts with 10 money, so one coin pickup gives 10 + 25 = 35, and 25 is counted
        // for the mission.
        Assert.Equal((35, 25), (MoneyController.Instance.Money, MoneyController.Instance.MissionMoney));
        Assert.Equal("+25 coins", Session.Text("MessageText"));

        vAmmo reserve = Session.Player.GetComponent<vAmmoManager>().ammos[3];
        // Pack and round counts are read before the drop, so the check works from any starting
        // save.
        int packs = SaveManager.Instance.saveCell.AMMO_PACK, rounds = reserve.count;
        DropAtPlayer(game, BonusType.AMMO);
        Assert.Equal((packs + 1, rounds + 12), (SaveManager.Instance.saveCell.AMMO_PACK, reserve.count));
        Assert.Equal("+1 ammo cage", Session.Text("MessageText"));

        DropAtPlayer(game, BonusType.FIRST_AID_KIT);
        Assert.Equal(("1", "+1 first-aid kit"), (Session.Text("FirstAidText"), Session.Text("MessageText")));
        DropAtPlayer(game, BonusType.ENERGY_DRINK);
        // The save already holds 10 drinks, the cap, so the count stays 10 and the message still
        // reads the first-aid text, meaning no new message was shown.
        Assert.Equal((10, "+1 first-aid kit"), (SaveManager.Instance.saveCell.ENERGY_DRINK, Session.Text("MessageText")));
    }

    [Fact]
    public void AToolOpensItsBarricadeWithUseAndTheTimerWhileThePlayerStays()
    {
        using var game = QuietRound(NotebookMission);
        ToolObject axe = Object.FindObjectsOfType<ToolObject>().Single(t => t.toolType == ToolType.AXE);
        GameObject barricade = GameObject.Find("BarricadeAXE");
        game.WalkTo(axe.transform.position);
        Assert.True(Session.Shown("AXEIcon") && Session.Shown("AXEArrow"));
        Assert.Equal("You find a tool", Session.Text("MessageText"));

        game.WalkTo(barricade.transform.position);
        Assert.True(Session.Shown("UseButton"));
        game.Do("click UseButton");
        Assert.True(Session.Shown("BarricadeTimer"));
        // Moving 8 units away cancels the use: the timer and button hide and the barricade stays.
        game.WalkTo(barricade.transform.position + new Vector3(8, 0, 0));
        Assert.False(Session.Shown("BarricadeTimer") || Session.Shown("UseButton"));
        Assert.True(barricade.activeSelf);

        game.WalkTo(barricade.transform.position);
        // A pause stops the count, on the barricade and on its timer.
        game.Do("click UseButton", "wait 1", "click PauseButton", "wait 6", "click ResumeButton");
        Assert.True(barricade.activeSelf && Session.Shown("BarricadeTimer"));
        // Adds 4.5 s, for 5.5 s of unpaused time in all, after which the barricade is gone.
        game.Do("wait 4.5");
        Assert.False(barricade.activeSelf);
        Assert.Equal("Barricade was destroyed", Session.Text("MessageText"));
        // Opening the barricade uses up the tool.
        Assert.DoesNotContain(ToolType.AXE, ToolsController.Instance.toolsList);
    }

    [Fact]
    public void ToolsLieOutInNotebookMissionsOnly()
    {
        using var game = Session.Round(NotebookMission);
        Assert.True(Session.Shown("AXETool(Clone)"));
        // Completes the mission directly; the next level starts a new counter at 0 / 5 with no
        // tools out.
        MissionManager.Instance.CheckMissionComplete(MissionType.DOWNLOAD_DATA);
        game.Do("wait 2", "click NextLevelButton");
        Assert.Equal("0 / 5", Session.Text("MissionText"));
        Assert.False(Session.Shown("AXETool(Clone)"));
    }

    [Fact]
    public void AToolFoundTwiceOpensTwoBarricades()
    {
        using var game = QuietRound(NotebookMission);
        ToolObject axe = Object.FindObjectsOfType<ToolObject>().Single(t => t.toolType == ToolType.AXE);
        // Finding the same tool twice and spending it once must still leave one.
        ToolsController.Instance.FindTool(axe);
        ToolsController.Instance.FindTool(axe);
        ToolsController.Instance.BarricadeWasDestroyed(ToolType.AXE);
        Assert.True(ToolsController.Instance.HasTool(GameObject.Find("BarricadeAXE").GetComponent<Barricade>()));
    }

    [Fact]
    public void TheMinimapStaysAboveThePlayerAndItsArrowPointsAtTheBarricadeUntilClose()
    {
        using var game = QuietRound(NotebookMission);
        Transform map = GameObject.Find("MinimapCamera").transform;
        // The minimap camera sits 50 units straight above the player.
        Assert.Equal(Session.Player.transform.position + new Vector3(0, 50, 0), map.position);

        ToolObject axe = Object.FindObjectsOfType<ToolObject>().Single(t => t.toolType == ToolType.AXE);
        game.WalkTo(axe.transform.position);
        game.Do("wait 0.1");
        Vector3 barricade = GameObject.Find("BarricadeAXE").transform.position;
        // The barricade is flattened to its own height so only the horizontal direction counts.
        // The angle from forward is negated on the +x side and wrapped to 0–360. For example, a
        // barricade due +x gives 90, then −90, then 270. The check rounds to one decimal place.
        Vector3 to = barricade - new Vector3(map.position.x, barricade.y, map.position.z);
        float angle = Vector3.Angle(Vector3.forward, to) * (to.x > 0 ? -1 : 1);
        Assert.Equal((angle + 360f) % 360f, Session.Find("AXEArrow").transform.localEulerAngles.z, 1);

        // Standing 8 units from the barricade counts as close, so the arrow hides.
        game.WalkTo(barricade + new Vector3(0, 0, -8));
        game.Do("wait 0.1");
        Assert.False(Session.Shown("AXEArrow"));
    }
}
