using System.Reflection;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Builder
{
    internal static class Utils
    {
        /// <summary>
        /// A new copy of the game's character material that shows the given texture.
        /// </summary>
        internal static Material InstantiateMaterial(Texture2D texture)
        {
            Material material = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<Material>("RoR2/Base/Bandit2/matBandit2.mat").WaitForCompletion());
            material.mainTexture = texture;
            return material;
        }

        /// <summary>
        /// The character select display: a copy of the model that is not networked, with
        /// DisplayBehaviour so its weapon follows the loadout.
        /// </summary>
        internal static GameObject NewDisplayModel(GameObject model, string name)
        {
            GameObject display = PrefabAPI.InstantiateClone(model, name, false);
            display.AddComponent<DisplayBehaviour>();
            return display;
        }

        /// <summary>
        /// Adds a T to destination holding the original's public field values.
        /// </summary>
        internal static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            T copy = destination.AddComponent<T>();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy;
        }

        internal static void GiveAllBuildersMaterial(float amount)
        {
            foreach (BuilderBehaviour builder in InstanceTracker.GetInstancesList<BuilderBehaviour>())
            {
                builder.AddMaterial(amount);
            }
        }
    }
}
