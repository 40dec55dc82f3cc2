using UnityEngine;
using UnityEngine.UI;

public class ScreenshotDisplay : MonoBehaviour 
{
    
    private Image mImage;
    private Sprite mSprite;

	// Use this for initialization
	void Awake () 
    {
        mImage = GetComponent<Image>();
	}

    /// <summary>
    /// Builds a new sprite from the last screenshot each time it is shown, in place of the one it
    /// built before. With no screenshot the previous sprite stays.
    /// </summary>
    void OnEnable()
    {
        Texture2D t = ScreenshotManager.Instance.LastScreenshot().Screenshot;
        if(t != null)
        {
            if (mSprite != null)
                Destroy(mSprite);
            mImage.sprite = mSprite = Sprite.Create(t, new Rect(Vector2.zero, new Vector2(t.width, t.height)), new Vector2(0.5f, 0.5f));
        }
    }
}
