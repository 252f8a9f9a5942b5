/*
 * Cycles the Image through Sprites every quarter second while the object is enabled, restarting
 * from the first sprite on each enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour 
{
    public Sprite[] Sprites;
    public Image image;

    int spriteCount;
    int index;


    void OnEnable()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        spriteCount = Sprites.Length;
        index = 0;

        if (spriteCount > 0)
        {
            image.sprite = Sprites[0];
            // The coroutine is started by name so that OnDisable can stop it by the same name;
            // with no sprites, nothing animates.
            StartCoroutine("DoAnimation");
        }
    }

    void OnDisable()
    {
        StopCoroutine("DoAnimation");
    }


    IEnumerator DoAnimation()
    {
        WaitForSeconds wfs = new WaitForSeconds(0.25f);

        while (true)
        {
            yield return wfs;

            ++index;

            // Wraps back to the start, so with 4 sprites the index runs 0, 1, 2, 3, 0.
            if (index == spriteCount)
            {
                index = 0;
            }

            image.sprite = Sprites[index];
        }
    }
}
