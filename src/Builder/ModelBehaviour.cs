/*
 * When enabled, reads the first local user's loadout for BuilderBody and sets the MainWeapon
 * renderer to the shotgun for variant 0 or the MP40 for variant 1. Other variants leave the model
 * unchanged. Each prefab asset is checked before use, so a missing mesh or material keeps the
 * current one. The material is instantiated so this renderer owns its copy.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace Builder
{
    internal class ModelBehaviour : MonoBehaviour
    {
        private BodyIndex bodyIndex;
        
        private MeshRenderer renderer;
        private MeshFilter meshFilter;
        /// <summary>
        /// Holds the material instantiated for this renderer, so the next enable can destroy it
        /// before creating another.
        /// </summary>
        private Material materialCopy;
        
        private void OnEnable()
        {
            renderer = GetComponent<ChildLocator>().FindChild("MainWeapon").GetComponentInChildren<MeshRenderer>();
            meshFilter = renderer.GetComponent<MeshFilter>();
            
            bodyIndex = BodyCatalog.FindBodyIndex("BuilderBody");
            
            // The variant comes from the local user's profile, so every model with this component
            // shows the local player's choice.
            LocalUser firstLocalUser = LocalUserManager.GetFirstLocalUser();
            if (firstLocalUser != null && firstLocalUser.userProfile != null && firstLocalUser.currentNetworkUser)
            {
                UserProfile userProfile = firstLocalUser.userProfile;
                if (userProfile.loadout.bodyLoadoutManager != null)
                {
                    uint skillVariant = userProfile.loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, (int)SkillSlot.Primary);
                    if (skillVariant == 0)
                    {
                        if (Prefabs.shotgunMat)
                        {
                            // Instantiate gives this renderer its own material copy instead of
                            // sharing the prefab material. The copy of an earlier enable goes.
                            if (materialCopy) Destroy(materialCopy);
                            renderer.material = materialCopy = Instantiate(Prefabs.shotgunMat);
                        }
                        if (Prefabs.shotgunMesh)
                        {
                            meshFilter.mesh = Prefabs.shotgunMesh;
                        }
                    }
                    else if (skillVariant == 1)
                    {
                        if (Prefabs.mp40Mat)
                        {
                            if (materialCopy) Destroy(materialCopy);
                            renderer.material = materialCopy = Instantiate(Prefabs.mp40Mat);
                        }
                        if (Prefabs.mp40Mesh)
                        {
                            meshFilter.mesh = Prefabs.mp40Mesh;
                        }
                    }
                }
            }
        }
    }
}
