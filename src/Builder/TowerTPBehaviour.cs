/*
 * Teleports friendly players who stay in this trigger to tpTransform. Each player-controlled body
 * of the team has its motor velocity zeroed, is moved by the machine with authority over it, and
 * gets a blink sound and an effect at the destination.
 */
using RoR2;
using UnityEngine;

namespace Builder
{
    internal class TowerTPBehaviour : MonoBehaviour
    {
        public Transform tpTransform;
        public TeamIndex team = TeamIndex.Player;
        
        public void OnTriggerStay(Collider collider)
        {
            CharacterBody body = collider.GetComponent<CharacterBody>();
            if (body && body.isPlayerControlled && body.teamComponent.teamIndex == team)
            {
                if (body.characterMotor)
                {
                    body.characterMotor.velocity = Vector3.zero;
                }
                // Only the machine with effective authority moves the body. The velocity reset,
                // sound and local effect run on every machine whose trigger fires.
                if (Util.HasEffectiveAuthority(body.gameObject))
                {
                    TeleportHelper.TeleportBody(body, tpTransform.position);
                }
                Util.PlaySound("Play_huntress_shift_end", body.gameObject);
                EffectData effectData = new EffectData
                {
                    origin = tpTransform.position,
                    rotation = Quaternion.Euler(90f, 0f, 0f)
                };
                EffectManager.SpawnEffect(EntityStates.Huntress.BlinkState.blinkPrefab, effectData, false);
            }
        }
    }
}
