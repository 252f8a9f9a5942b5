/*
 * Shows the player's name, avatar and level on a card, and has two public methods that open fixed
 * social pages. Start fills in the name, subscribes to avatar loads and to sign-in changes, and
 * reads the level from Account.Instance; OnDestroy removes both subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.SocialPlatforms;
using WelbeVel;

namespace WelbeVel.SocialPlatforms.UI {
    public class AvatarCard : MonoBehaviour {
        public Texture2D DefaultAvatar;

        [Header("Components")]
        public Text UserNameTekst;
        public RawImage Avatar;
        public Text PlayerLevel;

        void Start() {
            if (UserNameTekst != null) {
                UserNameTekst.text = SocialManager.UserName;
            }
			
            SocialManager.GetAvatarImage(OnAvatarImageLoaded);
            // Both handlers are removed again in OnDestroy.
            SocialManager.OnAuthenticated += OnAuthenticated;

            // Unlike UserNameTekst, PlayerLevel is not null-checked, so it must be assigned.
            PlayerLevel.text = Account.Instance.Level.ToString();
        }

        void OnDestroy() {
            SocialManager.RemoveAvatarImageListener(OnAvatarImageLoaded);
            SocialManager.OnAuthenticated -= OnAuthenticated;
        }

        /// <summary>
        /// Null arrives after sign-out, after a failed download, or when no image can be fetched,
        /// and then DefaultAvatar is shown.
        /// </summary>
        protected virtual void OnAvatarImageLoaded(Texture2D texture) {
            if (texture != null) {
                Avatar.texture = texture;
            }
            else {
                Avatar.texture = DefaultAvatar;
            }
        }

        protected virtual void OnAuthenticated(bool succeeded) {
            if (UserNameTekst != null) {
                UserNameTekst.text = SocialManager.UserName;
            }
        }

		public void Facebook()
		{
			Application.OpenURL("https://www.facebook.com/WelbeVel/");
		}

		public void Twitter()
		{
			Application.OpenURL("https://twitter.com/welbevel");
		}

    }
}
