// Stand-in for Unity's Input System package (not Unity): action assets read from their JSON form, and the keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset
    {
        private readonly List<InputActionMap> maps = new();

        /// <summary>
        /// Reads the maps and their actions; bindings are left to the host, which performs actions by name.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            foreach (var map in JsonDocument.Parse(json).RootElement.GetProperty("maps").EnumerateArray())
                asset.maps.Add(new InputActionMap(map.GetProperty("name").GetString(),
                    map.GetProperty("actions").EnumerateArray().Select(a => new InputAction(a.GetProperty("name").GetString()))));
            return asset;
        }

        public InputActionMap FindActionMap(string name) => maps.FirstOrDefault(m => m.name == name);
    }

    public class InputActionMap
    {
        private readonly List<InputAction> actions;
        public readonly string name;

        internal InputActionMap(string name, IEnumerable<InputAction> actions)
        {
            this.name = name;
            this.actions = actions.ToList();
        }

        public InputAction FindAction(string name) => actions.FirstOrDefault(a => a.name == name);
    }

    public class InputAction
    {
        public readonly string name;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed, canceled;

        internal InputAction(string name) => this.name = name;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>
        /// The host's side: the control is actuated with this value (a Vector2, or 1f for a button).
        /// </summary>
        public void Perform(object value)
        {
            if (enabled) performed?.Invoke(new CallbackContext(value));
        }

        public void Cancel()
        {
            if (enabled) canceled?.Invoke(new CallbackContext(null));
        }

        public readonly struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(object value) => this.value = value;

            public T ReadValue<T>() where T : struct => value is T t ? t : default;
        }
    }

    public class Keyboard
    {
        internal int pressedFrame = -1;
        public static Keyboard current { get; } = new();
        public KeyControl anyKey => new(this);

        /// <summary>
        /// The host's side: a key goes down during the next frame only.
        /// </summary>
        public void Press() => pressedFrame = Engine.frameCount + 1;
    }

    public class KeyControl
    {
        private readonly Keyboard keyboard;

        internal KeyControl(Keyboard keyboard) => this.keyboard = keyboard;

        public bool wasPressedThisFrame => keyboard.pressedFrame == Engine.frameCount;
    }
}
