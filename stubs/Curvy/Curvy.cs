// Stand-in for Curvy (FluffyUnderware.Curvy, .Generator, .DevTools): the types src names beside its own Curvy files; plain.
using System;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public interface ICurvyMetadata
    {
    }
}

namespace FluffyUnderware.DevTools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SectionAttribute : Attribute
    {
        public SectionAttribute(string path)
        {
        }
    }
}

namespace FluffyUnderware.Curvy.Generator
{
    public class CGModule : MonoBehaviour
    {
    }

    public class CGData
    {
    }

    public class CGDataRequestParameter
    {
    }

    public class CGModuleInputSlot
    {
    }

    public class CGModuleOutputSlot
    {
    }
}
