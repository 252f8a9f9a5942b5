/*
 * Option enums for Curvy generator modules: reference source, aspect scaling axis, UV axis,
 * collider shape, and a three-way yes/no/auto switch.
 */
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    public enum CGReferenceMode
    {
        Source,
        Self
    }
    public enum CGKeepAspectMode
    {
        Off,
        ScaleU,
        ScaleV
    }
    public enum CGUVEnum
    {
        U,
        V
    }
    public enum CGColliderEnum
    {
        None,
        Mesh,
        Box,
        Sphere
    }
    public enum CGYesNoAuto
    {
        Yes,
        No,
        Auto
    }
}
