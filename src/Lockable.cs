/*
 * Keeps an object's Interactable unusable and unfocusable until a matching key is used on a lock
 * object spawned from lockPrefab. The lock's focus handler shows an "Unlock" prompt only while the
 * player carries a Key whose ID matches. The lock's use handler then unlocks this object and
 * spends one use of the key.
 */
using UnityEngine;

public class Lockable : MonoBehaviour
{
    public string ID = string.Empty;
    private bool isLocked = true;
    private Interactable interactable;
    private Interactable lockInteractable;
    private GameObject lockObject;
    
    public Animation unlockAnimation;
    public GameObject lockPrefab;
    public Transform localLockPosition;

    public string descriptionModifier = " [LOCKED]";

    // Use this for initialization
    void Start()
    {
        interactable = gameObject.GetComponent<Interactable>();
        interactable.CanBeUsed = !isLocked;
        interactable.CanBeFocused = !isLocked;
        // Without a lockPrefab, no lock is spawned and no handlers are added, so nothing in this
        // class unlocks the object.
        if(lockPrefab != null)
        {
            lockObject = Instantiate(lockPrefab, gameObject.transform);
            // localLockPosition must be set whenever lockPrefab is, and the prefab must carry an
            // Interactable.
            lockObject.transform.position = localLockPosition.position;
            lockObject.transform.rotation = localLockPosition.rotation;

            lockInteractable = lockObject.GetComponent<Interactable>();
            lockInteractable.CanBeUsed = true;
            lockInteractable.CanBeFocused = true;
            lockInteractable.canBePickedUp = false;
            lockInteractable.onFocus.AddListener(OnFocus);
            lockInteractable.onUse.AddListener(OnUse);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnFocus(Interactor sender, Interactable inter)
    {
        Interactable inventory = sender.GetCarrying();
        Key key = (inventory != null) ? inventory.gameObject.GetComponent<Key>() : null;
        // Only the object currently being carried counts as the player's key.
        if (key != null && MatchID(key.ID, ID))
        {
            lockInteractable.actionDescriptionLeft = "Unlock";
        }
        else
        {
            lockInteractable.actionDescriptionLeft = string.Empty;
        }
        // With the right-hand prompt empty and pickup turned off, the lock offers no carry action.
        lockInteractable.actionDescriptionRight = string.Empty;
    }

    void OnUse(Interactor sender, Interactable inter)
    {
        Interactable inventory = sender.GetCarrying();
        Key key = (inventory != null) ? inventory.gameObject.GetComponent<Key>() : null;
        if (key != null && MatchID(key.ID, ID))
        {
            Unlock();
            key.Use();
        }
    }

    void Unlock()
    {
        if (lockObject != null)
        {
            // The lock object is hidden, not destroyed.
            lockObject.SetActive(false);
        }
        if (unlockAnimation != null)
        {
            unlockAnimation.Play();
        }
        isLocked = false;
        interactable.CanBeUsed = !isLocked;
        interactable.CanBeFocused = !isLocked;
    }

    bool MatchID(string id1, string id2)
    {
        // Empty and null IDs match each other, so a key with no ID opens a lock with no ID; for
        // example, null and "" match.
        return id1 == id2 || ((string.IsNullOrEmpty(id1)) && (string.IsNullOrEmpty(id2)));
    }
}
