/*
 * Installs the mod's game hooks. Kills give material to a BuilderBehaviour on the killer or, for
 * minions, on the owner's body. Chest drops and barrel openings give material to all builders.
 * Damage that matches the void fog signature is rejected for bodies with fogImmunity. Interacting
 * with a ContainerInteraction sends the door's tracker index through the builder's command. Each
 * call to Hooks adds every handler again, so repeated calls stack them.
 */
using BepInEx.Configuration;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace Builder
{
    internal class Hook
    {
        internal static void Hooks()
        {
            GlobalEventManager.onCharacterDeathGlobal += GlobalEventManager_onCharacterDeathGlobal;
            
            On.RoR2.BarrelInteraction.OnInteractionBegin += BarrelInteraction_OnInteractionBegin;
            On.RoR2.ChestBehavior.ItemDrop += ChestBehavior_ItemDrop;
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
            On.RoR2.Interactor.AttemptInteraction += Interactor_AttemptInteraction;
        }

        private static void Interactor_AttemptInteraction(On.RoR2.Interactor.orig_AttemptInteraction orig, Interactor self, GameObject interactableObject)
        {
            // Sends the door as its position in InstanceTracker's ContainerInteraction list;
            // IndexOf returns -1 if the door is not listed. orig runs in every case, so the normal
            // interaction still happens.
            var container = interactableObject.GetComponent<ContainerInteraction>();
            var builder = self.GetComponent<BuilderBehaviour>();
            if (container && builder)
            {
                builder.CallCmdContainerInteraction(InstanceTracker.GetInstancesList<ContainerInteraction>().IndexOf(container));
            }
            orig(self, interactableObject);
        }


        private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            // Matches void fog by its exact signature: the damage type must equal BypassArmor |
            // BypassBlock with no other flags, and the color must be Void. The hit is marked
            // rejected before orig handles it.
            if (damageInfo.damageType == (DamageType.BypassArmor | DamageType.BypassBlock) && damageInfo.damageColorIndex == DamageColorIndex.Void && self.body && self.body.HasBuff(Prefabs.fogImmunity))
            {
                damageInfo.rejected = true;
            }
            orig(self, damageInfo);
        }

        private static void ChestBehavior_ItemDrop(On.RoR2.ChestBehavior.orig_ItemDrop orig, ChestBehavior self)
        {
            orig(self);
            var pi = self.gameObject.GetComponent<PurchaseInteraction>();
            // Pays the chest's purchase cost as material. For example, a chest costing 25 gives 25
            // to every builder, and a chest without a PurchaseInteraction gives 15.
            Utils.GiveAllBuildersMaterial(pi ? pi.cost : 15);
        }

        private static void BarrelInteraction_OnInteractionBegin(On.RoR2.BarrelInteraction.orig_OnInteractionBegin orig, BarrelInteraction self, Interactor activator)
        {
            orig(self, activator);
            Utils.GiveAllBuildersMaterial(15);
        }

        private static void GlobalEventManager_onCharacterDeathGlobal(DamageReport damageReport)
        {
            if (damageReport.victimBody && damageReport.attacker)
            {
                BuilderBehaviour bh = damageReport.attacker.GetComponent<BuilderBehaviour>();

                if (damageReport.attackerBody && damageReport.attackerBody.master &&
                    damageReport.attackerBody.master.minionOwnership && damageReport.attackerBody.master.minionOwnership.ownerMaster)
                {
                    CharacterBody ownerBody = damageReport.attackerBody.master.minionOwnership.ownerMaster.GetBody();
                    if (ownerBody)
                    {
                        // A BuilderBehaviour on the attacker itself takes priority. Only when the
                        // attacker has none does the minion owner's body get the credit.
                        if (!bh)
                        {
                            bh = ownerBody.GetComponent<BuilderBehaviour>();
                        }
                    }
                }
            
                if (bh)
                {
                    // Checked in the order elite, champion, boss, so an elite boss gives 25, not
                    // 75. An ordinary kill gives 10.
                    float materials = 10f;
                    if (damageReport.victimBody.isElite)
                    {
                        materials = 25f;
                    }
                    else if (damageReport.victimBody.isChampion)
                    {
                        materials = 45f;
                    }
                    else if (damageReport.victimBody.isBoss)
                    {
                        materials = 75f;
                    }
                    bh.AddMaterial(materials);
                }
            }
        }
    }
}
