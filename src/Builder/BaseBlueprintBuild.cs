using EntityStates;
using RoR2;
using UnityEngine;

namespace Builder
{
	/// <summary>
	/// Shows the turret blueprint where the aim meets the ground until the turret is built or the
	/// placement is cancelled; the blueprint goes away when the state ends.
	/// </summary>
	class BaseBlueprintBuild : BaseBuilderState
	{
		private GameObject blueprint;

		public override void OnEnter()
		{
			base.OnEnter();

			PlayAnimation("FullBody, Override", "Utility");

			blueprint = Object.Instantiate(Prefabs.myTurretBlueprint);
			behaviour.currentPlacementInfo = default;
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			RaycastHit raycastHit;
			if (Physics.Raycast(base.GetAimRay(), out raycastHit, 150f, LayerIndex.world.mask))
			{
				// The turret stands upright, facing away from the builder.
				Vector3 forward = raycastHit.point - base.transform.position;
				forward.y = 0f;
				behaviour.currentPlacementInfo = new BuilderBehaviour.PlacementInfo
				{
					ok = true,
					position = raycastHit.point,
					rotation = Util.QuaternionSafeLookRotation(forward)
				};
				blueprint.transform.position = raycastHit.point;
				blueprint.transform.rotation = behaviour.currentPlacementInfo.rotation;
			}

			// Inputs are ignored for the first 0.4 seconds, as for structures.
			if (base.fixedAge >= 0.4f)
			{
				if (behaviour.currentPlacementInfo.ok && (this.inputBank.skill1.down || this.inputBank.skill3.justPressed))
				{
					this.outer.SetNextState(new BuildTurret());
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

			if (blueprint)
			{
				Object.Destroy(blueprint);
			}
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
