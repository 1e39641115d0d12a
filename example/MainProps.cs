using System;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// The Main scene's furniture: containers, locks and keys, physics and rendering pieces, away from
/// the level (x = 19..30) so they don't disturb it.
/// </summary>
public static class MainProps
{
    public static void Build()
    {
        // Usable props stay on the default layer, which the player's Interactor looks at.
        BuildContainers();
        BuildPhysics();
        BuildRendering(UnityEngine.Object.FindObjectOfType<Interactor>().gameObject);
    }

    private static void BuildContainers()
    {
        // A cabinet whose light comes on while it is open.
        Container cabinet = Usable("Cabinet", new Vector3(20f, 1f, 3f), new Vector3(1f, 2f, 1f), typeof(Animator), typeof(AudioSource), typeof(Container)).GetComponent<Container>();
        cabinet.onOpen = Kit.Clip("Cabinet Open");
        cabinet.onClose = Kit.Clip("Cabinet Close");
        GameObject light = Kit.Obj("Cabinet Light", cabinet.transform, typeof(Light));
        light.SetActive(false);
        cabinet.onOpenEvent.AddListener(() => light.SetActive(true));
        cabinet.onCloseEvent.AddListener(() => light.SetActive(false));

        // A locker that stays shut until its padlock is opened with the lab key.
        GameObject padlock = Kit.Obj("Padlock", null, typeof(BoxCollider), typeof(Interactable));
        padlock.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        padlock.GetComponent<Interactable>().description = "Padlock";
        Kit.Prefab(padlock);

        GameObject locker = Usable("Locker", new Vector3(20f, 1f, 0f), new Vector3(1f, 2f, 1f), typeof(Animator), typeof(AudioSource), typeof(Container), typeof(Animation), typeof(Lockable));
        locker.GetComponent<Container>().onOpen = Kit.Clip("Locker Open");
        locker.GetComponent<Container>().onClose = Kit.Clip("Locker Close");
        var unlock = locker.GetComponent<Animation>();
        unlock.clip = new AnimationClip { name = "Locker Unlock" };
        var lockable = locker.GetComponent<Lockable>();
        lockable.ID = "lab";
        lockable.lockPrefab = padlock;
        lockable.unlockAnimation = unlock;
        lockable.localLockPosition = Kit.Obj("Lock Position", locker.transform).transform;
        lockable.localLockPosition.localPosition = new Vector3(-0.6f, 0f, 0f);

        GameObject key = Usable("Lab Key", new Vector3(19.3f, 1f, -1.2f), new Vector3(0.2f, 0.05f, 0.1f), typeof(Rigidbody), typeof(Key));
        key.GetComponent<Interactable>().canBePickedUp = true;
        key.GetComponent<Key>().ID = "lab";
        key.GetComponent<Key>().multiuse = false;
    }

    private static void BuildPhysics()
    {
        // A crate that knocks when hit, and a weight to hit it with (the player can carry it).
        var crate = Kit.Obj("Crate", null, new Vector3(26f, 0.5f, 0f), typeof(BoxCollider), typeof(SoundOnCollision)).GetComponent<SoundOnCollision>();
        crate.GetComponent<BoxCollider>().size = Vector3.one * 0.6f;
        crate.minVelocity = 0.5f;
        crate.velocityToVolumeRatio = 0.2f;
        crate.coolDownTime = 0.5f;
        crate.lowImpactSounds = new[] { Kit.Clip("Knock") };
        crate.highImpactSounds = new[] { Kit.Clip("Bang") };

        GameObject weight = Usable("Weight", new Vector3(26f, 0.5f, 1.5f), Vector3.one * 0.3f, typeof(Rigidbody));
        weight.GetComponent<Interactable>().canBePickedUp = true;

        // A gravel bed that crunches while a body moves through it.
        var gravel = Kit.Obj("Gravel Bed", null, new Vector3(28f, 0.5f, 0f), typeof(BoxCollider), typeof(SoundOnCollision)).GetComponent<SoundOnCollision>();
        gravel.GetComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 1f);
        gravel.GetComponent<BoxCollider>().isTrigger = true;
        gravel.triggerOnStay = true;
        gravel.triggerOnStayMoveDistance = 0.2f;
        gravel.lowImpactSounds = new[] { Kit.Clip("Crunch") };
        gravel.highImpactSounds = gravel.lowImpactSounds;

        // A cart on layer 11 with a bottle standing on it that rides along.
        GameObject cart = Kit.Obj("Cart", null, new Vector3(26f, 0.5f, -3f), typeof(Rigidbody), typeof(BoxCollider));
        cart.GetComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 1f);
        cart.layer = 11;
        GameObject bottle = Kit.Obj("Bottle", null, new Vector3(26f, 0.7f, -3f), typeof(Rigidbody), typeof(BoxCollider), typeof(ContainerPhysicsHelper));
        bottle.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.2f);

        // The example wheel: Up and Down arrows spin it, its blur shows the motion.
        var wheel = Kit.Obj("Wheel", null, new Vector3(29f, 1f, -3f), typeof(Rigidbody), typeof(ExampleWheelController)).GetComponent<ExampleWheelController>();
        wheel.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
        wheel.acceleration = 10f;
        wheel.motionVectorRenderer = Kit.Obj("Wheel Blur", wheel.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        wheel.motionVectorRenderer.sharedMaterial = Kit.Material("Motion Vectors", Color.white);
    }

    private static void BuildRendering(GameObject eye)
    {
        // A board showing what its own camera sees.
        var board = Kit.Obj("Hint Board", null, new Vector3(24f, 1.5f, 6f), typeof(MeshRenderer), typeof(HintRenderer)).GetComponent<HintRenderer>();
        board.GetComponent<MeshRenderer>().sharedMaterial = Kit.Material("Hint Decal", Color.white);
        board.cam = Kit.Obj("Hint Camera", board.transform, new Vector3(24f, 1.5f, 8f), typeof(Camera)).GetComponent<Camera>();
        board.cam.enabled = false;

        // Depth of field on the player's camera follows what the player looks at.
        eye.AddComponent<PostProcessingBehaviour>().profile = Assets.postProcessingProfile;
        var focus = eye.AddComponent<FocusController>();
        focus.layerMask = Physics.DefaultRaycastLayers;
        focus.aperture = AnimationCurve.Linear(0.1f, 1.4f, 1.8f, 8f);
        focus.focalLength = AnimationCurve.Linear(0.1f, 100f, 1.8f, 35f);
    }

    /// <summary>An object the player can focus and use: a box collider, an Interactable and the extras.</summary>
    private static GameObject Usable(string name, Vector3 position, Vector3 size, params Type[] extras)
    {
        GameObject go = Kit.Obj(name, null, position, extras);
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<Interactable>().description = name;
        return go;
    }
}
