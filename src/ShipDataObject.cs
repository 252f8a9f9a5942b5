/*
 * Abstract base asset for ship definitions. It holds UI display data, the anchor's position and
 * rotation, a curve for sail damage, and gun slots. Each gun slot groups a slot type, a below-deck
 * flag, and lists of positions, Y rotations and rotation limits edited in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ShipDataObject : ScriptableObject
{
    [Header("UI")]
    public string UIFriendlyName;
    public Sprite UIFlag;
    public ShipClass ShipClass;
    public float yOffset;

    [Header("Anchor Position")]
    public AnchorSlot Anchor;

    [Header("Sails")]
    public AnimationCurve SailsDamageCurve;

    [Space]
    [Header("Guns")]
    public List<GunSlot> GunSlots = new List<GunSlot>();

    [Serializable]
    public class GunSlot
    {
        public SlotType SlotType;
        public bool IsBelowDeck;
        public List<Vector3> Locations = new List<Vector3>();
        public List<float> YRotation = new List<float>();
        public List<Vector2> RotationLimit = new List<Vector2>();
    }

    [Serializable]
    public class AnchorSlot
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
