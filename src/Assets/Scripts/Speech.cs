/*
 * Translatable speech bubble text that stays registered with SpeechManager while enabled; the text
 * is looked up in Speechs/{textFile} by textKey.
 */
using UltEvents;
using UnityEngine;

public sealed class Speech : Translatable
{
    public float range = 4f;
    public UltEvent onAppear;
    public UltEvent onGrown;

    [SerializeField]
    private string textFile;
    [SerializeField]
    private string textKey;
    [SerializeField]
    private Vector3 offset;
    private bool initialized = false;

    public bool shown { get; set; }
    public string text { get; private set; }

    public Vector3 position
    {
        // The offset turns with the object, so the bubble stays on the same side as it rotates.
        get => transform.position + transform.rotation * offset;
    }

    void Start()
    {
        // Registers again in Start if the OnEnable registration did not succeed.
        if (!initialized)
        {
            SpeechManager.Add(this);
        }
        base.Start();
    }

    public void RefreshKey(string textKey)
    {
        this.textKey = textKey;
        ReloadText();
    }

    public override void ReloadText()
    {
        // A null or empty key clears the text instead of looking it up.
        if (textKey == null || textKey == "")
        {
            text = null;
            return;
        }
        text = Translation.Text($"Speechs/{textFile}", textKey, false);
    }
    private void OnEnable()
    {
        initialized = SpeechManager.Add(this);
    }
    private void OnDisable()
    {
        SpeechManager.Remove(this);
    }
}
