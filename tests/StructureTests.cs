/*
 * Exercises structure building: choosing with the scroll wheel, the special's preview and build,
 * cancelling, and what the radar tower, bunker and dash achievement do afterward. Build funds a
 * structure with 600 material before previewing, enough for any of the four costs. Scroll writes
 * the wheel axis and then steps one frame for the builder to see it.
 */
using Builder;
using RoR2;
using RoR2.UI;
using UnityEngine;
using Xunit;
using Structure = Builder.BuilderBehaviour.Structure;

[Collection("plugin")]
public class StructureTests
{
    public StructureTests() => World.Reset();

    static void Scroll(float amount)
    {
        Input.axes["Mouse ScrollWheel"] = amount;
        Host.Step();
    }

    // The special, aimed at the ground 10 units ahead; the preview is what it shows.
    static GameObject Preview(CharacterBody body, Structure structure)
    {
        body.Builder().structure = structure;
        // From height 2 along (0,-2,10) the ray meets the ground at (0,0,10), where the preview is
        // later expected.
        body.inputBank.aimOrigin = new Vector3(0, 2, 0);
        body.inputBank.aimDirection = new Vector3(0, -2, 10);
        Assert.True(body.GetComponent<SkillLocator>().special.ExecuteIfReady());
        Host.Step();
        return body.Builder().blueprint.gameObject;
    }

    // Built by pressing the special again once the preview is out.
    static GameObject Build(CharacterBody body, Structure structure)
    {
        body.Builder().AddMaterial(600);
        GameObject preview = Preview(body, structure);
        body.inputBank.skill4.PushState(true);
        Host.Seconds(0.5f);
        body.inputBank.skill4.PushState(false);
        return preview;
    }

    [Fact]
    public void ScrollWheelChoosesTheStructureWithinItsEndsAndMarksItsIcon()
    {
        CharacterBody body = World.SpawnBuilder();
        HUD hud = World.HudOn(body);
        Host.Step();
        SkillIcon[] icons = hud.mainUIPanel.transform.Find("StructureUIContainer").GetComponentsInChildren<SkillIcon>();

        // Up at the first entry stays put and down moves one step; the order is containerTower,
        // wall, radarTower, bunker, and only the chosen icon shows its ready panel.
        Scroll(0.1f);
        Assert.Equal(Structure.containerTower, body.Builder().structure);
        Scroll(-0.1f);
        Assert.Equal(Structure.wall, body.Builder().structure);
        Assert.Equal(new[] { false, true, false, false }, icons.Select(i => i.isReadyPanelObject.activeSelf));
        // Three more downs stop at bunker, the last entry, and one up returns to radarTower.
        for (int i = 0; i < 3; i++) Scroll(-0.1f);
        Assert.Equal(Structure.bunker, body.Builder().structure);
        Assert.Equal(new[] { false, false, false, true }, icons.Select(i => i.isReadyPanelObject.activeSelf));
        Scroll(0.1f);
        Assert.Equal(Structure.radarTower, body.Builder().structure);
    }

    [Fact]
    public void SpecialShowsThePreviewThenBuildsItWhereItStandsAndChargesOnce()
    {
        CharacterBody body = World.SpawnBuilder();
        GenericSkill special = body.GetComponent<SkillLocator>().special;
        // With no material the special is neither ready nor executable; 25 is exactly the
        // container tower's cost.
        Assert.False(special.IsReady());
        Assert.False(special.CanExecute());
        Assert.False(special.ExecuteIfReady());
        body.Builder().AddMaterial(25);
        int casts = 0;
        BuildStructure.cast.AddListener(() => casts++);

        GameObject preview = Preview(body, Structure.containerTower);
        ChildLocator models = body.Builder().structureLocator;
        // Only the chosen structure's model is active in the preview, and the projector size
        // depends on it: 8 here, 13 for the bunker.
        Assert.Equal(new[] { true, false, false, false }, new[] { "TowerContainer", "WallContainer", "Tower", "InteractableContainer" }.Select(n => models.FindChild(n).gameObject.activeSelf));
        Assert.Equal(8, preview.GetComponentInChildren<Projector>().orthographicSize);
        Assert.Equal(new Vector3(0, 0, 10), preview.transform.position);
        // While a preview is out the wheel turns it 15 degrees instead of changing the structure.
        Scroll(0.1f);
        Assert.Equal(Quaternion.Euler(0, 15, 0) * Vector3.forward, models.transform.localRotation * Vector3.forward);

        // After pressing primary the blueprint outlasts 0.3 seconds and is gone by 0.6; the same
        // object stays as the structure, losing BlueprintController and taking the structure
        // material in place.
        body.inputBank.skill1.PushState(true);
        Host.Seconds(0.3f);
        Assert.True(body.Builder().blueprint);
        Assert.Equal(25, body.Builder().currentMaterialValue);
        Host.Seconds(0.3f);
        Assert.False(body.Builder().blueprint);
        Assert.True(preview);
        Assert.Null(preview.GetComponent<BlueprintController>());
        Assert.All(preview.GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(Prefabs.structureMat, r.material));
        Assert.Equal(new Vector3(0, 0, 10), preview.transform.position);
        // The 25 is charged only later, by 1.1 seconds, and the cast event fires exactly once.
        Host.Seconds(0.5f);
        Assert.Equal(0, body.Builder().currentMaterialValue);
        Assert.Equal(1, casts);
        // Once built, the wheel changes the structure again and keeps the earlier rotation; the
        // structure outlives its builder.
        Scroll(-0.1f);
        Assert.Equal(Structure.wall, body.Builder().structure);
        Assert.Equal(Quaternion.Euler(0, 15, 0) * Vector3.forward, models.transform.localRotation * Vector3.forward);
        UnityEngine.Object.Destroy(body.gameObject);
        Assert.True(preview);
    }

    [Fact]
    public void SecondaryCancelsAndADisabledBuilderRemovesItsPreview()
    {
        CharacterBody body = World.SpawnBuilder();
        body.Builder().AddMaterial(600);
        GameObject preview = Preview(body, Structure.bunker);
        Assert.Equal(13, preview.GetComponentInChildren<Projector>().orthographicSize);
        // Holding secondary removes the preview between 0.2 and 0.5 seconds and charges nothing.
        body.inputBank.skill2.PushState(true);
        Host.Seconds(0.2f);
        Assert.True(preview);
        Host.Seconds(0.3f);
        Assert.False(preview);
        Assert.Equal(600, body.Builder().currentMaterialValue);

        body.inputBank.skill2.PushState(false);
        Host.Step();
        preview = Preview(body, Structure.wall);
        // Disabling the builder removes an open preview with no frame stepped in between.
        body.Builder().enabled = false;
        Assert.False(preview);
    }

    [Fact]
    public void RadarTowerScansEvery15SecondsAndItsPadTeleportsTeamPlayersOnly()
    {
        CharacterBody body = World.SpawnBuilder();
        GameObject tower = Build(body, Structure.radarTower);
        int Scanners() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.name.Contains("ChestScanner"));
        // The first scan appears between 14.5 and 15.5 seconds after the build.
        Host.Seconds(14.5f);
        Assert.Equal(0, Scanners());
        Host.Seconds(1f);
        Assert.Equal(1, Scanners());

        Transform pad = tower.GetComponentInChildren<TowerTPBehaviour>().transform;
        Vector3 top = tower.transform.Find("structures(Clone)/Tower/TeleportPosition").position;
        // One frame after standing on the pad the player is at the tower's TeleportPosition with
        // zero velocity, while the enemy has not moved.
        CharacterBody player = World.SpawnBuilder(pad.position), enemy = World.SpawnEnemy(pad.position);
        player.characterMotor.velocity = new Vector3(3, 3, 3);
        Host.Step();
        Assert.Equal(top, player.transform.position);
        Assert.Equal(Vector3.zero, player.characterMotor.velocity);
        Assert.Equal(pad.position, enemy.transform.position);
    }

    [Fact]
    public void BunkerKeepsTeamPlayersImmuneInsideAndTheDoorOpensForEveryone()
    {
        CharacterBody body = World.SpawnBuilder();
        GameObject bunker = Build(body, Structure.bunker);
        Vector3 inside = bunker.GetComponentInChildren<BunkerBuffBehaviour>().transform.position;
        CharacterBody player = World.SpawnBuilder(inside), enemy = World.SpawnEnemy(inside);
        // Immunity starts between 0.4 and 0.6 seconds inside and lasts, for team players only.
        Host.Seconds(0.4f);
        Assert.False(player.HasBuff(RoR2Content.Buffs.Immune));
        Host.Seconds(0.2f);
        Assert.True(player.HasBuff(RoR2Content.Buffs.Immune));
        Host.Seconds(2f);
        Assert.True(player.HasBuff(RoR2Content.Buffs.Immune));
        Assert.False(enemy.HasBuff(RoR2Content.Buffs.Immune));

        // With buffs cleared and one 5-second immunity added, the bunker keeps it to a single
        // timed buff.
        player.timedBuffs.Clear();
        player.AddTimedBuff(RoR2Content.Buffs.Immune, 5f);
        Host.Seconds(1.5f);
        Assert.Single(player.timedBuffs);

        ContainerInteraction door = bunker.GetComponent<ContainerInteraction>();
        Assert.Equal("Open", door.GetContextString(null));
        body.GetComponent<Interactor>().AttemptInteraction(bunker);
        Assert.True(door.isOpen);
        Assert.True(door.animator.GetBool("open"));
        Assert.Equal("Close", door.GetContextString(null));
        // An RPC with an index equal to the container list's count, past its last entry, leaves
        // the door open.
        body.Builder().CallRpcContainerInteraction(InstanceTracker.GetInstancesList<ContainerInteraction>().Count);
        Assert.True(door.isOpen);
        body.GetComponent<Interactor>().AttemptInteraction(bunker);
        Assert.False(door.animator.GetBool("open"));
    }

    [Fact]
    public void DashUnlocksWhenATeleporterFinishesAStageWithoutABuild()
    {
        UserProfile profile = World.SignIn().userProfile;
        BodyIndex builderIndex = BodyCatalog.FindBodyIndex("BuilderBody");
        UnlockableDef dash = UnlockableCatalog.GetUnlockableDef("ACHIEVEMENT_BUILDER_DASH_UNLOCKABLE_ID");
        // The achievement works on one profile and the body given to SetCurrentBody; a stage
        // starts with Stage.Start and ends when a teleporter enters its finished state.
        var achievement = new Achievements.DashUnlockable { userProfile = profile };
        GameObject stage = new GameObject("Stage");
        void StageStarts() => stage.AddComponent<Stage>().Start();
        void TeleporterFinishes() => new GameObject("Teleporter").AddComponent<EntityStateMachine>().SetState(new TeleporterInteraction.FinishedState());
        try
        {
            achievement.SetCurrentBody(builderIndex);
            StageStarts();
            // A stage with a build does not unlock the dash, and its variant is refused.
            Build(World.SpawnBuilder(), Structure.containerTower);
            TeleporterFinishes();
            Assert.False(profile.HasUnlockable(dash));
            Assert.False(profile.SetSkillVariant(builderIndex, 1, 1));

            StageStarts();
            TeleporterFinishes();
            Assert.True(profile.HasUnlockable(dash));
            Assert.True(profile.SetSkillVariant(builderIndex, 1, 1));

            // A new profile with no current body gets nothing from a clean stage; finally clears
            // the body so later tests start without one.
            UserProfile later = World.SignIn().userProfile;
            achievement.userProfile = later;
            achievement.SetCurrentBody(BodyIndex.None);
            StageStarts();
            TeleporterFinishes();
            Assert.False(later.HasUnlockable(dash));
        }
        finally
        {
            achievement.SetCurrentBody(BodyIndex.None);
        }
    }
}
