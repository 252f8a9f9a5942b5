/*
 * When the UIButton on the same object is clicked, logs "Force Start" and calls Connect on the
 * real-time client instance.
 */
using UnityEngine;

public class ForceSessionStart : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        GetComponent<WelbeVel.UI.UIButton>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Debug.Log("Force Start");
        GameSparksRTUnity.Instance.Connect();
    }
}
