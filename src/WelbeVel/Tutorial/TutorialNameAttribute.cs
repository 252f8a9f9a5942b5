/*
 * Empty PropertyAttribute marking fields that hold a tutorial ID.
 */
using UnityEngine;

namespace WelbeVel.Tutorial
{
    public class TutorialNameAttribute : PropertyAttribute { }
}
