/*
 * Draws touch and mouse feedback on a canvas. Each press shows a short image that grows and fades,
 * and a press held still for half a second shows a second effect using the hold settings. Images
 * come from a pool filled in Start; each effect pops one, and its coroutine pushes it back when
 * done, so at most the pool's size play at once and extra presses are dropped. Every frame, Update
 * reads touches, then reads the mouse only when no touch exists, then checks the hold state kept
 * in holdTime, isHolding and completedHold. Last, it refreshes an optional debug panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace jalvabex.prirovex.monocle.inputoverlay
{
    [RequireComponent(typeof(Canvas))]
    public class InputOverlayEffect : MonoBehaviour
    {
        // Effect references
        [SerializeField] Image imagePrefab = null;
        /// <summary>
        /// Total pool size, counting the prefab itself when it is already a child of this object.
        /// </summary>
        [SerializeField] int maxParticleCount = 5;

        /// <summary>
        /// Durations are in unscaled seconds, because the coroutines advance by
        /// Time.unscaledDeltaTime, so effects still play when the time scale is zero.
        /// </summary>
        [Header("Effect Settings")]
        [SerializeField] float holdDuration            = 3f;
        [SerializeField] float holdScale               = 8f;
        [SerializeField] Color holdColor               = Color.green;
        [Space]
        [SerializeField] float tapDuration             = 0.75f;
        [SerializeField] float tapScale                = 4f;
        [SerializeField] Color tapColor                = Color.yellow;

        // Debug console
        [Header("Debug")]
        [SerializeField] bool enableDebugPanel         = false;
        [SerializeField] GameObject debugPanel         = null;
        [SerializeField] TextMeshProUGUI debugText     = null;

        // Component references
        Canvas canvas                             = null;
        /// <summary>
        /// Holds inactive images ready for use; an image is popped when its effect starts and
        /// pushed back when it ends.
        /// </summary>
        Stack<Image> imagePool                    = null;
        RectTransform rectTransform               = null;

        // Touch handling
        readonly WaitForEndOfFrame waitForFrame = new WaitForEndOfFrame();

        /// <summary>
        /// Canvas-local position of the latest press, written by the input handlers just before an
        /// effect starts.
        /// </summary>
        Vector2 touchPosition   = Vector3.zero;
        int particleCount       = 0;        
        
        /// <summary>
        /// Unscaled seconds the current press has stayed still; reset to zero on a new press, on
        /// movement or on release.
        /// </summary>
        float holdTime          = 0f;        
        /// <summary>
        /// Set once the hold effect has played or the press has ended, so each press plays the hold
        /// effect at most once.
        /// </summary>
        bool completedHold      = false;
        bool isHolding          = false;
        bool isTapped           = false;
        
        void Start()
        {
            // Fails at Start, before the pool is built, since every effect clones or reuses this
            // image.
            if(imagePrefab == null)
                throw new UnityException($"{this} expecting a UI.Image component.");
             
            canvas          = GetComponent<Canvas>();
            rectTransform   = canvas.GetComponent<RectTransform>();
            
            // Working copy, so CreatePool can lower it when the prefab is reused without changing
            // the serialized setting.
            particleCount   = maxParticleCount;
            holdTime        = 0f;

            CreatePool();
        }
        
        void Update()
        {
            TouchHandling();
            // The mouse is read only when no touch is active. OnHold runs after both handlers so
            // it sees this frame's state.
            if(Input.touchCount == 0)
                MouseHandling();
            OnHold();

            // Console.
            DebugConsole();
        }

        void CreatePool()
        {
            imagePool = new Stack<Image>();
            
            // Add pre-instantiated image to pool.
            if(imagePrefab.transform.parent == transform)
            {
                imagePool.Push(imagePrefab);
                imagePrefab.gameObject.SetActive(false);
                particleCount--;
            }

            // Instantiate extra images based on settings.
            for(int i = 0; i < particleCount; i++)
            {
                Image image = Instantiate(imagePrefab);

                // Reparent.
                image.transform.SetParent(transform);

                // Add to pool.
                imagePool.Push(image);
                image.gameObject.SetActive(false);
            }
        }

        void PushToPool(Image image)
        {
            imagePool.Push(image);
        }
        
        void TouchHandling()
        {
            // Only finger 0 is tracked as a hold gesture; any other finger can only start a tap
            // effect and clears isHolding.
            for(int i = 0; i < Input.touchCount; i++)
            {
                var currentTouch = Input.GetTouch(i);

                // Track a single touch as a gesture.
                if(currentTouch.fingerId == 0)
                {
                    // Evaluate the current state of this touch.
                    switch(currentTouch.phase)
                    {
                        // Feedback on Initial Touch
                        case TouchPhase.Began:
                            // Screen position is converted into the canvas rect's local space, so
                            // it can be used directly as the image's anchoredPosition.
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, currentTouch.position, canvas.worldCamera, 
                                out touchPosition);
                            OnTap();
                            
                            isHolding       = true;
                            completedHold   = false;
                            holdTime        = 0f;
                            break;

                        // Track the touch
                        case TouchPhase.Stationary:
                            // Stationary keeps the hold alive, so holdTime keeps growing across
                            // frames; a Moved phase sets isHolding false and holdTime drops back
                            // to zero.
                            isHolding       = true;
                            break;

                        // Track the touch after movement.
                        case TouchPhase.Moved:
                            isHolding       = false;
                            break;

                        // End gesture
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:
                            isHolding       = false;
                            completedHold   = true;
                            break;
                    }

                    // Track time only if holding.
                    holdTime = isHolding ? holdTime + Time.unscaledDeltaTime : 0f;
                }
                
                // Do we have more than one touch?
                else
                {
                    if(currentTouch.phase == TouchPhase.Began)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, currentTouch.position, canvas.worldCamera, 
                            out touchPosition);
                        
                        OnTap();
                    }
                    
                    // Clearing isHolding stops OnHold this frame unless finger 0 is handled later
                    // in the loop and sets it again.
                    isHolding = false;
                }
            }
        }

        /// <summary>
        /// On touch devices Unity can also emulate mouse events, so these checks run only while no
        /// touch is active.
        /// </summary>
        void MouseHandling()
        {
            // Track the mouse with hold time.
            if(Input.GetMouseButton(0) && isHolding)
            {
                // holdTime grows only while the button stays down and no movement has cleared
                // isHolding.
                holdTime += Time.unscaledDeltaTime;
            }

            // Stop on mouse up.
            if(Input.GetMouseButtonUp(0))
            {
                // Release is checked before press, so a release and a new press in the same frame
                // end with a fresh hold.
                holdTime        = 0f;
                isHolding       = false;
                completedHold   = true;
            }

            // Play tap effect on mouse down.
            if(Input.GetMouseButtonDown(0))
            {
                isHolding       = true;
                completedHold   = false;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, canvas.worldCamera, 
                    out touchPosition);
                
                OnTap();
            }

            // Stop when moving.
            if(Input.GetAxis("Mouse X") != 0f || Input.GetAxis("Mouse Y") != 0f)
            {
                // Any mouse motion cancels the hold, including on the frame of the press, so only
                // a still cursor builds up holdTime.
                isHolding = false;
                holdTime  = 0f;
            }
        }
        
        void OnTap()
        {
            // With the pool empty, the tap is dropped without an effect.
            if(imagePool.Count > 0)
            {
                var image = imagePool.Pop();
                StartCoroutine(PlayTouchEffect(image, touchPosition, PushToPool));
            }
        }
        
        void OnHold()
        {
            // Fires after half a second of stillness. For example, at 60 frames per second that is
            // about 30 still frames, and then only once per press.
            if(holdTime >= 0.5f && isHolding && !completedHold)
            {
                // Update position.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, canvas.worldCamera, 
                    out touchPosition);

                // If no image is free, the flags are left as they are, so the hold effect is tried
                // again next frame while the press stays still.
                if(imagePool.Count > 0)
                {
                    var image = imagePool.Pop();
                    StartCoroutine(PlayHoldEffect(image, touchPosition, PushToPool));

                    isHolding       = false;
                    completedHold   = true;
                }
            }
        }

        /// <summary>
        /// Each frame, lerps from the current alpha and scale toward the target by
        /// time/tapDuration, so the change builds up. With tapDuration 0.75 and time 0.375, alpha
        /// halves that frame. The first frame has t = 0, so the image starts at full tapColor and
        /// scale 1.
        /// </summary>
        IEnumerator PlayTouchEffect(Image image, Vector3 pos, System.Action<Image> callback = null)
        {
            // Make sure we don't divide by zero.
            if(tapDuration == 0)
                tapDuration = 0.01f;

            image.gameObject.SetActive(true);
            image.rectTransform.anchoredPosition = pos;
            
            image.rectTransform.localScale = Vector3.one;
            image.color = tapColor;

            Color col = image.color;
            Vector3 scale = image.rectTransform.localScale;

            float time = 0;
            while(time < tapDuration)
            {
                col.a = Mathf.Lerp(col.a, 0, time / tapDuration);
                scale = Vector3.Lerp(scale, Vector3.one * tapScale, time / tapDuration);

                image.color = col;
                image.rectTransform.localScale = scale;

                time += Time.unscaledDeltaTime;

                yield return waitForFrame;
            }

            // The image is hidden before it returns to the pool, so a pooled image is always
            // inactive.
            image.gameObject.SetActive(false);

            // Restore image to pool.
            callback(image);
        }
        
        IEnumerator PlayHoldEffect(Image image, Vector3 pos, System.Action<Image> callback = null)
        {
            // Make sure we don't divide by zero.
            if(tapDuration == 0)
                tapDuration = 0.01f;

            image.gameObject.SetActive(true);
            image.rectTransform.anchoredPosition = pos;
            
            image.rectTransform.localScale = Vector3.one;
            image.color = holdColor;

            Color col = image.color;
            Vector3 scale = image.rectTransform.localScale;

            float time = 0;
            while(time < holdDuration)
            {                
                // Log of a time below one second is negative and clamps to 0, so alpha stays fixed
                // for the first second. At time 2, alphaTime is about 0.69, and with holdDuration
                // 3, about 23% of the remaining alpha goes that frame. The scale factor time*3
                // reaches 1 after a third of a second, after which the scale equals holdScale.
                float alphaTime = Mathf.Clamp(Mathf.Log(time), 0f, 1f);

                // Color feedback.
                col.a = Mathf.Lerp(col.a, 0, alphaTime / holdDuration);
                
                // Scale feedback.
                scale = Vector3.Lerp(scale, Vector3.one * holdScale, Mathf.Clamp(time * 3f, 0f, 1f));

                image.color = col;
                image.rectTransform.localScale = scale;

                time += Time.unscaledDeltaTime;

                yield return waitForFrame;
            }

            // Hide image
            image.gameObject.SetActive(false);
        
            // Restore image to pool.
            if(callback != null)
                callback(image);
        }

        /// <summary>
        /// Sets the flag to the opposite of the panel's current state, or to false when no panel is
        /// assigned; DebugConsole applies it on the next Update.
        /// </summary>
        public void ToggleDebugConsole()
        {
            enableDebugPanel = debugPanel != null && !debugPanel.gameObject.activeSelf;
        }

        /// <summary>
        /// The panel is shown only when debugText is assigned, and it is hidden as soon as
        /// enableDebugPanel is cleared.
        /// </summary>
        void DebugConsole()
        {
            if(debugPanel == null)
                return;

            // Debug panel show-and-hide logic.
            if(debugPanel.activeSelf)
            {
                // Deactivate debug panel.
                if(!enableDebugPanel)
                {
                    debugPanel.SetActive(false);
                    return;
                }
                
                DebugConsoleOutput();
            }
            
            // Allow enabling in the inspector.
            else if(enableDebugPanel)
            {
                // Special handling when there's no debug text reference.
                if(debugText == null)
                    return;

                debugPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Rebuilds the whole text each frame from the current touch count, holdTime, and each
        /// touch's id, position and phase.
        /// </summary>
        void DebugConsoleOutput()
        {
            string output = string.Empty;

            if(Input.touchCount == 0)
            {
                output += "No touches!\n";
                output += $"HoldTime: {holdTime}";
            }
            else
            {
                output += $"TouchCount: {Input.touchCount}\n";
                output += $"HoldTime: {holdTime}\n\n";
                            
                for(int i = 0; i < Input.touchCount; i++)
                {
                    var currentTouch = Input.GetTouch(i);
                    
                    // Add spacing between info
                    if(i > 0)
                    {
                        output += "\n";
                    }

                    output += $"Touch ID: {currentTouch.fingerId}" +
                        $"\n\tPos: {currentTouch.position}" +
                        $"\n +\tPhase: {currentTouch.phase}";
                }
            }

            debugText.text = output;
        }
    }
}
