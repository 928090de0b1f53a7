// Stand-in of the Cinemachine camera add-on (not on this machine), written for this project from
// its callers: plain state holders for the FreeLook and virtual cameras (priority, targets, axis
// and lens settings) and the group composer's field-of-view range. Nothing here moves a camera.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>One input axis of a FreeLook camera.</summary>
    public struct AxisState
    {
        public float m_MaxSpeed;
        public bool m_InvertInput;
    }

    public struct LensSettings
    {
        public float FieldOfView;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int Priority { get; set; } = 10;
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        /// <summary>The pipeline stage of type T on this camera's object (null when it has none).</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase { return GetComponent<T>(); }
    }

    /// <summary>A camera that orbits its target on three rigs (top, middle, bottom), each a child virtual camera.</summary>
    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        static readonly string[] rigNames = { "TopRig", "MiddleRig", "BottomRig" };

        public AxisState m_XAxis;
        public AxisState m_YAxis;
        public LensSettings m_Lens;

        /// <summary>The i-th rig (0 top, 1 middle, 2 bottom), made as a child on first use.</summary>
        public CinemachineVirtualCamera GetRig(int i)
        {
            Transform rig = transform.Find(rigNames[i]);
            if (rig == null)
            {
                rig = new GameObject(rigNames[i]).transform;
                rig.SetParent(transform, false);
            }
            return rig.GetComponent<CinemachineVirtualCamera>() ?? rig.gameObject.AddComponent<CinemachineVirtualCamera>();
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineGroupComposer : CinemachineComponentBase
    {
        public float m_MinimumFOV;
        public float m_MaximumFOV;
    }
}
