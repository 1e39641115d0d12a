/*
 * Spins a rigidbody wheel with torque from the up and down arrow keys and feeds its spin rate to a
 * material's motion amount.
 */
using UnityEngine;

/**
 * This class handles the example wheel spinning.
 */
public class ExampleWheelController : MonoBehaviour {
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    static class Uniforms {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

	void Start () {
        // Setup
	    m_Rigidbody = GetComponent<Rigidbody>();
	    // Raised so the wheel can spin far faster than Unity's default cap.
	    m_Rigidbody.maxAngularVelocity = 100f;
	}

    void Update() {
        // Torque
        if (Input.GetKey(KeyCode.UpArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        } else if (Input.GetKey(KeyCode.DownArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Motion vectors
        float motion = -m_Rigidbody.angularVelocity.x / 100f;
        if (motionVectorRenderer) {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motion, -0.25f, 0.25f));
        }
    }
}
