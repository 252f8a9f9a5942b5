/*
 * Jitters a set of UI Text objects around their resting local positions every frame and can put
 * the same string on all of them. Awake records each text's starting position. Update then places
 * each text at that position plus a fresh random offset between 0 and MaxScakeX on x, and between
 * 0 and MaxScakeY on y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Effects{
    public class TextShakeEffect : MonoBehaviour{
        #region Variables

        public Text[] TextObjects;

        public float MaxScakeX = 1F, MaxScakeY = 1F;
        #endregion

        protected Vector3[] TextPositions;

        #region MonoBehaviour
        protected virtual void Awake(){
            // The array is sized to TextObjects so indices line up. Null entries keep a zero
            // vector and are skipped in Update.
            TextPositions = new Vector3[TextObjects.Length];

            for (int i = 0; i < TextObjects.Length; i++) {
                Text text = TextObjects [i];

                if (text != null) {
                    TextPositions [i] = text.transform.localPosition;
                }
            }
        }
        #endregion

        #region UI
        public virtual void SetTextValue(string value){
            foreach (Text text in TextObjects) {
                if(text != null){
                    text.text = value;
                }
            }
        }
        #endregion

        #region Update
        protected virtual void Update(){
            for (int i = 0; i < TextObjects.Length; i++) {
                Text text = TextObjects [i];

                if (text != null) {
                    // The offset is added to the stored origin each frame rather than accumulated,
                    // so the text never drifts. It only moves right and up: with MaxScakeX 1, x
                    // stays within one unit of its origin.
                    text.transform.localPosition = TextPositions [i] + new Vector3 (UnityEngine.Random.Range (0F, MaxScakeX),UnityEngine.Random.Range (0F, MaxScakeY), 0F);
                }
            }
        }
        #endregion
    }
}
