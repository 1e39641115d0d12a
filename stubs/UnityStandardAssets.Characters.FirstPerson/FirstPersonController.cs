// Stand-in for Standard Assets' FirstPersonController: walks the CharacterController from the game's
// input axes, turns with MouseLook and bobs the camera; no jumping, gravity or footstep sounds.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    [RequireComponent(typeof(CharacterController))]
    public class FirstPersonController : MonoBehaviour
    {
        public float walkSpeed = 5f;
        public float runSpeed = 10f;
        public MouseLook mouseLook = new MouseLook();
        public bool useHeadBob = true;
        public float headBobAmplitude = 0.05f;
        // Up-and-down cycles per unit walked at scale 1.
        public float headBobFrequency = 0.4f;
        public float movementMultiplier = 1;

        private CharacterController characterController;
        private Transform cameraTransform;
        private float scale = 1f;
        private bool isPaused;
        private bool isRotationLocked;
        private float headBobDistance;
        private float headBobOffset;

        void Awake()
        {
            characterController = GetComponent<CharacterController>();
        }

        void Start()
        {
            // Uses the first camera among its own children, not one on this object; the Standard
            // Assets controller takes Camera.main instead.
            Camera cam = GetComponentInChildren<Camera>();
            if (cam != null && cam.transform != transform)
            {
                cameraTransform = cam.transform;
            }
            mouseLook.Init(transform, cameraTransform);
        }

        /// <summary>
        /// Moves here every frame by Time.deltaTime, where the Standard Assets controller moves the
        /// CharacterController in FixedUpdate by Time.fixedDeltaTime.
        /// </summary>
        void Update()
        {
            Vector3 motion = Vector3.zero;

            if (!isPaused)
            {
                if (!isRotationLocked)
                {
                    mouseLook.LookRotation(transform, cameraTransform);
                }

                Vector2 input = new Vector2(CustomInput.GetAxis("Horizontal"), CustomInput.GetAxis("Vertical"));
                if (input.sqrMagnitude > 1f)
                {
                    input.Normalize();
                }

                // Running reads the game's "Run" button through CustomInput, where Standard Assets
                // checks the left Shift key.
                float speed = (CustomInput.GetButton("Run") ? runSpeed : walkSpeed) * scale * movementMultiplier;
                Vector3 forward = Flatten(transform.forward);
                Vector3 right = Flatten(transform.right);
                motion = (forward * input.y + right * input.x) * speed * Time.deltaTime;
            }

            // Also called with no motion, so the controller's velocity drops to zero.
            characterController.Move(motion);
            UpdateHeadBob(motion.magnitude);
        }

        public void ChangePaused(bool paused)
        {
            isPaused = paused;
        }

        public void SetMouseSensitivity(float sensitivity)
        {
            mouseLook.XSensitivity = sensitivity;
            mouseLook.YSensitivity = sensitivity;
        }

        public void SetMouseInvertY(bool invertY)
        {
            mouseLook.invertY = invertY;
        }

        public void SetUseHeadBop(bool useHeadBop)
        {
            useHeadBob = useHeadBop;
        }

        public void SetScale(float scale)
        {
            this.scale = scale;
        }

        public void LockRotation(bool locked)
        {
            isRotationLocked = locked;
        }

        public MouseLook GetMouseLook()
        {
            return mouseLook;
        }

        public float GetWalkSpeed()
        {
            return walkSpeed * scale;
        }

        private static Vector3 Flatten(Vector3 direction)
        {
            direction.y = 0f;
            return direction.sqrMagnitude > 0f ? direction.normalized : Vector3.zero;
        }

        private void UpdateHeadBob(float distance)
        {
            if (cameraTransform == null)
            {
                return;
            }

            float offset = 0f;
            if (useHeadBob && distance > 0f)
            {
                // Distance in units of the player's size, so the rhythm stays the same at any scale.
                headBobDistance += scale > 0f ? distance / scale : 0f;
                offset = Mathf.Sin(headBobDistance * headBobFrequency * 2f * Mathf.PI) * headBobAmplitude * scale;
            }
            else
            {
                headBobDistance = 0f;
            }

            // Moves by the change in offset only, so the camera comes back to its own height.
            if (offset != headBobOffset)
            {
                Vector3 position = cameraTransform.localPosition;
                position.y += offset - headBobOffset;
                cameraTransform.localPosition = position;
                headBobOffset = offset;
            }
        }
    }
}
