/*
 * A component with an empty Start; it adds no behaviour at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.MoreGames
{
    public class VerticalLayoutGroupCustom : MonoBehaviour
    {
        void Start()
        {
        }
    }
}
