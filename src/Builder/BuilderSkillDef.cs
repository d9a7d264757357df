/*
 * Gates a builder skill on stored material. OnAssigned caches the slot's BuilderBehaviour in
 * per-slot instance data, and IsExecutable compares its currentMaterialValue with a cost that
 * depends on the selected structure. CanExecute and IsReady both require that check as well as the
 * base SkillDef rules, so the skill stays unavailable until enough material is stored. The cheat
 * mode config setting skips the cost check.
 */
using JetBrains.Annotations;
using RoR2;
using RoR2.Skills;

namespace Builder
{
    internal class BuilderSkillDef : SkillDef
    {
        private class InstanceData : BaseSkillInstanceData
        {
            public BuilderBehaviour behaviour;
        }
        
        public override BaseSkillInstanceData OnAssigned([NotNull] GenericSkill skillSlot)
        {
            return new InstanceData
            {
                behaviour = skillSlot.GetComponent<BuilderBehaviour>()
            };
        }
        
        /// <summary>
        /// Casts skillInstanceData to InstanceData, so it works only for slots whose data came from
        /// this class's OnAssigned. The costs are 25 for a container tower, 50 for a wall, 300 for
        /// a radar tower and 600 for a bunker. For example, 40 material allows a container tower
        /// but not a wall. Any other structure value falls through to false.
        /// </summary>
        internal static bool IsExecutable([NotNull] GenericSkill skillSlot)
        {
            var instanceData = (InstanceData) skillSlot.skillInstanceData;
            var builderBehaviour = instanceData.behaviour;
            
            if (MainPlugin.cheatMode.Value)
            {
                return true;
            }
            
            switch (builderBehaviour.structure)
            {
                case BuilderBehaviour.Structure.containerTower:
                    if (builderBehaviour.currentMaterialValue >= 25)
                    {
                        return true;
                    }
                    break;
                case BuilderBehaviour.Structure.wall:
                    if (builderBehaviour.currentMaterialValue >= 50)
                    {
                        return true;
                    }
                    break;
                case BuilderBehaviour.Structure.radarTower:
                    if (builderBehaviour.currentMaterialValue >= 300)
                    {
                        return true;
                    }
                    break;
                case BuilderBehaviour.Structure.bunker:
                    if (builderBehaviour.currentMaterialValue >= 600)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        
        public override bool CanExecute([NotNull]GenericSkill skillSlot)
        {
            return IsExecutable(skillSlot) && base.CanExecute(skillSlot);
        }
        
        public override bool IsReady([NotNull]GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && IsExecutable(skillSlot);
        }
    }
}
