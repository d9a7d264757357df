/*
 * On each enable, snaps this object to unit local scale and zero local offset from its parent,
 * writing only the values that differ; rotation is left unchanged.
 */
using UnityEngine;

namespace Builder
{
    internal class ResetLocalTransform : MonoBehaviour
    {
        private void OnEnable()
        {
            if (transform.localScale != Vector3.one)
            {
                transform.localScale = Vector3.one;
            }
            if (transform.localPosition != Vector3.zero)
            {
                transform.localPosition = Vector3.zero;
            }
        }
    }
}
