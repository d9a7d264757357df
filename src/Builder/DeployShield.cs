/*
 * Throws the shield projectile built in Prefabs. Duration is 0.2 divided by attack speed. At
 * attack speed 2 that is 0.1 s, and the throw happens at 0.025 s, a quarter of the way in. The
 * muzzle flash plays wherever Fire runs, but only the authority spawns the projectile. It uses 4x
 * body damage, no force, and the aim ray's origin and direction.
 */
using BepInEx;
using EntityStates;
using EntityStates.Captain.Weapon;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;
using UnityEngine;
using RoR2.Audio;

namespace Builder
{
	class DeployShield : BaseBuilderState
	{
		private float duration;
		private bool hasFired;
		private GameObject projectilePrefab = Prefabs.shieldProjectile;

		public override void OnEnter()
		{
			base.OnEnter();

			duration = 0.2f / this.attackSpeedStat;

			PlayAnimation("Gesture, Additive", "SlashBlade", "SlashBlade.playbackRate", this.duration);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			// hasFired makes sure the throw happens once, even though the time check stays true on
			// every later tick.
			if (base.fixedAge >= duration * 0.25f && !hasFired)
			{
				hasFired = true;
				Fire();
			}

			if (base.fixedAge >= duration && base.isAuthority)
			{
				outer.SetNextStateToMain();
				return;
			}
		}

		void Fire()
		{
			EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/MuzzleflashSmokeRing.prefab").WaitForCompletion(), base.gameObject, "HandL", false);

			if (base.isAuthority)
			{
				FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
				{
					crit = base.RollCrit(),
					damage = base.characterBody.damage * 4f,
					damageColorIndex = DamageColorIndex.Default,
					force = 0f,
					owner = base.gameObject,
					position = GetAimRay().origin,
					procChainMask = default,
					projectilePrefab = projectilePrefab,
					rotation = Quaternion.LookRotation(GetAimRay().direction),
					useFuseOverride = false,
					useSpeedOverride = false,
					target = null
				};

				ProjectileManager.instance.FireProjectile(fireProjectileInfo);
			}
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			// PrioritySkill is the interrupt priority this state reports to the state machine.
			return InterruptPriority.PrioritySkill;
		}
	}
}
