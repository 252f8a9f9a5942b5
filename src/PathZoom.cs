/*
 * Declares a MonoBehaviour whose constructor, Start and Update run no code.
 */
using UnityEngine;

public class PathZoom : MonoBehaviour {

    public PathZoom() {}

    void Start () {
    
    }
    
    void Update () {
    
    }

}
