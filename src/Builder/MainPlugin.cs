/*
 * Registers a playable survivor made from copies of the game's Bandit2 body and master prefabs,
 * with two config options, one skin, an extra networked state machine, custom entity states and
 * four rebuilt skill slots. Awake runs the setup in a fixed order: it binds the config entries,
 * runs the asset, unlockable and shared-prefab helpers, and then calls CreatePrefab. CreatePrefab
 * builds the body, skin, language tokens, survivor and master, and ends by calling SkillSetup.
 * After that the entity states are registered and the hooks are installed. The finished body lives
 * in the static characterPrefab field, which every skill setup method reads and changes, so those
 * methods only work once CreatePrefab has assigned it.
 */
using System.Linq;
using System;
using EntityStates;
using BepInEx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using R2API;
using RoR2.Skills;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.EntitlementManagement;
using UnityEngine.Networking;
using BepInEx.Configuration;

namespace Builder
{
    /// <summary>
    /// Each hard dependency stops BepInEx from loading this plugin unless the named R2API module is
    /// present. The network compatibility attribute requires every player to run the mod, at the
    /// same version.
    /// </summary>
    [BepInDependency("com.bepis.r2api.recalculatestats", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInDependency("com.bepis.r2api.deployable", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.content_management", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.networking", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.loadout", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    public class MainPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.Garterio.Builder";
        public const string MODNAME = "Builder";
        /// <summary>
        /// MODUID, MODNAME and VERSION feed the BepInPlugin attribute below. VERSION is the value
        /// the same-version network check compares between players.
        /// </summary>
        public const string VERSION = "1.0.8";

        // a prefix for name tokens to prevent conflicts- please capitalize all name tokens for convention
        public const string SURVIVORNAME = "Builder";
        public const string SURVIVORNAMEKEY = "BUILDER";

        /// <summary>
        /// Used only as the survivor's primaryColor. The components are in Unity's 0 to 1 range,
        /// with alpha fixed at 1.
        /// </summary>
        private static readonly Color characterColor = new Color(.0588235294117647f, .0823529411764706f, .9254901960784314f, 1f);

        /// <summary>
        /// Null until CreatePrefab assigns it. PrimarySetup, SecondarySetup, UtilitySetup,
        /// SpecialSetup and SkillSetup all dereference it, so they must run after that assignment.
        /// </summary>
        public static GameObject characterPrefab; //bandit2 clone
        /// <summary>
        /// Both config entries are public and static so other classes can read .Value at runtime.
        /// The defaults are KeyCode.G and false.
        /// </summary>
        public static ConfigEntry<KeyCode> secondarySwitchKey;
        public static ConfigEntry<bool> cheatMode;

        /// <summary>
        /// Unity calls this once when the plugin loads. The order of the calls below matters
        /// because later steps read fields and assets filled in by earlier ones.
        /// </summary>
        void Awake()
        {
            // Config.Bind returns the value already saved in the plugin's config file when one
            // exists, and the default otherwise. Renaming a section or key therefore leaves an old
            // saved value behind and starts again from the default.
            secondarySwitchKey = Config.Bind(new ConfigDefinition("Grenade Switch Keybind", "Keybind"), KeyCode.G, new ConfigDescription("Changes the secondary grenade type."));
            cheatMode = Config.Bind(new ConfigDefinition("Enable Free Building Mode", "Enable"), false, new ConfigDescription("With this enabled, structures have no material cost to build."));

            // Must come before CreatePrefab, which loads its portrait, textures, meshes and skill
            // icons from Assets.MainAssetBundle.
            Assets.PopulateAssets();
            // CreatePrefab reaches SecondarySetup, which reads Achievements.dashUnlock and
            // Prefabs.grenadeIcon1, so these two calls stay ahead of it.
            Achievements.RegisterUnlockables();
            Prefabs.CreatePrefabs();
            CreatePrefab();
            // The skill defs created inside CreatePrefab name these state types; registering them
            // adds each type to the game's content.
            RegisterStates();
            Hook.Hooks();
        }

        /// <summary>
        /// Clones the Bandit2 body, reskins it, adds a "Placement" state machine, registers the
        /// body, survivor and master, and finally rebuilds the skills. It is static because it only
        /// works through characterPrefab and other static helpers.
        /// </summary>
        internal static void CreatePrefab()
        {
            // WaitForCompletion blocks until the addressable asset is loaded, so the source prefab
            // is usable on the next line.
            GameObject gameObject = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Bandit2/Bandit2Body.prefab").WaitForCompletion();

            // The true argument asks PrefabAPI to register the clone for networking; the clone is
            // what every later step edits.
            characterPrefab = PrefabAPI.InstantiateClone(gameObject, "BuilderBody", true);
            characterPrefab.AddComponent<BuilderBehaviour>();
            // Gives the owning client authority over this object's network identity under Unity's
            // networking layer.
            characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;

            // The body keeps Bandit2's stats apart from what is overwritten here: tokens, flags
            // and portrait.
            CharacterBody characterBody = characterPrefab.GetComponent<CharacterBody>();
            characterBody.name = "BuilderBody";
            characterBody.baseNameToken = "BUILDER_NAME";
            characterBody.subtitleNameToken = "BUILDER_SUBTITLE";

            // This is a plain assignment, not an OR, so every flag the cloned body had is replaced
            // by this single flag.
            characterBody.bodyFlags = CharacterBody.BodyFlags.HasBackstabPassive;
            // The portrait field takes a Texture, so the bundle sprite's underlying texture is
            // used.
            characterBody.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;

            HealthComponent health = characterPrefab.GetComponent<HealthComponent>();
            // Starts current health at the cloned body's baseMaxHealth and zeroes shield, barrier
            // and magnetic charge on the prefab's HealthComponent.
            health.health = characterBody.baseMaxHealth;
            health.shield = 0;
            health.barrier = 0;
            health.magnetiCharge = 0;
            health.body = null;
            health.dontShowHealthbar = false;
            health.globalDeathEventChanceCoefficient = 1;

            // The visual model sits on a separate child object found through ModelLocator; all
            // renderer, skin and display work below targets it.
            GameObject model = characterPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;

            // Grabs the Bandit2 weapon mesh and material under the "MainWeapon" child and stores
            // them in Prefabs' static fields for other code. Unity's .mesh and .material getters
            // return per-object instances rather than the shared assets.
            MeshFilter weaponMesh = model.GetComponent<ChildLocator>().FindChild("MainWeapon").GetComponentInChildren<MeshFilter>();
            Prefabs.shotgunMesh = weaponMesh.mesh;
            Prefabs.shotgunMat = weaponMesh.GetComponent<MeshRenderer>().material;

            model.AddComponent<ModelBehaviour>();
            // The true argument includes inactive children. The order is the hierarchy traversal
            // order, and the code below indexes slots 0 to 3 and 5 to 7, so the model must have at
            // least eight renderers or an IndexOutOfRangeException is thrown.
            var Renderers = model.GetComponentsInChildren<Renderer>(true);
            // Slots 0 to 3 each get a material built from the bundle texture of the same name as
            // the mesh assigned to that slot in the skin below: "ammo", "body", "wrench" and
            // "hat".
            Renderers[0].material = Utils.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Texture2D>("ammo"));
            Renderers[1].material = Utils.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Texture2D>("body"));
            Renderers[2].material = Utils.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Texture2D>("wrench"));
            Renderers[3].material = Utils.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Texture2D>("hat"));

            // baseRendererInfos is an array, so these indexed writes change the CharacterModel's
            // own record in place. Its default materials then point at the new materials and not
            // at the cloned Bandit2 ones.
            var OriginalRenderers = model.GetComponent<CharacterModel>().baseRendererInfos;
            OriginalRenderers[0].defaultMaterial = Renderers[0].material;
            OriginalRenderers[1].defaultMaterial = Renderers[1].material;
            OriginalRenderers[2].defaultMaterial = Renderers[2].material;
            OriginalRenderers[3].defaultMaterial = Renderers[3].material;

            ModelSkinController skinController = model.GetComponent<ModelSkinController>();

            // The skin has no base skins and no object activations. Its four renderer infos mirror
            // material slots 0 to 3 with shadows on and overlays allowed. The mesh replacements
            // swap meshes only on slots 0 to 3 and 5 to 7; slot 4 is not listed, so it keeps its
            // cloned mesh.
            LoadoutAPI.SkinDefInfo skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(new Color(215 / 255f, 218 / 255f, 169 / 255f), new Color(44 / 255f, 192 / 255f, 113 / 255f), new Color(15 / 255f, 21 / 255f, 236 / 255f), new Color(222 / 255f, 121 / 255f, 45 / 255f)),
                Name = "Builder",
                NameToken = "Builder",
                RootObject = model,
                BaseSkins = Array.Empty<SkinDef>(),
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Reads back the materials just written into baseRendererInfos, which are
                        // the same instances set on Renderers[0] to [3] above, so applying the
                        // skin leaves those materials unchanged.
                        defaultMaterial = OriginalRenderers[0].defaultMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = OriginalRenderers[1].defaultMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = OriginalRenderers[2].defaultMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = OriginalRenderers[3].defaultMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = Renderers[3]
                    },
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // The first four replacements load bundle meshes by slot name. The three
                        // with a null mesh (slots 5, 6 and 7) leave those renderers with no mesh
                        // once the skin is applied.
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("ammo"),
                        renderer = Renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("body"),
                        renderer = Renderers[1]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("wrench"),
                        renderer = Renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("hat"),
                        renderer = Renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = null,
                        renderer = Renderers[5]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = null,
                        renderer = Renderers[6]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = null,
                        renderer = Renderers[7]
                    },
                },
                ProjectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>(),
                MinionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>()
            };

            // Replaces the controller's whole skin array with this single skin, so none of
            // Bandit2's skins remain selectable.
            SkinDef skindef = LoadoutAPI.CreateNewSkinDef(skinDefInfo);
            skinController.skins = new SkinDef[] { skindef };

            //add an extra entity state machine that i can actually control
            EntityStateMachine esm = characterPrefab.AddComponent<EntityStateMachine>();
            // Secondary grenades, both utilities and the special all name "Placement" as their
            // activation state machine, so they run here and not on the cloned machines. Idle as
            // both the initial and main state means the machine rests idle between those skills.
            esm.customName = "Placement";
            esm.initialStateType = new SerializableEntityStateType(typeof(Idle));
            esm.mainStateType = new SerializableEntityStateType(typeof(Idle));

            // Without this step the new machine would not be in the NetworkStateMachine's list.
            // Arrays have a fixed length, so the list is copied, extended by one and written back
            // as a new array.
            var networkStatemachine = characterBody.GetComponent<NetworkStateMachine>();
            var newStateMachines = networkStatemachine.stateMachines.ToList();
            newStateMachines.Add(esm);
            networkStatemachine.stateMachines = newStateMachines.ToArray();

            // Registers the finished body prefab with the game's content through R2API.
            ContentAddition.AddBody(characterPrefab);

            // Built from four identical segments joined with Environment.NewLine, so the line
            // breaks follow the running platform's newline.
            string BUILDER_DESCRIPTION = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
            const string BUILDER_OUTRO_FLAVOR = "..and so he left.";
            const string BUILDER_OUTRO_FAILURE = "..and so he vanished.";

            // Each token here matches a token field set on the body or the survivor def, so
            // renaming one side breaks the displayed text.
            LanguageAPI.Add("BUILDER_NAME", "Builder");
            LanguageAPI.Add("BUILDER_DESCRIPTION", BUILDER_DESCRIPTION);
            LanguageAPI.Add("BUILDER_SUBTITLE", "");
            LanguageAPI.Add("BUILDER_OUTRO", BUILDER_OUTRO_FLAVOR);
            LanguageAPI.Add("BUILDER_FAIL", BUILDER_OUTRO_FAILURE);

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "BUILDER_NAME";

            // With no unlockable, the survivor is available without unlocking.
            survivorDef.unlockableDef = null;
            survivorDef.descriptionToken = "BUILDER_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPrefab;
            // Utils.NewDisplayModel gets the already reskinned model, so the character-select
            // display shows the same materials and skin setup.
            survivorDef.displayPrefab = Utils.NewDisplayModel(model, "BuilderDisplay");
            survivorDef.outroFlavorToken = "BUILDER_OUTRO";
            // Controls where the survivor sits relative to others in the survivor list order.
            survivorDef.desiredSortPosition = 12;
            survivorDef.mainEndingEscapeFailureFlavorToken = "BUILDER_FAIL";

            ContentAddition.AddSurvivorDef(survivorDef);

            // Clones Bandit2's AI master prefab with network registration.
            GameObject masterObject = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Bandit2/Bandit2MonsterMaster.prefab").WaitForCompletion(), "BuilderMaster", true);

            ContentAddition.AddMaster(masterObject);

            CharacterMaster characterMaster = masterObject.GetComponent<CharacterMaster>();
            // Points the cloned master at the Builder body, so spawning this master produces this
            // body and not Bandit2.
            characterMaster.bodyPrefab = characterPrefab;

            // Runs last because it strips and rebuilds the GenericSkill components on the finished
            // prefab.
            SkillSetup();
        }

        /// <summary>
        /// Adds every custom state type the skill defs and the "Placement" machine can enter; the
        /// Idle state used above is the game's own and is not added here.
        /// </summary>
        private void RegisterStates()
        {
            // The out parameter reports whether the type was added; each result is discarded.
            ContentAddition.AddEntityState<Primary>(out _);
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<BaseBlueprintBuild>(out _);
            ContentAddition.AddEntityState<Build>(out _);
            ContentAddition.AddEntityState<BuildTurret>(out _);
            ContentAddition.AddEntityState<BuildRefund>(out _);
            ContentAddition.AddEntityState<BaseStructureBuild>(out _);
            ContentAddition.AddEntityState<BuildStructure>(out _);
            ContentAddition.AddEntityState<DeployShield>(out _);
            ContentAddition.AddEntityState<CharacterMain>(out _);
            ContentAddition.AddEntityState<Dash>(out _);
        }

        /// <summary>
        /// Removes every inherited GenericSkill, then builds the four slots again. Each setup
        /// method fills a different SkillLocator slot, so their order among themselves does not
        /// matter.
        /// </summary>
        private static void SkillSetup()
        {
            GenericSkill[] skills = characterPrefab.GetComponentsInChildren<GenericSkill>();
            foreach (GenericSkill skill in skills)
            {
                // DestroyImmediate removes the components at once. Destroy would defer removal to
                // the end of the frame, and the old skills would still be found while the new ones
                // are added.
                UnityEngine.Object.DestroyImmediate(skill);
            }

            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Builds a primary family of two variants. Variant 0 is Bandit2's original shotgun
        /// SkillDef and variant 1 is the new MP40 skill running the Primary state.
        /// </summary>
        private static void PrimarySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            // Turns off the passive entry inherited from Bandit2's SkillLocator.
            skillLocator.passiveSkill.enabled = false;

            SkillDef bandit2PrimaryDef = Addressables.LoadAssetAsync<SkillDef>("RoR2/Base/Bandit2/FireShotgun2.asset").WaitForCompletion();

            // GenericSkill exposes skillFamily without a setter, so the private backing field
            // "_skillFamily" is set by reflection. Reading skillFamily on the next line then
            // returns that same new family.
            skillLocator.primary = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(skillLocator.primary, "_skillFamily", newFamily);
            SkillFamily skillFamily = skillLocator.primary.skillFamily;
            // Index 0 holds the reused Bandit2 shotgun def, so it comes ahead of the MP40 in the
            // variant list.
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = bandit2PrimaryDef,
                viewableNode = new ViewablesCatalog.Node(bandit2PrimaryDef.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(skillFamily);

            LanguageAPI.Add("BUILDER_M1", "MP40");
            LanguageAPI.Add("BUILDER_M1_DESCRIPTION", "Rapidly fire for <style=cIsDamage>60% damage</style>.");
            // All stock fields are zero and the recharge is zero, so the skill has no charges or
            // cooldown to wait on. mustKeyPress false lets a held button keep re-triggering the
            // state on the "Weapon" machine.
            SkillDef primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(Primary));
            primarySkillDef.activationStateMachineName = "Weapon";
            primarySkillDef.baseMaxStock = 0;
            primarySkillDef.baseRechargeInterval = 0;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.Any;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            primarySkillDef.cancelSprintingOnActivation = true;
            primarySkillDef.rechargeStock = 0;
            primarySkillDef.requiredStock = 0;
            primarySkillDef.stockToConsume = 0;
            primarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("smg");
            primarySkillDef.skillDescriptionToken = "BUILDER_M1_DESCRIPTION";
            primarySkillDef.skillName = "BUILDER_M1";
            primarySkillDef.skillNameToken = "BUILDER_M1";

            ContentAddition.AddSkillDef(primarySkillDef);

            // Grows the variant array from 1 to 2 and fills the new last slot, index 1. The
            // variants field is passed by ref, so the family holds the resized array.
            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds a secondary family with the grenade skill as variant 0 and Dash as variant 1,
        /// which is locked behind Achievements.dashUnlock. The icon comes from
        /// Prefabs.grenadeIcon1.
        /// </summary>
        private static void SecondarySetup()
        {
            //grenades
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("BUILDER_M2", "Grenade");
            LanguageAPI.Add("BUILDER_M2_DESCRIPTION", "Throw a grenade of varying type for <style=cIsDamage>400% damage</style>. Choose between three types of grenades by pressing G.");
            SkillDef secondarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            // Runs Secondary on the added "Placement" machine, so a grenade throw does not occupy
            // the "Weapon" machine used by the primary.
            secondarySkillDef.activationStateMachineName = "Placement";
            // One charge, a 5 second recharge restoring one charge, and each use costs one. The
            // cooldown only starts when the state ends.
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 5;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = false;
            secondarySkillDef.interruptPriority = InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = true;
            secondarySkillDef.cancelSprintingOnActivation = false;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Prefabs.grenadeIcon1;
            secondarySkillDef.skillDescriptionToken = "BUILDER_M2_DESCRIPTION";
            secondarySkillDef.skillName = "BUILDER_M2";
            secondarySkillDef.skillNameToken = "BUILDER_M2";

            ContentAddition.AddSkillDef(secondarySkillDef);

            skillLocator.secondary = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(skillLocator.secondary, "_skillFamily", newFamily);
            SkillFamily skillFamily = skillLocator.secondary.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(skillFamily);

            //dash
            LanguageAPI.Add("BUILDER_M2ALT", "Dash");
            LanguageAPI.Add("BUILDER_M2ALT_DESCRIPTION", "Dash forward, knocking back nearby enemies.");
            // Reuses the local variable for the Dash def. The grenade def is already stored in
            // variant 0, so reassigning the local leaves it intact.
            secondarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(Dash));
            // Dash runs on the machine named "Stealth", not "Placement", so it can run alongside a
            // placement state.
            secondarySkillDef.activationStateMachineName = "Stealth";
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 5;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = false;
            secondarySkillDef.interruptPriority = InterruptPriority.Any;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = true;
            secondarySkillDef.cancelSprintingOnActivation = false;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("dash");
            secondarySkillDef.skillDescriptionToken = "BUILDER_M2ALT_DESCRIPTION";
            secondarySkillDef.skillName = "BUILDER_M2ALT";
            secondarySkillDef.skillNameToken = "BUILDER_M2ALT";

            ContentAddition.AddSkillDef(secondarySkillDef);

            // Grows the family from 1 to 2 variants, and Dash goes into index 1.
            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                unlockableDef = Achievements.dashUnlock,
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds a utility family with the turret placement skill as variant 0 and the shield as
        /// variant 1. Both run on "Placement" with one charge and a 5 second recharge.
        /// </summary>
        private static void UtilitySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("BUILDER_UTIL", "Turret");
            LanguageAPI.Add("BUILDER_UTIL_DESCRIPTION", "Place a turret that <style=cIsUtility>inherits all your items</style> at level 25 or more. Fires a cannon for <style=cIsDamage>100% damage</style> damage. Can place up to 4.");
            SkillDef utilitySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            utilitySkillDef.activationState = new SerializableEntityStateType(typeof(BaseBlueprintBuild));
            utilitySkillDef.activationStateMachineName = "Placement";
            utilitySkillDef.baseMaxStock = 1;
            utilitySkillDef.baseRechargeInterval = 5;
            utilitySkillDef.beginSkillCooldownOnSkillEnd = true;
            utilitySkillDef.canceledFromSprinting = false;
            utilitySkillDef.fullRestockOnAssign = false;
            utilitySkillDef.interruptPriority = InterruptPriority.Any;
            // Both utility variants are marked as non-combat skills, unlike the grenade, Dash and
            // the primaries.
            utilitySkillDef.isCombatSkill = false;
            utilitySkillDef.mustKeyPress = true;
            utilitySkillDef.cancelSprintingOnActivation = false;
            utilitySkillDef.rechargeStock = 1;
            utilitySkillDef.requiredStock = 1;
            utilitySkillDef.stockToConsume = 1;
            utilitySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("turret");
            utilitySkillDef.skillDescriptionToken = "BUILDER_UTIL_DESCRIPTION";
            utilitySkillDef.skillName = "BUILDER_UTIL";
            utilitySkillDef.skillNameToken = "BUILDER_UTIL";

            ContentAddition.AddSkillDef(utilitySkillDef);

            skillLocator.utility = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(skillLocator.utility, "_skillFamily", newFamily);
            SkillFamily skillFamily = skillLocator.utility.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef,
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(skillFamily);

            LanguageAPI.Add("BUILDER_UTILALT", "Shield");
            LanguageAPI.Add("BUILDER_UTILALT_DESCRIPTION", "Place a shield that blocks projectiles, protects you from the void fog and removes debuffs.");
            // Reuses the local for the shield def; the turret def is already held by variant 0.
            utilitySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            utilitySkillDef.activationState = new SerializableEntityStateType(typeof(DeployShield));
            utilitySkillDef.activationStateMachineName = "Placement";
            utilitySkillDef.baseMaxStock = 1;
            utilitySkillDef.baseRechargeInterval = 5;
            utilitySkillDef.beginSkillCooldownOnSkillEnd = true;
            utilitySkillDef.canceledFromSprinting = false;
            utilitySkillDef.fullRestockOnAssign = false;
            utilitySkillDef.interruptPriority = InterruptPriority.Any;
            utilitySkillDef.isCombatSkill = false;
            utilitySkillDef.mustKeyPress = true;
            utilitySkillDef.cancelSprintingOnActivation = false;
            utilitySkillDef.rechargeStock = 1;
            utilitySkillDef.requiredStock = 1;
            utilitySkillDef.stockToConsume = 1;
            utilitySkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("shield");
            utilitySkillDef.skillDescriptionToken = "BUILDER_UTILALT_DESCRIPTION";
            utilitySkillDef.skillName = "BUILDER_UTILALT";
            utilitySkillDef.skillNameToken = "BUILDER_UTILALT";

            ContentAddition.AddSkillDef(utilitySkillDef);

            // Grows the family from 1 to 2 variants, and the shield goes into index 1.
            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef,
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds a one-variant special family whose def is a BuilderSkillDef running
        /// BaseStructureBuild on "Placement".
        /// </summary>
        private static void SpecialSetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("BUILDER_SPEC", "Build Structure");
            LanguageAPI.Add("BUILDER_SPEC_DESCRIPTION", "Place a structure for material cost. Builder collects materials from chests and from killing enemies.");
            // Created as BuilderSkillDef and not as a plain SkillDef, so that subclass's behavior
            // applies to this slot.
            BuilderSkillDef specialSkillDef = ScriptableObject.CreateInstance<BuilderSkillDef>();
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(BaseStructureBuild));
            specialSkillDef.activationStateMachineName = "Placement";
            // As with the MP40, every stock and recharge value is zero, so the skill has no charge
            // or cooldown gating. mustKeyPress true means each activation needs a fresh press.
            specialSkillDef.baseMaxStock = 0;
            specialSkillDef.baseRechargeInterval = 0;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = false;
            specialSkillDef.interruptPriority = InterruptPriority.Any;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = true;
            specialSkillDef.cancelSprintingOnActivation = false;
            specialSkillDef.rechargeStock = 0;
            specialSkillDef.requiredStock = 0;
            specialSkillDef.stockToConsume = 0;
            specialSkillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("build");
            specialSkillDef.skillDescriptionToken = "BUILDER_SPEC_DESCRIPTION";
            specialSkillDef.skillName = "BUILDER_SPEC";
            specialSkillDef.skillNameToken = "BUILDER_SPEC";

            ContentAddition.AddSkillDef(specialSkillDef);

            skillLocator.special = characterPrefab.AddComponent<GenericSkill>();
            SkillFamily newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(skillLocator.special, "_skillFamily", newFamily);
            SkillFamily skillFamily = skillLocator.special.skillFamily;
            skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                viewableNode = new ViewablesCatalog.Node(specialSkillDef.skillNameToken, false, null)
            };

            // The family keeps its single variant, so no resize follows.
            ContentAddition.AddSkillFamily(skillFamily);
        }
    }
}
