/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using WelbeVel;

public class GunSlots : MonoBehaviour {

}
