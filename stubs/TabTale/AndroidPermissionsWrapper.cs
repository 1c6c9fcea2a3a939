// Stand-in for the Android permissions plug-in (device side): a permission is granted only when
// the device's user allows it on request; the answer comes back through
// OnRequestPermissionsResultEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public class AndroidPermissionsWrapper
    {
        static AndroidPermissionsWrapper s_Instance;

        static AndroidPermissionsWrapper()
        {
            UnityEngine.EngineLoop.Resetting += () => s_Instance = null;
        }

        public static AndroidPermissionsWrapper Instance
        {
            get { return s_Instance ?? (s_Instance = new AndroidPermissionsWrapper()); }
        }

        readonly HashSet<string> m_Granted = new HashSet<string>();

        /// <summary>Whether the device's user allows what is asked.</summary>
        public bool UserAllows { get; set; }

        public event Action<string[], bool[]> OnRequestPermissionsResultEvent;

        public bool CheckSelfPermission(string permission) { return m_Granted.Contains(permission); }

        public bool ShouldShowRequestPermissionRationale(string permission) { return false; }

        public void RequestPermissions(string[] permissions)
        {
            if (UserAllows)
                foreach (string p in permissions) m_Granted.Add(p);
            OnRequestPermissionsResultEvent?.Invoke(permissions, permissions.Select(CheckSelfPermission).ToArray());
        }
    }
}
