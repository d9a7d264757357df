/*
 * Registers the Builder "dash" unlockable and the achievement that grants it. RegisterUnlockables
 * builds the UnlockableDef through NewUnlockable, which adds language strings and registers the
 * def with the content system. DashUnlockable listens only while the body requirement is met. A
 * per-stage flag is cleared on each stage start, set whenever BuildStructure.cast fires, and
 * checked when the teleporter reaches its finished state, granting the achievement if nothing was
 * built.
 */
using System;
using RoR2;
using RoR2.Achievements;
using R2API;
using UnityEngine;
using EntityStates;

namespace Builder
{
    public static class Achievements
    {
        internal static UnlockableDef dashUnlock;
        public static void RegisterUnlockables()
        {
            // Reads Assets.MainAssetBundle, so Assets.PopulateAssets must have run first or the
            // sprite load fails on a null bundle.
            dashUnlock = NewUnlockable<DashUnlockable>("DASH", Assets.MainAssetBundle.LoadAsset<Sprite>("dash"), "BUILDER: Easily Spooked", "As Builder, complete a stage without building a structure.");
        }
        private static UnlockableDef NewUnlockable<T>(string AchievementIdentifier, Sprite Icon, string Title, string Description) where T : BaseAchievement
        {
            string friendlyName = "ACHIEVEMENT_BUILDER_";
            UnlockableDef unlockable = ScriptableObject.CreateInstance<UnlockableDef>();
            string langName = friendlyName + AchievementIdentifier + "_NAME";
            string langDesc = friendlyName + AchievementIdentifier + "_DESCRIPTION";

            LanguageAPI.Add(langName, Title);
            LanguageAPI.Add(langDesc, Description);

            // The lambda looks up both keys each time it is called, so the text follows the
            // language active at that moment.
            Func<string> getHowToUnlockProxy = () => Language.GetStringFormatted("UNLOCKED_FORMAT", Language.GetString(langName), Language.GetString(langDesc));

            // For "DASH" this yields "ACHIEVEMENT_BUILDER_DASH_UNLOCKABLE_ID", which must match
            // the unlockable id given in the RegisterAchievement attribute below.
            unlockable.cachedName = friendlyName + AchievementIdentifier + "_UNLOCKABLE_ID";
            unlockable.getHowToUnlockString = getHowToUnlockProxy;
            unlockable.getUnlockedString = getHowToUnlockProxy;
            unlockable.achievementIcon = Icon;
            unlockable.sortScore = 200;
            unlockable.hidden = false;

            ContentAddition.AddUnlockableDef(unlockable);
            return unlockable;
        }
        [RegisterAchievement("BUILDER_DASH", "ACHIEVEMENT_BUILDER_DASH_UNLOCKABLE_ID", null, null)]
        public class DashUnlockable : BaseAchievement
        {
            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return BodyCatalog.FindBodyIndex("BuilderBody");
            }
            /// <summary>
            /// True once a structure has been built during the current stage.
            /// </summary>
            bool cast = false;
            public override void OnBodyRequirementMet()
            {
                base.OnBodyRequirementMet();
                BuildStructure.cast.AddListener(Cast);
                // This hook fires for every teleporter finish while subscribed, not just one
                // instance.
                On.RoR2.TeleporterInteraction.FinishedState.OnEnter += FinishedState_OnEnter;
                Stage.onStageStartGlobal += Stage_onStageStartGlobal;
            }

            private void Stage_onStageStartGlobal(Stage obj)
            {
                cast = false;
            }

            void Cast()
            {
                cast = true;
            }
            void FinishedState_OnEnter(On.RoR2.TeleporterInteraction.FinishedState.orig_OnEnter orig, BaseState self)
            {
                // The original OnEnter runs first, so the teleporter's finished state proceeds
                // whether or not the achievement is granted.
                orig(self);
                if (!cast)
                {
                    Grant();
                }
            }
            public override void OnBodyRequirementBroken()
            {
                base.OnBodyRequirementBroken();
                // Removes the same three subscriptions added in OnBodyRequirementMet, so no
                // further stage events can grant it while the requirement is broken.
                Stage.onStageStartGlobal -= Stage_onStageStartGlobal;
                On.RoR2.TeleporterInteraction.FinishedState.OnEnter -= FinishedState_OnEnter;
                BuildStructure.cast.RemoveListener(Cast);
            }
        }
    }
}
