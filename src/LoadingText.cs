/*
 * Animates the text by appending one, two and then three dots, two seconds apart, and repeats
 * without end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour {

    public Text textComponent;
    protected string text;


    public void Start() 
	{
        // Captures the original text once, so the dots are appended to it rather than piling up.
        text = textComponent.text;
        StartCoroutine(loadingTextEffect (2.0f));
    }

	public float waitTime = 3f;

	private IEnumerator loadingTextEffect(float waitTime)
    {	
				textComponent.text = text + ".";
				yield return new WaitForSeconds(waitTime);
				textComponent.text = text + "..";
				yield return new WaitForSeconds(waitTime);
		        textComponent.text = text + "...";
				yield return new WaitForSeconds(waitTime);

        // Restarts the cycle by starting a fresh coroutine instead of looping.
        StartCoroutine(loadingTextEffect (2.0f));
    }
}
