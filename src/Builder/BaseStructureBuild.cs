/*
 * A build state that, on entering, plays the utility animation and asks BuilderBehaviour to create
 * a blueprint. On each fixed tick it moves that blueprint to the world surface under the aim ray
 * and turns it to fit that surface. Once 0.4 seconds have passed, skill1 or skill4 moves on to
 * BuildStructure and skill2 moves on to BuildRefund.
 */
using BepInEx;
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using RoR2.UI;
using UnityEngine;

namespace Builder
{
	class BaseStructureBuild : BaseBuilderState
	{
		public override void OnEnter()
		{
			base.OnEnter();

			PlayAnimation("FullBody, Override", "Utility");

			behaviour.InstantiateBlueprint();
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			//StructureBuild
			if (behaviour.blueprint)
			{
				RaycastHit raycastHit;
				// The ray hits only world geometry within 150 units; on a miss the blueprint stays
				// where the last hit put it.
				if (Physics.Raycast(base.GetAimRay(), out raycastHit, 150f, LayerIndex.world.mask))
				{
					behaviour.blueprint.transform.position = raycastHit.point;
					behaviour.blueprint.transform.up = raycastHit.normal;

				}
			}

			// For the first 0.4 seconds of fixedAge no input is read, so a button still held from
			// entering this state cannot switch state at once.
			if (base.fixedAge >= 0.4f)
			{
				if (this.inputBank.skill1.down || this.inputBank.skill4.justPressed)
				{
					this.outer.SetNextState(new BuildStructure());
				}

				if (this.inputBank.skill2.justPressed)
				{
					this.outer.SetNextState(new BuildRefund());
					return;
				}
			}
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
