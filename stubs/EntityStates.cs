// Stand-in for the game's entity states (EntityStates namespaces), written for this project from
// what the plug-in calls; not the game's code. A state sees its machine's object and components;
// the machine (RoR2.EntityStateMachine) runs OnEnter, FixedUpdate with fixedAge, and OnExit.
using System;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace EntityStates
{
	public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

	public struct SerializableEntityStateType
	{
		public Type stateType;
		public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
		public EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
	}

	public class EntityState
	{
		public EntityStateMachine outer;
		public float fixedAge;

		public GameObject gameObject => outer.gameObject;
		public Transform transform => outer.transform;
		public CharacterBody characterBody => GetComponent<CharacterBody>();
		public HealthComponent healthComponent => GetComponent<HealthComponent>();
		public InputBankTest inputBank => GetComponent<InputBankTest>();
		public SkillLocator skillLocator => GetComponent<SkillLocator>();
		public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
		public CharacterDirection characterDirection => GetComponent<CharacterDirection>();
		public bool isAuthority => Util.HasEffectiveAuthority(gameObject);
		public T GetComponent<T>() => outer.GetComponent<T>();

		public virtual void OnEnter() { }
		public virtual void OnExit() { }
		public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
		public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

		protected Animator GetModelAnimator()
		{
			ModelLocator locator = GetComponent<ModelLocator>();
			return locator && locator.modelTransform ? locator.modelTransform.GetComponent<Animator>() : null;
		}
		// Animation playback does nothing here.
		protected void PlayAnimation(string layerName, string animationStateName) { }
		protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) { }
	}

	public class BaseState : EntityState
	{
		protected float attackSpeedStat = 1, moveSpeedStat, critStat;

		public override void OnEnter()
		{
			base.OnEnter();
			if (characterBody)
			{
				attackSpeedStat = characterBody.attackSpeed;
				moveSpeedStat = characterBody.moveSpeed;
				critStat = characterBody.crit;
			}
		}

		protected Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);
		/// <summary>
		/// Aim mode does nothing here, unlike the game, where it keeps the body facing its aim for
		/// the given time.
		/// </summary>
		protected void StartAimMode(float duration = 2f, bool snap = false) { }
		protected bool RollCrit() => Util.CheckRoll(critStat);
	}

	public class BaseSkillState : BaseState
	{
		public RoR2.GenericSkill activatorSkillSlot;
	}

	public class GenericCharacterMain : BaseState { }

	public class Idle : EntityState { }
}

// The game's states whose static values the plug-in reads.
namespace EntityStates.ClayBruiser.Weapon
{
	public class MinigunFire : BaseState
	{
		public static string fireSound = "Play_clayBruiser_attack1_shoot";
	}
}

namespace EntityStates.Commando
{
	public class DodgeState : BaseState
	{
		public static string dodgeSoundString = "Play_commando_shift";
	}
}

namespace EntityStates.Merc
{
	public class Assaulter : BaseState
	{
		public static GameObject dashPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Merc/MercAssaulterEffect.prefab").WaitForCompletion();
	}
}

namespace EntityStates.Huntress
{
	public class BlinkState : BaseState
	{
		public static GameObject blinkPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressBlinkEffect.prefab").WaitForCompletion();
	}
}

namespace EntityStates.Captain.Weapon
{
	public class CallAirstrikeBase : BaseState { }
}
