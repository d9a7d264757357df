/*
 * Tests the material resource: how kills, chests and barrels add to it, how the HUD shows it,
 * where it is clamped, how it crosses the network, and how the settings file changes costs and the
 * grenade key. The injected fixture is needed only to reload the plug-in's config after the file
 * is edited.
 */
using Builder;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[Collection("plugin")]
public class MaterialTests
{
    readonly PluginFixture loaded;
    public MaterialTests(PluginFixture loaded)
    {
        this.loaded = loaded;
        World.Reset();
    }

    /// <summary>
    /// Ten thousand damage is far above the enemy's health, so one hit kills, and the attacker
    /// decides who is credited.
    /// </summary>
    static void Kill(CharacterBody victim, GameObject attacker) =>
        victim.healthComponent.TakeDamage(new DamageInfo { damage = 10000, attacker = attacker });

    static SkillIcon[] StructureIcons(HUD hud) =>
        hud.mainUIPanel.transform.Find("StructureUIContainer").GetComponentsInChildren<SkillIcon>();

    [Fact]
    public void KillsGiveTheKillerOrTheMinionsOwnerMaterialByKindOfEnemy()
    {
        CharacterBody builder = World.SpawnBuilder();
        // Gain spawns a fresh enemy, lets kind mark it, kills it and returns the change in the
        // builder's material, so each case is measured on its own.
        float Gain(Action<CharacterBody> kind, GameObject attacker)
        {
            float before = builder.Builder().currentMaterialValue;
            CharacterBody enemy = World.SpawnEnemy(new Vector3(5, 0, 0));
            kind(enemy);
            Kill(enemy, attacker);
            Assert.False(enemy.healthComponent.alive);
            return builder.Builder().currentMaterialValue - before;
        }
        Assert.Equal(10, Gain(e => { }, builder.gameObject));
        Assert.Equal(25, Gain(e => e.isElite = true, builder.gameObject));
        Assert.Equal(45, Gain(e => e.isChampion = true, builder.gameObject));
        Assert.Equal(75, Gain(e => e.isBoss = true, builder.gameObject));
        // An elite boss yields 25, the elite amount rather than the boss's 75, so elite wins when
        // both flags are set.
        Assert.Equal(25, Gain(e => e.isElite = e.isBoss = true, builder.gameObject));

        // A turret summoned by the builder gets its kill credited to its owner, 10 here; a kill by
        // another enemy gives the builder nothing.
        CharacterMaster minion = new MasterSummon { masterPrefab = Prefabs.myTurretMaster, summonerBodyObject = builder.gameObject }.Perform();
        Assert.Equal(10, Gain(e => { }, minion.GetBody().gameObject));
        Assert.Equal(0, Gain(e => { }, World.SpawnEnemy(Vector3.zero).gameObject));
    }

    [Fact]
    public void ChestsAndBarrelsGiveEveryBuilderMaterial()
    {
        CharacterBody first = World.SpawnBuilder(), second = World.SpawnBuilder();
        // Opening a priced chest adds 25 to each builder in the scene, not only to one.
        World.Spawn("RoR2/Base/Chest1/Chest1.prefab").GetComponent<ChestBehavior>().ItemDrop();
        Assert.Equal(25, first.Builder().currentMaterialValue);
        Assert.Equal(25, second.Builder().currentMaterialValue);

        GameObject unpriced = World.Spawn("RoR2/Base/Chest1/Chest1.prefab");
        // With the PurchaseInteraction removed the drop pays 15 instead, 25 to 40.
        UnityEngine.Object.Destroy(unpriced.GetComponent<PurchaseInteraction>());
        unpriced.GetComponent<ChestBehavior>().ItemDrop();
        Assert.Equal(40, first.Builder().currentMaterialValue);

        // A barrel opened by one builder pays 15 to both; the second also reaching 55 shows the
        // unpriced chest paid it too.
        first.GetComponent<Interactor>().AttemptInteraction(World.Spawn("RoR2/Base/Barrel1/Barrel1.prefab"));
        Assert.Equal(55, first.Builder().currentMaterialValue);
        Assert.Equal(55, second.Builder().currentMaterialValue);
    }

    [Fact]
    public void HudShowsTheMaterialBarAndTheStructureCostsOfTheBuilderItWatches()
    {
        CharacterBody builder = World.SpawnBuilder(), other = World.SpawnBuilder();
        HUD hud = World.HudOn(builder);
        // Two frames let the HUD build its panels and read 250 of the 1000 cap, a fill of 0.25.
        builder.Builder().AddMaterial(250);
        Host.Step(2);

        Transform bar = hud.mainUIPanel.transform.Find("MaterialBar");
        Assert.Equal("250", bar.Find("CurrentHealthText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1000", bar.Find("FullHealthText").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(0.25f, bar.GetComponentsInChildren<Image>()[1].fillAmount);

        SkillIcon[] icons = StructureIcons(hud);
        // Costs follow structure order; at 250 the 25 and 50 icons stay white, the 300 and 600
        // ones turn dark red, and only the selected first structure shows its ready panel.
        Assert.Equal(new[] { "25", "50", "300", "600" }, icons.Select(i => i.stockText.text));
        Assert.Equal(new[] { Color.white, Color.white, new Color(0.6f, 0, 0), new Color(0.6f, 0, 0) }, icons.Select(i => i.iconImage.color));
        Assert.Equal(new[] { true, false, false, false }, icons.Select(i => i.isReadyPanelObject.activeSelf));
        // The second builder is not watched, so the structure row and the bar are each added once.
        Assert.Single(hud.mainUIPanel.GetComponentsInChildren<Transform>(), t => t.name == "StructureUIContainer");
        Assert.Single(hud.mainUIPanel.GetComponentsInChildren<Transform>(), t => t.name == "MaterialBar");
    }

    [Fact]
    public void TheServerClampsTheAmountOnAHudFrame()
    {
        BuilderBehaviour builder = World.SpawnBuilder().Builder();
        World.HudOn(builder.GetComponent<CharacterBody>());
        // AddMaterial does not clamp; the 1200 stays until a HUD frame on the server cuts it to
        // 1000 and sets maxMaterial.
        builder.AddMaterial(1200);
        Assert.Equal(1200, builder.currentMaterialValue);
        Host.Step();
        Assert.Equal(1000, builder.currentMaterialValue);
        Assert.True(builder.maxMaterial);
        builder.RemoveMaterial(1500);
        Host.Step();
        Assert.Equal(0, builder.currentMaterialValue);
        builder.AddMaterial(1);
        Assert.False(builder.maxMaterial);
        try
        {
            // With the server flag off a frame leaves a negative value alone; finally restores the
            // flag so later tests still run as server.
            NetworkServer.active = false;
            builder.NetworkmaterialValue = -5;
            Host.Step();
            Assert.Equal(-5, builder.currentMaterialValue);
        }
        finally
        {
            NetworkServer.active = true;
        }
    }

    [Fact]
    public void SerializationCarriesTheAmountToAnotherPeer()
    {
        BuilderBehaviour server = World.SpawnBuilder().Builder(), client = World.SpawnBuilder().Builder();
        server.AddMaterial(40);
        var writer = new NetworkWriter();
        Assert.True(server.OnSerialize(writer, true));
        client.OnDeserialize(new NetworkReader(writer.ToArray()), true);
        Assert.Equal(40, client.currentMaterialValue);

        server.ClearAllDirtyBits();
        server.AddMaterial(5);
        writer = new NetworkWriter();
        // After clearing dirty bits, one more AddMaterial makes the delta write non-empty and
        // moves the client from 40 to 45.
        Assert.True(server.OnSerialize(writer, false));
        client.OnDeserialize(new NetworkReader(writer.ToArray()), false);
        Assert.Equal(45, client.currentMaterialValue);

        server.ClearAllDirtyBits();
        writer = new NetworkWriter();
        // With nothing dirty the write returns false and holds a single zero byte, which the
        // client reads without change.
        Assert.False(server.OnSerialize(writer, false));
        Assert.Equal(new byte[] { 0 }, writer.ToArray());
        client.OnDeserialize(new NetworkReader(writer.ToArray()), false);
        Assert.Equal(45, client.currentMaterialValue);
    }

    [Fact]
    public void TheSettingsFileSwitchesFreeBuildingAndTheGrenadeKey()
    {
        string path = "BepInEx/config/com.Garterio.Builder.cfg", defaults = File.ReadAllText(path);
        try
        {
            // The file is rewritten to turn free building on and move the grenade key from G to H,
            // and Reload applies it to the live plug-in; finally puts the original text back and
            // reloads.
            File.WriteAllText(path, defaults.Replace("Enable = false", "Enable = true").Replace("Keybind = G", "Keybind = H"));
            loaded.Plugin.Config.Reload();
            CharacterBody body = World.SpawnBuilder();
            HUD hud = World.HudOn(body);
            Host.Step(2);
            // Free building shows every cost as 0 and every icon white, and the bunker special is
            // ready and charges nothing with no material.
            Assert.Equal(new[] { "0", "0", "0", "0" }, StructureIcons(hud).Select(i => i.stockText.text));
            Assert.All(StructureIcons(hud), i => Assert.Equal(Color.white, i.iconImage.color));
            body.Builder().structure = BuilderBehaviour.Structure.bunker;
            Assert.True(body.GetComponent<SkillLocator>().special.IsReady());
            body.Builder().StructureCost();
            Assert.Equal(0, body.Builder().currentMaterialValue);

            // G no longer cycles the grenade while H does, moving the index from 0 to 1.
            Input.keysDown.Add(KeyCode.G);
            Host.Step();
            Assert.Equal(0, body.Builder().secondaryIndex);
            Input.keysDown.Add(KeyCode.H);
            Host.Step();
            Assert.Equal(1, body.Builder().secondaryIndex);
        }
        finally
        {
            File.WriteAllText(path, defaults);
            loaded.Plugin.Config.Reload();
        }
    }
}
