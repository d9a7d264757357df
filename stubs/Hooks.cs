// Stand-in for the MMHOOK hooks (the On.* namespaces) and MonoMod.Cil, written for this project from
// what the plug-in calls; not the real code. A hooked game method calls through every hook added,
// the last added outermost, ending in the original.
using System.Collections.Generic;
using System.Linq;
using EntityStates;

namespace On.RoR2.UI
{
	public static class HUD
	{
		public delegate void orig_Update(global::RoR2.UI.HUD self);
		public delegate void hook_Update(orig_Update orig, global::RoR2.UI.HUD self);
		private static readonly List<hook_Update> hooks = new List<hook_Update>();
		public static event hook_Update Update { add => hooks.Add(value); remove => hooks.Remove(value); }
		internal static void Run(orig_Update orig, global::RoR2.UI.HUD self) =>
			hooks.ToList().Aggregate(orig, (next, hook) => s => hook(next, s))(self);
	}
}

namespace On.RoR2
{
	public static class BarrelInteraction
	{
		public delegate void orig_OnInteractionBegin(global::RoR2.BarrelInteraction self, global::RoR2.Interactor activator);
		public delegate void hook_OnInteractionBegin(orig_OnInteractionBegin orig, global::RoR2.BarrelInteraction self, global::RoR2.Interactor activator);
		private static readonly List<hook_OnInteractionBegin> hooks = new List<hook_OnInteractionBegin>();
		public static event hook_OnInteractionBegin OnInteractionBegin { add => hooks.Add(value); remove => hooks.Remove(value); }
		internal static void Run(orig_OnInteractionBegin orig, global::RoR2.BarrelInteraction self, global::RoR2.Interactor activator) =>
			hooks.ToList().Aggregate(orig, (next, hook) => (s, a) => hook(next, s, a))(self, activator);
	}

	public static class ChestBehavior
	{
		public delegate void orig_ItemDrop(global::RoR2.ChestBehavior self);
		public delegate void hook_ItemDrop(orig_ItemDrop orig, global::RoR2.ChestBehavior self);
		private static readonly List<hook_ItemDrop> hooks = new List<hook_ItemDrop>();
		public static event hook_ItemDrop ItemDrop { add => hooks.Add(value); remove => hooks.Remove(value); }
		internal static void Run(orig_ItemDrop orig, global::RoR2.ChestBehavior self) =>
			hooks.ToList().Aggregate(orig, (next, hook) => s => hook(next, s))(self);
	}

	public static class HealthComponent
	{
		public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
		public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
		private static readonly List<hook_TakeDamage> hooks = new List<hook_TakeDamage>();
		public static event hook_TakeDamage TakeDamage { add => hooks.Add(value); remove => hooks.Remove(value); }
		internal static void Run(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo) =>
			hooks.ToList().Aggregate(orig, (next, hook) => (s, d) => hook(next, s, d))(self, damageInfo);
	}

	public static class Interactor
	{
		public delegate void orig_AttemptInteraction(global::RoR2.Interactor self, UnityEngine.GameObject interactableObject);
		public delegate void hook_AttemptInteraction(orig_AttemptInteraction orig, global::RoR2.Interactor self, UnityEngine.GameObject interactableObject);
		private static readonly List<hook_AttemptInteraction> hooks = new List<hook_AttemptInteraction>();
		public static event hook_AttemptInteraction AttemptInteraction { add => hooks.Add(value); remove => hooks.Remove(value); }
		internal static void Run(orig_AttemptInteraction orig, global::RoR2.Interactor self, UnityEngine.GameObject interactableObject) =>
			hooks.ToList().Aggregate(orig, (next, hook) => (s, o) => hook(next, s, o))(self, interactableObject);
	}

	public static class TeleporterInteraction
	{
		public static class FinishedState
		{
			public delegate void orig_OnEnter(BaseState self);
			public delegate void hook_OnEnter(orig_OnEnter orig, BaseState self);
			private static readonly List<hook_OnEnter> hooks = new List<hook_OnEnter>();
			public static event hook_OnEnter OnEnter { add => hooks.Add(value); remove => hooks.Remove(value); }
			internal static void Run(orig_OnEnter orig, BaseState self) =>
				hooks.ToList().Aggregate(orig, (next, hook) => s => hook(next, s))(self);
		}
	}
}

namespace MonoMod.Cil
{
	/// <summary>
	/// This class is empty here, unlike MonoMod's ILContext, which wraps a method body for IL
	/// editing.
	/// </summary>
	public class ILContext { }
}
