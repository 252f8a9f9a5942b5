/*
 * Fades the canvas group to transparent over one second after four seconds, ignoring time scale,
 * then deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
public class TutoriaJourneyEndsUI : MonoBehaviour {

    public CanvasGroup CanvasGroup;
    protected Tween _tween;

    public void FadeOut()
    {
        CanvasGroup.DOFade(0, 1).SetDelay(4).SetUpdate(true).OnComplete(() => 
        {
            CanvasGroup.gameObject.SetActive(false);
        });
    }
	
}
