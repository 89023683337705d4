/*
 * Checks saving and loading built scenes through the Saves panel. Build spawns, moves and freezes
 * a box, damages a car and saves. The tests then read the listed rows, the files under
 * Assets/SavePc and the props spawned again on load. They cover overwrite confirmation, loading
 * onto the saved map, per-kind limits, vehicle hp and private saves.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests : GameTest
{
    /// <summary>
    /// Gives the text of every live Text with that name, in Engine.Live order, so list rows can be
    /// compared as arrays.
    /// </summary>
    static string[] Texts(string name) => Engine.Live<Text>().Where(t => t.name == name).Select(t => t.text).ToArray();
    /// <summary>
    /// Spawned objects carry the (Clone) suffix; like Find, this throws when no such object exists.
    /// </summary>
    static T Clone<T>(string name) where T : Component => Find<T>(name + "(Clone)");

    // Spawns a box, freezes it in the air, spawns a car and damages it, then saves under name.
    void Build(string name)
    {
        Run("GUIManager.SpawnObject Prop_Box", "wait 1", "aim Prop_Box(Clone)", "press Fire", "touch TouchPad 0 0", "drag TouchPad 0 100", "wait 0.2", "release TouchPad 0 100", "click Freeze");
        Run("touch TouchPad 0 0", "drag TouchPad 300 -100", "wait 0.2", "release TouchPad 300 -100", "GUIManager.SpawnObject Car", "wait 1", "Vehicle.TakeDamage 40");
        Run("click ToolMenu", "click Saves", "type SaveFileName " + name, "click Save");
    }

    [Fact]
    public void SavesAreWrittenOverwrittenListedLoadedOnTheirMapAndDeleted()
    {
        CreateServer("Moon");
        var culture = CultureInfo.CurrentCulture;
        // The save runs under de-DE, where numbers format with a decimal comma; loading later
        // under the restored culture must still put the box back on the same frozen position.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Build("base"); }
        finally { CultureInfo.CurrentCulture = culture; }
        var frozen = Clone<Prop>("Prop_Box").transform.position;
        Assert.Equal(new[] { "base", "Moon" }, Texts("SaveName").Concat(Texts("MapName")));
        Run("click SaveButton(Clone)");
        Assert.True(Find<SavesList>().confirm_panel.activeSelf);
        // Removing the car before confirming the overwrite makes the rewritten base.xml lack it,
        // which the next assert checks.
        Object.Destroy(Clone<Vehicle>("Car").gameObject);
        Run("wait 0", "click Confirm");
        Assert.DoesNotContain("<Car", File.ReadAllText("Assets/SavePc/base.xml"));
        Run("click Close", "click Pause", "click Exit", "wait 0.1");

        Run("click Play", "wait 0.1");
        Assert.Equal(new[] { "base", "Moon" }, Texts("SaveName").Concat(Texts("MapName")));
        Run("click SaveButton(Clone)", "wait 1");
        Assert.Equal("Moon", Application.loadedLevelName);
        Assert.Equal(frozen, Clone<Prop>("Prop_Box").transform.position);
        Assert.True(Clone<Rigidbody>("Prop_Box").isKinematic);
        // Only the box is counted: the car left the save at the overwrite.
        Assert.Equal(1, RoomProperties.GetPropsCount());

        Run("click Pause", "click Exit", "wait 0.1", "click Play", "wait 0.1", "click Delete");
        Assert.False(File.Exists("Assets/SavePc/base.xml"));
        Assert.Empty(Engine.Live<LoadButton>());
    }

    [Fact]
    public void LoadingKeepsVehicleHpAndSkipsOnlyWhatPassesItsKindsLimit()
    {
        CreateServer();
        Build("base");
        Run("click Close", "GUIManager.SpawnObject Prop_Barrel", "wait 0.5", "click ToolMenu", "click SaveButton(Clone)", "click Confirm", "click Close", "click Pause", "click Exit", "wait 0.1");
        // With MaxProps 1, only one of the box and the barrel may load, while the car still loads
        // under its own limit.
        Run("click Play", "wait 0.1", "type MaxProps 1", "click SaveButton(Clone)", "wait 1");
        Assert.Single(Engine.Live<Prop>(), p => p.type != Prop.PropType.Vehicle);
        // The car took 40 damage before the save and must load back with 60 hp.
        Assert.Equal(60f, Clone<Vehicle>("Car").current_hp);
        Assert.Contains("Файла нет", Run("SaveAndLoad.Load missing.xml"));
    }

    [Fact]
    public void PrivateSavesHoldOnlyOnesOwnObjects()
    {
        CreateServer("Desert", "click Private");
        Run("PhotonServer.AddPlayer Bob", "PhotonServer.Instantiate Bob Prop_Barrel 5 0 5 0", "GUIManager.SpawnObject Prop_Box", "wait 1");
        Run("click ToolMenu", "click Saves", "type SaveFileName mine", "click Save");
        var save = File.ReadAllText("Assets/SavePc/mine.xml");
        Assert.Contains("<Prop_Box", save);
        // The barrel instantiated by Bob is left out of the private save; only the local player's
        // box is written.
        Assert.DoesNotContain("Prop_Barrel", save);
    }
}
