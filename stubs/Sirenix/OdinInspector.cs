// Stand-in for Odin Inspector (Sirenix): the serialized bases and the inspector attribute that src/ names.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }

    public class SerializedScriptableObject : ScriptableObject { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DictionaryDrawerSettings : Attribute
    {
        public string KeyLabel;
        public string ValueLabel;
    }
}
