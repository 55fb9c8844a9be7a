// Stand-in for UnityEngine.SerializeField: marks a private field as saved with the object (Instantiate,
// JsonUtility and Resources honour it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
