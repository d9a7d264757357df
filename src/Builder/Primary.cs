/*
 * A single-shot primary: on entering, it starts 2 seconds of aim mode, fires once, and plays the
 * fire animation over the state's length. Duration is 0.08 divided by attack speed, so 0.08 s at
 * speed 1 and 0.04 s at speed 2; that short state is what sets the fire rate. Only the authority
 * spawns the bullet: one ray, radius 0.1, up to 2.4 degrees of spread, 0.6x body damage, 400
 * force, 150 range, proc coefficient 0.2. Sprinting is turned off on every tick while the state
 * runs.
 */
using BepInEx;
using EntityStates;
using EntityStates.ClayBruiser.Weapon;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine.AddressableAssets;
using UnityEngine;

namespace Builder
{
	class Primary : BaseSkillState
	{
		private float baseDuration = 0.08f;
		private float duration;

		private float damageCoefficient = 0.6f;
		private float spread = 2.4f;
		private float knockback = 400f;

		public override void OnEnter()
		{
			base.OnEnter();
			base.StartAimMode(2f, false);
			duration = baseDuration / this.attackSpeedStat;
			// Firing happens in OnEnter, before FixedUpdate ever runs, so each entry into the
			// state fires exactly one shot.
			Fire();

			PlayAnimation("Gesture, Additive", "FireMainWeapon", "FireMainWeapon.playbackRate", duration);
		}

		void Fire()
		{
			AkSoundEngine.PostEvent(MinigunFire.fireSound, base.gameObject);
			EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/Muzzleflash1.prefab").WaitForCompletion(), gameObject, "MuzzleShotgun", false);

			if (base.isAuthority)
			{
				Ray aimRay = GetAimRay();
				new BulletAttack
				{
					owner = gameObject,
					weapon = gameObject,
					origin = aimRay.origin,
					falloffModel = BulletAttack.FalloffModel.DefaultBullet,
					aimVector = aimRay.direction,
					procCoefficient = 0.2f,
					minSpread = 0f,
					maxSpread = spread,
					bulletCount = 1,
					smartCollision = false,
					damage = base.characterBody.damage * damageCoefficient,
					force = knockback,
					tracerEffectPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Captain/TracerCaptainShotgun.prefab").WaitForCompletion(),
					muzzleName = "MuzzleShotgun",
					hitEffectPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/HitsparkCommando.prefab").WaitForCompletion(),
					isCrit = base.RollCrit(),
					radius = 0.1f,
					maxDistance = 150f

				}.Fire();
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			base.characterBody.isSprinting = false;
			if (base.fixedAge >= duration && base.isAuthority)
			{
				outer.SetNextStateToMain();
				return;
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
