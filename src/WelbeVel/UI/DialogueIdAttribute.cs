/*
 * An empty Unity PropertyAttribute, used only as a marker on fields.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public class DialogueIdAttribute : PropertyAttribute {}
}
