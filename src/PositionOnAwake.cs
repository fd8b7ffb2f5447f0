/*
 * On Awake, parents this object under target and gives it the target's position, rotation and
 * scale.
 */
using UnityEngine;

public class PositionOnAwake : MonoBehaviour
{
    [SerializeField] Transform target;

    void Awake()
    {
        transform.SetParent(target);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
