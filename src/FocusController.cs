/*
 * Drives depth of field each late update. A ray of up to 10 units sets a smoothed focus distance,
 * and the shrink size picks aperture and focal length from curves.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class FocusController : MonoBehaviour {
    public LayerMask layerMask;
    public AnimationCurve aperture;
    public AnimationCurve focalLength;
    public float width = 0.5f;
    public float speed = 1f;

    private PostProcessingProfile profile;
    private Shrinking shrinking;
    private float vel;

    void Start () {
        profile = GetComponent<PostProcessingBehaviour>().profile;
        shrinking = GetComponentInParent<Shrinking>();
    }
	
	void LateUpdate () {
        RaycastHit hit;

        // When the ray hits nothing, the previous focus settings stay as they are.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 10f, layerMask)) {
            DepthOfFieldModel.Settings dofsettings = profile.depthOfField.settings;
            float hitDistance = Vector3.Distance(transform.position, hit.point);
            dofsettings.focusDistance = Mathf.SmoothDamp(dofsettings.focusDistance, hitDistance, ref vel, speed);
            float size = shrinking.GetSize();
            dofsettings.aperture = aperture.Evaluate(size);
            dofsettings.focalLength = focalLength.Evaluate(size);
            // The changed settings must be assigned back for the profile to use them.
            profile.depthOfField.settings = dofsettings;
        }
    }
}
