/*
 * A base skill state that, on entering, caches the model Animator and the BuilderBehaviour
 * component for derived Builder states to use.
 */
using UnityEngine;
using RoR2;
using BepInEx;
using R2API.Utils;
using RoR2.Skills;
using RoR2.Projectile;
using EntityStates;
using RoR2.UI;

namespace Builder
{
	class BaseBuilderState : BaseSkillState
	{
		public BuilderBehaviour behaviour;
		public Animator animator;

		public override void OnEnter()
		{
			base.OnEnter();
			animator = GetModelAnimator();
			behaviour = GetComponent<BuilderBehaviour>();
		}
	}
}
