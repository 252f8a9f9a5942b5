/*
 * Marker attribute for methods only; it carries no data.
 */
using System;
using UnityEngine;

namespace DaldeRio.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
public class RPCMethod : PropertyAttribute
{
    public RPCMethod()
    {

    }
}
}
