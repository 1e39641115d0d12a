using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The Main scene's props: containers and locks, physics pieces, depth of field and hints.</summary>
public class PropsTests : GameTest
{
    [Fact]
    public void ContainersOpenAndTheLockerOpensOnlyWithItsKey()
    {
        Start();
        Run("set Tutorial off", "click Play", "wait 2", "goto Cabinet", "wait 0.1", "key Mouse0");
        var cabinet = Find<Animator>("Cabinet");
        Assert.Equal("Close", cabinet.GetComponent<Interactable>().actionDescriptionLeft);
        Assert.Equal(new[] { "Open" }, cabinet.triggers);
        Assert.Equal("Cabinet Open", cabinet.GetComponent<AudioSource>().played[0].name);
        Assert.NotNull(GameObject.Find("Cabinet Light"));

        // Locked: the locker takes no focus nor use, and its padlock offers nothing without the key.
        var locker = Find<Interactable>("Locker");
        Run("goto Locker", "wait 0.1", "key Mouse0", "goto Padlock(Clone)", "wait 0.1");
        Assert.False(locker.CanBeFocused || locker.CanBeUsed);
        Assert.Empty(locker.GetComponent<Animator>().triggers);
        var padlock = Find<Interactable>("Padlock(Clone)");
        Assert.Equal(string.Empty, padlock.actionDescriptionLeft);

        // Carrying the key: the padlock offers Unlock, and using it frees the locker and uses up the key.
        Run("goto Lab Key", "wait 0.1", "hold Mouse1", "goto Padlock(Clone)", "wait 0.1");
        Assert.Contains("ActionLeft: Unlock", Screen());
        Run("key Mouse0");
        Assert.False(padlock.gameObject.activeSelf);
        Assert.True(locker.GetComponent<Animation>().isPlaying);
        Assert.True(locker.CanBeFocused && locker.CanBeUsed);
        Assert.Null(GameObject.Find("Lab Key"));
        Assert.NotNull(GameObject.Find("Cabinet Light"));

        // Opening another container closes the cabinet.
        Run("release Mouse1", "goto Locker", "wait 0.1", "key Mouse0");
        Assert.Equal(new[] { "Open" }, locker.GetComponent<Animator>().triggers);
        Assert.Equal(new[] { "Open", "Close" }, cabinet.triggers);
        Assert.Equal("Cabinet Close", cabinet.GetComponent<AudioSource>().played[1].name);
        Assert.Null(GameObject.Find("Cabinet Light"));
    }

    [Fact]
    public void PropsKnockCrunchCarryAndSpin()
    {
        Start();
        Run("set Tutorial off", "click Play", "wait 0.1");
        var weight = Find<Rigidbody>("Weight");
        Assert.Empty(Hit(weight, 3f)); // the first second after load is silent
        Run("wait 1");
        var low = Hit(weight, 1f);
        Assert.Equal("Knock", low[0].clip.name);
        Assert.Equal(0.2f, low[0].volume, 3);
        Assert.InRange(low[0].position.z, 0.25f, 0.3f); // at the crate's face
        Run("wait 0.5");
        Assert.Empty(Hit(weight, 0.3f)); // below minVelocity
        var high = Hit(weight, 5f);
        high.AddRange(Hit(weight, 5f)); // within the cool-down
        Assert.Single(high);
        Assert.Equal("Bang", high[0].clip.name);
        Assert.Equal(1f, high[0].volume, 3);

        // Moving through the gravel bed crunches on entering and each 0.2 m.
        int before = AudioSource.playedAtPoint.Count;
        weight.velocity = Vector3.zero;
        weight.position = new Vector3(28f, 0.5f, 0.8f);
        Run("wait 0.5");
        weight.velocity = new Vector3(0f, 0f, -0.5f);
        Run("wait 1");
        Assert.Equal(2, AudioSource.playedAtPoint.Count - before);
        Assert.Equal("Crunch", AudioSource.playedAtPoint[before + 1].clip.name);
        // A body destroyed in the bed is let go of.
        var pebble = new GameObject("Pebble", typeof(Rigidbody), typeof(BoxCollider));
        pebble.transform.position = new Vector3(28f, 0.5f, 0f);
        Run("wait 0.1");
        UnityEngine.Object.Destroy(pebble);
        Run("wait 0.1");

        // The bottle rides the moving cart (layer 11), and once off it no longer follows.
        var cart = Find<Rigidbody>("Cart");
        var bottle = Find<Rigidbody>("Bottle");
        cart.velocity = Vector3.right;
        Run("wait 0.5");
        Assert.InRange((bottle.velocity - Vector3.right).magnitude, 0f, 0.01f);
        Assert.Equal(cart.position.x, bottle.position.x, 1); // a step behind
        cart.velocity = Vector3.zero;
        Run("wait 1");
        cart.velocity = Vector3.forward;
        Run("wait 0.5");
        Assert.InRange((bottle.velocity - Vector3.right).magnitude, 0f, 0.01f);

        // Holding Up spins the wheel; its motion blur follows, clamped to 0.25.
        var wheel = Find<Rigidbody>("Wheel");
        var blur = Find<MeshRenderer>("Wheel Blur");
        Run("hold UpArrow", "wait 1");
        Assert.Equal(-wheel.angularVelocity.x / 100f, blur.material.GetFloat("_MotionAmount"), 3);
        Assert.InRange(blur.material.GetFloat("_MotionAmount"), 0.05f, 0.2f);
        Run("wait 2");
        Assert.Equal(0.25f, blur.material.GetFloat("_MotionAmount"));
        Run("release UpArrow", "hold DownArrow", "wait 6");
        Assert.Equal(-0.25f, blur.material.GetFloat("_MotionAmount"));
    }

    [Fact]
    public void DepthOfFieldFollowsTheViewAndHintsRenderOnce()
    {
        Start();
        Run("set Tutorial off", "click Play", "wait 2", "goto Cabinet", "wait 5");
        Camera cam = Camera.main;
        var focus = cam.GetComponent<FocusController>();
        DepthOfFieldModel.Settings dof = cam.GetComponent<PostProcessingBehaviour>().profile.depthOfField.settings;
        RaycastHit hit;
        Assert.True(Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 10f, focus.layerMask));
        Assert.Equal(hit.distance, dof.focusDistance, 1);
        float size = UnityEngine.Object.FindObjectOfType<Shrinking>().GetSize();
        Assert.Equal(focus.aperture.Evaluate(size), dof.aperture);
        Assert.Equal(focus.focalLength.Evaluate(size), dof.focalLength);

        // The hint board's camera rendered once into the texture that became its decal.
        var board = Find<HintRenderer>("Hint Board");
        var decal = board.GetComponent<MeshRenderer>().material.GetTexture("_DecalTex");
        Assert.IsType<Texture2D>(decal);
        Assert.Equal(256, decal.width);
        Assert.Equal(1, board.cam.renderCount);
        Assert.Null(board.cam.targetTexture);

        // MaterialFactory: one material per shader, unknown shaders throw, Dispose destroys them.
        var factory = new MaterialFactory();
        Material standard = factory.Get("Standard");
        Assert.Same(standard, factory.Get("Standard"));
        Assert.Equal("PostFX - Standard", standard.name);
        Assert.Equal("PostFX - Color", factory.Get("Unlit/Color").name);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Missing"));
        factory.Dispose();
        Run("wait 0.1");
        Assert.True(standard == null);
        Assert.NotSame(standard, factory.Get("Standard"));
    }

    /// <summary>Throws the body at the crate's face from 5 cm away and returns the sounds played.</summary>
    private List<AudioSource.ClipAtPoint> Hit(Rigidbody body, float speed)
    {
        int before = AudioSource.playedAtPoint.Count;
        body.velocity = Vector3.zero;
        body.position = new Vector3(26f, 0.5f, 1f);
        Run("wait 0.05");
        body.position = new Vector3(26f, 0.5f, 0.5f);
        body.velocity = Vector3.back * speed;
        Run("wait 0.2");
        return AudioSource.playedAtPoint.GetRange(before, AudioSource.playedAtPoint.Count - before);
    }
}
