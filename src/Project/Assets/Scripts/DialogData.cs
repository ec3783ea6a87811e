/*
 * Data model for parsed dialogs and the events they trigger. DialogData.Parse loads a text asset
 * under the language folder, passes its lines to DialogManager.ParseDialog to build the entries,
 * fixes realEnd and records each character renderer's starting scale. ParsedDialogData parses on
 * its first StartDialog and then passes the data to DialogManager. Each entry carries start and
 * end EventOptions whose Invoke fires named events, then a camera switch, then indexed UltEvents;
 * its sprite, voice and delay fields are not used by Invoke.
 */
using UltEvents;
using UnityEngine;
public struct ChoiceEntry
{
    public int offset;
    public string choice;
    public byte type;
    public ChoiceEntry(int offset, string choice, byte type)
    {
        this.offset = offset;
        this.choice = choice;
        this.type = type;
    }
}
public sealed class CameraEvent
{
    public string name;
    public float delay;
    public float duration;
    public float offset;
    public string target;
}
public struct SpriteInfo
{
    public string sprite;
    public bool mirrored;
    /// <summary>
    /// The first option, trimmed, is the sprite name; any later option equal to "mirror" sets
    /// mirrored. Later options are compared without trimming, so "mirror " does not match.
    /// </summary>
    public SpriteInfo(string[] options)
    {
        sprite = options[0].Trim();
        mirrored = false;
        for (uint i = 1; i < options.Length; i ++)
        {
            if (options[i] == "mirror")
            {
                mirrored = true;
            }
        }
    }
}
public struct SpriteEvent
{
    public string character;
    public SpriteInfo[] sprites;
    /// <summary>
    /// Each sprite string is split on '+', so "happy+mirror" yields sprite "happy" with mirrored
    /// set.
    /// </summary>
    public SpriteEvent(string character, string[] sprites)
    {
        this.character = character;
        var numberOfSprintes = sprites.Length;
        var spriteInfos = new SpriteInfo[numberOfSprintes];
        for (uint i = 0; i < numberOfSprintes; i ++)
        {
            var sprite = sprites[i];
            var split = sprite.Split('+');
            var spriteInfo = new SpriteInfo(split);
            spriteInfos[i] = spriteInfo;
        }
        this.sprites = spriteInfos;
    }
}
public struct EventOptions
{
    public string[] eventNames;
    public CameraEvent camera;
    public SpriteEvent[] spriteNames;
    public CharacterVoice voiceName;
    public uint[] eventIndices;
    public float delay;
    /// <summary>
    /// Nulling every field returns the options to the state in which Invoke does nothing.
    /// </summary>
    public void Clear()
    {
        eventNames = null;
        camera = null;
        spriteNames = null;
        voiceName = null;
        eventIndices = null;
        delay = 0;
    }
    void InvokeEvents(NamedEvent[] namedEvents)
    {
        foreach (var eventName in eventNames)
        {
            // The first event with a matching name is invoked; an unknown name is logged and the
            // loop goes on with the next name.
            var index = System.Array.FindIndex(namedEvents, (ev) => ev.name == eventName);
            if (index >= 0)
            {
                namedEvents[index].dialogEvent.Invoke();
            }
            else
            {
                Debug.LogError("Undefined event '" + eventName + "'");
            }
        }
    }
    void InvokeCameras(Transform[] cameras)
    {
        var cameraName = camera.name;
        var cameraTransform = System.Array.Find(cameras, (cameraInfo) => cameraInfo.name == cameraName);
        if (!cameraTransform)
        {
            Debug.LogError("Could not find camera " + cameraName);
            return;
        }
        var cameraTarget = camera.target;
        // Without a target the camera is aimed at its own transform; a named target that is not
        // found is passed on as null.
        var targetTransform = camera.target is not null ? System.Array.Find(cameras, (cameraInfo) => cameraInfo.name == cameraTarget) : cameraTransform;
        PlayerInfo.SwitchCameras(cameraTransform, targetTransform, camera.delay, camera.duration, camera.offset);
    }
    void InvokeIndexedEvents(UltEvent[] events)
    {
        // Each index must lie within data.events, as it is used without a range check.
        foreach (var index in eventIndices)
        {
            events[index].Invoke();
        }
    }
    /// <summary>
    /// Runs only the parts that are set, always in the order named events, camera, indexed events.
    /// </summary>
    public void Invoke(DialogData data, DialogManager manager)
    {
        if (eventNames is not null)
        {
            InvokeEvents(data.namedEvents);
        }
        if (camera is not null)
        {
            InvokeCameras(data.cameras);
        }
        if (eventIndices is not null)
        {
            InvokeIndexedEvents(data.events);
        }
    }
    }
public struct DialogEntry
{
    public string name;
    public string text;
    public DialogContinueType continueType;
    public EventOptions eventStart;
    public EventOptions eventEnd;
    public int choiceIndex;
    public ChoiceEntry[] choices;
    public int offset;
    public DialogEntry(string name, string text, DialogContinueType continueType, EventOptions eventStart, EventOptions eventEnd, int choiceIndex, ChoiceEntry[] choices, int offset)
    {
        this.name = name;
        this.text = text;
        this.continueType = continueType;
        this.eventStart = eventStart;
        this.eventEnd = eventEnd;
        this.choiceIndex = choiceIndex;
        this.choices = choices;
        this.offset = offset;
    }
}
/// <summary>
/// Renderer for one named character; scale is captured when DialogData.Parse runs.
/// </summary>
[System.Serializable]
public sealed class CharacterRenderer
{
    public string name;
    public Renderer renderer;
    public Vector3 scale { get; set; }
    public void Play(NamedSprite sprite, bool mirror)
    {
        // Resetting to the captured scale first puts the renderer back in its base state before
        // the new sprite.
        renderer.transform.localScale = scale;
        renderer.material = sprite.material;
        if (mirror)
        {
            // Mirroring inverts the material's current flag, so a material already mirrored ends
            // up unmirrored.
            var old = Utilities.GetBool(renderer.material, ShaderID.mirror);
            Utilities.SetBool(renderer.material, ShaderID.mirror, !old);
        }
    }
}
[System.Serializable]
public sealed class DialogMusic
{
    public AudioClip clip;
    public UnityEngine.Audio.AudioMixerGroup output;
    public bool revert = true;
    [Range(0, 1)]
    public float volume = 1;
    public float transitionIn = 2;
    public float transitionOut = 2;
}
[System.Serializable]
public sealed class DialogData
{
    [HideInInspector]
    public DialogEntry[] entries;
    public int start;
    [SerializeField]
    private int end;
    public NamedEvent[] namedEvents;
    public CharacterRenderer[] characterRenderers;
    public Transform[] cameras;
    public UltEvent[] events;
    public UltEvent startEvent;
    public UltEvent finishEvent;
    public bool resetCamera;
    public Transform goalTransform;
    public GameObject dialogObject;
    public ChoiceEvents[] choiceEvents = new ChoiceEvents[1];
    public NameMapping[] nameMappings;
    public DialogMusic music;
    public ActionTiming locking = ActionTiming.On;
    public ActionTiming hidePlayer = ActionTiming.On;
    public ActionTiming hideInventory = ActionTiming.On;
    public bool largeAnswers;
    public bool optional;
    /// <summary>
    /// An end of 0 means the whole dialog: 12 entries with end 0 gives 12, while end 5 gives 5.
    /// </summary>
    public int realEnd { get; private set; }
    /// <summary>
    /// Returns false and keeps the previous entries when no text asset exists at the language path.
    /// </summary>
    public bool Parse(string path, string name)
    {
        var textAsset = Resources.Load<TextAsset>(Settings.LanguagePath() + "/Dialogs/" + path);
        if (!textAsset)
        {
            Debug.LogError("Datei '" + path + "' für Objekt " + name + " existiert nicht");
            return false;
        }
        var text = textAsset.text;
        var lines = text.Split('\n');
        entries = DialogManager.ParseDialog(lines, path, name);
        realEnd = end ==  0 ? entries.Length : end;
        for (var index = 0; index < characterRenderers.Length; index += 1)
        {
            var cr = characterRenderers[index];
            // Stored so CharacterRenderer.Play can restore this scale each time it swaps a sprite.
            cr.scale = cr.renderer.transform.localScale;
        }
        return true;
    }
    /// <summary>
    /// Joins every entry's text, each followed by a newline, so the result ends with one; no
    /// entries yield an empty string.
    /// </summary>
    public string ExtractText()
    {
        var total = "";
        for (var index = 0; index < entries.Length; index += 1)
        {
            var entry = entries[index];
            total += entry.text + "\n";
        }
        return total;
    }
    }
[System.Serializable]
public struct ParsedDialogData
{
    /// <summary>
    /// Not serialized, so it starts false after loading and the first StartDialog parses the file.
    /// </summary>
    bool parsed;
    #region Serialization
    [SerializeField]
    string path;
    [SerializeField]
    DialogData data;
    #endregion
    public DialogEntry[] entries => data.entries;
    public void StartDialog(string name)
    {
        // Starts the dialog with an empty object array.
        StartDialog(new object[0], name);
    }
    public void StartDialog(object[] objects, string name)
    {
        if (!parsed)
        {
            // The flag is set even when Parse fails, so a missing file is not tried again.
            data.Parse(path, name);
            parsed = true;
        }
        DialogManager.StartDialog(data, objects);
    }
    /// <summary>
    /// Re-parses at once, so entries reflect the new file before the next StartDialog.
    /// </summary>
    public void RefreshPath(string newPath, string name)
    {
        path = newPath;
        data.Parse(path, name);
        parsed = true;
    }
    public string ExtractText()
    {
        return data.ExtractText();
    }
    }
