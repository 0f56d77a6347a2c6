// Stand-in for TextMeshPro (TMPro, Unity package): text state only, no rendering; not the real TextMeshPro.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        /// <summary>
        /// A plain field here, with none of the relayout that TextMeshPro's text property triggers
        /// on set.
        /// </summary>
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text != value)
                {
                    m_Text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
