// Stand-in for UnityEngine (the Unity engine): Animator, keeping its parameters (no animation runs); a trigger raises its clip's event.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> m_Params = new Dictionary<int, float>();
        // The animation events of the clips triggers start (in Unity, data of the clip), kept through Instantiate.
        List<int> m_EventTriggers = new List<int>();
        List<string> m_EventFunctions = new List<string>();

        public void AddClipEvent(string trigger, string function)
        {
            m_EventTriggers.Add(StringToHash(trigger));
            m_EventFunctions.Add(function);
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char ch in name)
                    h = (h ^ ch) * 16777619;
                return h;
            }
        }

        /// <summary>
        /// Any id is kept and unset ones read 0; Unity warns about parameters its controller lacks.
        /// </summary>
        public void SetFloat(int id, float value) { m_Params[id] = value; }
        public float GetFloat(int id) { return m_Params.TryGetValue(id, out float v) ? v : 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetBool(int id, bool value) { SetFloat(id, value ? 1f : 0f); }
        public bool GetBool(int id) { return GetFloat(id) != 0f; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public void SetInteger(int id, int value) { SetFloat(id, value); }
        public int GetInteger(int id) { return (int)GetFloat(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        /// <summary>
        /// Fires the clip's event at once and stays set until reset; Unity fires it during
        /// playback, and transitions consume triggers.
        /// </summary>
        public void SetTrigger(int id)
        {
            SetBool(id, true);
            int clip = m_EventTriggers.IndexOf(id);
            if (clip >= 0)
                gameObject.SendMessage(m_EventFunctions[clip]);
        }
        public void ResetTrigger(int id) { SetBool(id, false); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
    }
}
