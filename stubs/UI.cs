// Stand-in for the UI (UnityEngine.UI, TMPro and the game's RoR2.UI), written for this project from
// what the plug-in calls; not the real code. The widgets hold their data; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Color color = Color.white;
		public Sprite sprite;
		public Type type;
		public FillMethod fillMethod;
		public bool fillCenter = true;
		public float fillAmount = 1;
	}

	public class LayoutElement : Behaviour { }

	public class HorizontalLayoutGroup : Behaviour
	{
		public float spacing;
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.Behaviour
	{
		public string text;
	}
}

namespace RoR2.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class HUD : MonoBehaviour
	{
		public GameObject mainUIPanel;
		public SkillIcon[] skillIcons;
		[System.NonSerialized] public GameObject targetBodyObject;

		// The game's Update goes through the hooks added to On.RoR2.UI.HUD.Update.
		private void Update() => On.RoR2.UI.HUD.Run(self => { }, this);
	}

	public class SkillIcon : MonoBehaviour
	{
		public Image iconImage;
		public TextMeshProUGUI stockText, cooldownText;
		public Behaviour cooldownRemapPanel;
		public GameObject isReadyPanelObject;
	}

	public class HealthBar : MonoBehaviour { }
}
