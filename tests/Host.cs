using Builder;
using RoR2;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The plug-in keeps static state, so it is loaded once, by its own Awake, for every test of the
// collection "plugin".
public class PluginFixture
{
    public readonly MainPlugin Plugin = new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
}

[CollectionDefinition("plugin")]
public class PluginCollection : ICollectionFixture<PluginFixture> { }

// The host's part: what the game does around the plug-in.
public static class World
{
    // A fresh scene for each test; the plug-in's own object stays.
    public static void Reset()
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            if (!root.GetComponent<MainPlugin>()) UnityEngine.Object.Destroy(root);
        LocalUserManager.localUsersList.Clear();
    }

    public static SurvivorDef Survivor => SurvivorCatalog.GetSurvivorDef(SurvivorCatalog.FindSurvivorIndex("BUILDER_NAME"));

    // A run start: the survivor's master and body from the registered prefabs, with the local
    // user's loadout when there is one.
    public static CharacterBody SpawnBuilder(Vector3 position = default)
    {
        CharacterMaster master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab("BuilderMaster")).GetComponent<CharacterMaster>();
        master.bodyPrefab = Survivor.bodyPrefab;
        master.teamIndex = TeamIndex.Player;
        master.loadout = LocalUserManager.GetFirstLocalUser()?.userProfile.loadout;
        CharacterBody body = master.SpawnBody(position, Quaternion.identity);
        body.isPlayerControlled = true;
        return body;
    }

    // A copy of a game object from the content, live in the scene.
    public static GameObject Spawn(string key) => UnityEngine.Object.Instantiate(UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion());

    public static CharacterBody SpawnEnemy(Vector3 position) =>
        Spawn("RoR2/Base/Lemurian/LemurianMaster.prefab").GetComponent<CharacterMaster>().SpawnBody(position, Quaternion.identity);

    public static RoR2.UI.HUD HudOn(CharacterBody body)
    {
        var hud = Spawn("RoR2/Base/UI/HUDSimple.prefab").GetComponent<RoR2.UI.HUD>();
        hud.targetBodyObject = body.gameObject;
        return hud;
    }

    public static LocalUser SignIn()
    {
        var user = new LocalUser { userProfile = new UserProfile(), currentNetworkUser = new GameObject("NetworkUser").AddComponent<NetworkUser>() };
        LocalUserManager.localUsersList.Add(user);
        return user;
    }

    internal static BuilderBehaviour Builder(this CharacterBody body) => body.GetComponent<BuilderBehaviour>();
}
