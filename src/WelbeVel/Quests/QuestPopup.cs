/*
 * A message popup that also shows a character image; SetCharacter does nothing when no Image is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Quests
{
    public class QuestPopup : MessageMenu
    {
        [SerializeField]
        protected Image _character;

        public void SetCharacter(Sprite sprite)
        {
            if (_character != null)
            {
                _character.sprite = sprite;
            }
        }
    }
}
