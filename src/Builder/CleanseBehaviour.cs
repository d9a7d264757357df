/*
 * Cleanses allies near this object. Every 0.5 s on the server it walks all members of the
 * TeamFilter's team and gives each one within radius Util.CleanseBody and a 0.5 s fogImmunity
 * buff. Hook's damage handler uses that buff to reject void fog damage.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Builder
{
    internal class CleanseBehaviour : MonoBehaviour
    {
        public float radius = 10;
        private float stopwatch;

        private TeamFilter teamFilter;

        private void OnEnable()
        {
            teamFilter = GetComponent<TeamFilter>();
        }

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            // Runs only on the server, every 0.5 s.
            if (stopwatch >= 0.5f && NetworkServer.active)
            {
                stopwatch = 0;
                // Comparing squared distances avoids a square root. With the default radius of 10,
                // a teammate 8 units away gives 64 <= 100 and is cleansed.
                var squaredRadius = radius * radius;
                foreach (TeamComponent teamMate in TeamComponent.GetTeamMembers(teamFilter.teamIndex))
                {
                    var distance = (teamMate.transform.position - transform.position).sqrMagnitude;
                    if (distance <= squaredRadius)
                    {
                        CharacterBody body = teamMate.GetComponent<CharacterBody>();
                        if (body)
                        {
                            Util.CleanseBody(body, true, false, true, true, true, false);
                            body.AddTimedBuff(Prefabs.fogImmunity, 0.5f);
                        }
                    }
                }
            }
        }
    }
}
