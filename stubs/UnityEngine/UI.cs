// Stand-in for the Unity engine's UI (UnityEngine.UI) and its events (UnityEngine.Events): texts,
// images and buttons as plain state; a click is the host's call. Not Unity's code: written from the
// game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        /// <summary>A copy whose listeners on objects of a copied hierarchy call the copies instead, as Unity's persistent calls do.</summary>
        internal UnityEvent Copy(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (UnityAction call in listeners)
            {
                Object target = call.Target as Object;
                copy.listeners.Add(!ReferenceEquals(target, null) && map.ContainsKey(target)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map[target], call.Method)
                    : call);
            }
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
