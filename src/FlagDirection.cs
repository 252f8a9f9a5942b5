/*
 * Keeps a cloth's wind aligned with its root object's heading by rotating the accelerations set in
 * the inspector by the root's rotation every frame.
 */
using UnityEngine;

public class FlagDirection : MonoBehaviour
{
    private Vector3 baseAcceleration;
    private Vector3 baseRandomAcceleration;
    private Cloth flag;

    void Awake()
    {
        flag = GetComponent<Cloth>();
        // The original vectors are captured once, so Update always rotates them and never
        // compounds the previous frame's result.
        baseAcceleration = flag.externalAcceleration;
        baseRandomAcceleration = flag.randomAcceleration;
    }

    void OnEnable()
    {
        flag.enabled = true;
    }

    void OnDisable()
    {
        flag.enabled = false;
    }


    void Update()
    {
        flag.externalAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseAcceleration;
        flag.randomAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseRandomAcceleration;
    }
}
