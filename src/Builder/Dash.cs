/*
 * A short dash: on entering, it plays the dodge sound, spawns the Merc dash effect on the main
 * hurt box, and moves the body onto the fakeActor layer until OnExit puts it back on the default
 * layer. During the state, FixedUpdate pushes root motion along a fixed direction using an eased
 * speed curve. Each tick it also knocks back nearby living non-player targets. The authority ends
 * the state after duration.
 */
using BepInEx;
using EntityStates;
using EntityStates.Merc;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using System;
using UnityEngine.AddressableAssets;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

namespace Builder
{
	class Dash : BaseBuilderState
	{
		public float duration = 0.25f;
		private Vector3 direction;
		private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		Ray aimRay;

		public override void OnEnter()
		{
			base.OnEnter();
			AkSoundEngine.PostEvent(EntityStates.Commando.DodgeState.dodgeSoundString, gameObject);
			aimRay = GetAimRay();
			// Vertical velocity is raised to at least 5 and never lowered, so a falling body is
			// lifted slightly while a rising one keeps its speed.
			base.characterMotor.velocity = new Vector3(base.characterMotor.velocity.x, Mathf.Max(base.characterMotor.velocity.y, 5f), base.characterMotor.velocity.z);
			// With no move input, the dash goes along the body's facing; the direction is fixed on
			// entry and does not follow later input.
			this.direction = (base.inputBank.moveVector == Vector3.zero ? base.characterDirection.forward : base.inputBank.moveVector).normalized;


			UnityEngine.Object.Instantiate(EntityStates.Merc.Assaulter.dashPrefab, base.characterBody.mainHurtBox.transform.position, Util.QuaternionSafeLookRotation(direction), base.characterBody.mainHurtBox.transform);
			gameObject.layer = LayerIndex.fakeActor.intVal;
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			ApplyKnockback();

			base.characterBody.isSprinting = true;
			if (base.characterMotor && base.characterDirection)
			{
				// The ease-in-out curve maps elapsed fraction to 0..1, scaled to 12. Halfway
				// through a 0.25 s dash (fixedAge 0.125) it evaluates to 0.5, so each tick adds
				// direction * moveSpeedStat * 6 * fixedDeltaTime.
				float speedCoefficient = this.curve.Evaluate(base.fixedAge / this.duration) * 12f;
				base.characterMotor.rootMotion += this.direction * (this.moveSpeedStat * speedCoefficient * Time.fixedDeltaTime);
			}

			// Only the authority ends the state; the root motion above runs wherever FixedUpdate
			// runs.
			if (base.fixedAge >= duration && base.isAuthority)
			{
				this.outer.SetNextStateToMain();
				return;
			}
		}

		/// <summary>
		/// Server-side knockback for all living hurt boxes within the sphere that belong to another
		/// health component on a non-Player team. Targets holding the lockout buff are skipped.
		/// </summary>
		private void ApplyKnockback()
		{
			//inner hit box range
			Collider[] colliders = Physics.OverlapSphere(base.transform.position, base.characterBody.radius + 2f, LayerIndex.entityPrecise.mask);
			for (int i = 0; i < colliders.Length; i++)
			{
				HurtBox hurtbox = colliders[i].GetComponent<HurtBox>();
				if (hurtbox && hurtbox.healthComponent != base.healthComponent && hurtbox.healthComponent.alive)
				{
					if (hurtbox.healthComponent.body && hurtbox.healthComponent.body.teamComponent && hurtbox.healthComponent.body.teamComponent.teamIndex != TeamIndex.Player)
					{
						if (NetworkServer.active)
						{
							// The 0.2 second lockout buff limits each target to one knockback per
							// window.
							if (!hurtbox.healthComponent.body.HasBuff(Prefabs.knockbackLockout))
							{
								hurtbox.healthComponent.body.AddTimedBuff(Prefabs.knockbackLockout, 0.2f);
								Vector3 effectPosition = hurtbox.healthComponent.body.mainHurtBox.transform.position;
								float mass = 0f;
								// Mass comes from CharacterMotor, otherwise from RigidbodyMotor; with neither
								// it stays 0, so no force is applied.
								CharacterMotor motor = hurtbox.healthComponent.body.GetComponent<CharacterMotor>();
								RigidbodyMotor rigidbodyMotor = hurtbox.healthComponent.body.GetComponent<RigidbodyMotor>();
								if (motor)
								{
									mass = motor.mass;
								}
								else if (rigidbodyMotor)
								{
									mass = rigidbodyMotor.mass;
								}
								// Force points from the dasher to the target, at 25 per unit of
								// mass. For mass 100 that is 2500; for mass 300 it is 7500, which
								// the branch below cuts to 2500.
								Vector3 force = (hurtbox.healthComponent.transform.position - base.transform.position).normalized * 25f * mass;
								DamageInfo damageInfo = new DamageInfo();
								damageInfo.attacker = base.gameObject;
								damageInfo.force = force;
								damageInfo.position = hurtbox.healthComponent.transform.position;
								// The impact effect is loaded synchronously on each hit and sent
								// to all clients.
								EffectManager.SimpleEffect(Addressables.LoadAssetAsync<GameObject>("RoR2/Junk/Mage/FrozenImpactEffect.prefab").WaitForCompletion(), effectPosition, Quaternion.identity, true);
								if (mass <= 200f)
								{
									hurtbox.healthComponent.TakeDamageForce(damageInfo, false, false);
								}
								else
								{

									// Targets heavier than 200 get a third of the force.
									damageInfo.force = force / 3f;
									hurtbox.healthComponent.TakeDamageForce(damageInfo, false, false);
								}

								//THIS IS JUST A KNOCBACK EFFECT DONT TAKE IT AGAIN
								DamageInfo knockbackInfo = new DamageInfo();
								knockbackInfo.attacker = base.gameObject;
								// It reuses damageInfo.force, so heavy targets get the reduced
								// force here as well.
								knockbackInfo.force = damageInfo.force;
								knockbackInfo.position = hurtbox.healthComponent.transform.position;
								knockbackInfo.damage = 0f;
								hurtbox.healthComponent.TakeDamage(knockbackInfo);

							}
						}
					}
				}
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			gameObject.layer = LayerIndex.defaultLayer.intVal;
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
