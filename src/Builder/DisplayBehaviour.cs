/*
 * Swaps the weapon mesh and material on a display model to match the first local user's primary
 * skill for BuilderBody. OnEnable poses the animator as grounded idle, subscribes to loadout
 * changes and applies the current loadout once. OnDisable removes the subscription.
 */
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace Builder
{
    internal class DisplayBehaviour : MonoBehaviour
    {
        private BodyIndex bodyIndex;
        
        private MeshRenderer renderer;
        private MeshFilter meshFilter;

        private void OnEnable()
        {
            // Looked up on each enable and used as the body key when reading the primary skill
            // variant.
            bodyIndex = BodyCatalog.FindBodyIndex("BuilderBody");
            
            LocalUser firstLocalUser = LocalUserManager.GetFirstLocalUser();
            // Subscribes only when a local user with a profile and a network user exists.
            // Otherwise the display keeps its prefab weapon, because the handler makes the same
            // check.
            if (firstLocalUser != null && firstLocalUser.userProfile != null && firstLocalUser.currentNetworkUser)
            {
                firstLocalUser.userProfile.onLoadoutChanged += UserProfile_onLoadoutChanged;
            }
            
            // Must be set before the handler runs at the end of OnEnable, because the handler
            // writes to renderer and meshFilter.
            renderer = GetComponent<ChildLocator>().FindChild("MainWeapon").GetComponentInChildren<MeshRenderer>();
            meshFilter = renderer.GetComponent<MeshFilter>();
            
            Animator animator = GetComponent<Animator>();
            animator.SetBool("isGrounded", true);
            animator.Play("Idle");
            // Shows the loadout already chosen, not only later changes.
            UserProfile_onLoadoutChanged();
        }

        private void UserProfile_onLoadoutChanged()
        {
            LocalUser firstLocalUser = LocalUserManager.GetFirstLocalUser();
            if (firstLocalUser != null && firstLocalUser.userProfile != null && firstLocalUser.currentNetworkUser)
            {
                UserProfile userProfile = firstLocalUser.userProfile;
                uint skillVariant = userProfile.loadout.bodyLoadoutManager.GetSkillVariant(bodyIndex, (int)SkillSlot.Primary);
                // Variant 0 gets the shotgun, and any other variant, such as 1, gets the MP40.
                if (skillVariant == 0)
                {
                    renderer.material = Prefabs.shotgunMat;
                    meshFilter.mesh = Prefabs.shotgunMesh;
                }
                else
                {
                    renderer.material = Prefabs.mp40Mat;
                    meshFilter.mesh = Prefabs.mp40Mesh;
                }
            }
        }

        private void OnDisable()
        {
            // Unsubscribes even when the network user has gone since OnEnable, so the profile does
            // not keep calling a disabled display.
            LocalUser firstLocalUser = LocalUserManager.GetFirstLocalUser();
            if (firstLocalUser != null && firstLocalUser.userProfile != null)
            {
                firstLocalUser.userProfile.onLoadoutChanged -= UserProfile_onLoadoutChanged;
            }
        }
    }
}
