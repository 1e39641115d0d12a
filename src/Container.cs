/*
 * Animates and sounds an openable container that switches between open and closed when its
 * Interactable is used, and keeps that Interactable's left-hand prompt reading "Open" or "Close".
 * Start hooks the Interactable's focus and use events and also the scene Interactor's use event.
 * Through that last hook, using another container while this one is open closes this one first
 * when automaticallyClose is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class Container : MonoBehaviour
{
    public Animator animator;
    public bool automaticallyClose = true;
    public AudioClip onOpen;
    public AudioClip onClose;

    public UnityEvent onOpenEvent;
    public UnityEvent onCloseEvent;

    private Interactable interactable;
    private AudioSource audioSource;
    private bool isOpen;

    void Start()
    {
        if(!animator) {
            animator = GetComponent<Animator>();
        }

        // An Interactable is required on the same object, because Start dereferences it straight
        // away.
        interactable = GetComponent<Interactable>();
        interactable.onFocus.AddListener(OnFocus);
        interactable.onUse.AddListener(OnUse);
        audioSource = GetComponent<AudioSource>();

        // Listens to every use made by the first Interactor found, not only uses aimed at this
        // container.
        var playerInteractable = FindObjectOfType<Interactor>();
        playerInteractable.onUse.AddListener(OnInteractorUse);

        if(onOpenEvent == null) {
            onOpenEvent = new UnityEvent();
        }

        if(onCloseEvent == null) {
            onCloseEvent = new UnityEvent();
        }
    }

    public void ToggleOpen()
    {
        isOpen = !isOpen;

        if(animator) {
            animator.SetTrigger(isOpen ? "Open" : "Close");
        }
        if(isOpen) {
            onOpenEvent.Invoke();
        } else {
            onCloseEvent.Invoke();
        }

        if(audioSource) {
            if(isOpen && onOpen) {
                audioSource.PlayOneShot(onOpen);
            } else if(!isOpen && onClose) {
                audioSource.PlayOneShot(onClose);
            }
        }
    }

    private void OnInteractorUse(Interactor send, Interactable target)
    {
        // A use of this container itself is handled by OnUse instead.
        if(target == interactable) {
            return;
        }

        if(isOpen) {
            if(automaticallyClose) {
                // Auto-close needs the used target to be a Container, so using any object without
                // one leaves this container open.
                var cont = target.GetComponent<Container>();
                if(cont) {
                    ToggleOpen();
                }
            }
        }
        // Refreshes this container's prompt after a possible close, so it reads "Open" again.
        interactable.actionDescriptionLeft = !isOpen ? "Open" : "Close";
    }

    private void OnFocus(Interactor sender, Interactable interactable)
    {
        interactable.actionDescriptionLeft = !isOpen ? "Open" : "Close";
    }

    private void OnUse(Interactor sender, Interactable interactable)
    {
        ToggleOpen();
        interactable.actionDescriptionLeft = !isOpen ? "Open" : "Close";
    }
}
