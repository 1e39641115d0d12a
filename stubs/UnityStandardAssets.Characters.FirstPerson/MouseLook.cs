// Stand-in for Standard Assets' MouseLook: turns the body (yaw) and camera (pitch, clamped) from the
// mouse axes, and keeps the cursor locked while the game has hidden it.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    [System.Serializable]
    public class MouseLook
    {
        public float XSensitivity = 2f;
        public float YSensitivity = 2f;
        public bool invertY = false;
        public bool clampVerticalRotation = true;
        public float MinimumX = -90f;
        public float MaximumX = 90f;
        public bool lockCursor = true;

        public void Init(Transform character, Transform camera)
        {
            // Starts within the allowed pitch range.
            if (camera != null && clampVerticalRotation)
            {
                float pitch = GetPitch(camera);
                camera.localRotation *= Quaternion.Euler(Mathf.Clamp(pitch, MinimumX, MaximumX) - pitch, 0f, 0f);
            }
        }

        public void LookRotation(Transform character, Transform camera)
        {
            Vector3 look = getLookRotation();

            // Works from the current rotations, so turns made elsewhere are kept.
            character.localRotation *= Quaternion.Euler(0f, look.y, 0f);

            if (camera != null)
            {
                float pitchChange = look.x;
                if (clampVerticalRotation)
                {
                    float pitch = GetPitch(camera);
                    pitchChange = Mathf.Clamp(pitch + look.x, MinimumX, MaximumX) - pitch;
                }
                camera.localRotation *= Quaternion.Euler(pitchChange, 0f, 0f);
            }

            UpdateCursorLock();
        }

        /// <summary>
        /// This frame's look change from the mouse as Euler angles: (pitch, yaw, 0). Positive pitch
        /// looks down, as for a transform's x angle.
        /// </summary>
        public Vector3 getLookRotation()
        {
            float yaw = Input.GetAxis("Mouse X") * XSensitivity;
            float pitch = -Input.GetAxis("Mouse Y") * YSensitivity;
            if (invertY)
            {
                pitch = -pitch;
            }
            return new Vector3(pitch, yaw, 0f);
        }

        public void UpdateCursorLock()
        {
            // Only re-applies a lock the game asked for (GameController hides the cursor when it
            // locks it), so a cursor shown for a menu stays free.
            if (lockCursor && !Cursor.visible)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        private static float GetPitch(Transform camera)
        {
            Vector3 forward = camera.localRotation * Vector3.forward;
            return -Mathf.Asin(Mathf.Clamp(forward.y, -1f, 1f)) * Mathf.Rad2Deg;
        }
    }
}
