/*
 * Builds and registers, once, the shared assets the skill states read. Among them is a networked
 * container blueprint, cloned from the Engi turret blueprint, with a tower, a hidden geyser that
 * teleports, interaction and buff components, and surface definitions on its colliders. It also
 * registers a deployable slot, a tinted shield projectile, a turret body, master and blueprint
 * with a custom mesh, two hidden buffs, and icon sprites. All results go into static fields, so
 * every consumer depends on CreatePrefabs having run first.
 */
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Networking;
using RoR2.Projectile;
using RoR2.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using static UnityEngine.ParticleSystem;

namespace Builder
{
	class Prefabs
	{
		internal static Sprite grenadeIcon1;
		internal static Sprite grenadeIcon2;
		internal static Sprite grenadeIcon3;
		internal static Sprite structureIcon1;
		internal static Sprite structureIcon2;
		internal static Sprite structureIcon3;
		internal static Sprite structureIcon4;
		internal static BuffDef knockbackLockout;
		internal static BuffDef fogImmunity;


		internal static GameObject myTurretMaster;
		internal static GameObject myTurretBody;
		internal static GameObject myTurretBlueprint;
		internal static GameObject shieldProjectile;

		internal static GameObject structureBlueprintPrefab;

		internal static Material structureMat;
		internal static Material shotgunMat;
		internal static Material mp40Mat;
		internal static Mesh shotgunMesh;
		internal static Mesh mp40Mesh;


        internal static DeployableSlot turret;
        /// <summary>
        /// Ignores both arguments and always allows 4 deployables in the slot registered below.
        /// </summary>
        internal static int DeployableCount(CharacterMaster master, int count)
        {
			return 4;
        }

        /// <summary>
        /// Must run before any state that reads these fields. DeployShield copies shieldProjectile
        /// when the state object is constructed, and Dash relies on knockbackLockout.
        /// </summary>
        internal static void CreatePrefabs()
		{
			#region Materials and Meshes
			mp40Mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("MP40");
			mp40Mat = Utils.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Texture2D>("mp40"));


			structureIcon1 = Assets.MainAssetBundle.LoadAsset<Sprite>("containerTowerIcon");
			structureIcon2 = Assets.MainAssetBundle.LoadAsset<Sprite>("wallIcon");
			structureIcon3 = Assets.MainAssetBundle.LoadAsset<Sprite>("towerIcon");
			structureIcon4 = Assets.MainAssetBundle.LoadAsset<Sprite>("bunkerIcon");
			#endregion
			#region Build Container

			structureMat = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/TrimSheets/matTrimSheetMetal.mat").WaitForCompletion();

			// Cloned without network registration so it can be edited first; it is registered as a
			// network prefab once the build is complete.
			structureBlueprintPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiTurretBlueprints.prefab").WaitForCompletion(), "BuilderStructureBlueprint", false);
			structureBlueprintPrefab.AddComponent<GenericDisplayNameProvider>().displayToken = "Container";
			structureBlueprintPrefab.AddComponent<ContainerInteraction>();

			var highlight = structureBlueprintPrefab.AddComponent<Highlight>();

			// Sound components from the Engi blueprint are removed so the container plays none of
			// its audio.
			foreach (var component in structureBlueprintPrefab.GetComponents<AkEvent>())
				GameObject.Destroy(component);

			GameObject.Destroy(structureBlueprintPrefab.GetComponent<AkGameObj>());

			GameObject.Destroy(structureBlueprintPrefab.transform.GetChild(1).gameObject);

			// The bundle's "structures" model sits under the blueprint root, and the snowy tower
			// sits under that model.
			var structure = GameObject.Instantiate(Assets.MainAssetBundle.LoadAsset<GameObject>("structures"), structureBlueprintPrefab.transform);
			var tower = GameObject.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/frozenwall/HumanCellTowerSnowy.prefab").WaitForCompletion(), structure.transform);

			// The tower stays inert in the prefab: its TowerBehaviour and its first child collider
			// start disabled.
			tower.transform.localPosition = new Vector3(0f, 2.2f, 0f);
			tower.AddComponent<TowerBehaviour>().enabled = false;
			tower.name = "Tower";
			tower.GetComponentInChildren<Collider>().enabled = false;

			var teleport = new GameObject("TeleportPosition");
			teleport.transform.SetParent(tower.transform);
			// Placed 30 units along the tower's local forward axis, this marker is the destination
			// given to TowerTPBehaviour below.
			teleport.transform.localPosition = new Vector3(0f, 0f, 30f);

			// Scaling the structure halves everything under it, so the tower's 2.2 offset becomes
			// 1.1 in blueprint space.
			structure.transform.localScale = Vector3.one * 0.5f;

			// Renderers are collected now, after the tower is added but before the geyser and the
			// reparented child 0, so only the structure and the tower make up the blueprint
			// renderer list.
			var prefabMeshRenderers = structure.GetComponentsInChildren<MeshRenderer>();
			var prefabSkinnedMeshRenderers = structure.GetComponentsInChildren<SkinnedMeshRenderer>();

			var childLocator = structure.GetComponent<ChildLocator>();

			childLocator.FindChild("InteractableContainerCollision").gameObject.AddComponent<BunkerBuffBehaviour>();
			highlight.targetRenderer = childLocator.FindChild("InteractableContainerDoor").GetComponent<Renderer>();
			// Points the door at the blueprint root, which carries ContainerInteraction and the
			// display name provider.
			childLocator.FindChild("InteractableContainerDoor").gameObject.AddComponent<EntityLocator>().entity = structureBlueprintPrefab;
			// Overwrites the last entry of transformPairs, so the ChildLocator needs at least one
			// pair, and that pair is lost.
			childLocator.transformPairs[childLocator.transformPairs.Length - 1] = new ChildLocator.NameTransformPair
			{
				name = "Tower",
				transform = tower.transform
			};

			//add blueprint renderers
			var renderers = new Renderer[prefabMeshRenderers.Length + prefabSkinnedMeshRenderers.Length];
			prefabMeshRenderers.CopyTo(renderers, 0);
			prefabSkinnedMeshRenderers.CopyTo(renderers, prefabMeshRenderers.Length);
			structureBlueprintPrefab.GetComponent<BlueprintController>().renderers = renderers;

			structureBlueprintPrefab.transform.GetChild(0).SetParent(structure.transform);

			var surfaceDefProvider = tower.GetComponentInChildren<SurfaceDefProvider>();

			var geyser = GameObject.Instantiate(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/artifactworld/AWGeyser.prefab").WaitForCompletion(), tower.transform);
			geyser.transform.localPosition = new Vector3(11f, 0f, -1.5f);
			geyser.transform.localRotation = Quaternion.identity;

			// TowerTPBehaviour is added to the JumpVolume's object before the JumpVolume is
			// destroyed, so the trigger teleports instead of launching.
			var jumpVolume = geyser.GetComponentInChildren<JumpVolume>();
			jumpVolume.gameObject.AddComponent<TowerTPBehaviour>().tpTransform = teleport.transform;
			GameObject.Destroy(jumpVolume);

			// Collider scanning, inactive ones included, runs after the geyser is added. Every
			// solid collider without a SurfaceDefProvider gets a copy of the tower's; triggers are
			// skipped.
			foreach (var collider in structureBlueprintPrefab.GetComponentsInChildren<Collider>(true))
			{
				if (!collider.isTrigger && !collider.GetComponent<SurfaceDefProvider>())
					Utils.CopyComponent<SurfaceDefProvider>(surfaceDefProvider, collider.gameObject);
			}

			foreach (var particleRenderer in geyser.GetComponentsInChildren<ParticleSystemRenderer>(true))
			{
				var rendererName = particleRenderer.name;
				// Materials are chosen by renderer name; names other than Rings and Tracers keep
				// their own materials.
				if (rendererName == "Rings")
					particleRenderer.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Merc/matMercHologram.mat").WaitForCompletion();
				else if (rendererName == "Tracers")
					particleRenderer.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Commando/matCommandoFmjSweetSpotGlow.mat").WaitForCompletion();
			}

			foreach (var meshRenderer in geyser.GetComponentsInChildren<MeshRenderer>(true))
			{
				var rendererName = meshRenderer.name;
				if (rendererName == "AW_Cube1x0.5x1" || rendererName == "Target")
					meshRenderer.gameObject.SetActive(false);
				else if (rendererName == "Tracers")
					meshRenderer.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Commando/matCommandoFmjSweetSpotGlow.mat").WaitForCompletion();
			}

			geyser.GetComponentInChildren<Light>().color = Color.cyan;
			// The geyser ships inactive; something else has to turn it on.
			geyser.SetActive(false);

			PrefabAPI.RegisterNetworkPrefab(structureBlueprintPrefab);
			#endregion
			#region Setup Deployable Slot
			// Every master gets the fixed limit of 4 that DeployableCount returns.
			turret = DeployableAPI.RegisterDeployableSlot(DeployableCount);
			#endregion
			#region Build Shield Missile


			// Instantiated so the cyan tint changes only this copy and not the shared Engi
			// material.
			var shieldMat = UnityEngine.Object.Instantiate<Material>(Addressables.LoadAssetAsync<Material>("RoR2/Base/Engi/matDefenseMatrixCenter.mat").WaitForCompletion());
			shieldMat.SetColor("_TintColor", new Color(0, 1, 1, 0.7f));

			shieldProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiBubbleShield.prefab").WaitForCompletion(), "BuilderShield", true);
			shieldProjectile.AddComponent<CleanseBehaviour>();
			var meshRenderers = shieldProjectile.GetComponentsInChildren<MeshRenderer>(true);

			// Depends on the cloned bubble shield having at least two MeshRenderers, counting
			// inactive ones, in this order.
			meshRenderers[0].material = shieldMat;
			meshRenderers[1].material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Captain/matCaptainSupplyDropAreaIndicatorOuter.mat").WaitForCompletion();

			ContentAddition.AddProjectile(shieldProjectile);
			#endregion
			#region Build Turret Body
			myTurretBody = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiTurretBody.prefab").WaitForCompletion(), "BuilderTurretBody", true);
			
			GameObject.Destroy(myTurretBody.GetComponentInChildren<RoR2.ModelSkinController>());
			
			myTurretBody.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh = Assets.MainAssetBundle.LoadAsset<Mesh>("turretMesh");
			
			var characterModel = myTurretBody.GetComponentInChildren<CharacterModel>();
			// A ref to the array element, so setting defaultMaterial writes into baseRendererInfos
			// and not into a copy of the struct.
			ref CharacterModel.RendererInfo rendererInfo = ref characterModel.baseRendererInfos[0];
			rendererInfo.defaultMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Engi/matEngiAlt.mat").WaitForCompletion(); 

			ContentAddition.AddBody(myTurretBody);

			#endregion
			#region Build Turret Master

			myTurretMaster = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiTurretMaster.prefab").WaitForCompletion(), "BuilderTurretMaster", true);
			var characterMaster = myTurretMaster.GetComponent<CharacterMaster>();
			// Pointing the master at the new body makes spawns from this master use the custom
			// turret body.
			characterMaster.bodyPrefab = myTurretBody;
			ContentAddition.AddMaster(myTurretMaster);

			#endregion
			#region Build TUrret Blueprint

			myTurretBlueprint = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiTurretBlueprints.prefab").WaitForCompletion(), "BuilderTurretBlueprint", false);

			var blueprintRenderer = myTurretBlueprint.GetComponentInChildren<SkinnedMeshRenderer>();
			blueprintRenderer.sharedMesh = Assets.MainAssetBundle.LoadAsset<Mesh>("turretMesh");

			var animator = myTurretBlueprint.GetComponentInChildren<Animator>();
			// The blueprint model is turned 180 degrees around the vertical axis.
			animator.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
			#endregion
			#region Build Temp Buff Charge
			// Both buffs are hidden from the UI. knockbackLockout acts as a 0.2 second per-target
			// lockout in Dash.
			fogImmunity = ScriptableObject.CreateInstance<BuffDef>();
			fogImmunity.name = "fogImmunity";
			fogImmunity.isHidden = true;
			ContentAddition.AddBuffDef(fogImmunity);

			knockbackLockout = ScriptableObject.CreateInstance<BuffDef>();
			knockbackLockout.name = "temp";
			knockbackLockout.isHidden = true;
			ContentAddition.AddBuffDef(knockbackLockout);
			#endregion

			// Icons for the three grenade types picked in Secondary.
			grenadeIcon1 = Assets.MainAssetBundle.LoadAsset<Sprite>("grenade");
			grenadeIcon2 = Assets.MainAssetBundle.LoadAsset<Sprite>("poisonBomb");
			grenadeIcon3 = Assets.MainAssetBundle.LoadAsset<Sprite>("molotov");

		}
	}
}
