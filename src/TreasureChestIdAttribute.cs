/*
 * An empty PropertyAttribute that marks a serialized field and carries no data.
 */
using UnityEngine;

public class TreasureChestIdAttribute : PropertyAttribute { }
