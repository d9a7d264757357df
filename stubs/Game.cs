// Stand-in for the game (RoR2 and its sub-namespaces), written for this project from what the
// plug-in calls; not the game's code. Bodies, masters, skills, damage, buffs, teams, catalogs,
// users and the few game events the plug-in listens to, kept plain: data are fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EntityStates;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace RoR2
{
	public enum TeamIndex { None = -1, Neutral, Player, Monster }
	public enum BodyIndex { None = -1 }
	public enum BuffIndex { None = -1 }
	public enum ItemIndex { None = -1 }
	public enum DeployableSlot { EngiTurret }
	public enum DamageColorIndex { Default, Void = 9 }
	public enum Interactability { Disabled, ConditionsNotMet, Available }

	[Flags]
	public enum DamageType { Generic = 0, BypassArmor = 2, BypassBlock = 1 << 12 }

	public struct ProcChainMask { }

	public struct LayerIndex
	{
		public int intVal;
		public LayerMask mask => 1 << intVal;
		public static LayerIndex defaultLayer => new LayerIndex { intVal = 0 };
		public static LayerIndex world => new LayerIndex { intVal = 11 };
		public static LayerIndex entityPrecise => new LayerIndex { intVal = 15 };
		public static LayerIndex fakeActor => new LayerIndex { intVal = 22 };
	}

	public class CharacterBody : NetworkBehaviour
	{
		[Flags] public enum BodyFlags { None = 0, HasBackstabPassive = 1 << 12 }

		public string baseNameToken, subtitleNameToken;
		public BodyFlags bodyFlags;
		public Texture portraitIcon;
		public float baseMaxHealth = 100, baseDamage = 12, baseAttackSpeed = 1, baseMoveSpeed = 7, baseCrit, radius = 0.5f;
		public bool isPlayerControlled, isElite, isChampion, isBoss, isSprinting;
		public float level = 1;
		public HurtBox mainHurtBox;
		[NonSerialized] public float damage, attackSpeed, moveSpeed, crit;
		[NonSerialized] public CharacterMaster master;
		[NonSerialized] public BodyIndex bodyIndex = BodyIndex.None;
		[NonSerialized] public List<TimedBuff> timedBuffs = new List<TimedBuff>();
		private readonly Dictionary<BuffIndex, int> buffs = new Dictionary<BuffIndex, int>();

		public TeamComponent teamComponent => GetComponent<TeamComponent>();
		public SkillLocator skillLocator => GetComponent<SkillLocator>();
		public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
		public InputBankTest inputBank => GetComponent<InputBankTest>();
		public HealthComponent healthComponent => GetComponent<HealthComponent>();
		public Inventory inventory => master ? master.inventory : null;
		public bool hasEffectiveAuthority => Util.HasEffectiveAuthority(gameObject);

		private void Awake()
		{
			// Stats stay at their base values here, because level, items and buffs never change
			// them. The game instead recalculates a body's stats from these base values.
			damage = baseDamage;
			attackSpeed = baseAttackSpeed;
			moveSpeed = baseMoveSpeed;
			crit = baseCrit;
		}

		public bool HasBuff(BuffDef buffDef) => buffDef && GetBuffCount(buffDef) > 0;
		public int GetBuffCount(BuffDef buffDef) => buffs.TryGetValue(buffDef.buffIndex, out int count) ? count : 0;
		public void AddBuff(BuffDef buffDef) => buffs[buffDef.buffIndex] = GetBuffCount(buffDef) + 1;
		public void RemoveBuff(BuffDef buffDef)
		{
			if (HasBuff(buffDef)) buffs[buffDef.buffIndex]--;
		}
		public void AddTimedBuff(BuffDef buffDef, float duration)
		{
			AddBuff(buffDef);
			timedBuffs.Add(new TimedBuff { buffIndex = buffDef.buffIndex, timer = duration });
		}

		private void FixedUpdate()
		{
			foreach (TimedBuff timed in timedBuffs.ToList())
				if ((timed.timer -= Time.fixedDeltaTime) <= 0)
				{
					timedBuffs.Remove(timed);
					RemoveBuff(BuffCatalog.GetBuffDef(timed.buffIndex));
				}
		}
	}

	public class TimedBuff
	{
		public BuffIndex buffIndex;
		public float timer;
	}

	public class BuffDef : ScriptableObject
	{
		public bool isHidden, isDebuff;
		[NonSerialized] public BuffIndex buffIndex = BuffIndex.None;
	}

	public static class BuffCatalog
	{
		internal static readonly List<BuffDef> buffDefs = new List<BuffDef>();
		internal static void Add(BuffDef buffDef)
		{
			buffDef.buffIndex = (BuffIndex)buffDefs.Count;
			buffDefs.Add(buffDef);
		}
		public static BuffDef GetBuffDef(BuffIndex index) => buffDefs[(int)index];
	}

	public static class RoR2Content
	{
		public static class Buffs
		{
			public static readonly BuffDef Immune = Make("bdImmune");
			private static BuffDef Make(string name)
			{
				var buffDef = ScriptableObject.CreateInstance<BuffDef>();
				buffDef.name = name;
				BuffCatalog.Add(buffDef);
				return buffDef;
			}
		}
	}

	public class HealthComponent : MonoBehaviour
	{
		public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient = 1;
		public bool dontShowHealthbar;
		public CharacterBody body;
		public bool alive => health > 0;

		private void Awake() => body = GetComponent<CharacterBody>();

		// Damage goes through the hooks added to On.RoR2.HealthComponent.TakeDamage.
		public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Run(TakeDamageOriginal, this, damageInfo);

		private static void TakeDamageOriginal(HealthComponent self, DamageInfo damageInfo)
		{
			if (damageInfo.rejected || !self.alive) return;
			// Only health drops here, by the raw damage. The game also applies armor, critical
			// hits, barrier and shield before health, and none of that happens in this stub.
			self.health -= damageInfo.damage;
			if (!self.alive) GlobalEventManager.OnCharacterDeath(new DamageReport(damageInfo, self));
		}

		public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
		{
			CharacterMotor motor = GetComponent<CharacterMotor>();
			if (motor) motor.velocity += damageInfo.force / motor.mass;
			else if (GetComponent<RigidbodyMotor>() is RigidbodyMotor rigidbody && rigidbody) rigidbody.velocity += damageInfo.force / rigidbody.mass;
		}
	}

	public class DamageInfo
	{
		public float damage, procCoefficient = 1;
		public GameObject attacker;
		public Vector3 force, position;
		public bool crit, rejected;
		public DamageType damageType;
		public DamageColorIndex damageColorIndex;
	}

	public class DamageReport
	{
		public readonly CharacterBody victimBody, attackerBody;
		public readonly GameObject attacker;

		public DamageReport(DamageInfo damageInfo, HealthComponent victim)
		{
			victimBody = victim.body;
			attacker = damageInfo.attacker;
			attackerBody = attacker ? attacker.GetComponent<CharacterBody>() : null;
		}
	}

	public static class GlobalEventManager
	{
		public static event Action<DamageReport> onCharacterDeathGlobal;
		internal static void OnCharacterDeath(DamageReport report) => onCharacterDeathGlobal?.Invoke(report);
	}

	public class TeamComponent : MonoBehaviour
	{
		private static readonly List<TeamComponent> members = new List<TeamComponent>();
		public TeamIndex teamIndex;
		private void OnEnable() => members.Add(this);
		private void OnDisable() => members.Remove(this);
		public static IList<TeamComponent> GetTeamMembers(TeamIndex teamIndex) => members.Where(m => m.teamIndex == teamIndex).ToList();
	}

	public class TeamFilter : MonoBehaviour
	{
		public TeamIndex teamIndex;
	}

	public class HurtBox : MonoBehaviour
	{
		public HealthComponent healthComponent;
	}

	public class CharacterMotor : MonoBehaviour
	{
		public float mass = 100;
		[NonSerialized] public Vector3 velocity, rootMotion;

		// The motor moves the body by its root motion each tick.
		private void FixedUpdate()
		{
			// Velocity is never applied to the position here, so a push from TakeDamageForce only
			// changes the field. The game's motor also moves the body by its velocity and by
			// gravity.
			transform.position += rootMotion;
			rootMotion = Vector3.zero;
		}
	}

	public class RigidbodyMotor : MonoBehaviour
	{
		public float mass = 100;
		[NonSerialized] public Vector3 velocity;
	}

	public class CharacterDirection : MonoBehaviour
	{
		public Vector3 forward = Vector3.forward;
	}

	public class InputBankTest : MonoBehaviour
	{
		public struct ButtonState
		{
			public bool down, wasDown;
			public bool justPressed => down && !wasDown;
			public void PushState(bool newState)
			{
				wasDown = down;
				down = newState;
			}
		}

		[NonSerialized] public ButtonState skill1, skill2, skill3, skill4;
		[NonSerialized] public Vector3 moveVector, aimOrigin, aimDirection = Vector3.forward;
	}

	public class ModelLocator : MonoBehaviour
	{
		public Transform modelTransform;
	}

	public class ChildLocator : MonoBehaviour
	{
		public struct NameTransformPair
		{
			public string name;
			public Transform transform;
		}

		public NameTransformPair[] transformPairs = new NameTransformPair[0];
		public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
	}

	public class CharacterModel : MonoBehaviour
	{
		public struct RendererInfo
		{
			public Renderer renderer;
			public Material defaultMaterial;
			public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
			public bool ignoreOverlays;
		}

		public RendererInfo[] baseRendererInfos = new RendererInfo[0];
	}

	public class ModelSkinController : MonoBehaviour
	{
		public SkinDef[] skins;
	}

	public class SkinDef : ScriptableObject
	{
		public struct GameObjectActivation { public GameObject gameObject; public bool shouldActivate; }
		public struct MeshReplacement { public Renderer renderer; public Mesh mesh; }
		public struct ProjectileGhostReplacement { }
		public struct MinionSkinReplacement { }
	}

	public class SurvivorDef : ScriptableObject
	{
		public string cachedName, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
		public UnlockableDef unlockableDef;
		public Color primaryColor;
		public GameObject bodyPrefab, displayPrefab;
		public float desiredSortPosition;
	}

	public class UnlockableDef : ScriptableObject
	{
		public string cachedName;
		public Func<string> getHowToUnlockString, getUnlockedString;
		public Sprite achievementIcon;
		public int sortScore;
		public bool hidden;
	}

	public class CharacterMaster : NetworkBehaviour
	{
		private struct DeployableInfo
		{
			public Deployable deployable;
			public DeployableSlot slot;
		}

		public GameObject bodyPrefab;
		public TeamIndex teamIndex;
		[NonSerialized] public Loadout loadout;
		[NonSerialized] private CharacterBody body;
		[NonSerialized] private readonly List<DeployableInfo> deployablesList = new List<DeployableInfo>();

		public Inventory inventory => GetComponent<Inventory>();
		public MinionOwnership minionOwnership => GetComponent<MinionOwnership>();
		public CharacterBody GetBody() => body;

		// The body comes from bodyPrefab, on this master's team, with the loadout's skill variants.
		public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
		{
			body = UnityEngine.Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
			body.master = this;
			body.bodyIndex = BodyCatalog.FindBodyIndex(bodyPrefab);
			body.teamComponent.teamIndex = teamIndex;
			GenericSkill[] skills = body.GetComponents<GenericSkill>();
			for (int slot = 0; loadout != null && slot < skills.Length; slot++)
			{
				uint variant = loadout.bodyLoadoutManager.GetSkillVariant(body.bodyIndex, slot);
				if (variant != 0) skills[slot].SetBaseSkill(skills[slot].skillFamily.variants[variant].skillDef);
			}
			NetworkServer.Spawn(body.gameObject);
			return body;
		}

		public void TrueKill()
		{
			if (body) Destroy(body.gameObject);
			Destroy(gameObject);
		}

		public int GetDeployableSameSlotLimit(DeployableSlot slot) => R2API.DeployableAPI.GetLimit(this, slot);
		public int GetDeployableCount(DeployableSlot slot) => deployablesList.Count(d => d.slot == slot);

		// Past the slot's limit the oldest deployable of that slot is undeployed.
		public void AddDeployable(Deployable deployable, DeployableSlot slot)
		{
			deployable.ownerMaster = this;
			deployablesList.Add(new DeployableInfo { deployable = deployable, slot = slot });
			if (GetDeployableCount(slot) > GetDeployableSameSlotLimit(slot))
			{
				DeployableInfo oldest = deployablesList.First(d => d.slot == slot);
				deployablesList.Remove(oldest);
				oldest.deployable.onUndeploy?.Invoke();
			}
		}
	}

	public class Deployable : MonoBehaviour
	{
		[NonSerialized] public CharacterMaster ownerMaster;
		public UnityEvent onUndeploy;
	}

	public class MinionOwnership : MonoBehaviour
	{
		[NonSerialized] public CharacterMaster ownerMaster;
		public void SetOwner(CharacterMaster newOwnerMaster) => ownerMaster = newOwnerMaster;
	}

	public class Inventory : MonoBehaviour
	{
		private readonly Dictionary<ItemIndex, int> items = new Dictionary<ItemIndex, int>();
		public void GiveItem(ItemIndex itemIndex, int count = 1) => items[itemIndex] = GetItemCount(itemIndex) + count;
		public int GetItemCount(ItemIndex itemIndex) => items.TryGetValue(itemIndex, out int count) ? count : 0;
		public void CopyItemsFrom(Inventory other)
		{
			items.Clear();
			foreach (var item in other.items) items[item.Key] = item.Value;
		}
	}

	public class MasterSummon
	{
		public GameObject masterPrefab, summonerBodyObject;
		public Vector3 position;
		public Quaternion rotation;
		public bool ignoreTeamMemberLimit;
		public Inventory inventoryToCopy;

		// The new master is owned by the summoner's master, on its team, and spawns its body here.
		public CharacterMaster Perform()
		{
			// ignoreTeamMemberLimit is never read here, so no team limit can stop a summon. In the
			// game, a summon fails past that limit unless the flag is set.
			CharacterBody summoner = summonerBodyObject.GetComponent<CharacterBody>();
			CharacterMaster master = UnityEngine.Object.Instantiate(masterPrefab, position, rotation).GetComponent<CharacterMaster>();
			master.teamIndex = summoner.teamComponent.teamIndex;
			master.minionOwnership.SetOwner(summoner.master);
			if (inventoryToCopy) master.inventory.CopyItemsFrom(inventoryToCopy);
			NetworkServer.Spawn(master.gameObject);
			master.SpawnBody(position, rotation);
			return master;
		}
	}

	public class NetworkStateMachine : NetworkBehaviour
	{
		public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
	}

	public class EntityStateMachine : MonoBehaviour
	{
		public string customName;
		public SerializableEntityStateType initialStateType, mainStateType;
		[NonSerialized] public EntityState state;
		[NonSerialized] private EntityState nextState;

		public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
			gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

		public void SetState(EntityState newState)
		{
			nextState = null;
			state?.OnExit();
			state = newState;
			newState.outer = this;
			newState.OnEnter();
		}

		// A next state takes over at the start of the next fixed tick.
		public void SetNextState(EntityState newNextState) => nextState = newNextState;
		public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());
		public bool CanInterruptState(InterruptPriority interruptPriority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= interruptPriority;
		public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
		{
			if (!CanInterruptState(interruptPriority)) return false;
			SetNextState(newNextState);
			return true;
		}

		private void FixedUpdate()
		{
			if (state == null && nextState == null) nextState = initialStateType.Instantiate();
			if (nextState != null) SetState(nextState);
			state.FixedUpdate();
		}
	}

	public class SkillLocator : MonoBehaviour
	{
		public struct PassiveSkill
		{
			public bool enabled;
			public string skillNameToken;
		}

		public GenericSkill primary, secondary, utility, special;
		public PassiveSkill passiveSkill;
	}

	public class GenericSkill : MonoBehaviour
	{
		[SerializeField] private SkillFamily _skillFamily;
		[NonSerialized] public SkillDef skillDef;
		[NonSerialized] public SkillDef.BaseSkillInstanceData skillInstanceData;
		[NonSerialized] public int stock;

		public SkillFamily skillFamily => _skillFamily;
		public string skillNameToken => skillDef ? skillDef.skillNameToken : null;
		public CharacterBody characterBody => GetComponent<CharacterBody>();
		public EntityStateMachine stateMachine => EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);

		// The family's first variant until a loadout picks another.
		private void Awake()
		{
			if (skillFamily) SetBaseSkill(skillFamily.variants[0].skillDef);
		}

		public void SetBaseSkill(SkillDef newSkillDef)
		{
			skillDef = newSkillDef;
			skillInstanceData = newSkillDef.OnAssigned(this);
			stock = newSkillDef.baseMaxStock;
		}

		public bool IsReady() => skillDef.IsReady(this);
		public bool CanExecute() => skillDef.CanExecute(this);
		public bool ExecuteIfReady()
		{
			if (!CanExecute()) return false;
			skillDef.OnExecute(this);
			return true;
		}
		/// <summary>
		/// Stock changes only through SetBaseSkill, OnExecute and this method. Nothing recharges it
		/// over time, unlike the game, where a skill regains stock at each recharge interval.
		/// </summary>
		public void AddOneStock() => stock++;
	}

	public static class Util
	{
		public static bool HasEffectiveAuthority(GameObject gameObject) => gameObject && HasEffectiveAuthority(gameObject.GetComponent<NetworkIdentity>());
		public static bool HasEffectiveAuthority(NetworkIdentity networkIdentity) => networkIdentity && (networkIdentity.hasAuthority || NetworkServer.active);
		public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
		public static bool CheckRoll(float percentChance) => new System.Random().NextDouble() * 100 < percentChance;
		/// <summary>
		/// This returns 0 and plays nothing, unlike the game, which posts the sound event and
		/// returns its playing id.
		/// </summary>
		public static uint PlaySound(string soundString, GameObject gameObject) => 0;

		// Removes the body's debuffs, timed and not; the other kinds of cleanse have nothing to act on here.
		public static void CleanseBody(CharacterBody characterBody, bool removeDebuffs, bool removeBuffs, bool removeCooldownBuffs, bool removeDots, bool removeStun, bool removeNearbyProjectiles)
		{
			if (!removeDebuffs) return;
			characterBody.timedBuffs.RemoveAll(t => BuffCatalog.GetBuffDef(t.buffIndex).isDebuff);
			foreach (BuffDef debuff in BuffCatalog.buffDefs.Where(b => b.isDebuff))
				while (characterBody.HasBuff(debuff)) characterBody.RemoveBuff(debuff);
		}
	}

	public static class TeleportHelper
	{
		public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition) => body.transform.position = targetFootPosition;
	}

	public class EffectData
	{
		public Vector3 origin;
		public Quaternion rotation;
	}

	public static class EffectManager
	{
		/// <summary>
		/// All three effect calls ignore their arguments here, while the game spawns the effect
		/// prefab.
		/// </summary>
		public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) { }
		public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) { }
		public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) { }
	}

	public class BulletAttack
	{
		public enum FalloffModel { None, DefaultBullet }

		public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
		public Vector3 origin, aimVector;
		public FalloffModel falloffModel;
		public float procCoefficient = 1, minSpread, maxSpread, damage, force, radius, maxDistance = 200;
		public uint bulletCount = 1;
		public bool smartCollision, isCrit;
		public string muzzleName;

		// Each bullet hits the first hurt box of another body along its ray within maxDistance.
		public void Fire()
		{
			var ray = new Ray(origin, aimVector);
			for (int i = 0; i < bulletCount; i++)
			{
				// Spread, falloff, smart collision, tracers and hit effects are ignored. Every
				// bullet flies straight along aimVector, so each one picks the same target,
				// whereas the game scatters bullets between minSpread and maxSpread.
				HurtBox hit = UnityEngine.Object.FindObjectsOfType<HurtBox>()
					.Where(h => h.healthComponent && h.healthComponent.gameObject != owner && h.GetComponent<Collider>() is Collider c && c && c.enabled)
					.Select(h => (h, along: Vector3.Dot(h.transform.position - origin, ray.direction)))
					.Where(x => x.along >= 0 && x.along <= maxDistance && Vector3.Distance(ray.GetPoint(x.along), x.h.transform.position) <= x.h.GetComponent<Collider>().radius + radius)
					.OrderBy(x => x.along).Select(x => x.h).FirstOrDefault();
				if (hit) hit.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = owner, force = ray.direction * force, crit = isCrit, procCoefficient = procCoefficient, position = hit.transform.position });
			}
		}
	}

	public class BlueprintController : MonoBehaviour
	{
		public bool ok;
		public Renderer[] renderers;
	}

	public class GenericDisplayNameProvider : MonoBehaviour
	{
		public string displayToken;
	}

	public class Highlight : MonoBehaviour
	{
		public Renderer targetRenderer;
	}

	public class EntityLocator : MonoBehaviour
	{
		public GameObject entity;
	}

	public class SurfaceDef : ScriptableObject { }

	public class SurfaceDefProvider : MonoBehaviour
	{
		public SurfaceDef surfaceDef;
	}

	public class JumpVolume : MonoBehaviour { }

	public interface IInteractable
	{
		void OnInteractionBegin(Interactor activator);
	}

	public interface IDisplayNameProvider
	{
		string GetDisplayName();
	}

	public class Interactor : MonoBehaviour
	{
		// Goes through the hooks added to On.RoR2.Interactor.AttemptInteraction.
		public void AttemptInteraction(GameObject interactableObject) =>
			On.RoR2.Interactor.Run((self, target) => target.GetComponent<IInteractable>()?.OnInteractionBegin(self), this, interactableObject);
	}

	public class PurchaseInteraction : MonoBehaviour
	{
		public int cost;
	}

	public class ChestBehavior : MonoBehaviour
	{
		/// <summary>
		/// Once the hooks pass through, the drop does nothing here, unlike the game, which drops
		/// the chest's item.
		/// </summary>
		public void ItemDrop() => On.RoR2.ChestBehavior.Run(self => { }, this);
	}

	public class BarrelInteraction : MonoBehaviour, IInteractable
	{
		/// <summary>
		/// Once the hooks pass through, opening does nothing here, unlike the game, where a barrel
		/// pays out money and experience.
		/// </summary>
		public void OnInteractionBegin(Interactor activator) => On.RoR2.BarrelInteraction.Run((self, a) => { }, this, activator);
	}

	public class Stage : MonoBehaviour
	{
		public static event Action<Stage> onStageStartGlobal;
		// Host's part: the stage has begun.
		public void Start() => onStageStartGlobal?.Invoke(this);
	}

	public class TeleporterInteraction : MonoBehaviour
	{
		public class FinishedState : BaseState
		{
			public override void OnEnter() => On.RoR2.TeleporterInteraction.FinishedState.Run(self => ((FinishedState)self).BaseOnEnter(), this);
			private void BaseOnEnter() => base.OnEnter();
		}
	}

	public static class InstanceTracker
	{
		private static class Instances<T>
		{
			internal static readonly List<T> list = new List<T>();
		}
		public static void Add<T>(T instance) => Instances<T>.list.Add(instance);
		public static void Remove<T>(T instance) => Instances<T>.list.Remove(instance);
		public static List<T> GetInstancesList<T>() => Instances<T>.list;
	}

	public static class Language
	{
		internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
		public static string GetString(string token) => strings.TryGetValue(token, out string text) ? text : token;
		public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
	}

	public static class BodyCatalog
	{
		internal static readonly List<GameObject> bodyPrefabs = new List<GameObject>();
		public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)bodyPrefabs.FindIndex(b => b.name == bodyName);
		public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)bodyPrefabs.IndexOf(bodyPrefab);
		public static GameObject GetBodyPrefab(BodyIndex bodyIndex) => bodyIndex >= 0 && (int)bodyIndex < bodyPrefabs.Count ? bodyPrefabs[(int)bodyIndex] : null;
	}

	public static class MasterCatalog
	{
		internal static readonly List<GameObject> masterPrefabs = new List<GameObject>();
		public static GameObject FindMasterPrefab(string name) => masterPrefabs.FirstOrDefault(m => m.name == name);
	}

	public static class SurvivorCatalog
	{
		internal static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
		public static int FindSurvivorIndex(string survivorName) => survivorDefs.FindIndex(s => s.cachedName == survivorName);
		public static SurvivorDef GetSurvivorDef(int survivorIndex) => survivorIndex >= 0 ? survivorDefs[survivorIndex] : null;
	}

	public static class UnlockableCatalog
	{
		internal static readonly List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
		public static UnlockableDef GetUnlockableDef(string name) => unlockableDefs.FirstOrDefault(u => u.cachedName == name);
	}

	public class Loadout
	{
		public class BodyLoadoutManager
		{
			private readonly Dictionary<(BodyIndex, int), uint> variants = new Dictionary<(BodyIndex, int), uint>();
			public uint GetSkillVariant(BodyIndex bodyIndex, int skillSlot) => variants.TryGetValue((bodyIndex, skillSlot), out uint v) ? v : 0;
			public void SetSkillVariant(BodyIndex bodyIndex, int skillSlot, uint skillVariant) => variants[(bodyIndex, skillSlot)] = skillVariant;
		}

		public readonly BodyLoadoutManager bodyLoadoutManager = new BodyLoadoutManager();
	}

	public class UserProfile
	{
		private readonly HashSet<UnlockableDef> unlockables = new HashSet<UnlockableDef>();
		public readonly Loadout loadout = new Loadout();
		public event Action onLoadoutChanged;

		public bool HasUnlockable(UnlockableDef unlockableDef) => !unlockableDef || unlockables.Contains(unlockableDef);
		public void GrantUnlockable(UnlockableDef unlockableDef) => unlockables.Add(unlockableDef);

		// Host's part: the character select's choice of a skill variant; a locked one can't be chosen.
		public bool SetSkillVariant(BodyIndex bodyIndex, int skillSlot, uint skillVariant)
		{
			SkillFamily family = BodyCatalog.GetBodyPrefab(bodyIndex).GetComponents<GenericSkill>()[skillSlot].skillFamily;
			if (!HasUnlockable(family.variants[skillVariant].unlockableDef)) return false;
			loadout.bodyLoadoutManager.SetSkillVariant(bodyIndex, skillSlot, skillVariant);
			onLoadoutChanged?.Invoke();
			return true;
		}
	}

	public class NetworkUser : NetworkBehaviour { }

	public class LocalUser
	{
		public UserProfile userProfile;
		public NetworkUser currentNetworkUser;
	}

	public static class LocalUserManager
	{
		// Host's part: the players signed in on this machine.
		public static readonly List<LocalUser> localUsersList = new List<LocalUser>();
		public static LocalUser GetFirstLocalUser() => localUsersList.FirstOrDefault();
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterAchievementAttribute : Attribute
	{
		public readonly string unlockableRewardIdentifier;
		public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, Type serverTrackerType = null)
		{
			// Only the reward identifier is kept. The achievement's own identifier, its
			// prerequisite and the server tracker type are dropped, while the game's attribute
			// stores them.
			this.unlockableRewardIdentifier = unlockableRewardIdentifier;
		}
	}
}

namespace RoR2.Achievements
{
	public abstract class BaseAchievement
	{
		private bool bodyRequirementMet;
		// Host's part: the profile of the local user who earns this achievement.
		public UserProfile userProfile;

		public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
		public virtual void OnBodyRequirementMet() { }
		public virtual void OnBodyRequirementBroken() { }

		// Host's part: the local user's current body changed.
		public void SetCurrentBody(BodyIndex bodyIndex)
		{
			bool met = bodyIndex == LookUpRequiredBodyIndex();
			if (met == bodyRequirementMet) return;
			bodyRequirementMet = met;
			if (met) OnBodyRequirementMet();
			else OnBodyRequirementBroken();
		}

		public void Grant() => userProfile.GrantUnlockable(UnlockableCatalog.GetUnlockableDef(GetType().GetCustomAttribute<RegisterAchievementAttribute>().unlockableRewardIdentifier));
	}
}

namespace RoR2.Skills
{
	public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

	public class SkillDef : ScriptableObject
	{
		public class BaseSkillInstanceData { }

		public SerializableEntityStateType activationState;
		public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
		public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
		public float baseRechargeInterval;
		public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign = true, isCombatSkill = true, mustKeyPress, cancelSprintingOnActivation = true;
		public InterruptPriority interruptPriority = InterruptPriority.Any;
		public Sprite icon;

		public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;
		public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
		public virtual bool CanExecute(GenericSkill skillSlot) => IsReady(skillSlot) && skillSlot.stateMachine && skillSlot.stateMachine.CanInterruptState(interruptPriority);

		// The activation state goes to the named machine; the stock is spent.
		public virtual void OnExecute(GenericSkill skillSlot)
		{
			EntityState state = activationState.Instantiate();
			if (state is BaseSkillState skillState) skillState.activatorSkillSlot = skillSlot;
			skillSlot.stateMachine.SetInterruptState(state, interruptPriority);
			skillSlot.stock -= stockToConsume;
			if (cancelSprintingOnActivation) skillSlot.characterBody.isSprinting = false;
		}
	}

	public class SkillFamily : ScriptableObject
	{
		public struct Variant
		{
			public SkillDef skillDef;
			public UnlockableDef unlockableDef;
			public ViewablesCatalog.Node viewableNode;
		}

		public Variant[] variants = new Variant[0];
	}
}

namespace RoR2
{
	public static class ViewablesCatalog
	{
		public class Node
		{
			public Node(string name, bool isFolder, Node parent = null) { }
		}
	}
}

namespace RoR2.Projectile
{
	public struct FireProjectileInfo
	{
		public GameObject projectilePrefab, owner, target;
		public Vector3 position;
		public Quaternion rotation;
		public float damage, force;
		public bool crit, useFuseOverride, useSpeedOverride;
		public DamageColorIndex damageColorIndex;
		public ProcChainMask procChainMask;
	}

	public class ProjectileController : MonoBehaviour
	{
		[NonSerialized] public GameObject owner;
	}

	public class ProjectileDamage : MonoBehaviour
	{
		[NonSerialized] public float damage, force;
		[NonSerialized] public bool crit;
		[NonSerialized] public DamageColorIndex damageColorIndex;
	}

	public class ProjectileManager
	{
		public static readonly ProjectileManager instance = new ProjectileManager();

		// The projectile appears where it is fired, with its owner, the owner's team and the damage.
		public void FireProjectile(FireProjectileInfo info)
		{
			// The target, proc chain mask and the fuse and speed overrides are ignored here, while
			// the game passes them on to the projectile.
			GameObject projectile = UnityEngine.Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
			if (projectile.GetComponent<ProjectileController>() is ProjectileController controller && controller) controller.owner = info.owner;
			TeamComponent ownerTeam = info.owner ? info.owner.GetComponent<TeamComponent>() : null;
			if (projectile.GetComponent<TeamFilter>() is TeamFilter filter && filter && ownerTeam) filter.teamIndex = ownerTeam.teamIndex;
			if (projectile.GetComponent<ProjectileDamage>() is ProjectileDamage damage && damage)
			{
				damage.damage = info.damage;
				damage.force = info.force;
				damage.crit = info.crit;
				damage.damageColorIndex = info.damageColorIndex;
			}
			NetworkServer.Spawn(projectile);
		}
	}
}

// Namespaces that the plug-in names in a using directive; each holds one empty game type.
namespace RoR2.CharacterAI { public class BaseAI : UnityEngine.MonoBehaviour { } }
namespace RoR2.EntitlementManagement { public class EntitlementManager { } }
namespace RoR2.Navigation { public class NodeGraph : UnityEngine.ScriptableObject { } }
namespace RoR2.Networking { public class NetworkManagerSystem { } }
namespace RoR2.Audio { public class NetworkSoundEventDef : UnityEngine.ScriptableObject { } }
