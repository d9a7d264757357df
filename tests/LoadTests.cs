/*
 * Checks what the plug-in's Awake leaves registered, then spawns the survivor the way a run does
 * and inspects the body. The constructor resets the scene, while the shared fixture keeps the one
 * loaded plug-in across tests.
 */
using Builder;
using RoR2;
using RoR2.Skills;
using UnityEngine.AddressableAssets;
using Xunit;

[Collection("plugin")]
public class LoadTests
{
    public LoadTests() => World.Reset();

    [Fact]
    public void AwakeRegistersTheSurvivorWithFourSkillFamiliesThatARunSpawns()
    {
        SurvivorDef survivor = World.Survivor;
        Assert.Equal("Builder", Language.GetString(survivor.cachedName));
        Assert.NotNull(survivor.displayPrefab.GetComponent<DisplayBehaviour>());
        Assert.Contains("Keybind = G", File.ReadAllText("BepInEx/config/com.Garterio.Builder.cfg"));

        CharacterBody body = World.SpawnBuilder();
        Assert.Equal("BUILDER_NAME", body.baseNameToken);
        Assert.NotNull(body.Builder());
        Assert.Contains(EntityStateMachine.FindByCustomName(body.gameObject, "Placement"), body.GetComponent<NetworkStateMachine>().stateMachines);

        SkillLocator skills = body.GetComponent<SkillLocator>();
        string[] Tokens(GenericSkill slot) => slot.skillFamily.variants.Select(v => v.skillDef.skillNameToken).ToArray();
        // The primary family reuses the game's own shotgun skill asset as variant 0, so the
        // plug-in's gun is variant 1, the index the skill tests pick.
        Assert.Same(Addressables.LoadAssetAsync<SkillDef>("RoR2/Base/Bandit2/FireShotgun2.asset").WaitForCompletion(), skills.primary.skillFamily.variants[0].skillDef);
        Assert.Equal(new[] { "BANDIT2_PRIMARY_NAME", "BUILDER_M1" }, Tokens(skills.primary));
        Assert.Equal(new[] { "BUILDER_M2", "BUILDER_M2ALT" }, Tokens(skills.secondary));
        // Only the second secondary variant is locked behind the dash unlockable.
        Assert.Equal("ACHIEVEMENT_BUILDER_DASH_UNLOCKABLE_ID", skills.secondary.skillFamily.variants[1].unlockableDef.cachedName);
        Assert.Equal(new[] { "BUILDER_UTIL", "BUILDER_UTILALT" }, Tokens(skills.utility));
        Assert.Equal(new[] { "BUILDER_SPEC" }, Tokens(skills.special));
        // The body carries exactly four GenericSkill components, in slot order, so no stray slot
        // is added.
        Assert.Equal(new[] { skills.primary, skills.secondary, skills.utility, skills.special }, body.GetComponents<GenericSkill>());
    }
}
