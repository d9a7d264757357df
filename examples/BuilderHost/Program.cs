// Example host for the Builder plug-in on the stand-in (stubs/). It does BepInEx's part and no
// more: MainPlugin is added to a GameObject so that its Awake runs. Then it spawns the survivor as a
// run start does, its master and body from the registered prefabs, and prints what was registered.
using Builder;
using RoR2;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();

SurvivorDef survivor = SurvivorCatalog.GetSurvivorDef(SurvivorCatalog.FindSurvivorIndex("BUILDER_NAME"));
CharacterMaster master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab("BuilderMaster")).GetComponent<CharacterMaster>();
master.bodyPrefab = survivor.bodyPrefab;
master.teamIndex = TeamIndex.Player;
CharacterBody body = master.SpawnBody(Vector3.zero, Quaternion.identity);

Console.WriteLine($"Survivor: {Language.GetString(survivor.cachedName)} ({survivor.cachedName})");
Console.WriteLine($"Body: {body.name}, {Language.GetString(body.baseNameToken)}");
Console.WriteLine($"Display: {survivor.displayPrefab.name}");
string[] slots = { "primary", "secondary", "utility", "special" };
GenericSkill[] skills = body.GetComponents<GenericSkill>();
for (int i = 0; i < skills.Length; i++)
    Console.WriteLine($"{slots[i]}: " + string.Join(", ", skills[i].skillFamily.variants.Select(v => v.skillDef.skillNameToken)));
