using UnityEngine;

/// <summary>
/// Opens a Lockable with the same ID; a single-use key disappears once usesLeft reaches zero.
/// </summary>
public class Key : MonoBehaviour
{
    public Interactable interactable;
    public string ID = string.Empty;
    public bool multiuse = true;
    public int usesLeft = 1;

    // Use this for initialization
    void Start()
    {
        interactable = gameObject.GetComponent<Interactable>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Use()
    {
        usesLeft--;
        // A multiuse key keeps counting down but is never deactivated.
        if(!multiuse && usesLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
