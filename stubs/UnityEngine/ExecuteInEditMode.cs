// Stand-in for UnityEngine.ExecuteInEditMode: lets a script run in the editor; no effect here (no editor).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
