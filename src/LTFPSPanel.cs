using UnityEngine.UI;
using UnityEngine;

public class LTFPSPanel : MonoBehaviour
{
    private static Vector3 ON_DRAG_SCALE = new Vector3 (1.2f, 1.2f, 1.2f);
    private static Vector3 NORMAL_SCALE = Vector3.one;
    private static Vector2 ON_DRAG_PIVOT = new Vector2(0.5f, 0.5f);
    public Text fpsText;
    float mUpdateInterval = 1f;
    float mAccum = 0;
    int mFrames;
    float mTimeLeft;
    RectTransform mRectTransform;
	// Use this for initialization
    void Awake()
    {
        mRectTransform = GetComponent<RectTransform>();
    }
	void Start () 
    {
        mTimeLeft = mUpdateInterval;
	}
	
	// Update is called once per frame
	void Update () 
    {
        mTimeLeft -= Time.deltaTime;
        // Sums per-frame rates of real time, so a paused time scale does not divide 0 by 0; 60
        // frames of 1/60 s sum to 3600, averaging 60.00.
        mAccum += 1f / Time.unscaledDeltaTime;
        ++mFrames;
        // Without fpsText the counters are not reset, so the first shown value averages over the
        // whole time since start.
        if (mTimeLeft <= 0 && fpsText)
        {
            float averageFps = mAccum / mFrames;
            fpsText.text = string.Format("{0:F2}", averageFps);
            // Restarts a full interval; any overshoot is dropped.
            mTimeLeft = mUpdateInterval;
            mAccum = 0;
            mFrames = 0;
        }
	}

    public void OnPointerDown()
    {
        // A centred pivot puts the panel's middle on the pointer.
        mRectTransform.pivot = ON_DRAG_PIVOT;
        transform.position = Input.mousePosition;
        transform.localScale = ON_DRAG_SCALE;
    }
    public void OnPointerUp()
    {
        transform.localScale = NORMAL_SCALE;
        transform.position = Input.mousePosition;
    }
    public void OnDrag()
    {
        transform.position = Input.mousePosition;

    }
}
