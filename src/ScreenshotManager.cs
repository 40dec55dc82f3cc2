/*
 * Captures a centred crop of the screen, 90% of its width and half that width in height, at the
 * end of a frame and stores it in ScreenShotInfo. Watermark scales that capture to 1024 by 512 and
 * blends WaterMark over it, once per capture. SocialManager reads the result through
 * LastScreenshot when sharing. SaveScreenShot separately writes numbered full-screen PNG files.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotManager : MonoBehaviour
{
    public static ScreenshotManager Instance;

    public struct ScreenshotDesc
    {
        public Texture2D Screenshot;
        public string Description;
        public bool ShotActive;
    }

    public Texture2D WaterMark;
    public bool DoWatermark;

    private Camera mMainCam;
    private int mScreenId = 0;
    private bool mWaterMarked = false;
    public GameObject ScreenshotButton;

    public bool DebugScreenShotMode = false;

    public ScreenshotDesc ScreenShotInfo;
    
    void Awake()
    {
        Instance = this;
        mMainCam = Camera.main;
        if (!DebugScreenShotMode) GameObject.Destroy(ScreenshotButton);
    }

    IEnumerator GrabandSave(float delay)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);

        // ReadPixels must run after rendering has finished, hence the end-of-frame wait.
        yield return new WaitForEndOfFrame();

        // On a 1920-wide screen, the crop is 1728 by 864.
        int crop = (int)(Screen.width * 0.9f);
        Texture2D newTexture = DoScreenShot(crop, (int)(crop * 0.5f));
        
        // A fresh capture clears the flag so that Watermark applies again.
        mWaterMarked = false;

        yield return 0;

        Instance.ScreenShotInfo.Screenshot = newTexture;
    }

    private Texture2D DoScreenShot(int width, int height)
    {
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // The offsets centre the crop in the camera's pixel area: at 1920x1080 with a 1728x864
        // crop, it starts at (96, 108).
        tex.ReadPixels(
            new Rect(
                (mMainCam.pixelWidth - width) * 0.5f, 
                (mMainCam.pixelHeight - height) * 0.5f, 
                width, 
                height
                ), 0, 0);
        tex.Apply();
        return tex;
    }

    private Texture2D DoScreenShotRT(int width, int height)
    {
        Camera main = Camera.main;
        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        main.targetTexture = rt;
        main.Render();
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        main.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
        return tex;
    }

    /// <summary>
    /// Blends each watermark pixel over the texture pixel with the same index, weighted by the
    /// watermark's alpha. Texture pixels beyond the watermark's pixel count stay unchanged.
    /// </summary>
    private void LerpTexture(Texture2D watermark, ref Texture2D texture)
    {
        Color[] a = watermark.GetPixels();
        Color[] b = texture.GetPixels();

        for (int i = 0; i < b.Length; i++)
        {
            if (i < a.Length)
                b[i] = Color.Lerp(b[i], a[i], a[i].a);
        }
        
        texture.SetPixels(b);
        texture.Apply();
    }

    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // Each increment simplifies to 1 over the target size, so a target width of 1024 samples
        // UVs in steps of 1/1024.
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);

        // Column is px modulo targetWidth, and the row is px divided by targetWidth, which integer
        // division already floors.
        for (int px = 0; px < rpixels.Length; px++)
            rpixels[px] = source.GetPixelBilinear(incX * (px % targetWidth), incY * Mathf.Floor(px / targetWidth));

        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    public void Take()
    {
        Take(0);
    }

    public void Take(float delay)
    {
        StartCoroutine(GrabandSave(delay));
    }

    public void Watermark()
    {
        // Repeated calls for the same capture neither rescale it nor stack the mark.
        if (mWaterMarked || !DoWatermark) return;

        ScreenShotInfo.Screenshot = ScaleTexture(ScreenShotInfo.Screenshot, 1024, 512);
        LerpTexture(WaterMark, ref ScreenShotInfo.Screenshot);
        mWaterMarked = true;
    }

    public ScreenshotDesc LastScreenshot()
    {
        return ScreenShotInfo;
    }

    public bool HaveScreenShotAlready()
    {
        return (ScreenShotInfo.Screenshot != null);
    }

    public void Reset()
    {
        if (ScreenShotInfo.Screenshot != null) GameObject.Destroy(ScreenShotInfo.Screenshot);
    }

    public void SaveScreenShot()
    {
        // Numbering starts again at 00 each session, because mScreenId starts at 0.
        Application.CaptureScreenshot("RoxScreen"+"_"+mScreenId.ToString("00")+".png");
        mScreenId++;
    }
}
