// Stand-in for Unity's packages (not Unity): events, UI, pointer events, video, 2D lights, TextMesh Pro and Cinemachine.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    /// <summary>
    /// Listeners added or removed during Invoke take part from the next Invoke on.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        private readonly List<Action> listeners = new();

        public void AddListener(Action call) => listeners.Add(call);
        public void RemoveListener(Action call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T> : UnityEventBase
    {
        private readonly List<Action<T>> listeners = new();

        public void AddListener(Action<T> call) => listeners.Add(call);
        public void RemoveListener(Action<T> call) => listeners.Remove(call);

        public void Invoke(T value)
        {
            foreach (var call in listeners.ToArray()) call(value);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        private float value_;
        public UnityEvent<float> onValueChanged = new();

        /// <summary>
        /// Setting a new value raises onValueChanged.
        /// </summary>
        public float value
        {
            get => value_;
            set
            {
                // Unity's Slider clamps the value to its minValue and maxValue, 0 to 1 by default,
                // and can round to whole numbers. This stub does neither, so it stores and raises
                // any float.
                if (value_ == value) return;
                value_ = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_InputField : MonoBehaviour { }
}

namespace Unity.Cinemachine
{
    /// <summary>
    /// After each frame's updates, moves itself and the main camera to the Follow target's x and y.
    /// </summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow;

        /// <summary>
        /// The real package eases toward the target with the PositionComposer's Damping and keeps
        /// it inside the Confiner2D's BoundingShape2D. This stub snaps straight to Follow's x and
        /// y, reads neither component, and moves Camera.main itself.
        /// </summary>
        private void LateUpdate()
        {
            if (Follow == null) return;
            foreach (var t in new[] { transform, Camera.main?.transform })
                if (t != null) t.position = new Vector3(Follow.position.x, Follow.position.y, t.position.z);
        }
    }

    public class CinemachineConfiner2D : MonoBehaviour
    {
        public Collider2D BoundingShape2D;
    }

    public class CinemachinePositionComposer : MonoBehaviour
    {
        public Vector3 Damping = new(1, 1, 1);
    }
}
