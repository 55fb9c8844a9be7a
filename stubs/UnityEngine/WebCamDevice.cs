// Stand-in for UnityEngine.WebCamDevice: a camera the device has.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal string m_Name;
        internal bool m_IsFrontFacing;

        public string name => m_Name;
        public bool isFrontFacing => m_IsFrontFacing;
        public bool isAutoFocusPointSupported => false;
    }
}
