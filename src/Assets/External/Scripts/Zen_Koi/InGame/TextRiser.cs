/*
 * Shows one message at a time on a UI Text that fades in while rising, rests, then fades out while
 * rising further. Update picks each phase from the time since the message started. Display is the
 * static entry point: it creates the shared queue and forwards to the single instance recorded in
 * Awake, or queues the message if there is none. Initialise starts a message when the object is
 * hidden and queues it otherwise. When a run completes, Update hides the object and starts the
 * next queued message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class TextRiser : MonoBehaviour
{
    /// <summary>
    /// This is anchorMax.y at rest. A message rises from 0.645 to 0.737 while fading in and to
    /// 0.829 while fading out.
    /// </summary>
    const float REST_Y = 0.645f + 0.092f;
    const float REST_SECONDS = 4;
    const float FADE_IN_RISE_Y = 0.092f;
    const float FADE_OUT_RISE_Y = 0.092f;
    const float FADE_IN_SECONDS = 2;
    const float FADE_OUT_SECONDS = 2;
    
    Text _textField;
    RectTransform _rectTransform;
    float _anchorHeight;

    enum STATE
    {
        In,
        Rest,
        Out,
        Complete
    }

    static TextRiser _obj;

    float _startTime;
    STATE _state;
    static Queue<string> RiserQueue = null;

    // Use this for initialization
    void Awake()
    {
        _obj = this;
        _textField = gameObject.GetComponent<Text>();
        _rectTransform = gameObject.GetComponent<RectTransform>();
        _anchorHeight = _rectTransform.anchorMax.y  - _rectTransform.anchorMin.y;
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeSelf == false)
            return;

        float time = Time.time;
        float dt = time - _startTime;
        // Phase by elapsed seconds: 0–2 fade in, 2–6 rest, 6–8 fade out, 8 and later complete.
        if (dt < FADE_IN_SECONDS)
        {
            if ( _state != STATE.In)
            {
                _state = STATE.In;
            }

            float f = dt / FADE_IN_SECONDS;
            // This is a sine ease-out. At dt=1, f=sin(π/4)≈0.707, so alpha is about 0.707 and the
            // anchor is about 0.737−0.293·0.092≈0.710.
            f = Mathf.Sin(f * Mathf.PI * 0.5f);
            alpha = f;
            anchorY = REST_Y - (1 - f) * FADE_IN_RISE_Y;
        }
        else if (dt < FADE_IN_SECONDS + REST_SECONDS)
        {
            if (_state != STATE.Rest)
            {
                _state = STATE.Rest;
                alpha = 1;
                anchorY = REST_Y;
            }
        }
        else if (dt < FADE_IN_SECONDS + REST_SECONDS + FADE_OUT_SECONDS)
        {
            if (_state != STATE.Out)
            {
                _state = STATE.Out;
            }

            float f = (dt - FADE_IN_SECONDS - REST_SECONDS) / FADE_OUT_SECONDS;
            // This is a cosine ease-in. At dt=7, f=1−cos(π/4)≈0.293, so alpha is about 0.707 and
            // the anchor is about 0.764.
            f = 1 - Mathf.Cos(f * Mathf.PI * 0.5f);
            alpha = 1 - f;
            anchorY = REST_Y + f * FADE_OUT_RISE_Y;
        }
        else
        {
            if (_state != STATE.Complete)
            {
                _state = STATE.Complete;
                alpha = 0;
                // The object must be hidden before dequeuing, because Initialise only starts a
                // message on an inactive object and would otherwise just requeue it.
                gameObject.SetActive(false);
                if (RiserQueue.Count > 0)
                {
                    string message = RiserQueue.Dequeue();
                    Initialise(message);
                }
            }
        }
    }

    float anchorY {
        get { return _rectTransform.anchorMax.y; }
        set
        {
            Vector2 anchorMax = _rectTransform.anchorMax;
            Vector2 anchorMin = _rectTransform.anchorMin;
            anchorMax.y = value;
            // The minimum anchor follows the maximum by the height measured in Awake, so the text
            // moves without resizing.
            anchorMin.y = value - _anchorHeight;
            _rectTransform.anchorMax = anchorMax;
            _rectTransform.anchorMin = anchorMin;
        }
    }

    float alpha {
        get { return _textField.color.a; }
        set
        {
            Color c = _textField.color;
            c.a = Mathf.Clamp01(value);
            _textField.color = c;
        }
    }

    public void Initialise(string inMessage)
    {
        if (gameObject.activeSelf == true)
        {
            // A message already showing makes new ones wait in the queue.
            RiserQueue.Enqueue(inMessage);
        }
        else
        {
            _startTime = Time.time;
            _state = STATE.In;
            _textField.text = inMessage;
            anchorY = REST_Y - FADE_IN_RISE_Y;
            alpha = 0;
            gameObject.SetActive(true);

            AudioClass.Play("Zen_UI_Text", 0f, 0, 1f, false);
        }
    }

    static public void Display(string inMessage)
    {
        // The queue is created lazily here, so Initialise relies on Display having been called
        // first.
        if (TextRiser.RiserQueue == null)
        {
            TextRiser.RiserQueue = new Queue<string>();
        }

        if (_obj != null)
        {
            _obj.Initialise(inMessage);
        }
        else
        {
            // Messages sent before Awake wait here and are started only when a displayed message
            // reaches Complete.
            TextRiser.RiserQueue.Enqueue(inMessage);
        }
    }

    static public void DestroyAll()
    {
    }
}
