/*
 * Drives each skill of the survivor through the game's input and state machines and checks its
 * effects on bodies, projectiles, deployables and buffs. Loadout choices are made on the local
 * profile before spawning, since the spawned master takes that profile's loadout. Host.Step and
 * Host.Seconds advance the game, so every timing asserted is frames or seconds after the skill
 * starts.
 */
using Builder;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

[Collection("plugin")]
public class SkillTests
{
    public SkillTests() => World.Reset();

    static readonly BodyIndex builderIndex = BodyCatalog.FindBodyIndex("BuilderBody");

    // A signed-in player whose loadout picks these variants (slot, variant), then the run spawns them.
    static CharacterBody SpawnWith(params (int slot, uint variant)[] choices)
    {
        // The dash unlockable is granted so its locked secondary variant can be chosen;
        // SetSkillVariant returns false when a choice is refused, which fails the test.
        UserProfile profile = (LocalUserManager.GetFirstLocalUser() ?? World.SignIn()).userProfile;
        profile.GrantUnlockable(Achievements.dashUnlock);
        foreach (var (slot, variant) in choices) Assert.True(profile.SetSkillVariant(builderIndex, slot, variant));
        return World.SpawnBuilder();
    }

    static EntityState State(CharacterBody body, string machine) => EntityStateMachine.FindByCustomName(body.gameObject, machine).state;

    /// <summary>
    /// The direction is the raw difference of the two points, not normalized.
    /// </summary>
    static void AimAt(CharacterBody body, Vector3 from, Vector3 to)
    {
        body.inputBank.aimOrigin = from;
        body.inputBank.aimDirection = to - from;
    }

    [Fact]
    public void Mp40ShootsTheEnemyInFrontFor60PercentAndEndsAfterItsDuration()
    {
        // Primary variant 1 is the plug-in's gun; the enemy straight ahead is hit, the one 5 units
        // aside is not.
        CharacterBody body = SpawnWith((0, 1));
        CharacterBody enemy = World.SpawnEnemy(new Vector3(0, 0, 10)), aside = World.SpawnEnemy(new Vector3(5, 0, 10));
        AimAt(body, Vector3.zero, new Vector3(0, 0, 10));
        GenericSkill primary = body.GetComponent<SkillLocator>().primary;
        Assert.Equal("BUILDER_M1", primary.skillNameToken);
        Assert.True(primary.ExecuteIfReady());
        body.isSprinting = true;
        Host.Step();
        // One shot deals 60 percent of 12, so 80 drops to 72.8, checked to three decimals.
        Assert.Equal(80 - 12 * 0.6f, enemy.healthComponent.health, 3);
        Assert.Equal(80, aside.healthComponent.health);
        // Firing ends sprinting and blocks a new shot while the state runs; it is still Primary
        // after four frames and Idle after six.
        Assert.False(body.isSprinting);
        Assert.False(primary.ExecuteIfReady());
        Host.Step(3);
        Assert.IsType<Primary>(State(body, "Weapon"));
        Host.Step(2);
        Assert.IsType<Idle>(State(body, "Weapon"));
        Assert.True(primary.ExecuteIfReady());
        Host.Step();
        // A second shot takes another 7.2, down to 65.6.
        Assert.Equal(80 - 2 * 12 * 0.6f, enemy.healthComponent.health, 3);
    }

    [Fact]
    public void GrenadeThrowsTheChosenTypeAndTheKeyCyclesItOnlyWithGrenadeEquipped()
    {
        CharacterBody body = SpawnWith();
        GenericSkill secondary = body.GetComponent<SkillLocator>().secondary;
        // Kinds are thrown in this order, and icons[i] is the icon shown once the key moves the
        // index from i to i+1.
        string[] kinds = { "CommandoGrenadeProjectile", "SporeGrenadeProjectile", "MolotovSingleProjectile" };
        Sprite[] icons = { Prefabs.grenadeIcon2, Prefabs.grenadeIcon3, Prefabs.grenadeIcon1 };
        for (int i = 0; i < 3; i++)
        {
            secondary.stock = 1;
            Assert.True(secondary.ExecuteIfReady());
            // The projectile appears on the third frame after the skill fires, not before.
            Host.Step(2);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ProjectileController>());
            Host.Step();
            ProjectileController thrown = Assert.Single(UnityEngine.Object.FindObjectsOfType<ProjectileController>());
            Assert.StartsWith(kinds[i], thrown.name);
            Assert.Same(body.gameObject, thrown.owner);
            Assert.Equal(48, thrown.GetComponent<ProjectileDamage>().damage);
            Assert.Equal(500, thrown.GetComponent<ProjectileDamage>().force);
            UnityEngine.Object.Destroy(thrown.gameObject);
            Host.Step(10);

            Input.keysDown.Add(KeyCode.G);
            Host.Step();
            // Each G press advances the index by one and wraps from 2 back to 0.
            Assert.Equal((i + 1) % 3, body.Builder().secondaryIndex);
            Assert.Same(icons[i], secondary.skillDef.icon);
        }

        UnityEngine.Object.Destroy(body.gameObject);
        // With the dash variant in the secondary slot, G leaves the index at 0 and the grenade
        // variant keeps the first icon.
        CharacterBody dasher = SpawnWith((1, 1));
        Input.keysDown.Add(KeyCode.G);
        Host.Step();
        Assert.Equal(0, dasher.Builder().secondaryIndex);
        Assert.Same(Prefabs.grenadeIcon1, dasher.GetComponent<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon);
    }

    [Fact]
    public void DashMovesTheBodyAndKnocksBackNearbyEnemiesOncePerWindow()
    {
        CharacterBody body = SpawnWith((1, 1));
        GenericSkill dash = body.GetComponent<SkillLocator>().secondary;
        Assert.Equal("BUILDER_M2ALT", dash.skillNameToken);
        // Enemies 1.5 units away on either side get pushed; a friendly builder at 1.5 and an enemy
        // at 3 do not, and an enemy without a motor gets the knockback lockout buff instead.
        CharacterBody light = World.SpawnEnemy(new Vector3(1.5f, 0, 0)), heavy = World.SpawnEnemy(new Vector3(-1.5f, 0, 0));
        heavy.characterMotor.mass = 300;
        CharacterBody friend = World.SpawnBuilder(new Vector3(0, 0, -1.5f)), far = World.SpawnEnemy(new Vector3(0, 0, -3f));
        CharacterBody still = World.SpawnEnemy(new Vector3(0, 0, 1.5f));
        UnityEngine.Object.Destroy(still.characterMotor);
        body.inputBank.moveVector = new Vector3(0, 0, 1);
        var heavyForces = new List<Vector3>();
        // The hook records forces reaching the heavy enemy only during the dash's first frame and
        // is removed right after.
        On.RoR2.HealthComponent.hook_TakeDamage record = (orig, self, info) => { if (self == heavy.healthComponent) heavyForces.Add(info.force); orig(self, info); };
        On.RoR2.HealthComponent.TakeDamage += record;

        Assert.True(dash.ExecuteIfReady());
        Host.Step();
        On.RoR2.HealthComponent.TakeDamage -= record;
        Assert.True(still.HasBuff(Prefabs.knockbackLockout));
        // The heavy enemy takes a single hit of 2500 force away from the builder; at mass 300 that
        // is a speed of 25/3, while the light enemy reaches 25.
        Assert.Equal(new Vector3(-2500, 0, 0), Assert.Single(heavyForces));
        Assert.Equal(LayerIndex.fakeActor.intVal, body.gameObject.layer);
        Assert.Equal(new Vector3(25, 0, 0), light.characterMotor.velocity);
        Assert.Equal(new Vector3(-25 / 3f, 0, 0), heavy.characterMotor.velocity);
        Assert.Equal(Vector3.zero, friend.characterMotor.velocity);
        Assert.Equal(Vector3.zero, far.characterMotor.velocity);
        // A second frame inside the window leaves the light enemy at 25, so each enemy is pushed
        // once.
        Host.Step();
        Assert.Equal(new Vector3(25, 0, 0), light.characterMotor.velocity);
        // The body sits on the fakeActor layer during the dash; 0.3 seconds later it is back on
        // layer 0 and has moved over 5 units along the move input.
        Host.Seconds(0.3f);
        Assert.Equal(0, body.gameObject.layer);
        Assert.Equal(0, body.transform.position.x, 3);
        Assert.True(body.transform.position.z > 5);

        body.inputBank.moveVector = Vector3.zero;
        // Without move input the dash follows the character's facing, here +x.
        body.GetComponent<CharacterDirection>().forward = new Vector3(1, 0, 0);
        Vector3 start = body.transform.position;
        dash.stock = 1;
        Assert.True(dash.ExecuteIfReady());
        Host.Seconds(0.3f);
        Assert.True(body.transform.position.x - start.x > 5);
        Assert.Equal(start.z, body.transform.position.z, 3);
    }

    [Fact]
    public void TurretIsPlacedWhereAimedOwnedByTheBuilderAtMostFourAndCancelRefunds()
    {
        CharacterBody body = SpawnWith();
        GenericSkill utility = body.GetComponent<SkillLocator>().utility;
        CharacterMaster owner = body.master;
        CharacterMaster[] Turrets() => UnityEngine.Object.FindObjectsOfType<CharacterMaster>().Where(m => m.name.StartsWith("BuilderTurretMaster")).ToArray();
        // Place aims from 2 units up at the ground 10 ahead, opens the preview, holds primary half
        // a second to confirm and returns the newest turret.
        CharacterMaster Place(float x)
        {
            AimAt(body, new Vector3(x, 2, 0), new Vector3(x, 0, 10));
            utility.stock = 1;
            Assert.True(utility.ExecuteIfReady());
            Host.Step(2);
            Assert.Equal(new Vector3(x, 0, 10), body.Builder().currentPlacementInfo.position);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<BlueprintController>());
            body.inputBank.skill1.PushState(true);
            Host.Seconds(0.5f);
            body.inputBank.skill1.PushState(false);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BlueprintController>());
            return Turrets().Last();
        }

        // The owner holds two of item index 3; the first turret gets none, while the fifth, placed
        // at body level 25, gets both.
        owner.inventory.GiveItem((ItemIndex)3, 2);
        CharacterMaster first = Place(0);
        Assert.Same(owner, first.minionOwnership.ownerMaster);
        Assert.Equal(TeamIndex.Player, first.teamIndex);
        Assert.Equal(TeamIndex.Player, first.GetBody().teamComponent.teamIndex);
        Assert.Equal(new Vector3(0, 0, 10), first.GetBody().transform.position);
        Assert.Equal(0, first.inventory.GetItemCount((ItemIndex)3));
        Assert.Equal(1, owner.GetDeployableCount(Prefabs.turret));
        for (int x = 1; x < 4; x++) Place(x);
        body.level = 25;
        // A fifth placement removes the first turret, keeping the owner's count at four.
        CharacterMaster fifth = Place(4);
        Assert.Equal(2, fifth.inventory.GetItemCount((ItemIndex)3));
        Assert.Equal(4, Turrets().Length);
        Assert.False(first);
        Assert.Equal(4, owner.GetDeployableCount(Prefabs.turret));

        utility.stock = 1;
        Assert.True(utility.ExecuteIfReady());
        Host.Step(2);
        Assert.Equal(0, utility.stock);
        // Secondary cancels the preview and returns the stock it used, adding no turret.
        body.inputBank.skill2.PushState(true);
        Host.Seconds(0.5f);
        Assert.Equal(1, utility.stock);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<BlueprintController>());
        Assert.Equal(4, Turrets().Length);
    }

    [Fact]
    public void ShieldCleansesTeammatesWithinTenUnitsAndStopsVoidFogForThem()
    {
        CharacterBody body = SpawnWith((2, 1));
        GenericSkill shield = body.GetComponent<SkillLocator>().utility;
        Assert.Equal("BUILDER_UTILALT", shield.skillNameToken);
        BuffDef debuff = ScriptableObject.CreateInstance<BuffDef>();
        debuff.isDebuff = true;
        ContentAddition.AddBuffDef(debuff);
        // near stands 10 units away and outside 11, both carrying the same debuff.
        CharacterBody near = World.SpawnBuilder(new Vector3(0, 0, 10)), outside = World.SpawnBuilder(new Vector3(11, 0, 0));
        near.AddTimedBuff(debuff, 10);
        outside.AddTimedBuff(debuff, 10);
        AimAt(body, Vector3.zero, new Vector3(0, 0, 1));

        Assert.True(shield.ExecuteIfReady());
        // Four frames place the cleanse object on the player team; the debuff goes between 0.3 and
        // 0.6 seconds later, only within ten units, along with fog immunity being given.
        Host.Step(4);
        TeamFilter placed = Assert.Single(UnityEngine.Object.FindObjectsOfType<CleanseBehaviour>()).GetComponent<TeamFilter>();
        Assert.Equal(TeamIndex.Player, placed.teamIndex);
        Host.Seconds(0.3f);
        Assert.True(near.HasBuff(debuff));
        Host.Seconds(0.3f);
        Assert.False(near.HasBuff(debuff));
        Assert.True(near.HasBuff(Prefabs.fogImmunity));
        Assert.True(outside.HasBuff(debuff));
        Assert.False(outside.HasBuff(Prefabs.fogImmunity));

        // Fog here is void-coloured damage bypassing armour and block; the immune body keeps 110
        // against it but loses 10 to plain damage, while outside drops to 100.
        DamageInfo Fog() => new DamageInfo { damage = 10, damageType = DamageType.BypassArmor | DamageType.BypassBlock, damageColorIndex = DamageColorIndex.Void };
        near.healthComponent.TakeDamage(Fog());
        Assert.Equal(110, near.healthComponent.health);
        near.healthComponent.TakeDamage(new DamageInfo { damage = 10 });
        Assert.Equal(100, near.healthComponent.health);
        outside.healthComponent.TakeDamage(Fog());
        Assert.Equal(100, outside.healthComponent.health);
    }

    [Fact]
    public void WeaponModelFollowsTheLocalUsersPrimaryChoice()
    {
        MeshRenderer Weapon(GameObject model) => model.GetComponent<ChildLocator>().FindChild("MainWeapon").GetComponent<MeshRenderer>();
        GameObject Model(CharacterBody body) => body.GetComponent<ModelLocator>().modelTransform.gameObject;

        MeshRenderer mp40 = Weapon(Model(SpawnWith((0, 1))));
        Assert.Same(Prefabs.mp40Mesh, mp40.GetComponent<MeshFilter>().mesh);
        Assert.Same(Prefabs.mp40Mat.mainTexture, mp40.material.mainTexture);
        World.Reset();
        MeshRenderer shotgun = Weapon(Model(SpawnWith((0, 0))));
        Assert.Same(Prefabs.shotgunMesh, shotgun.GetComponent<MeshFilter>().mesh);
        // The shotgun material is an instance, named after the shared one with Clone appended.
        Assert.Equal(Prefabs.shotgunMat.name + "(Clone)", shotgun.material.name);

        GameObject shown = UnityEngine.Object.Instantiate(World.Survivor.displayPrefab);
        MeshRenderer display = Weapon(shown);
        LocalUser user = LocalUserManager.GetFirstLocalUser();
        UserProfile profile = user.userProfile;
        // The display prefab follows the profile's primary choice live, without respawning.
        profile.SetSkillVariant(builderIndex, 0, 1);
        Assert.Same(Prefabs.mp40Mat, display.material);
        Assert.Same(Prefabs.mp40Mesh, display.GetComponent<MeshFilter>().mesh);
        profile.SetSkillVariant(builderIndex, 0, 0);
        Assert.Same(Prefabs.shotgunMat, display.material);

        // The network user leaves before the display goes; the display must stop following.
        NetworkUser networkUser = user.currentNetworkUser;
        user.currentNetworkUser = null;
        UnityEngine.Object.Destroy(shown);
        user.currentNetworkUser = networkUser;
        profile.SetSkillVariant(builderIndex, 0, 1);
        // The display stays on the shotgun, so once destroyed it no longer reacts, even after the
        // user's network user returns.
        Assert.Same(Prefabs.shotgunMat, display.material);
    }
}
