/*
 * Shows the application version in an optional UI text label when the scene starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildVersionUI : MonoBehaviour {

    public Text VersionText;

	// Use this for initialization
	void Start () {
        if(VersionText != null)
        {
            VersionText.text = "Version: " + Application.version;
        }
	}
}
