/*
 * Lets the player focus, use and carry Interactables. A trigger sphere added in Start tracks
 * nearby Interactables. Each frame, UpdateFocus picks one by a forward ray or, failing that, by
 * smallest view angle with a clear line of sight, and SetFocus makes the unfocus and focus calls
 * and raises onFocusChange. Update turns the Use, Carry and toggle inputs into Use, PickUp and
 * Drop, while FixedUpdate calls Carry to steer the held body toward the interaction target by
 * velocity. The player's Shrinking size decides what can be used or carried, scales reach, and
 * slows movement while carrying.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Characters.FirstPerson;

public class Interactor : MonoBehaviour
{
    /// <summary>
    /// Base reach, which is also the trigger radius; the focus ray distance scales it by the
    /// shrinking scale, and the drop distance builds on that.
    /// </summary>
    public float maxInteractionDistance = 2f;
    public float maxInteractionAngle = 45f;
    public float forceMultiplier = 10;
    public Transform interactionTarget;
    public float surpressTorqueAmount = 0.99f;
    public LayerMask interactionLayers;
    private Interactable focusedObject;
    private Interactable carryingObject;
    private bool keyCarryToggle;
    /// <summary>
    /// Filled and emptied by the trigger callbacks; an Interactable with several colliders can
    /// appear once for each collider that enters.
    /// </summary>
    private List<Interactable> closeInteractables = new List<Interactable>();

    private Vector3 currentCarryRotation = Vector3.zero;
    public Shrinking shrinking;

    public InteractionEvent onUse;
    public InteractionEvent onFocusChange;
    public InteractionEvent onCarryChange;

    private CharacterController characterController;
    private FirstPersonController fpc;
    private bool lastInteractionPossible;
    private bool isPaused;

    // Use this for initialization
    void Start()
    {
        var col = gameObject.AddComponent<SphereCollider>();
        col.isTrigger = true;
        // The trigger sphere uses the unscaled distance, whatever the shrinking scale.
        col.radius = maxInteractionDistance;

        characterController = GetComponentInParent<CharacterController>();
        fpc = GetComponentInParent<FirstPersonController>();
        if(!shrinking) {
            shrinking = transform.GetComponentInParent<Shrinking>();
        }

        if(onUse == null) {
            onUse = new InteractionEvent();
        }

        if(onFocusChange == null) {
            onFocusChange = new InteractionEvent();
        }

        if(onCarryChange == null) {
            onCarryChange = new InteractionEvent();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs even while paused, when SetFocus clears the focus.
        UpdateFocus();

        if(isPaused) {
            return;
        }

        // One toggle press does at most one thing: use first, then drop, then toggle pickup, and
        // each step clears the flag.
        bool carryToggleDown = CustomInput.GetButtonDown("Combined Use") || CustomInput.GetButtonDown("Carry Toggle");

        // Use is chosen only if the focused object has a left-hand prompt.
        if(carryToggleDown && focusedObject && CanUse(focusedObject) && CanInteractLeft(focusedObject)) {
            carryToggleDown = false;
            Use(focusedObject);
        }

        if(carryToggleDown && carryingObject) {
            carryToggleDown = false;
            Drop();
        }

        if(focusedObject) {
            var canInteract = CanInteract(focusedObject);
            if(CustomInput.GetButtonDown("Use")) {
                Use(focusedObject);
            }
            if(CustomInput.GetButtonDown("Carry")) {
                PickUp(focusedObject);
            } else if(carryToggleDown) {
                if (CanCarry(focusedObject) || CanInteractRight(focusedObject)) {
                    // Toggle pickup sets keyCarryToggle so that Carry keeps holding the object
                    // without the Carry button.
                    keyCarryToggle = true;
                    PickUp(focusedObject);
                }
            }

            // When usability changes, for example when the player shrinks past a size threshold,
            // the focus handlers run again to refresh the prompts.
            if (lastInteractionPossible != canInteract) {
                ReFocus();
            }

            lastInteractionPossible = canInteract;
        }


        bool isRotating = CustomInput.GetButton("Rotate Object");

       
        // While Rotate Object is held, camera look is locked and the mouse movement turns the
        // carried object instead.
        if(isRotating && carryingObject) {
            fpc.LockRotation(isRotating && carryingObject);
        }
        if(isRotating && carryingObject) {
            var mouseLook = fpc.GetMouseLook();
            mouseLook.UpdateCursorLock();
            currentCarryRotation += fpc.GetMouseLook().getLookRotation();
        }
        if(!isRotating && carryingObject) {
            fpc.LockRotation(false);
        }
        // Releasing Carry drops the object even when it is held by the toggle.
        if(CustomInput.GetButtonUp("Carry") && carryingObject) {
            Drop();
        }
    }

    private void FixedUpdate()
    {
        Carry();
    }

    bool IsTooBig(Interactable target) {
        // Example: a threshold of 0.5 with a player size of 0.3 returns true, which refuses use
        // and carry; a threshold of -1 never returns true.
        return target.sizeThreshold != -1 && shrinking.GetSize() < target.sizeThreshold;
    }

    public bool CanInteract(Interactable target) {
        return CanUse(target) || CanCarry(target);
    }

    public bool CanUse(Interactable target) {
        // The size check uses the proxy's threshold when there is one.
        return target.CanBeUsed && !IsTooBig(target.proxy ?? target);
    }

    public bool CanInteractLeft(Interactable target) {
        return !string.IsNullOrEmpty(target.actionDescriptionLeft);
    }

    public bool CanInteractRight(Interactable target) {
        return !string.IsNullOrEmpty(target.actionDescriptionRight);
    }

    void Use(Interactable interactable) {
        if(!CanUse(interactable)) {
            return;
        }
        // Listeners receive the proxy when one is set, and they run before the object's own use
        // handlers. So Container.OnInteractorUse sees states before this use changes them.
        onUse.Invoke(this, interactable.proxy ?? interactable);
        interactable.OnUse(this);
        // Fires so that listeners reread the prompts, which may have changed.
        onFocusChange.Invoke(this, interactable);
    }

    public bool CanCarry(Interactable target) {
        return target.canBePickedUp && !IsTooBig(target);
    }

    public void PickUp (Interactable obj){
        // Passes when the focused object is carryable or obj has a right-hand prompt.
        if(!CanCarry(focusedObject) && !CanInteractRight(obj)) {
            return;
        }

        if(carryingObject) {
            Drop();
        }

        // This may be a different body from obj's own, for example one supplied by a Processor.
        Rigidbody rigidbody = obj.GetPickedUpObject();
        if(!rigidbody) {
            return;
        }

        // Gravity stays off until Drop turns it back on.
        rigidbody.useGravity = false;
        carryingObject = rigidbody.GetComponent<Interactable>();
        onCarryChange.Invoke(this, rigidbody.GetComponent<Interactable>());
        rigidbody.GetComponent<Interactable>().OnPickUp(this);
        obj.OnFocus(this);
        onFocusChange.Invoke(this, obj);
    }

    public void Drop(){
        if(!carryingObject) {
            return;
        }
        // Revert anything we've done to the picked objec
        Rigidbody rigidbody = carryingObject.GetComponent<Rigidbody>();
        // If the carried object has lost its Rigidbody, it stays recorded as carried.
        if(!rigidbody) {
            return;
        }
        rigidbody.useGravity = true;
        carryingObject.OnDrop();
        carryingObject = null;
        onCarryChange.Invoke(this, null);
        // Undoes the slowdown that Carry applied.
        fpc.movementMultiplier = 1;
        ReFocus();
        keyCarryToggle = false;
        currentCarryRotation = Vector3.zero;
        fpc.LockRotation(false);

    }

    void Carry(){
        if(carryingObject == null) {
            return;
        }
        // Drops when the player's size no longer allows carrying, or when Carry is not held and
        // the toggle is not set.
        if(!CanCarry(carryingObject) || (!CustomInput.GetButton("Carry") && !keyCarryToggle)) {
            Drop();
            return;
        }
        Rigidbody toMove = carryingObject.GetComponent<Rigidbody>();
        if(!toMove) {
            return;
        }
        var diff = GetCurrentInteractionCenter() - carryingObject.transform.position;
        // Velocity follows the player plus a spring-like pull; for example, a 0.2 m gap with
        // forceMultiplier 10 adds 2 m/s toward the target.
        toMove.velocity = characterController.velocity + diff * forceMultiplier;
        toMove.angularVelocity = Vector3.zero;
        var rot = characterController.transform.rotation;
        rot *= Quaternion.Euler(currentCarryRotation);
        if(carryingObject.carryRotation != Vector3.zero) {
            rot *= Quaternion.Euler(carryingObject.carryRotation);
        }
        // Each step eases about 5·deltaTime of the remaining rotation instead of snapping to it.
        carryingObject.transform.rotation = Quaternion.Slerp(carryingObject.transform.rotation, rot, Time.deltaTime * 5);
        // Example: reach 2, scale 0.5 and an offset of length 0.3 allow a gap of 1.6 before the
        // object is dropped.
        var maxDist = maxInteractionDistance * shrinking.GetScale() + carryingObject.carryOffset.magnitude * 2;

        // The multiplier runs linearly from minVelocityWhileHolding at the object's size threshold
        // to 1 at the start size; for example, min 0.3, threshold 0, start size 1 and size 0.5
        // give 0.3 + 0.7·0.5 = 0.65.
        fpc.movementMultiplier = carryingObject.minVelocityWhileHolding + // min multipl
            (1 - carryingObject.minVelocityWhileHolding) * (shrinking.GetSize() - carryingObject.sizeThreshold) / (shrinking.GetStartSize() - carryingObject.sizeThreshold); // size multipl

        if(diff.magnitude > maxDist) {
            Drop();
        }
    }

    void UpdateFocus(){
        if(closeInteractables.Count == 0) {
            SetFocus(null);
            return;
        }
        var maxDist = maxInteractionDistance * shrinking.GetScale();
        RaycastHit hit;
        if(Physics.Raycast(transform.position, transform.forward, out hit, maxDist, interactionLayers)) {
            var hitObj = hit.collider.GetComponentInParent<Interactable>();
            // The object's pivot must also lie within reach, not just the point where the ray hit.
            if(hitObj && hitObj.CanBeFocused && Vector3.Distance(hitObj.transform.position, transform.position) <= maxDist) {
                SetFocus(hitObj);
                return;
            }
        }
        var maxAngle = maxInteractionAngle;
        // Because the comparison below is strict, an object exactly at maxInteractionAngle is
        // never picked.
        var minAngle = maxAngle;
        Interactable newObj = null;
        for(int i = 0; i < closeInteractables.Count; i++) {
            // The carried object is never a focus candidate.
            if(carryingObject == closeInteractables[i]) {
                continue;
            }

            var inter = closeInteractables[i];
            if(!inter) {
                Debug.LogWarning("This shouldn't happen. But it does. Sad.");
                continue;
            }

            var interFocus = inter.GetFocusPoint();
            var dirToInter = interFocus - transform.position;
            var angle = Vector3.Angle(transform.forward, dirToInter);
            if(angle > maxAngle) {
                continue;
            }
            RaycastHit hit2;
            // Line of sight counts as clear when the ray hits the candidate, its Interactable, or
            // one of its direct children; a ray that hits nothing keeps the candidate.
            if(Physics.Raycast(transform.position, dirToInter, out hit2, maxDist, interactionLayers)) {
                var hittedObject = hit2.collider.gameObject == inter.gameObject;
                if(!hittedObject) {
                    var hitObj = hit2.collider.GetComponentInParent<Interactable>();
                    if(!hitObj || hitObj != inter) {
                        var hittedChild = false;
                        foreach(Transform child in inter.transform) {
                            hittedChild = hittedChild || hit2.collider.gameObject == child.gameObject;
                        }
                        if(!hittedChild) {
                            continue;
                        }
                    }
                }
            }
            if(angle < minAngle && inter.CanBeFocused) {
                minAngle = angle;
                newObj = inter;
            }
        }

        SetFocus(newObj);
    }

    public void SetFocus(Interactable obj){
        if(obj == focusedObject){
            return;
        }
        if(isPaused) {
            // Pausing forces no focus, but the old focus is still unfocused below.
            obj = null;
        }
        if(focusedObject) {
            focusedObject.OnUnfocus(this);
        }
        focusedObject = obj;
        if(obj) {
            focusedObject.OnFocus(this);
            // Sets the baseline that Update uses to detect a change in usability.
            lastInteractionPossible = CanInteract(focusedObject);
        }
        onFocusChange.Invoke(this, obj);
    }

    public void ReFocus() {
        if(!focusedObject) {
            return;
        }
        // Runs the focus handlers again so that prompt text, such as Container's Open/Close, is
        // recomputed.
        focusedObject.OnFocus(this);
        onFocusChange.Invoke(this, focusedObject);
    }

    void OnTriggerEnter(Collider other){
        Interactable inter = other.gameObject.GetComponentInParent<Interactable>();
        if(inter) {
            closeInteractables.Add(inter);
        }
    }

    void OnTriggerExit(Collider other){
        // Prunes destroyed or deactivated entries first, working back to front so that removals
        // keep the remaining indices valid.
        for(int i = closeInteractables.Count -1; i >= 0; i--) {
            if(!closeInteractables[i] || !closeInteractables[i].gameObject || !closeInteractables[i].gameObject.activeInHierarchy) {
                closeInteractables.Remove(closeInteractables[i]);
            }
        }
        foreach(Interactable inter in closeInteractables){
            Interactable otherInter = other.gameObject.GetComponentInParent<Interactable>();
            if(otherInter == inter){
                closeInteractables.Remove(inter);
                // Only one entry is removed per exit, and the break ends enumeration before the
                // changed list could make the foreach throw.
                break;
            }
        }
    }

    private Vector3 GetCurrentInteractionCenter() {
        if(carryingObject) {
            // carryOffset is converted from this transform's local space into world space.
            return interactionTarget.position + transform.TransformDirection(carryingObject.carryOffset);
        }
        return interactionTarget.position;
    }

    public Interactable GetCarrying() {
        return carryingObject;
    }

    public void SetPaused(bool paused) {
        // While paused, Update skips all input handling, and SetFocus clears the focus on its next
        // change.
        isPaused = paused;
    }
}
