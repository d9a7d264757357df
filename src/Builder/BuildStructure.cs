using RoR2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Builder
{
	/// <summary>
	/// Turns the preview into the structure where it stands and charges its cost.
	/// </summary>
	class BuildStructure : Build
	{
		/// <summary>
		/// Invoked on the authority side for every structure built; the Dash achievement listens.
		/// </summary>
		public static UnityEvent cast = new UnityEvent();

		public override void OnEnter()
		{
			base.OnEnter();

			BlueprintController structure = behaviour.blueprint;
			if (structure)
			{
				foreach (Renderer renderer in structure.renderers)
				{
					renderer.material = Prefabs.structureMat;
				}

				// The radar tower starts working: its scanner timer, its collider and its teleport
				// pad, the geyser that was hidden under the tower.
				if (behaviour.structure == BuilderBehaviour.Structure.radarTower)
				{
					Transform tower = behaviour.structureLocator.FindChild("Tower");
					tower.GetComponent<TowerBehaviour>().enabled = true;
					tower.GetComponentInChildren<Collider>().enabled = true;
					Transform pad = tower.GetComponentInChildren<TowerTPBehaviour>(true).transform;
					while (pad.parent != tower)
					{
						pad = pad.parent;
					}
					pad.gameObject.SetActive(true);
				}

				behaviour.structureLocator.FindChild("InteractableContainerCollision").GetComponent<BunkerBuffBehaviour>().team = base.characterBody.teamComponent.teamIndex;

				// Without its controller the preview is no longer a blueprint.
				Object.Destroy(structure);
			}

			if (NetworkServer.active)
			{
				behaviour.StructureCost();
			}

			if (base.isAuthority)
			{
				cast.Invoke();
			}

			// Forgetting the preview keeps the structure when the builder goes away, and lets the
			// scroll wheel choose the next structure again.
			behaviour.blueprint = null;
			behaviour.structureLocator = null;
		}
	}
}
