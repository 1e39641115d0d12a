/*
 * Lets an Interactor focus, use and carry an object, and raises UnityEvents that components such
 * as Container and Lockable listen to. The usable and focusable flags, and the focus and use
 * calls, are forwarded to an optional proxy Interactable. The proxy's action descriptions are then
 * copied back, so prompts show the proxy's text. Picking up lightens the Rigidbody and moves every
 * collider gathered in Awake onto the carry layer. Dropping restores mass and layer and reshapes
 * the throw velocity from the player's shrinking progress.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityStandardAssets.Characters.FirstPerson;

[Serializable]
public class InteractionEvent : UnityEvent<Interactor, Interactable> { }

public class Interactable : MonoBehaviour {
    [SerializeField] private bool canBeUsed = true;
    [SerializeField] private bool canBeFocused = true;
    /// <summary>
    /// With a proxy set, reads and writes go to the proxy and the local field is left untouched.
    /// </summary>
    public bool CanBeUsed {
        get {
            if(proxy) {
                return proxy.CanBeUsed;
            }
            return canBeUsed;
        }
        set {
            if(proxy) {
                proxy.CanBeUsed = value;
            } else {
                canBeUsed = value;
            }
        }
    }
    public bool CanBeFocused {
        get {
            if(proxy) {
                return proxy.CanBeFocused;
            }
            return canBeFocused;
        }
        set {
            if(proxy) {
                proxy.CanBeFocused = value;
            } else {
                canBeFocused = value;
            }
        }
    }

    private Renderer[] renderers;
    public Interactable proxy;

    public string description;
    public string actionDescriptionLeft;
    public string actionDescriptionRight;
    /// <summary>
    /// A value of -1 turns off the size check in Interactor.IsTooBig; any other value is the player
    /// size below which using or carrying is refused.
    /// </summary>
    public float sizeThreshold = -1;
    /// <summary>
    /// This is the lower bound of the player's movement multiplier while the object is carried, as
    /// used in Interactor.Carry.
    /// </summary>
    public float minVelocityWhileHolding = 0.3f;
    public Transform focusPoint;
    public bool canBePickedUp = false;
    /// <summary>
    /// Local-space offset from the Interactor's interaction target where a carried object is held.
    /// </summary>
    public Vector3 carryOffset = Vector3.zero;
    public Vector3 carryRotation = Vector3.zero;
    private Color colorNormal;
    private bool hasNormalColor;
    private Color colorCurrent;
    private Rigidbody rigidbody;
    private float originalMass;
    private bool isFocused;
    private Collider[] colliders;
    /// <summary>
    /// Layer given to the object and to each gathered collider's object while it is carried.
    /// </summary>
    private const int CARRY_LAYER = 10;
    private int defaultLayer;

    
    public InteractionEvent onFocus;
    public InteractionEvent onUnfocus;
    public InteractionEvent onUse;
    public InteractionEvent onPickUp;
    public InteractionEvent onDrop;

    private void Awake() {
        // Missing events are created here so that listeners added in other components' Start
        // methods have an object to attach to.
        if(onFocus == null) {
            onFocus = new InteractionEvent();
        }

        if(onUnfocus == null) {
            onUnfocus = new InteractionEvent();
        }

        if(onUse == null) {
            onUse = new InteractionEvent();
        }

        if(onPickUp == null) {
            onPickUp = new InteractionEvent();
        }

        if(onDrop == null) {
            onDrop = new InteractionEvent();
        }

        // Colliders are gathered only once, so any collider added later keeps its own layer on
        // pickup.
        colliders = GetComponentsInChildren<Collider>();
        // Captured before any pickup so that dropping can restore it.
        defaultLayer = gameObject.layer;
    }
    // Use this for initialization
    void Start() {
        rigidbody = GetComponent<Rigidbody>();
        if(rigidbody) {
            originalMass = rigidbody.mass;
        }
        renderers = GetComponentsInChildren<MeshRenderer>();
        // Unless set before, e.g. by an Ingredient's config, only the first renderer's colour is
        // kept as the normal colour; without renderers it is white.
        if (!hasNormalColor)
            colorNormal = renderers.Length > 0 ? renderers[0].material.color : Color.white;
        colorCurrent = colorNormal;
    }

    public void OnFocus(Interactor sender) {
        // Reads the local field, not the proxy-forwarding property.
        if(!canBeFocused) {
            actionDescriptionLeft = string.Empty;
            actionDescriptionRight = string.Empty;
        }
        // Local handlers run before the proxy's, so with a proxy set, the proxy's descriptions
        // overwrite whatever was set here.
        onFocus.Invoke(sender, this);
        if(proxy) {
            proxy.OnFocus(sender);
            actionDescriptionLeft = proxy.actionDescriptionLeft;
            actionDescriptionRight = proxy.actionDescriptionRight;
        }
    }
    public void OnUnfocus(Interactor sender) {
        onUnfocus.Invoke(sender, this);
        if(proxy) {
            proxy.OnUnfocus(sender);
        }
    }

    public void OnUse(Interactor sender) {
        // Checks the proxy's flag when there is one, as a Lockable sets it there.
        if(!CanBeUsed) { return; }
        onUse.Invoke(sender, this);
        if(proxy) {
            proxy.OnUse(sender);
            actionDescriptionLeft = proxy.actionDescriptionLeft;
            actionDescriptionRight = proxy.actionDescriptionRight;
        }
    }

    public void OnPickUp(Interactor sender) {
        onPickUp.Invoke(sender, this);
        if(rigidbody) {
            // Example: a mass of 2 becomes 0.1 while carried, and OnDrop restores the stored
            // original.
            rigidbody.mass = originalMass * 0.05f;
        }
        SetCarryLayer(true);
    }

    public void OnDrop() {
        if(rigidbody) {
            rigidbody.mass = originalMass;
            // Needs a FirstPersonController that has a Shrinking component in the scene.
            var player = FindObjectOfType<FirstPersonController>();
            var playerShrinking = player.GetComponent<Shrinking>();
            var progress = playerShrinking.GetProgress();
            var walkSpeed = player.GetWalkSpeed();
            var currSpeed = rigidbody.velocity.magnitude;
            // Keeps the direction but blends the speed toward walk speed by shrinking progress;
            // for example, speed 8, walk speed 4 and progress 0.25 give Lerp(8, 4, 0.25) = 7. A
            // zero velocity stays zero.
            rigidbody.velocity = rigidbody.velocity.normalized * Mathf.Lerp(currSpeed, walkSpeed, progress);
        }
        SetCarryLayer(false);
    }

    private void SetCarryLayer(bool isCarryLayer) {
        foreach(var col in colliders) {
            // Dropping puts every collider back on the layer the object had in Awake.
            col.gameObject.layer = isCarryLayer ? CARRY_LAYER : defaultLayer;
        }
        gameObject.layer = isCarryLayer ? CARRY_LAYER : defaultLayer;
    }

    public void Freeze()
    {
        // Requires a Rigidbody on this object, as does Unfreeze.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
    }

    public void Unfreeze()
    {
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
    }

    /// <summary>
    /// When called before Start, this colour is kept instead of the first renderer's colour.
    /// </summary>
    public void setNormalColor(Color color) {
        colorNormal = color;
        hasNormalColor = true;
    }

    private void SetTint(Color color) {
        foreach(var r in renderers) {
            r.material.color = color;
        }
    }

    public Vector3 GetFocusPoint() {
        // Falls back to the object's pivot when no focus point is set.
        return focusPoint ? focusPoint.position : transform.position;
    }

    public Rigidbody GetPickedUpObject() {
        Rigidbody ret = null;
        // A Processor may hand out a different body to pick up. Only when it gives null is this
        // object's own Rigidbody used, and only if canBePickedUp is set; otherwise the result is
        // null.
        if(GetComponent<Processor>() != null) {
            ret = GetComponent<Processor>().GetObjectToBePicked();
        }
        if(ret == null) {
            if (canBePickedUp) {
                ret = GetComponent<Rigidbody>();
            }
        }
        return ret;
    }
}
