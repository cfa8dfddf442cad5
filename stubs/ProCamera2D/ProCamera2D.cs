// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): keeps camera targets and moves the main camera.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        readonly List<Transform> cameraTargets = new List<Transform>();

        public static ProCamera2D Instance
        {
            get { return FindObjectOfType<ProCamera2D>(); }
        }

        public void RemoveAllCameraTargets(float duration)
        {
            cameraTargets.Clear();
        }

        /// <summary>
        /// Influence and duration are ignored, and the kept targets never move the camera, whereas
        /// ProCamera2D follows them.
        /// </summary>
        public void AddCameraTarget(Transform targetTransform, float targetInfluenceH, float targetInfluenceV, float duration)
        {
            cameraTargets.Add(targetTransform);
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                cam.transform.position = new Vector3(cameraPos.x, cameraPos.y, cam.transform.position.z);
            }
        }
    }
}
