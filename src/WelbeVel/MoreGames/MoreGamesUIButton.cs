/*
 * Makes the attached Button open the more-games screen: Awake registers OnClick, which calls Show
 * on the MoreGamesManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.MoreGames
{
    [RequireComponent(typeof(Button))]
    public class MoreGamesUIButton : MonoBehaviour
    {
        protected Button UIButton;

        protected virtual void Awake()
        {
            UIButton = GetComponent<Button>();
            UIButton.onClick.AddListener(OnClick);
        }

        public void OnClick()
        {
            Singleton<MoreGamesManager>.Instance.Show();
        }
    }
}
