/*
 * On the server, grants Immune to friendly players who stay inside this trigger. Every 0.5 s of
 * accumulated stay it gives a 0.5 s Immune buff, unless one is already timed on the body.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Builder
{
    internal class BunkerBuffBehaviour : MonoBehaviour
    {
        public TeamIndex team;
        /// <summary>
        /// The timer is shared by the whole trigger. Each qualifying OnTriggerStay call adds one
        /// fixed step, and only the body whose call crosses 0.5 s is checked for the buff.
        /// </summary>
        private float stopwatch;

        public void OnTriggerStay(Collider collider)
        {
            if (NetworkServer.active)
            {
                CharacterBody body = collider.GetComponent<CharacterBody>();
                if (body && body.isPlayerControlled && body.teamComponent.teamIndex == team)
                {
                    stopwatch += Time.fixedDeltaTime;
                    if (stopwatch >= 0.5f)
                    {
                        stopwatch = 0;
                        if (body.timedBuffs.Find(x => x.buffIndex == RoR2Content.Buffs.Immune.buffIndex) ==
                            null)
                        {
                            body.AddTimedBuff(RoR2Content.Buffs.Immune, 0.5f);
                        }
                    }
                }
            }
        }
    }
}
