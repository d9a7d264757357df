/*
 * Throws a grenade picked by BuilderBehaviour.secondaryIndex. Duration is 0.2 divided by attack
 * speed, and the throw happens a quarter of the way through. The muzzle flash plays wherever Fire
 * runs, but only the authority chooses and spawns the projectile, with 4x body damage and 500
 * force along the aim ray. The authority then returns to the main state once duration has passed.
 */
using BepInEx;
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;
using UnityEngine;

namespace Builder
{
	class Secondary : BaseBuilderState
	{
		private float duration;
		private bool hasFired;
		private GameObject projectilePrefab;

		public override void OnEnter()
		{
			base.OnEnter();

			duration = 0.2f / this.attackSpeedStat;

			// The prefab is chosen only on the authority, the same place Fire spawns it. Index 0
			// picks the Commando grenade, 1 the spore grenade, and 2 the single molotov; any other
			// index leaves projectilePrefab unset.
			if (base.isAuthority)
			{
				switch (behaviour.secondaryIndex)
				{
					case 0:
						projectilePrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoGrenadeProjectile.prefab").WaitForCompletion();
						break;
					case 1:
						projectilePrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/MiniMushroom/SporeGrenadeProjectile.prefab").WaitForCompletion();
						break;
					case 2:
						projectilePrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/Molotov/MolotovSingleProjectile.prefab").WaitForCompletion();
						break;
				}
			}
			PlayAnimation("Gesture, Additive", "SlashBlade", "SlashBlade.playbackRate", this.duration);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			// At attack speed 1, duration is 0.2 s and the throw happens at 0.05 s. hasFired keeps
			// it to one throw.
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
					force = 500f,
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
			return InterruptPriority.PrioritySkill;
		}
	}
}
