using UnityEngine;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;

/// <summary>
/// Mirrors LoadingScreen progress into an image fill and a percentage text.
/// </summary>
public class ProgressBar : MonoBehaviour 
{
	public Image Bar;
	public Text Text;

    private LoadingScreen ls;

	// Use this for initialization
	void Start () 
    {
        // Requires a LoadingScreen on the same GameObject.
        ls = GetComponent<LoadingScreen>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Bar != null) 
		{
			Bar.fillAmount = ls.Progress;
		}

		if (Text != null)
		{
            // Truncates the value, so 0.9 shows as "90%".
            Text.text = (int)(ls.Progress * 100) + "%";
		}
	}
}
