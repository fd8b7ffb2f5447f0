/*
 * Spins its object each frame by rotationSpeed degrees about rotationAxis, so the speed depends on
 * frame rate.
 */
using UnityEngine;

namespace jalvabex.prirovex.monocle {
    public class SummoningCircleOrg : MonoBehaviour
    {
        public Vector3 rotationAxis;
        public float rotationSpeed = 0.5f;

        // Update is called once per frame
        public void Update()
        {
            transform.Rotate(rotationAxis, rotationSpeed);
        }
    }

}
