// Stand-in for UnityEngine.Camera: a perspective camera over the whole screen (Screen.width x Screen.height).
// Nothing is rendered (Render() does nothing). fieldOfView is vertical, in degrees (default 60); aspect is
// Screen.width / Screen.height. Camera.main is the first enabled Camera (in creation order) on an
// active GameObject whose tag is "MainCamera".
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        float m_Near = 0.3f;
        float m_Far = 1000f;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }

        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        public void Render() { }

        public static Camera main
        {
            get
            {
                foreach (Component c in Runtime.Components.ToArray())
                    if (c is Camera cam && !cam.m_Destroyed && cam.m_Enabled && cam.m_GameObject.tag == "MainCamera"
                        && cam.m_GameObject.activeInHierarchy)
                        return cam;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(m_FieldOfView * 0.5 * Math.PI / 180.0);

        /// <summary>Pixels (x right, y up from the bottom-left); z = distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            float th = TanHalf;
            float z = Math.Abs(l.z) < 1e-7f ? 1e-7f : l.z;
            float nx = l.x / (z * th * aspect), ny = l.y / (z * th);
            return new Vector3((nx * 0.5f + 0.5f) * Screen.width, (ny * 0.5f + 0.5f) * Screen.height, l.z);
        }

        /// <summary>A ray from the near plane through the pixel (z of the argument is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            float nx = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
            float ny = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
            float th = TanHalf;
            Vector3 local = new Vector3(nx * th * aspect, ny * th, 1f);
            Quaternion r = t.rotation;
            return new Ray(t.position + r * (local * m_Near), r * local);
        }
    }
}
