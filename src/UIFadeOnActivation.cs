/*
 * Fades a panel's CanvasGroup alpha from 0 to 1 each time the object is enabled, and fades it back
 * to 0 and then deactivates the object when disablePanel is called. The object needs a CanvasGroup
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// attach to any panel that you want to fade in when enabled
public class UIFadeOnActivation : MonoBehaviour {
    private CanvasGroup canvasGroup = null;

    public void disablePanel() {
        this.StartCoroutine("fadeOut");
    }

    protected virtual void OnEnable()
    {
        this.StartCoroutine("fadeIn");
    }

    private IEnumerator fadeIn()
    {
        if (null == canvasGroup)
        {
            this.canvasGroup = this.GetComponent<CanvasGroup>();
        }

        // Alpha rises by three times the frame time each frame, so a fade lasts about a third of a
        // second, which is about 20 frames at 60 fps.
        for (float i = 0f; i < 1f; i += Time.deltaTime * 3) {
            this.canvasGroup.alpha = i;
            yield return null;
        }

        this.canvasGroup.alpha = 1f;
    }

    private IEnumerator fadeOut() {
        if (null == canvasGroup) {
            this.canvasGroup = this.GetComponent<CanvasGroup>();
        }

        for (float i = 1f; i > 0f; i -= Time.deltaTime * 3) {
            this.canvasGroup.alpha = i;
            yield return null;
        }

        this.canvasGroup.alpha = 0f;
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    protected virtual void Start () {
		
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		
	}
}
