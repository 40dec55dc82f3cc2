using UnityEngine;

public class SwipeControl : MonoBehaviour
{
    public enum Swipe { None, Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight };

    public static SwipeControl Instance;       //The instance of SwipeControl
    private GameObject mCurrentFocus;

    private Vector2 firstPressPos;             //The position where the user initially touched the screen
    private Vector2 secondPressPos;            //The position where the user let go of the screen
    private Vector2 currentSwipe;              //The distance the user has explored the screen from the location they first touched it
    private Swipe swipeDirection;

    private class getCardinalDirections        //A class containing normalize cardinal directions for comparing against
    {
        public static Vector2 up = new Vector2(0, 1).normalized;
        public static Vector2 down = new Vector2(0, -1);
        public static Vector2 right = new Vector2(1, 0);
        public static Vector2 left = new Vector2(-1, 0);
        public static Vector2 upright = new Vector2(1, 1).normalized;
        public static Vector2 upleft = new Vector2(-1, 1).normalized;
        public static Vector2 downright = new Vector2(1, -1).normalized;
        public static Vector2 downleft = new Vector2(-1, -1).normalized;
    }

    public float minSwipeCm = 0.5f;             //The minimum amount of distance in cm the user needs to travel in the direction of the swipe to register that a swipe has occurred
    public float maxSwipeTime = 1.5f;           //The maximum amount of time a swipe should take

    private float currentDPI = 72f;             //Used to store the devices current DPI
    private float DPCM = 24f;                   //Used to store the DPI divided by 2.54f which is the number of cm in an inch
    private bool mTap;                         //Whether or not a tap has occurred
    private float mDownTime;
    private float mTapStrength;

    private float mMaxTapTime = 0.3f;         //The maximum amount of time that should count as a tap
    private bool mTapRegister;


    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        if (Screen.dpi == 0f)
        {                            //If the device does not support returning the DPI, use a standard value
            currentDPI = 72;
        }
        else {
            currentDPI = Screen.dpi;
        }
        // At the fallback 72 DPI this gives about 28.35 px per cm, so a 0.5 cm swipe needs about
        // 14 px.
        DPCM = currentDPI / 2.54f;                  // 2.54 cm in an inch
    }

    // Update is called once per frame
    void Update()

    {
        // Cleared every frame so a tap triggers Move only on the frame it is detected.
        mTap = false;
        DetectSwipe();

        // A tap made while a transition runs is dropped rather than queued, since mTap is cleared
        // again next frame.
        if (!ScreenManager.Instance.TransitionInProgress())
        {
            if (mTap && mCurrentFocus != null)
            {
                // Goes to every component on the focused object with a Move method; with the
                // default options Unity logs an error if none has one.
                mCurrentFocus.SendMessage("Move");                
            }
        }
    }

    void CheckKeys()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            mDownTime = 0;
            mTapRegister = false;
        }

        else if(Input.GetKey(KeyCode.UpArrow))
        {
            mDownTime += Time.deltaTime;
            mTapStrength = mDownTime;
        }

        // Reset every call so a direction lasts only one frame.
        swipeDirection = Swipe.None;

        // Holding Up past mMaxTapTime (0.3 s) registers Up once; a release before that registers
        // it on key-up.
        if (mDownTime > mMaxTapTime && !mTapRegister)
        {
            swipeDirection = Swipe.Up;
            mTapRegister = true;
        }
        else if (Input.GetKeyUp(KeyCode.UpArrow) && !mTapRegister)
        {
            swipeDirection = Swipe.Up;
        }

        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            swipeDirection = Swipe.Down;
        }

        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            mTap = true;

        }

        if (Input.GetKeyDown(KeyCode.RightShift))
        {
            Debug.Break();
        }

    }

    void DetectSwipe()
    {

        if (Input.touches.Length > 0)                                            //If there are one or more touches
        {
            // Only the first touch is read; further fingers are ignored.
            Touch t = Input.GetTouch(0);

            if (t.phase == TouchPhase.Began)                                      //If the current touch was the first touch on the screen
            {
                mDownTime = 0;
                mTapRegister = false;
                firstPressPos = new Vector2(t.position.x, t.position.y);            //save that position into the firstPressPos Variable
            }
            else
            {
                // Hold time builds up on every frame after Began, including the Ended frame.
                mDownTime += Time.deltaTime;
                mTapStrength = mDownTime;
            }

            if (t.phase == TouchPhase.Ended)                                        //If the touch has ended
            {
                mDownTime = 0;
                secondPressPos = new Vector2(t.position.x, t.position.y);           //The position the finger was let go
                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);   //Save the position difference in a Vector2 called currentSwipe
                // Converts pixels to cm, e.g. 142 px at 72 DPI (DPCM about 28.35) is about 5 cm.
                float travelDistance = currentSwipe.magnitude / DPCM;

                // A release under minSwipeCm counts as a tap unless a hold was already registered
                // for this press.
                if (travelDistance < minSwipeCm && !mTapRegister)                                                 //If the length of the swipe was not long enough
                {
                    mTap = true;                                                    // it must have been a tap
                    swipeDirection = Swipe.None;                                    //As we only want swipes or taps to register, block off other gestures
                    return;
                }
                currentSwipe.Normalize();                                           //Normalise current swipe, as it can be any direction, so the we can compare against the other cardinal directions
                // 0.707 is about cos 45°, so each direction covers a 90° cone; a release exactly
                // on a diagonal scores 0.7071 and goes to the first match, Up or Down.
                if (Vector2.Dot(currentSwipe, getCardinalDirections.up) > 0.707f)    //Dot products check how similar two vectors are, the closer the number is to 1 the more similar it is
                {
                    swipeDirection = Swipe.Up;
                    return;
                }
                else if (Vector2.Dot(currentSwipe, getCardinalDirections.down) > 0.707f)
                {
                    swipeDirection = Swipe.Down;
                    return;
                }
                else if (Vector2.Dot(currentSwipe, getCardinalDirections.left) > 0.707f)
                {
                    swipeDirection = Swipe.Left;
                    return;
                }
                else if (Vector2.Dot(currentSwipe, getCardinalDirections.right) > 0.707f)
                {
                    swipeDirection = Swipe.Right;
                    return;
                }
            }
        }
        else
        {                                                                         //If there are no touches, Swipe.None is registered
            swipeDirection = Swipe.None;
        }
    }

    /// <summary>
    /// Passing null stops taps from moving anything.
    /// </summary>
    public void SetFocus(GameObject go)
    {
        mCurrentFocus = go;
    }

    public GameObject GetFocus()
    {
        return mCurrentFocus;
    }
}
