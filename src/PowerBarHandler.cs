/*
 * Runs the launch power bar. While active, the pointer swings between the bar's edges; Move turns
 * the pointer's distance from the centre into launch power, starts the sledge and, after 2 s,
 * hides the bar and fades the gameplay HUD in before deactivating. Reset re-arms the bar and hands
 * it swipe focus after 0.7 s.
 */
using UnityEngine;
using System.Collections;

public class PowerBarHandler : MonoBehaviour 
{
    public RectTransform Pointer;
    public float Speed = 0.2f;
    public Sledge Sledge;
    public CanvasGroup GameplayHUD;

	private PlayController mPlay;
    private CanvasGroup mBarGroup;
    private GameObject mBlobMarker;
    private bool mActive;
    private Vector2 mPointerPos;
    private float mExtent;

    void Start()
    {
        mPlay = SocialManager.Instance.Play();
    }

    void OnEnable()
    {
        if(mBarGroup == null)
        {
            mBarGroup = GetComponent<CanvasGroup>();
        }
        Reset();
    }

    /// <summary>
    /// Lazily caches the marker (the pointer's first child) and the swing range from the parent's
    /// rect; it runs from Reset the first time.
    /// </summary>
    void Setup()
    {
        mBlobMarker = Pointer.transform.GetChild(0).gameObject;
        mExtent = ((RectTransform)Pointer.transform.parent).rect.xMax;
        mPointerPos = Pointer.rect.position;
        Reset();
    }

    void Update()
    {
        if(mActive)
        {
            mPointerPos = Pointer.localPosition;
            // A sine mapped to 0–1 sweeps x from -mExtent to mExtent. One full swing takes
            // 2π/Speed seconds, about 31 s at the default 0.2.
            mPointerPos.x = Mathf.Lerp(-mExtent, mExtent, (Mathf.Sin(Speed * Time.time) + 1)/2);
            Pointer.localPosition = mPointerPos;
        }        
    }

    IEnumerator DelayedHide()
    {
        yield return new WaitForSeconds(2f);
        mBarGroup.alpha = 0;
        StartCoroutine(FadeHUDIn());
    }

    IEnumerator FadeHUDIn()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while(GameplayHUD.alpha < 1)
        {
            // Alpha rises by 0.1 per frame, so the HUD is fully visible after about ten frames.
            GameplayHUD.alpha += 0.1f;
            yield return wait;
        }
        GameplayHUD.alpha = 1;
        gameObject.SetActive(false);
    }

    IEnumerator EnableControl()
    {
        yield return new WaitForSeconds(0.7f);
        SwipeControl.Instance.SetFocus(gameObject);
    }

    



    public void Move()
    {
        mActive = false;
        // Focus is cleared first, so further swipes are ignored until Reset gives it back.
        SwipeControl.Instance.SetFocus(null);
        mBlobMarker.SetActive(true);
        // Power is 1 at the centre and 0 at either edge: with mExtent 200 and the pointer at x 50,
        // power is 0.75.
        float power = 1 - Mathf.Abs(Pointer.localPosition.x)/Mathf.Abs(mExtent);
        //dont let it be zero because the sledge will stay where it was
        power = Mathf.Clamp(power, 0.15f, 1f);

        //achiev
        if(power > 0.93f && mPlay.IsConnected() && !mPlay.AchievementComplete(PlayController.Achievements.MaxPower))
        {
            mPlay.AchievementUpdateProgress(PlayController.Achievements.MaxPower, 100);
        }
        StartCoroutine(DelayedHide());
        Sledge.Go(power);
        SFXManager.Instance.Play(FXType.Pop, 1f, Camera.main.gameObject);
    }

    public void Reset()
    {
        if(mBlobMarker == null)
        {
            Setup();
        }
        Player.Instance.Waiting();

        mActive = true;
        // Activation comes before StartCoroutine, because a coroutine cannot start on an inactive
        // object; when the object was inactive, this also fires OnEnable, which runs Reset again.
        gameObject.SetActive(true);
        mBlobMarker.SetActive(false);
        GameplayHUD.alpha = 0;
        mBarGroup.alpha = 1;
        StartCoroutine(EnableControl());
        
    }
}
