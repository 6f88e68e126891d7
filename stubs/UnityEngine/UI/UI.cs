// Stand-in for Unity UI (UnityEngine.UI): graphics and controls hold what the code sets, readable back.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    // Unity's UnityEvent<T0>: the listeners run in the order they were added.
    public class UnityEvent<T0>
    {
        private readonly List<System.Action<T0>> listeners = new List<System.Action<T0>>();

        public void AddListener(System.Action<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg) { foreach (var call in listeners.ToArray()) call(arg); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color { get => m_Color; set => m_Color = value; }

        // Unity gives the default UI material when none is set.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : (defaultMaterial ??= new Material());
            set => m_Material = value;
        }

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        // Sets the drawn alpha (Unity's CanvasRenderer alpha) to where the fade ends; no frames are drawn here.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable { }

    // As Unity: a new value, set by the control or by code, runs onValueChanged.
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();

        public virtual float value
        {
            get => m_Value;
            set
            {
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        public List<OptionData> options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public Events.UnityEvent<int> onValueChanged = new Events.UnityEvent<int>();

        // As Unity: ignored while there are no options, else kept inside the option list; a new value runs onValueChanged.
        public int value
        {
            get => m_Value;
            set
            {
                if (options.Count == 0 || value == m_Value) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                onValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<OptionData> options) => this.options.AddRange(options);

        // Closes the option list; no list is ever opened here (no event system), so there is nothing to close.
        public void Hide() { }
    }
}
