/*
 * A flags tab subtype that reuses the flag-category unlock settings and adds nothing.
 */
using UnityEngine;
using WelbeVel.Hub;

namespace WelbeVel.Hub
{
    public class SailsTab : FlagsTab
    {
    }
}
