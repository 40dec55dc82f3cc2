// Stand-in for Unity's UI pieces the scripts use: CanvasGroup, Image, Button, Scrollbar, Mask and
// the UnityEvent listeners behind them. Nothing is drawn; a button is pressed by invoking onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in mListeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mListeners.ToArray()) a(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Scrollbar : Behaviour
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float mValue;
        public float size;
        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>Setting a new value tells the listeners.</summary>
        public float value
        {
            get { return mValue; }
            set
            {
                // This stub does not clamp, so any float is stored and sent to listeners; Unity's
                // Scrollbar holds the value to the range 0 to 1.
                if (mValue == value) return;
                mValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Mask : Behaviour { }
}
