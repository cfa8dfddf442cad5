// Stand-in for UnityEngine.UI (Unity's UI package): Selectable, Button, Slider and InputField as plain holders.
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        /// <summary>
        /// Clamps only; Unity also rounds for wholeNumbers and raises onValueChanged.
        /// </summary>
        void Set(float v)
        {
            m_Value = v < m_MinValue ? m_MinValue : (v > m_MaxValue ? m_MaxValue : v);
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}
