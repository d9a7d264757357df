/*
 * Tracks a networked pool of building material for one character body, lets the player who
 * controls that body pick and rotate a structure blueprint with the scroll wheel, and draws a
 * material bar and four structure icons into the game HUD. Only the server changes the pool,
 * through AddMaterial, RemoveMaterial and StructureCost; the pool is a SyncVar, and OnSerialize
 * and OnDeserialize carry it to clients. Input read in Update goes to the server as a command, and
 * the server's handler sends it back out as a client RPC, so every peer applies the same selection
 * and rotation. HUD_Update is hooked in OnEnable and unhooked in OnDisable. On the server it
 * clamps the pool, and on the owner's HUD it builds and then refreshes the UI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using RoR2;
using UnityEngine.UI;
using R2API;
using R2API.Utils;
using TMPro;
using System;
using UnityEngine.Networking;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using R2API.Networking.Interfaces;
using RoR2.Navigation;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using RoR2.UI;
using RoR2.Networking;

namespace Builder
{
    class BuilderBehaviour : NetworkBehaviour
    {
        /// <summary>
        /// Chooses one of three secondary-skill variants. Update cycles it 0, 1, 2 and back to 0,
        /// and swaps the skill icon to match. It is a plain field, not part of the synced state, so
        /// each peer keeps its own value.
        /// </summary>
        public int secondaryIndex = 0;

        public float test = 12f;

        private CharacterBody body;
        private SkillLocator skillLocator;

        /// <summary>
        /// Material pool. Server writes go through NetworkmaterialValue, which sets dirty bit 1 so
        /// that OnSerialize sends the new value. A direct assignment to this field is not flagged
        /// for sending.
        /// </summary>
        [SyncVar]
        [SerializeField]
        private float materialValue = 0f;
        /// <summary>
        /// Upper bound of the pool. On the server, HUD_Update clamps the pool into 0..1000, and the
        /// bar fill and the full-amount text are both derived from this value.
        /// </summary>
        private float maxMaterialValue = 1000f;
        internal bool maxMaterial
        {
            get
            {
                // True once materialValue reaches maxMaterialValue. The fraction of the maximum
                // is scaled to a percentage and rounded first, so 994 gives 99 (false) and 995
                // gives 100 (true).
                if (Mathf.RoundToInt(materialValue / maxMaterialValue * 100) >= 100) { return true; }
                return false;
            }
        }
        public float currentMaterialValue
        {
            get
            {
                return materialValue;
            }
        }

        public bool canExecute = true;

        [Server]
        public void StructureCost()
        {
            // Repeats the [Server] guard at run time, so a call on a client only logs a warning
            // and leaves the pool untouched.
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void Builder.BuilderBehaviour::StructureCost()' called on client");
                return;
            }
            // The subtraction happens whatever the pool holds. A result below zero stays until the
            // next server HUD_Update clamps it to 0; for example, 10 material minus a 25-cost
            // containerTower reads -15 until then.
            switch (structure)
            {
                case Structure.containerTower:
                    RemoveMaterial(structure1Cost);
                    break;
                case Structure.wall:
                    RemoveMaterial(structure2Cost);
                    break;
                case Structure.radarTower:
                    RemoveMaterial(structure3Cost);
                    break;
                case Structure.bunker:
                    RemoveMaterial(structure4Cost);
                    break;
            }
        }

        /// <summary>
        /// Material costs, listed in Structure enum order. MainPlugin.cheatMode is read when each
        /// component instance is created. With cheat mode on, all four costs are 0, so every icon
        /// shows as affordable. Changing the setting later does not alter instances that already
        /// exist.
        /// </summary>
        private int structure1Cost = MainPlugin.cheatMode.Value ? 0 : 25;
        private int structure2Cost = MainPlugin.cheatMode.Value ? 0 : 50;
        private int structure3Cost = MainPlugin.cheatMode.Value ? 0 : 300;
        private int structure4Cost = MainPlugin.cheatMode.Value ? 0 : 600;

        /// <summary>
        /// Dark red tint for icons whose cost is more than the current pool. HUD_Update compares
        /// the icon colour against it so that it only writes this colour when the colour differs.
        /// </summary>
        public Color disabled = new Color(0.6f, 0, 0);
        /// <summary>
        /// The declaration order matters. Update steps through the values with ++ and -- between
        /// containerTower and bunker, and the value travels over the network as an int in the
        /// structure command and RPC.
        /// </summary>
        public enum Structure
        {
            containerTower,
            wall,
            radarTower,
            bunker
        }
        /// <summary>
        /// The owning player changes this locally in Update before sending it. Every other client
        /// receives it through RpcUpdateStructureUI.
        /// </summary>
        public Structure structure = Structure.containerTower;

        [Server]
        public void AddMaterial(float value)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void Builder.BuilderBehaviour::AddMaterial(System.Single)' called on client");
                return;
            }
            // Goes through the SyncVar property so that the change is marked for sending. There is
            // no upper limit here; HUD_Update's server-side clamp caps the pool at
            // maxMaterialValue.
            NetworkmaterialValue = materialValue + value;
        }

        [Server]
        public void RemoveMaterial(float value)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void Builder.BuilderBehaviour::RemoveMaterial(System.Single)' called on client");
                return;
            }
            // Works like AddMaterial in reverse, so a negative argument to either method has the
            // effect of the other method.
            NetworkmaterialValue = materialValue - value;
        }
        /// <summary>
        /// Placement result held in currentPlacementInfo: whether the spot can be used, plus a
        /// position and a rotation.
        /// </summary>
        public struct PlacementInfo
        {
            public bool ok;
            public Vector3 position;
            public Quaternion rotation;
        }

        public BlueprintController blueprint;
        public PlacementInfo currentPlacementInfo;

        private GameObject materialBar;
        private TextMeshProUGUI currentMaterial;
        private TextMeshProUGUI fullMaterial;
        private Image barImage;  
        /// <summary>
        /// Becomes true once the HUD health bar has exactly five Image children. Until then,
        /// HUD_Update keeps checking each frame and does not clone the bar.
        /// </summary>
        private bool barSetupDone = false;

        private static readonly StringBuilder sharedStringBuilder = new StringBuilder();

        /// <summary>
        /// Spawns a blueprint from Prefabs.structureBlueprintPrefab, finds its four models by child
        /// name in the same order as the Structure enum, then shows the model for the current
        /// selection. Once structureLocator is set, the scroll wheel in Update rotates the
        /// blueprint instead of changing the selection.
        /// </summary>
        public void InstantiateBlueprint()
        {
            blueprint = UnityEngine.Object.Instantiate(Prefabs.structureBlueprintPrefab).GetComponent<BlueprintController>();
            projector = blueprint.GetComponentInChildren<Projector>();
            if (blueprint)
            {
                blueprint.ok = true;
                structureLocator = blueprint.GetComponentInChildren<ChildLocator>();
                if (structureLocator)
                {
                    structureModel1 = structureLocator.FindChild("TowerContainer");
                    structureModel2 = structureLocator.FindChild("WallContainer");
                    structureModel3 = structureLocator.FindChild("Tower");
                    structureModel4 = structureLocator.FindChild("InteractableContainer");
                }

                UpdateStructureModel();
            }
        }

        public ChildLocator structureLocator;

        /// <summary>
        /// HUD objects built lazily by HUD_Update. OnDisable destroys the root, and Unity destroys
        /// the four containers and their icons along with it.
        /// </summary>
        private GameObject structureSkillBarRoot;
        private GameObject structureSkill1;
        private GameObject structureSkill2;
        private GameObject structureSkill3;
        private GameObject structureSkill4;
        private SkillIcon structureSkillIcon1;
        private SkillIcon structureSkillIcon2;
        private SkillIcon structureSkillIcon3;
        private SkillIcon structureSkillIcon4;
        private Transform structureModel1;
        private Transform structureModel2;
        private Transform structureModel3;
        private Transform structureModel4;
        private Projector projector;

        [Command]
        public void CmdContainerInteraction(int index)
        {
            // The server adds no checks of its own and only forwards the index to all clients.
            this.CallRpcContainerInteraction(index);
        }

        [ClientRpc]
        public void RpcContainerInteraction(int index)
        {
            // The index points into each peer's own InstanceTracker list, so it selects the same
            // container everywhere only if every peer's list holds the same containers in the same
            // order. A missing list or an out-of-range index ends the call without effect.
            var instancesList = InstanceTracker.GetInstancesList<ContainerInteraction>();
            if (instancesList == null || index < 0 || index >= instancesList.Count)
            {
                return;
            }
            ContainerInteraction cont = instancesList[index];


            if (cont)
            {
                cont.OnInteraction();
            }


        }
        private void OnEnable()
        {
            // Needs a CharacterBody on the same object; body.skillLocator is read without a null
            // check. OnDisable undoes both the registration and the HUD hook, so enable and
            // disable must stay paired.
            InstanceTracker.Add<BuilderBehaviour>(this);
            body = GetComponent<CharacterBody>();
            skillLocator = body.skillLocator;
            On.RoR2.UI.HUD.Update += HUD_Update;
        }

        /// <summary>
        /// Turns on the ready panel of the icon that matches the selection and turns off the other
        /// three. It does nothing until all four icons exist; HUD_Update calls it once straight
        /// after creating them.
        /// </summary>
        private void UpdateStructureUI()
        {
            if(structureSkillIcon1 && structureSkillIcon2 && structureSkillIcon3 && structureSkillIcon4)
            {
                switch (structure)
                {
                    case Structure.containerTower:
                        structureSkillIcon1.isReadyPanelObject.SetActive(true);
                        structureSkillIcon2.isReadyPanelObject.SetActive(false);
                        structureSkillIcon3.isReadyPanelObject.SetActive(false);
                        structureSkillIcon4.isReadyPanelObject.SetActive(false);
                        break;
                    case Structure.wall:
                        structureSkillIcon1.isReadyPanelObject.SetActive(false);
                        structureSkillIcon2.isReadyPanelObject.SetActive(true);
                        structureSkillIcon3.isReadyPanelObject.SetActive(false);
                        structureSkillIcon4.isReadyPanelObject.SetActive(false);
                        break;
                    case Structure.radarTower:
                        structureSkillIcon1.isReadyPanelObject.SetActive(false);
                        structureSkillIcon2.isReadyPanelObject.SetActive(false);
                        structureSkillIcon3.isReadyPanelObject.SetActive(true);
                        structureSkillIcon4.isReadyPanelObject.SetActive(false);
                        break;
                    case Structure.bunker:
                        structureSkillIcon1.isReadyPanelObject.SetActive(false);
                        structureSkillIcon2.isReadyPanelObject.SetActive(false);
                        structureSkillIcon3.isReadyPanelObject.SetActive(false);
                        structureSkillIcon4.isReadyPanelObject.SetActive(true);
                        break;
                }
            }
        }


        [Command]
        public void CmdUpdateStructureUI(Structure struc)
        {
            // The server passes the owner's new selection through unchanged to every client.
            this.CallRpcUpdateStructureUI(struc);
        }

        [ClientRpc]
        public void RpcUpdateStructureUI(Structure struc)
        {
            // Overwrites the local selection on every client, the owner's included, so all peers
            // agree on the chosen structure.
            structure = struc;
            UpdateStructureUI();
        }

        /// <summary>
        /// Shows one of the four models and sizes the projector footprint with orthographicSize 8,
        /// 5, 3 or 13, depending on the structure. Only the wall case sets aspectRatio to 2.5 and
        /// turns the projector to Euler(90, 90, 0). Because orthographicSize is a half-size, its
        /// footprint is 10 units by 25. The other cases leave the projector's aspect and rotation
        /// as they already are.
        /// </summary>
        private void UpdateStructureModel()
        {
            if(structureModel1 && structureModel2 && structureModel3 && structureModel4 && projector)
            {
                switch (structure)
                {
                    case Structure.containerTower:
                        structureModel1.gameObject.SetActive(true);
                        structureModel2.gameObject.SetActive(false);
                        structureModel3.gameObject.SetActive(false);
                        structureModel4.gameObject.SetActive(false);
                        projector.orthographicSize = 8;
                        break;
                    case Structure.wall:
                        structureModel1.gameObject.SetActive(false);
                        structureModel2.gameObject.SetActive(true);
                        structureModel3.gameObject.SetActive(false);
                        structureModel4.gameObject.SetActive(false);
                        projector.orthographicSize = 5;
                        projector.aspectRatio = 2.5f;
                        projector.transform.rotation = Quaternion.Euler(90, 90, 0);
                        break;
                    case Structure.radarTower:
                        structureModel1.gameObject.SetActive(false);
                        structureModel2.gameObject.SetActive(false);
                        structureModel3.gameObject.SetActive(true);
                        structureModel4.gameObject.SetActive(false);
                        projector.orthographicSize = 3;
                        break;
                    case Structure.bunker:
                        structureModel1.gameObject.SetActive(false);
                        structureModel2.gameObject.SetActive(false);
                        structureModel3.gameObject.SetActive(false);
                        structureModel4.gameObject.SetActive(true);
                        projector.orthographicSize = 13;
                        break;
                }
            }
        }

        [Command]
        public void CmdRotateStructure(float y)
        {
            // Server relay for the owner's rotation step. Each client then applies the step
            // through RpcRotateStructure.
            this.CallRpcRotateStructure(y);
        }

        [ClientRpc]
        public void RpcRotateStructure(float y)
        {
            RotateStructure(y);
        }
        /// <summary>
        /// Rotates the blueprint's ChildLocator transform about its own up axis by y degrees. Steps
        /// add up, so two scroll notches give 30 degrees.
        /// </summary>
        private void RotateStructure(float y)
        {
            if (structureLocator)
            {
                structureLocator.transform.Rotate(new Vector3(0f, y, 0f), Space.Self);
            }
        }
        private void Update()
        {
            // Only the peer with authority over this body reads input. Other peers change the
            // selection and rotation only through the RPCs.
            if (body && body.hasEffectiveAuthority)
            {
                // With a blueprint present, each scroll notch sends a 15 or -15 degree rotation.
                // Without one, scrolling changes which structure is selected.
                if (structureLocator)
                {
                    if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                    {
                        CallCmdRotateStructure(15f);
                    }
                    else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                    {
                        CallCmdRotateStructure(-15f);
                    }
                }
                else
                {
                    if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                    {
                        // Scrolling up moves toward containerTower and stops there. For example,
                        // from wall (1) one notch up gives containerTower (0) and sends it; a
                        // further notch up sends nothing.
                        if (structure != Structure.containerTower)
                        {
                            structure--;
                            CallCmdUpdateStructureUI(structure);
                        }
                    }
                    else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                    {
                        // Scrolling down moves toward bunker and stops there. For example,
                        // radarTower (2) becomes bunker (3), and a further notch down sends
                        // nothing.
                        if (structure != Structure.bunker)
                        {
                            structure++;
                            CallCmdUpdateStructureUI(structure);
                        }
                    }
                }
                if (skillLocator && skillLocator.secondary)
                {
                    // The key acts only while the secondary skill has the token BUILDER_M2. The
                    // index wraps after 2, so successive presses give 0, 1, 2, 0.
                    if (Input.GetKeyDown(MainPlugin.secondarySwitchKey.Value) && skillLocator.secondary.skillNameToken == "BUILDER_M2")
                    {
                        if (secondaryIndex == 2)
                        {
                            secondaryIndex = 0;
                        }
                        else
                        {
                            secondaryIndex++;
                        }

                        if (skillLocator.secondary.skillDef)
                        {
                            // Only the icon changes here; secondaryIndex holds the actual choice.
                            switch (secondaryIndex)
                            {
                                case 0:
                                    skillLocator.secondary.skillDef.icon = Prefabs.grenadeIcon1;
                                    break;
                                case 1:
                                    skillLocator.secondary.skillDef.icon = Prefabs.grenadeIcon2;
                                    break;
                                case 2:
                                    skillLocator.secondary.skillDef.icon = Prefabs.grenadeIcon3;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the game's own HUD update, once for every HUD each frame, while this
        /// component is enabled. The number, fill and tints read materialValue, so clients show the
        /// last value the server sent them.
        /// </summary>
        private void HUD_Update(On.RoR2.UI.HUD.orig_Update orig, RoR2.UI.HUD self)
        {
            orig(self);
            if (NetworkServer.active)
            {
                // Clamp example: a pool of 1040 becomes 1000, and -20 becomes 0. Because the write
                // goes through SetSyncVar, a changed value is marked for sending.
                NetworkmaterialValue = Mathf.Clamp(materialValue, 0, maxMaterialValue);
            }
            if(barImage)
            {
                // Fill is the fraction of the maximum; for example, 250 material fills a quarter
                // of the bar.
                barImage.fillAmount = (materialValue / maxMaterialValue);
            }
            if (currentMaterial)
            {
                // Compares before writing, so an unchanged number is not reassigned every frame.
                if(currentMaterial.text != materialValue.ToString())
                currentMaterial.text = materialValue.ToString();
            }
            if (structureSkillIcon1 && structureSkillIcon2 && structureSkillIcon3 && structureSkillIcon4)
            {
                // Each icon is white when the pool covers its cost and tinted otherwise. For
                // example, with 100 material the 25 and 50 icons are white and the 300 and 600
                // icons are red.
                if (materialValue >= structure1Cost)
                {
                    structureSkillIcon1.iconImage.color = Color.white;
                }
                else if (structureSkillIcon1.iconImage.color != disabled)
                {
                    structureSkillIcon1.iconImage.color = disabled;
                }

                if (materialValue >= structure2Cost)
                {
                    structureSkillIcon2.iconImage.color = Color.white;
                }
                else if (structureSkillIcon2.iconImage.color != disabled)
                {
                    structureSkillIcon2.iconImage.color = disabled;
                }
                if (materialValue >= structure3Cost)
                {
                    structureSkillIcon3.iconImage.color = Color.white;
                }
                else if (structureSkillIcon3.iconImage.color != disabled)
                {
                    structureSkillIcon3.iconImage.color = disabled;
                }
                if (materialValue >= structure4Cost)
                {
                    structureSkillIcon4.iconImage.color = Color.white;
                }
                else if (structureSkillIcon4.iconImage.color != disabled)
                {
                    structureSkillIcon4.iconImage.color = disabled;
                }
            }

            // The UI is built only for the HUD that follows this body, on the peer with authority
            // over it. Other players' builders therefore never add icons to this HUD.
            if (self.targetBodyObject && self.targetBodyObject == base.gameObject)
            {
                if (self.mainUIPanel && Util.HasEffectiveAuthority(self.targetBodyObject.GetComponent<NetworkIdentity>()))
                {
                    // The fourth skill slot's icon is cloned as the template for each structure
                    // icon, and its parent holds the new row.
                    if (self.skillIcons[3])
                    {
                        GameObject specialIcon = self.skillIcons[3].gameObject;

                        if (!this.structureSkillBarRoot)
                        {                       
                            // The row is built once. A HorizontalLayoutGroup with -120 spacing
                            // lines up the four clones at a fixed offset from that slot.
                            this.structureSkillBarRoot = new GameObject("StructureUIContainer", new System.Type[]
                            {
                                typeof(RectTransform)
                            });
                            this.structureSkillBarRoot.transform.SetParent(specialIcon.transform.parent);
                            this.structureSkillBarRoot.transform.localPosition = new Vector3(-140, 130, 0);
                            this.structureSkillBarRoot.transform.localScale = Vector3.one;
                            this.structureSkillBarRoot.transform.localRotation = Quaternion.Euler(1.398054f, 1.024528f, 1.6680231f);
                            this.structureSkillBarRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 0);
                            this.structureSkillBarRoot.AddComponent<CanvasRenderer>();
                            HorizontalLayoutGroup hLayout = this.structureSkillBarRoot.AddComponent<HorizontalLayoutGroup>();
                            hLayout.spacing = -120;
                            // Each container shows its structure's cost as stock text and gets its
                            // own sprite. In cheat mode the costs, and so the labels, are 0.
                            structureSkill1 = CreateNewContainer("Structure1Container", specialIcon, structure1Cost, out structureSkillIcon1);
                            structureSkillIcon1.iconImage.sprite = Prefabs.structureIcon1;
                            structureSkill2 = CreateNewContainer("Structure2Container", specialIcon, structure2Cost, out structureSkillIcon2);
                            structureSkillIcon2.iconImage.sprite = Prefabs.structureIcon2;
                            structureSkill3 = CreateNewContainer("Structure3Container", specialIcon, structure3Cost, out structureSkillIcon3);
                            structureSkillIcon3.iconImage.sprite = Prefabs.structureIcon3;
                            structureSkill4 = CreateNewContainer("Structure4Container", specialIcon, structure4Cost, out structureSkillIcon4);
                            structureSkillIcon4.iconImage.sprite = Prefabs.structureIcon4;
                            // Applies the current selection to the new icons straight away instead
                            // of waiting for the next selection change.
                            UpdateStructureUI();
                        }
                    }
                    // The material bar is a clone of the HUD health bar. It is made once, after
                    // the health bar reaches its expected form.
                    if (!materialBar)
                    {
                        HealthBar bar = self.mainUIPanel.GetComponentInChildren<HealthBar>();
                        if (bar && bar.gameObject)
                        {                          
                            Image[] healthBarImages = bar.gameObject.GetComponentsInChildren<Image>();
                            if (!barSetupDone)
                            {
                                for (int j = 0; j < healthBarImages.Length; j++)
                                {
                                    if (healthBarImages.Length == 5) barSetupDone = true;
                                }
                            }
                            if (barSetupDone)
                            {
                                // The clone keeps the health bar's layout, but its HealthBar
                                // component is destroyed so the game no longer drives it; this
                                // method writes the clone's text and fill instead.
                                materialBar = UnityEngine.Object.Instantiate(bar.gameObject, bar.gameObject.transform.parent);
                                materialBar.name = "MaterialBar";
                                UnityEngine.Object.Destroy(materialBar.GetComponent<HealthBar>());
                                TextMeshProUGUI[] texts = materialBar.GetComponentsInChildren<TextMeshProUGUI>();
                                for (int i = 0; i < texts.Length; i++)
                                {
                                    if (texts[i] && texts[i].gameObject)
                                    {
                                        // Text children are found by their health-bar names and
                                        // reused to show the current and maximum material.
                                        if (texts[i].gameObject.name == "CurrentHealthText")
                                        {
                                            currentMaterial = texts[i];
                                            currentMaterial.text = "0";
                                        }
                                        if (texts[i].gameObject.name == "FullHealthText")
                                        {
                                            fullMaterial = texts[i];
                                            fullMaterial.text = maxMaterialValue.ToString();
                                        }
                                    }
                                }
                                Image[] images = materialBar.GetComponentsInChildren<Image>();
                                for (int j = 0; j < images.Length; j++)
                                {
                                    if (images[j] && images[j].gameObject)
                                    {
                                        // Only the first and fourth Image are kept; the other
                                        // image objects are destroyed. The fourth becomes a grey
                                        // bar filled horizontally, whose fillAmount HUD_Update
                                        // sets each frame.
                                        if (images[j] != images[3] && images[j] != images[0])
                                        {
                                            UnityEngine.Object.Destroy(images[j].gameObject);
                                        }
                                        if (images[j] == images[3])
                                        {
                                            barImage = images[j];
                                            barImage.color = Color.gray;
                                            barImage.type = Image.Type.Filled;
                                            barImage.fillMethod = Image.FillMethod.Horizontal;
                                            barImage.fillCenter = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
        }


        /// <summary>
        /// Removes the hook and destroys the row, the material bar and the blueprint. Those
        /// references then test as null, so enabling the component again rebuilds the UI on the
        /// next HUD update.
        /// </summary>
        private void OnDisable()
        {
            InstanceTracker.Remove<BuilderBehaviour>(this);
            On.RoR2.UI.HUD.Update -= HUD_Update;
            if (materialBar)
            {
                UnityEngine.Object.Destroy(materialBar);
            }
            if (structureSkillBarRoot)
            {
                UnityEngine.Object.Destroy(structureSkillBarRoot);
            }
            if (blueprint)
            {
                UnityEngine.Object.Destroy(blueprint.gameObject);
            }
        }

        /// <summary>
        /// Makes one entry of the structure row: an empty RectTransform under
        /// structureSkillBarRoot, which must already exist, holding a clone of the source icon. The
        /// clone's SkillIcon is disabled so the game stops updating it. Its cooldown text, cooldown
        /// panel and background are removed, its stock text shows the cost, and its ready panel
        /// starts off. The icon is handed back through the out parameter.
        /// </summary>
        private GameObject CreateNewContainer(string name, GameObject source, int cost, out SkillIcon skillIcon)
        {
            GameObject gameObject = new GameObject(name, new System.Type[]
                {
                    typeof(RectTransform)
                });
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.SetParent(structureSkillBarRoot.transform);
            LayoutElement layoutElement = gameObject.AddComponent<LayoutElement>();
            gameObject.AddComponent<ResetLocalTransform>();

            GameObject iconGO = UnityEngine.Object.Instantiate(source, gameObject.transform);
            // For example, Structure1Container gives an icon object named Structure1Skill.
            iconGO.name = name.Replace("Container", "Skill");
            SkillIcon iconCopy = iconGO.GetComponent<SkillIcon>();
            iconCopy.enabled = false;
            UnityEngine.Object.Destroy(iconCopy.cooldownText.gameObject);
            UnityEngine.Object.Destroy(iconCopy.cooldownRemapPanel.gameObject);
            UnityEngine.Object.Destroy(iconCopy.transform.Find("SkillBackgroundPanel").gameObject);
            iconCopy.stockText.text = cost.ToString();
            iconCopy.isReadyPanelObject.SetActive(false);
            skillIcon = iconCopy;
            return gameObject;
        }

        void UNetVersion()
        {
        }

        // SyncVar
        public float NetworkmaterialValue
        {
            get
            {
                return materialValue;
            }
            [param: In]
            set
            {
                // SetSyncVar stores the value and sets dirty bit 1 when the value changes.
                // OnSerialize tests that same bit, so the two must use the same mask.
                SetSyncVar<float>(value, ref materialValue, 1u);
            }
        }
        // Cmd
        protected static void InvokeCmdCmdContainerInteraction(NetworkBehaviour obj, NetworkReader reader)
        {
            // Runs on the server when a command message arrives. It reads the arguments in the
            // order the matching CallCmd method wrote them, then calls the Cmd method on the
            // target instance. On a client it only logs an error.
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdContainerInteraction called on client.");
                return;
            }
            ((BuilderBehaviour)obj).CmdContainerInteraction((int)reader.ReadPackedUInt32());
        }

        /// <summary>
        /// The enum arrives as a 32-bit int, matching what CallCmdUpdateStructureUI writes, and is
        /// cast back with no range check.
        /// </summary>
        protected static void InvokeCmdCmdUpdateStructureUI(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdateStructureUI called on client.");
                return;
            }
            ((BuilderBehaviour)obj).CmdUpdateStructureUI((Structure)reader.ReadInt32());
        }

        /// <summary>
        /// The rotation step travels as a single float, as CallCmdRotateStructure writes it.
        /// </summary>
        protected static void InvokeCmdCmdRotateStructure(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdRotateStructure called on client.");
                return;
            }
            ((BuilderBehaviour)obj).CmdRotateStructure(reader.ReadSingle());
        }

        /// <summary>
        /// Client-side entry point for the command. On a host, isServer is true and the command
        /// runs directly with no message. Otherwise the message carries a zero short reserved for
        /// the length, the message type, the command id, this object's netId and the packed index,
        /// and goes out on channel 0.
        /// </summary>
        public void CallCmdContainerInteraction(int index)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdContainerInteraction called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdContainerInteraction(index);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kCmdCmdContainerInteraction);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)index);
            base.SendCommandInternal(networkWriter, 0, "CmdContainerInteraction");
        }

        /// <summary>
        /// Follows the same flow as CallCmdContainerInteraction, with the selection written as an
        /// int.
        /// </summary>
        public void CallCmdUpdateStructureUI(Structure struc)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdUpdateStructureUI called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdUpdateStructureUI(struc);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kCmdCmdUpdateStructureUI);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)struc);
            base.SendCommandInternal(networkWriter, 0, "CmdUpdateStructureUI");
        }

        /// <summary>
        /// Follows the same flow as CallCmdContainerInteraction, with the rotation written as a
        /// float.
        /// </summary>
        public void CallCmdRotateStructure(float y)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdRotateStructure called on server.");
                return;
            }
            if (base.isServer)
            {
                this.CmdRotateStructure(y);
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kCmdCmdRotateStructure);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(y);
            base.SendCommandInternal(networkWriter, 0, "CmdRotateStructure");
        }

        // Rpc
        protected static void InvokeRpcRpcContainerInteraction(NetworkBehaviour obj, NetworkReader reader)
        {
            // Runs on each client when the RPC arrives. It reads the arguments in the order the
            // matching CallRpc method wrote them, and on a server without a client it only logs an
            // error.
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcContainerInteraction called on server.");
                return;
            }
            ((BuilderBehaviour)obj).RpcContainerInteraction((int)reader.ReadPackedUInt32());
        }

        protected static void InvokeRpcRpcUpdateStructureUI(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateStructureUI called on server.");
                return;
            }
            ((BuilderBehaviour)obj).RpcUpdateStructureUI((Structure)reader.ReadInt32());
        }

        protected static void InvokeRpcRpcRotateStructure(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcRotateStructure called on server.");
                return;
            }
            ((BuilderBehaviour)obj).RpcRotateStructure(reader.ReadSingle());
        }

        /// <summary>
        /// Server-side sender. It builds the same layout as the commands but with the RPC message
        /// type, and SendRPCInternal sends it to the clients that observe this object.
        /// </summary>
        public void CallRpcContainerInteraction(int index)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcContainerInteraction called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kRpcRpcContainerInteraction);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)index);
            this.SendRPCInternal(networkWriter, 0, "RpcContainerInteraction");
        }

        /// <summary>
        /// Follows the same layout as CallRpcContainerInteraction, with the selection written as an
        /// int.
        /// </summary>
        public void CallRpcUpdateStructureUI(Structure struc)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcUpdateStructureUI called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kRpcRpcUpdateStructureUI);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write((int)struc);
            this.SendRPCInternal(networkWriter, 0, "RpcUpdateStructureUI");
        }

        /// <summary>
        /// Follows the same layout as CallRpcContainerInteraction, with the rotation step written
        /// as a float.
        /// </summary>
        public void CallRpcRotateStructure(float y)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcRotateStructure called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)BuilderBehaviour.kRpcRpcRotateStructure);
            networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(y);
            this.SendRPCInternal(networkWriter, 0, "RpcRotateStructure");
        }

        /// <summary>
        /// Links each id constant to its handler when the type is first used, so an incoming
        /// message carrying that id reaches the right Invoke method. The registered ids must match
        /// the ids written by the senders on every peer.
        /// </summary>
        static BuilderBehaviour()
        {
            NetworkBehaviour.RegisterCommandDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kCmdCmdContainerInteraction, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeCmdCmdContainerInteraction));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kCmdCmdUpdateStructureUI, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeCmdCmdUpdateStructureUI));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kCmdCmdRotateStructure, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeCmdCmdRotateStructure));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kRpcRpcContainerInteraction, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeRpcRpcContainerInteraction));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kRpcRpcUpdateStructureUI, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeRpcRpcUpdateStructureUI));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BuilderBehaviour), BuilderBehaviour.kRpcRpcRotateStructure, new NetworkBehaviour.CmdDelegate(BuilderBehaviour.InvokeRpcRpcRotateStructure));
            NetworkCRC.RegisterBehaviour("BuilderBehaviour", 0);
        }

        // Write
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // A full write sends only the float. A delta write sends the packed dirty bits, then
            // the float if bit 1 is set. When nothing is dirty it still writes the bits and
            // returns false.
            if (forceAll)
            {
                writer.Write(materialValue);
                return true;
            }
            bool wroteValue = false;
            if ((base.syncVarDirtyBits & 1U) != 0U)
            {
                if (!wroteValue)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    wroteValue = true;
                }
                writer.Write(materialValue);
            }

            if (!wroteValue)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            return wroteValue;
        }

        // Read
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            // Must read exactly what OnSerialize wrote: only the float for the initial state,
            // otherwise the dirty bits followed by the float when bit 1 is set. Clients assign the
            // field directly rather than through the property.
            if (initialState)
            {
                materialValue = reader.ReadSingle();
                return;
            }
            uint dirtyBits = reader.ReadPackedUInt32();
            if ((dirtyBits & 1U) != 0U)
            {
                materialValue = reader.ReadSingle();
            }
        }
        /// <summary>
        /// Ids written into each outgoing message and used when registering the handlers. Sender
        /// and receiver must agree on every value, or that call stops reaching its handler between
        /// peers.
        /// </summary>
        protected static int kCmdCmdContainerInteraction = -866745165;
        protected static int kRpcRpcContainerInteraction = -1991089783;
        protected static int kCmdCmdUpdateStructureUI = 508101660;
        protected static int kRpcRpcUpdateStructureUI = 1901610758;
        protected static int kCmdCmdRotateStructure = 1653218102;
        protected static int kRpcRpcRotateStructure = 394334368;
    }
}
