// Stand-in for Cinemachine: virtual cameras with Follow/LookAt, and a brain on the Unity camera that
// each LateUpdate places its transform behind the live virtual camera's Follow target and aims at LookAt.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        internal static readonly List<CinemachineVirtualCameraBase> enabledCameras = new List<CinemachineVirtualCameraBase>();

        [SerializeField] private Transform m_Follow;
        [SerializeField] private Transform m_LookAt;
        [SerializeField] private int m_Priority = 10;

        public Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
        public int Priority { get { return m_Priority; } set { m_Priority = value; } }

        /// <summary>Where the camera sits relative to Follow, turned with Follow's heading.</summary>
        public Vector3 followOffset = new Vector3(0f, 3f, -10f);

        // The latest enabled camera wins a tie of priority, as in Cinemachine.
        protected virtual void OnEnable() { enabledCameras.Remove(this); enabledCameras.Add(this); }
        protected virtual void OnDisable() { enabledCameras.Remove(this); }

        internal void UpdateState()
        {
            if (Follow != null)
            {
                Vector3 heading = Vector3.ProjectOnPlane(Follow.forward, Vector3.up);
                Vector3 offset = heading.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(heading, Vector3.up) * followOffset : followOffset;
                transform.position = Follow.position + offset;
            }
            if (LookAt != null)
                transform.LookAt(LookAt);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineVirtualCameraBase ActiveVirtualCamera
        {
            get
            {
                CinemachineVirtualCameraBase live = null;
                CinemachineVirtualCameraBase.enabledCameras.RemoveAll(c => c == null);
                foreach (CinemachineVirtualCameraBase c in CinemachineVirtualCameraBase.enabledCameras)
                {
                    if (c.isActiveAndEnabled && (live == null || c.Priority >= live.Priority))
                        live = c;
                }
                return live;
            }
        }

        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = ActiveVirtualCamera;
            if (live == null)
                return;
            live.UpdateState();
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
