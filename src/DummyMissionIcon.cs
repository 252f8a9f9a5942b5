/*
 * Empty MonoBehaviour: attaching it adds no fields, state or behaviour to a GameObject.
 */
using UnityEngine;

public class DummyMissionIcon : MonoBehaviour
{

}
