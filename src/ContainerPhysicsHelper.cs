/*
 * Pushes the Rigidbody with the velocity of whatever layer-11 object it is touching, so the body
 * moves along with that object while contact lasts.
 */
using UnityEngine;

public class ContainerPhysicsHelper : MonoBehaviour
{
    private Rigidbody rigidbody;
    private Transform target;
    private Vector3 lastPosition;

    void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if(target) {
            // Inside FixedUpdate, Time.deltaTime is the fixed step; for example, 0.01 units moved
            // over 0.02 s gives 0.5 units/s.
            var velocity = (target.position - lastPosition) / Time.deltaTime;

            // A squared speed of 0.05 is about 0.22 units/s, and slower movement leaves the body's
            // own velocity alone.
            if (velocity.sqrMagnitude > 0.05f) {
                rigidbody.velocity = velocity;
            }

            lastPosition = target.position;
        }
    }

    private void SetTarget(Transform target)
    {
        this.target = target;
        if(target) {
            lastPosition = target.position;
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.layer == 11) {
            SetTarget(col.gameObject.transform);
        }
    }

    private void OnCollisionExit(Collision col)
    {
        if(col.gameObject.layer == 11) {
            SetTarget(null);
        }
    }
}
