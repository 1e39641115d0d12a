/*
 * Lets the player type a code for a Processor through a keypad UI. Using the pad clears the
 * processor's code, drops what is carried and shows keypadUI aimed at this pad. Add, Remove and
 * Enter write processor.Code, whose setter raises onCodeChanged, and OnCodeChange forwards that to
 * the UI display. Confirm asks the processor to run.
 */
using UnityEngine;
using TMPro;

public class ProcessorKeyPad : MonoBehaviour, ICodeInterface {
    public Processor processor;
    public KeypadUI keypadUI;
    public AudioClip[] buttonSounds;
    private AudioSource audioSource;
    private string code;
    private int lastButtonSoundIndex;

    void Start() {
        code = string.Empty;

        Interactable interactable = GetComponent<Interactable>();
        interactable.onFocus.AddListener(OnFocus);
        interactable.onUnfocus.AddListener(OnUnfocus);
        interactable.onUse.AddListener(OnUse);

        processor.onCodeChanged.AddListener(OnCodeChange);

        audioSource = GetComponent<AudioSource>();
    }

    void Update() {

    }

    public void Clear() {
        this.processor.Code = string.Empty;
    }

    private void PlaySound() {
        if (audioSource) {
            // Pitch varies slightly per press, and the clips play in turn: with three clips, the
            // order is 0, 1, 2, 0.
            audioSource.pitch = Random.Range(0.98f, 1.02f);
            audioSource.PlayOneShot(buttonSounds[lastButtonSoundIndex]);
            lastButtonSoundIndex = (lastButtonSoundIndex + 1) % buttonSounds.Length;
        }
    }

    public void Enter(string code) {
        this.processor.Code = code;
    }

    public void Confirm() {
        PlaySound();
        this.processor.Process();
        FindObjectOfType<Interactor>().ReFocus();
    }

    public void Add(string code) {
        PlaySound();
        // Appending goes through the Code setter, so characters past maxCodeLength are dropped.
        this.processor.Code += code;
    }

    public void Remove(int count) {
        PlaySound();
        string currentCode = this.processor.Code;
        if (!string.IsNullOrEmpty(currentCode)) {
            // Removal is clamped at empty: "1234" with count 2 gives "12", and count 9 gives "".
            this.processor.Code = currentCode.Substring(0, Mathf.Max(currentCode.Length - count, 0));
        }
    }

    public void OnCodeChange(string code) {
        keypadUI.DisplayText(code);
    }

    public void OnFocus(Interactor interactor, Interactable interactable) {
        interactable.actionDescriptionLeft = processor.IsProcessing() ? string.Empty : "Enter Code";
    }

    public void OnUnfocus(Interactor interactor, Interactable interactable) {
        keypadUI.Hide();
    }

    public void OnUse(Interactor interactor, Interactable interactable) {
        // No code entry while the processor is running.
        if (processor.IsProcessing()) {
            return;
        }

        interactor.ReFocus();
        interactor.Drop();
        Clear();
        keypadUI.target = this;
        keypadUI.Show();
    }
}
