/*
 * On the server, spawns a chest scanner at this object's position every 15 seconds of fixed time;
 * clients never advance the timer.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace Builder
{
    internal class TowerBehaviour : MonoBehaviour
    {
        private float stopwatch;

        private void FixedUpdate()
        {
            if (NetworkServer.active)
            {
                stopwatch += Time.fixedDeltaTime;
                if (stopwatch >= 15)
                {
                    stopwatch = 0;
                    // Loads the prefab synchronously through Addressables on each spawn and
                    // instantiates it; NetworkServer.Spawn then makes the copy appear on clients.
                    NetworkServer.Spawn(Instantiate(
                        Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Scanner/ChestScanner.prefab")
                            .WaitForCompletion(), transform.position, Quaternion.identity));
                }
            }
        }
    }
}
