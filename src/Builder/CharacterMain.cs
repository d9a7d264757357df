/*
 * An empty subclass that adds nothing to GenericCharacterMain.
 */
using BepInEx;
using EntityStates;
using R2API.Utils;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace Builder
{
	class CharacterMain : GenericCharacterMain
	{

	}
}
