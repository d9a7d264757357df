using RoR2;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Builder
{
	/// <summary>
	/// The server summons the turret where the blueprint stood, owned by the builder's master, as a
	/// deployable in the turret slot; past the slot's limit the oldest turret is removed.
	/// </summary>
	class BuildTurret : Build
	{
		public override void OnEnter()
		{
			base.OnEnter();

			if (NetworkServer.active)
			{
				CharacterMaster turretMaster = new MasterSummon
				{
					masterPrefab = Prefabs.myTurretMaster,
					position = behaviour.currentPlacementInfo.position,
					rotation = behaviour.currentPlacementInfo.rotation,
					summonerBodyObject = base.gameObject,
					ignoreTeamMemberLimit = true,
					// The turret shares the builder's items from level 25 on.
					inventoryToCopy = base.characterBody.level >= 25f ? base.characterBody.inventory : null
				}.Perform();

				Deployable deployable = turretMaster.gameObject.AddComponent<Deployable>();
				deployable.onUndeploy = new UnityEvent();
				deployable.onUndeploy.AddListener(turretMaster.TrueKill);
				base.characterBody.master.AddDeployable(deployable, Prefabs.turret);
			}
		}
	}
}
