/*
 * Loads the embedded "Builder.builderassets" bundle into a static field read by other code, such
 * as the achievement icon lookup.
 */
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Builder
{
    class Assets
    {
        public static AssetBundle MainAssetBundle = null;
        public static void PopulateAssets()
        {
            // Later calls reuse the already-loaded bundle.
            if (MainAssetBundle == null)
            {
                using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Builder.builderassets"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
                }
            }
        }
    }
}
