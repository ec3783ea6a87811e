/*
 * Parses dialog script lines into entries and plays them as a singleton UI component, with
 * letter-by-letter text, speaker names, sprite sequences, voice clips and answer choices.
 * StartDialog sets up music, player locking and the first entry through SetEntry, then starts the
 * RunningDialog coroutine. Each frame that coroutine reveals text, waits for OnSubmit's flag or an
 * automatic pause, and calls NextEntry. NextEntry may open an answer menu, then SettingNextEntry
 * advances currentEntry by the entry's offset. Reaching realEnd hides the fader, and once it has
 * fully faded out EndDialog undoes the setup. The coroutine and these methods share state through
 * the fields: next, timer, textRunning, currentEntry and settingNextEntry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.Audio;

public sealed partial class DialogManager : MonoBehaviour {
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static entry points reach the instance through
    /// it, and OnSubmit does nothing while it is unset.
    /// </summary>
    private static DialogManager self = null;
    
    [SerializeField] private TextMeshProUGUI nameText = null;
    [SerializeField] private TextMeshProUGUI text = null;
    [SerializeField] private CanvasGroup button = null;
    /// <summary>
    /// The continue button's alpha oscillates between buttonStartAlpha and buttonEndAlpha while a
    /// manual entry waits for input; buttonPeriodDuration is the time for one rise (see the cosine
    /// in RunningDialog).
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float buttonStartAlpha = 0f;
    [SerializeField, Range(0f, 1f)] private float buttonEndAlpha = 1f;
    [SerializeField] private float buttonPeriodDuration = 1f;
    [SerializeField] private CanvasGroupFader fader = null;
    [SerializeField] private AnswerSelectionMenu answerSelectionMenu = null;
    [SerializeField] private AnswerSelectionMenu largeAnswerSelectionMenu = null;
    /// <summary>
    /// Pause before an auto entry advances; it is baked into waiter in Awake, so later changes to
    /// this field have no effect.
    /// </summary>
    [SerializeField] private float waitTime = 2f;
    /// <summary>
    /// Seconds per revealed character; several characters are revealed in one frame when the frame
    /// takes longer than this.
    /// </summary>
    [SerializeField] private float letterTime = 0.0625f;
    /// <summary>
    /// Extra wait after the last character before end events fire; Awake caches it in endWaiter.
    /// </summary>
    [SerializeField] private float endDelay = 0.5f;
    public AudioSource speakSource = null;
    [SerializeField] private AudioSource musicSource = null;
    [SerializeField] private AudioSource buttonSource = null;
    /// <summary>
    /// Sprite sequences started by PlaySprite, kept so ClearSpriteRoutines can stop them and snap
    /// each renderer to its final frame.
    /// </summary>
    [NonSerialized] private List<PlaySpriteInfo> playingSprites = new List<PlaySpriteInfo>();
    public DialogVoiceSet[] voicedCharacters = null;
    /// <summary>
    /// Keeps the RunningDialog loop alive; FinalizeDialog clears it, which ends the coroutine on
    /// its next iteration.
    /// </summary>
    private bool dialogActive = false;
    private bool textRunning = false;
    /// <summary>
    /// Set by ContinueDialog; RunningDialog consumes it on the next frame to force NextEntry
    /// regardless of the entry's state.
    /// </summary>
    private bool continueDialog = false;
    /// <summary>
    /// Index into data.entries; it starts at data.start and moves by offset until it equals
    /// data.realEnd.
    /// </summary>
    private int currentEntry = 0;
    private int currentChar = 0;
    private WaitForSeconds waiter = null;
    private WaitForSeconds endWaiter = null;
    private string formattedText = null;
    private int choiceIndex = 0;
    private ChoiceEntry[] choices = null;
    private int offset = 0;
    /// <summary>
    /// Shared by letter reveal and button pulse; a negative value is a countdown set by SetEntry
    /// before the entry becomes visible.
    /// </summary>
    private float timer = 0f;
    /// <summary>
    /// Translated speaker name of the current entry; SetEntry compares it with the previous name to
    /// decide whether to fade between speakers.
    /// </summary>
    private string nextName = null;
    private AudioMixerGroup defaultOutput = null;
    /// <summary>
    /// Submit flag set by OnSubmit; cleared when an entry starts or when RunningDialog consumes it.
    /// </summary>
    private bool next = false;
    /// <summary>
    /// True while SettingNextEntry waits for an open menu, so RunningDialog pauses its logic
    /// meanwhile.
    /// </summary>
    private bool settingNextEntry = false;
    private Coroutine runningDialog = null;
    /// <summary>
    /// Cache of CharacterSprites loaded from Resources by name, cleared when a dialog finalizes.
    /// </summary>
    [NonSerialized] private Dictionary<string, CharacterSprites> characters = new Dictionary<string, CharacterSprites>();

    /// <summary>
    /// Records a running sprite sequence with its last frame and mirroring, so an interrupted
    /// sequence can still end on its final frame.
    /// </summary>
    private struct PlaySpriteInfo {
        public CharacterRenderer characterRenderer;
        public NamedSprite last;
        public bool mirrored;
        public Coroutine coroutine;

        public PlaySpriteInfo(CharacterRenderer characterRenderer, NamedSprite last, bool mirrored, Coroutine coroutine) {
            this.characterRenderer = characterRenderer;
            this.last = last;
            this.mirrored = mirrored;
            this.coroutine = coroutine;
        }
    }
    
    /// <summary>
    /// A blank line closes an entry, but only if text has been collected, so repeated blank lines
    /// are ignored. The first line of an entry may be "Name: text", and later lines are appended
    /// with a trailing newline. For example "A: Hi", "there", "" yields name A, text "Hi\nthere\n",
    /// offset 1. The name carries over to the next entry unless that entry's first line has a
    /// colon. A last entry without a trailing blank line is still added if it has a name and text.
    /// </summary>
    public static DialogEntry[] ParseDialog(string[] lines, string dialogPath, string objectName) {
        List<DialogEntry> entries = new List<DialogEntry>();
        string newName = ""; 
        string newText = ""; 
        DialogContinueType continueType = DialogContinueType.Default; 
        EventOptions eventOptions = new EventOptions(); 
        EventOptions eventEnd = new EventOptions(); 
        int choiceIndex = 0; 
        List<ChoiceEntry> choices = new List<ChoiceEntry>(); 
        // Offset 1 means the next entry follows; ParseSpecial may change it by reference for the
        // entry being built.
        int offset = 1; 
        bool newLine = false;
        
        for(uint i = 0; i < lines.Length; i++) { string line = lines[i];
            // ParseSpecial gets the untrimmed line and may consume it as a directive, updating the
            // pending entry's state through the ref arguments.
            if(ParseSpecial(line, ref newName, ref newText, ref newLine, ref offset, choices, ref continueType, ref eventOptions, ref eventEnd, dialogPath, objectName, i)) {
                continue;
            }
            line = line.Trim();
            
            if(line == "") {
                if(newText != "") {
                    entries.Add(new DialogEntry(newName, newText, continueType, eventOptions, eventEnd, choiceIndex, choices.ToArray(), offset));
                    newText = "";
                    continueType = DialogContinueType.Default;
                    eventOptions.Clear();
                    eventEnd.Clear();
                    // choiceIndex counts only entries that have choices, so it indexes the choice
                    // event groups in data.choiceEvents.
                    if(choices.Count > 0) {
                        choiceIndex++;
                        choices.Clear();
                    }
                    offset = 1;
                    newLine = false;
                }
            } else {
                // Only the first line of an entry is split at a colon; for "B: Wait: what" the
                // name is B and the text "Wait: what", while later lines keep their colons as
                // text.
                if(!newLine && line.Contains(":")) {
                    string[] twoLines = line.Split(new char[]{':'}, 2);
                    newName = twoLines[0].Trim();
                    string remainder = twoLines[1].Trim();
                    // An empty remainder lets a name stand on its own line, with the text on the
                    // following lines.
                    if(remainder != "") newText += remainder + "\n";
                } else {
                    newText += line.Trim() + "\n";
                }
                newLine = true;
            }
        }

        if(newName != "" && newText != "") {
            entries.Add(new DialogEntry(newName, newText, continueType, eventOptions, eventEnd, choiceIndex, choices.ToArray(), offset));
        }
        
        return entries.ToArray();
    }

    /// <summary>
    /// The first word selects the option and the rest is its value. A repeated option logs an
    /// error, but the later value still overwrites the earlier one. An unknown word is logged as a
    /// warning and the line is tried as a list of event indices.
    /// </summary>
    private static void ParseEvent(string line, ref DialogContinueType continueType, ref EventOptions eventOptions, string dialogPath, string objectName, uint lineNumber) {
        string[] splitLine = line.Split(new char[]{' '}, 2, StringSplitOptions.RemoveEmptyEntries);
        string var = splitLine[0].Trim();
        string value = splitLine.Length > 1 ? splitLine[1].Trim() : "";

        switch(var) {
            case "Event":
                if(eventOptions.eventNames != null) {
                    Debug.LogError($"Events in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                string[] strings = value.Split(',');
                int sLength = strings.Length;
                string[] events = new string[sLength];
                for(uint l = 0; l < sLength; l++) {
                    events[l] = strings[l].Trim();
                }
                eventOptions.eventNames = events;
                break;
            case "Camera":
                if(eventOptions.camera != null) {
                    Debug.LogError($"Kamera-Einstellungen in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                // Camera value: the camera name first, then key/value pairs; numbers use the
                // invariant culture, so "0.5" is read the same in every locale.
                string[] cLines = value.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                int cLength = cLines.Length;
                CameraEvent cameraEvent = new CameraEvent();
                cameraEvent.name = cLines[0];
                // The condition needs both key and value to exist; "Cam delay 0.5 target X" has 5
                // tokens, so m=0 reads delay, m=1 reads target, m=2 stops, and a lone trailing key
                // is ignored.
                for(uint m = 0; m * 2 + 2 < cLength; m++) {
                    string param = cLines[m*2 + 1].Trim();
                    string valu = cLines[m*2 + 2].Trim();
                    switch(param) {
                        case("delay"):
                            cameraEvent.delay = float.Parse(valu, CultureInfo.InvariantCulture);
                            // Known keys continue the loop, so only unknown keys fall through to
                            // the error log.
                            continue;
                        case("duration"):
                            cameraEvent.duration = float.Parse(valu, CultureInfo.InvariantCulture);
                            continue;
                        case("offset"):
                            cameraEvent.offset = float.Parse(valu, CultureInfo.InvariantCulture);
                            continue;
                        case("target"):
                            cameraEvent.target = valu;
                            continue;
                    }
                    Debug.LogError($"Invalid parameter '{param}' in Dialog {dialogPath} auf {objectName} (Zeile {lineNumber})");
                }
                eventOptions.camera = cameraEvent;
                break;
            case "Sprite":
                if(eventOptions.spriteNames != null) {
                    Debug.LogError($"Sprites in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                // Sprite value: comma-separated "Character: a>b" items, where the part after the
                // colon is split at '>' into the sprite sequence.
                string[] sLines = value.Split(',');
                int sprLength = sLines.Length;
                SpriteEvent[] sprs = new SpriteEvent[sprLength];
                for(uint n = 0; n < sprLength; n++) {
                    string[] split = sLines[n].Split(new char[]{':'}, 2);
                    if(split.Length < 2)
                        Debug.LogError($"Doppelpunkt für Sprite in Dialog {dialogPath} auf {objectName} fehlt (Zeile {lineNumber})");
                    
                    sprs[n] = new SpriteEvent(split[0].Trim(), split[1].Split(new char[]{'>'}));
                }
                eventOptions.spriteNames = sprs;
                break;
            case "Voice":
                if(eventOptions.voiceName != null) {
                    Debug.LogError($"Voice in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                // Voice value is "Character: voice=index"; the index is optional and byte-sized, 0
                // picks a random clip and n picks clip n-1 (see InvokeVoice).
                string[] twoLines = value.Split(new char[]{':'}, 2);
                if(twoLines.Length < 2)
                    Debug.LogError($"Doppelpunkt für Voice in Dialog {dialogPath} auf {objectName} fehlt (Zeile {lineNumber})");
                
                string[] splitIndex = twoLines[1].Split(new char[]{'='}, 2);
                byte speakIndex = 0;
                if(splitIndex.Length == 2) {
                    speakIndex = byte.Parse(splitIndex[1]);
                }
                eventOptions.voiceName = new CharacterVoice(twoLines[0].Trim(), splitIndex[0].Trim(), speakIndex);
                break;
            case "Pause":
                // Duplicates are detected through a positive delay only, so an earlier "Pause 0"
                // goes unnoticed.
                if(eventOptions.delay > 0f) {
                    Debug.LogError($"Pause in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                eventOptions.delay = float.Parse(value, CultureInfo.InvariantCulture);
                break;
            case "Continue":
                if(continueType != DialogContinueType.Default) {
                    Debug.LogError($"Continue-Typ mehrfach definiert (Zeile {lineNumber})");
                }
                value = value.Trim();
                switch(value) {
                    case "manual":
                        continueType = DialogContinueType.Manual;
                        break;
                    case "auto":
                        continueType = DialogContinueType.Auto;
                        break;
                    case "none":
                        continueType = DialogContinueType.None;
                        break;
                    default:
                        Debug.LogError($"Continue-Typ '{value}' in Dialog {dialogPath} auf {objectName} nicht erlaubt (Zeile {lineNumber})\nFolgende Varianten möglich: 'manual', 'auto', 'none'");
                        break;
                }
                break;
            default:
                Debug.LogWarning($"Event-Typ \"{var}\" in Dialog {dialogPath} auf {objectName} nicht definiert. Versuche interpretation als Index.");

                if(eventOptions.eventIndices != null) {
                    Debug.LogError($"Event-Indizes in Dialog {dialogPath} auf {objectName} nicht mehrfach erlaubt (Zeile {lineNumber})");
                }
                // Each comma-separated part must parse as an unsigned integer; a part that fails
                // is logged and stays 0 in the array.
                string[] values = line.Split(',');
                int vLength = values.Length;
                uint[] evs = new uint[vLength];
                for(uint m = 0; m < vLength; m++) {
                    string val = values[m].Trim();
                    try {
                        evs[m] = uint.Parse(val);
                    } catch {
                        Debug.LogError($"Event '{val}' in Dialog {dialogPath} auf {objectName} ist kein Event und kein Index (Zeile {lineNumber})");
                    }
                }
                eventOptions.eventIndices = evs;
                break;
        }
    }

    /// <summary>
    /// Prepares currentEntry for display. If the entry has a start delay, or the speaker changes,
    /// the fader is hidden and timer is set negative, and RunningDialog shows the entry when the
    /// countdown reaches zero. For example, delay 0.5 with a new speaker and fader.duration 0.25
    /// gives timer -0.75. Otherwise the text, name, sprites and voice appear immediately.
    /// </summary>
    private void SetEntry(DialogData data, object[] objects) {
        next = false;
        DialogEntry current = data.entries[currentEntry];
        string prevName = nextName;
        
        if(data.nameMappings != null) {
            foreach(NameMapping mapping in data.nameMappings) {
                if(mapping.name == current.name) {
                    break;
                }
            }
        }
        nextName = Translation.Text("Characters", current.name, false);

        current.eventStart.Invoke(data, this);
        textRunning = true;
        currentChar = 0;
        // Braces in the entry text are placeholders filled from objects, so a placeholder index
        // beyond objects throws a FormatException.
        formattedText = string.Format(current.text, objects);
        choiceIndex = current.choiceIndex;
        choices = current.choices;
        offset = current.offset;
        float delay = current.eventStart.delay;
        if(nextName != prevName) {
            delay += fader.duration;
        }
        if(delay > 0f) {
            timer = -delay;
            fader.shown = false;
        } else {
            // The transparent colour tag hides all characters while TextMeshPro still lays out the
            // full text, so the reveal does not reflow lines.
            text.text = "<color=#0000>" + formattedText;
            timer = 0f;
            // A null name hides the whole name box rather than showing an empty label.
            nameText.transform.parent.gameObject.SetActive(nextName != null);
            nameText.text = nextName;
            InvokeSprites(data.characterRenderers, current.eventStart.spriteNames);
            InvokeVoice(current.eventStart.voiceName);
        }
    }

    private void Awake() {
        self = this;
        waiter = new WaitForSeconds(waitTime);
        endWaiter = new WaitForSeconds(endDelay);
        // Remembered so dialog music without its own mixer group can fall back to the original
        // output.
        defaultOutput = musicSource.outputAudioMixerGroup;
    }

    public static void OnSubmit() {
        if(!self) {
            return;
        }
        self.next = true;
    }

    /// <summary>
    /// Stops the main player's current actions before the dialog takes over.
    /// </summary>
    public static void StartDialog(DialogData data, object[] objects, byte ignore = 0) {
        PlayerInfo.GetMainPlayer().StopActions();
        self.InternStartDialog(data, objects, ignore);
    }

    private void InternStartDialog(DialogData data, object[] objects, byte ignore) {
        // An optional dialog never interrupts a running one; any other dialog stops the running
        // coroutine and takes over the shared state.
        if(runningDialog != null) {
            if(data.optional) {
                return;
            } else {
                StopCoroutine(runningDialog);
            }
        }
        
        data.startEvent.Invoke();
        // An empty range fires the start and finish events back to back and shows nothing.
        if(data.realEnd <= data.start) {
            runningDialog = null;
            data.finishEvent.Invoke();
            return;
        }
        if(data.music.clip) {
            PlayerInfo.settings.audio.dialogSnapshot.TransitionTo(data.music.transitionIn);
            musicSource.clip = data.music.clip;
            musicSource.outputAudioMixerGroup = data.music.output ? data.music.output : defaultOutput;
            musicSource.volume = data.music.volume;
            musicSource.Play();
        }
        
        dialogActive = true;
        // locking also decides the continue mode: with locking > 0 a Default entry needs manual
        // input, otherwise it advances automatically.
        if(data.locking > 0) {
            PlayerController.SetDialog(true);
        }
            
        continueDialog = false;
        TimedActions.Start(data.locking, data.hidePlayer, data.hideInventory);
        if(data.dialogObject) {
            data.dialogObject.SetActive(true);
        }
        Inventory.essenceDrainPaused = true;

        currentEntry = data.start;
        // Shown before SetEntry, which may hide it again for a start delay or a change of speaker.
        fader.shown = true;
        PlayerInfo.GetPlayer().RefreshForward();
        SetEntry(data, objects);
        
        runningDialog = StartCoroutine(RunningDialog(data, objects, ignore));
    }
    
    /// <summary>
    /// Undoes InternStartDialog's setup: dialog mode, timed actions, the dialog object, music and
    /// the essence drain pause. It also moves the player to goalTransform and resets the camera
    /// when the data asks for it. Clearing dialogActive ends the RunningDialog loop. Sprite
    /// sequences are snapped to their final frames and the sprite cache is emptied.
    /// </summary>
    private void FinalizeDialog(DialogData data) {
        dialogActive = false;
        PlayerController.SetDialog(false);
        PlayerInfo.Data player = PlayerInfo.GetPlayer();
        TimedActions.End(data.locking, data.hidePlayer, data.hideInventory);
        // Unused assets are unloaded once if any of the object, transform or camera changes
        // applies.
        if(data.dialogObject || data.goalTransform || data.resetCamera) {
            PlayerInfo.UnloadUnusedAssets();
        }
        if(data.dialogObject) {
            data.dialogObject.SetActive(false);
        }
        if(data.goalTransform) {
            player.player.SetTransform(data.goalTransform);
        }
        if(data.resetCamera) {
            PlayerInfo.SwitchCameras(null, 0f);
            player.RefreshCamera();
        }

        if(data.music.revert) {
            PlayerInfo.settings.audio.defaultSnapshot.TransitionTo(data.music.transitionOut);
            AudioUtilities.FadingStop(musicSource, data.music.transitionOut);
        }

        Inventory.essenceDrainPaused = false;
        
        ClearSpriteRoutines();
        characters.Clear();
    }
    
    private void EndDialog(DialogData data) {
        FinalizeDialog(data);
        data.finishEvent.Invoke();
    }

    public static void ContinueDialog() {
        self.continueDialog = true;
    }
    
    /// <summary>
    /// Ends the dialog and hides the panel without firing finishEvent, unlike EndDialog.
    /// </summary>
    public static void EndDialogTriggerExit(DialogData data) {
        self.FinalizeDialog(data);
        self.fader.shown = false;
    }
 
    private bool StopDialog() {
        bool dialogStop = fader.shown;
        fader.shown = false;
        return dialogStop;
    }

    /// <summary>
    /// With choices, only those whose type shares no bit with ignore are offered; for example
    /// ignore 2 hides type 3 but shows type 1. Parallel lists map the menu's index back to the
    /// original choice, so its offset and its event from this choice group are used.
    /// SettingNextEntry is always started and waits for the menu to close.
    /// </summary>
    private void NextEntry(DialogData data, object[] objects, byte ignore) {
        if(choices.Length > 0) {
            UltEvent[] events = choiceIndex < data.choiceEvents.Length ? data.choiceEvents[choiceIndex].events : null;
            List<string> choicesList = new List<string>();
            List<int> choiceOffsets = new List<int>();
            List<uint> choiceIndices = new List<uint>();
            for(uint i = 0; i < choices.Length; i++) {
                if((choices[i].type & ignore) == 0) {
                    choicesList.Add(string.Format(choices[i].choice, objects));
                    choiceOffsets.Add(choices[i].offset);
                    choiceIndices.Add(i);
                }
            }
            
            (data.largeAnswers ? largeAnswerSelectionMenu : answerSelectionMenu)
                .Activate(
                    i => {
                        // Replaces the entry's offset with the chosen answer's; SettingNextEntry
                        // adds offset only once no menu is open.
                        offset = choiceOffsets[(int) i];
                        if(events != null && choiceIndices[(int) i] < events.Length)
                            events[(int) choiceIndices[(int) i]].Invoke();
                    },
                    choicesList.ToArray());

        }

        StartCoroutine(SettingNextEntry(data, objects));
    }

    /// <summary>
    /// Sets the flag that pauses RunningDialog, waits until no menu is open, then advances. When
    /// currentEntry equals realEnd the fader is hidden, and RunningDialog ends the dialog once it
    /// has faded out.
    /// </summary>
    private IEnumerator SettingNextEntry(DialogData data, object[] objects) {
        settingNextEntry = true;
        while(AbstractMenu.current) {
            yield return null;
        }
        currentEntry += offset;
        settingNextEntry = false;
        if(currentEntry == data.realEnd) {
            fader.shown = false;
            yield break;
        }
        SetEntry(data, objects);
    }
    
    /// <summary>
    /// Plays each frame in turn; after every frame but the last it restarts the shader's start time
    /// and waits one loop time read from the material, and it returns right after playing the last
    /// frame.
    /// </summary>
    private IEnumerator PlayingSprite(CharacterRenderer characterRenderer, (NamedSprite sprite, bool mirrored)[] sprites) {
        for(int i = 0; ; ) {
            characterRenderer.Play(sprites[i].sprite, sprites[i].mirrored);
            
            if(++i == sprites.Length) {
                yield break;
            }

            Renderer renderer = characterRenderer.renderer;
            renderer.material.SetFloat(ShaderID.noRegion.startTime, Time.time);
            yield return new WaitForSeconds(renderer.material.GetFloat(ShaderID.noRegion.loopTime));
        }
    }

    /// <summary>
    /// Stops every sequence and shows its last frame, so an interrupted animation ends in the state
    /// it would have reached.
    /// </summary>
    public void ClearSpriteRoutines() {
        foreach(PlaySpriteInfo play in playingSprites) {
            if(play.coroutine != null) {
                StopCoroutine(play.coroutine);
            }
            if(play.last != null) {
                play.characterRenderer.Play(play.last, play.mirrored);
            }
        }
        playingSprites.Clear();
    }

    /// <summary>
    /// Expects at least one frame, because the last element is stored as the final state for
    /// ClearSpriteRoutines.
    /// </summary>
    public void PlaySprite(CharacterRenderer characterRenderer, (NamedSprite sprite, bool mirrored)[] sprites) {
        playingSprites.Add(new PlaySpriteInfo(characterRenderer, sprites[sprites.Length - 1].sprite, sprites[sprites.Length - 1].mirrored, StartCoroutine(PlayingSprite(characterRenderer, sprites))));
    }

    private void InvokeSprites(CharacterRenderer[] characterRenderers, SpriteEvent[] spriteNames) {
        if(spriteNames == null) {
            return;
        }

        foreach(SpriteEvent namedSprite in spriteNames) {
            // The renderer is matched by the character name as written in the script, before any
            // outfit remapping.
            int rendererIndex = Array.FindIndex(characterRenderers, rendererInfo => rendererInfo.name == namedSprite.character);
            if(rendererIndex < 0) {
                Debug.LogError("Renderer für '" + namedSprite.character + "' nicht zugewiesen");
                continue;
            }

            CharacterRenderer characterRenderer = characterRenderers[rendererIndex];
            
            string name = namedSprite.character;
            // For this character the current outfit swaps the sprite set that is loaded, while the
            // renderer found above stays the same.
            switch(name) {
                case("Ruffy"):
                    switch(Savegame.self.currentOutfit) {
                        case(1):
                            name = "OutfitRot0";
                            break;
                        case(2):
                            name = "OutfitBlau0";
                            break;
                    }
                    break;
            }

            // Sprite sets are loaded from Resources under "Characters/" once per dialog and then
            // taken from the cache.
            if(!characters.TryGetValue(name, out CharacterSprites charSprites)) {
                charSprites = Resources.Load<CharacterSprites>("Characters/" + name);
                if(!charSprites) {
                    Debug.LogError("Undefined Character '" + name + "'");
                    return;
                }
                characters.Add(name, charSprites);
            }

            (NamedSprite sprite, bool mirrored)[] sprites = new(NamedSprite sprite, bool mirrored)[namedSprite.sprites.Length];
            for(int k = 0; k < sprites.Length; k++) {
                SpriteInfo info = namedSprite.sprites[k];
                string spriteName = info.sprite;
                int spriteIndex = Array.FindIndex(charSprites.sprites, sprite => sprite.name == spriteName);
                if(spriteIndex >= 0) {
                    sprites[k] = (charSprites.sprites[spriteIndex], info.mirrored);
                } else {
                    Debug.LogError("Undefined sprite '" + spriteName + "' for " + namedSprite.character);
                }
            }
            PlaySprite(characterRenderer, sprites);
        }
    }

    /// <summary>
    /// The first set matching the character and the first voice matching the name are used, and the
    /// search stops there. Volume is the set's volume times the voice's volume, so 0.5 and 0.8 give
    /// 0.4. Index 0 picks a random clip and index 3 plays clips[2].
    /// </summary>
    private void InvokeVoice(CharacterVoice voiceName) {
        if(voiceName == null) {
            return;
        }

        foreach(DialogVoiceSet voices in voicedCharacters) {
            if(voiceName.character == voices.name) {
                foreach(DialogVoice voice in voices.voices) {
                    if(voiceName.voice == voice.name) {
                        speakSource.pitch = voice.pitch;
                        speakSource.volume = voices.volume * voice.volume;
                        var clip = voiceName.index == 0 ? Utilities.RandomElement(voice.clips) : voice.clips[voiceName.index - 1];
                        if(clip) {
                            speakSource.PlayOneShot(clip);
                        }
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame loop of a dialog. A forced continue is handled first. The button alpha is reset
    /// every frame, so the pulse only shows in the manual waiting branch. Entry logic runs only
    /// while the fader is fully visible and entries remain. Otherwise a negative timer counts down
    /// to showing the entry, and a fully faded-out panel ends the dialog.
    /// </summary>
    private IEnumerator RunningDialog(DialogData data, object[] objects, byte ignore) {
        while(dialogActive) {
            yield return null;
            if(continueDialog) {
                NextEntry(data, objects, ignore);
                continueDialog = false;
                continue;
            }
            button.alpha = 0f;
            if(settingNextEntry) {
                while(settingNextEntry) {
                    yield return null;
                }
                // One extra frame after SettingNextEntry, so the new entry's state is in place
                // before it is read.
                yield return null;
            }
            if(fader.group.alpha == 1f && currentEntry < data.realEnd) {
                DialogEntry entry = data.entries[currentEntry];
                // Explicit Manual or Auto wins; Default depends on locking, so with locking 0 a
                // Default entry advances by itself.
                bool manual = ((data.locking > 0 && entry.continueType == DialogContinueType.Default) || entry.continueType == DialogContinueType.Manual);
                bool auto = ((data.locking == 0 && entry.continueType == DialogContinueType.Default) || entry.continueType == DialogContinueType.Auto);
                if(textRunning) {
                    // Submitting during the reveal shows the whole text at once and runs the
                    // entry's end events.
                    if(manual && next) {
                        next = false;
                        text.text = formattedText;
                        textRunning = false;
                        buttonSource.Play();
                        // A negative end delay skips the wait.
                        if(entry.eventEnd.delay >= 0f) {
                            yield return new WaitForSeconds(entry.eventEnd.delay);
                        }
                        entry.eventEnd.Invoke(data, this);
                        InvokeSprites(data.characterRenderers, entry.eventEnd.spriteNames);
                        InvokeVoice(entry.eventEnd.voiceName);
                    } else {
                        timer += Time.deltaTime;
                        // For example, with letterTime 0.0625 and a 0.2 second frame three
                        // characters are revealed and 0.0125 carries over to the next frame.
                        while(timer > letterTime) {
                            timer -= letterTime;
                            text.text = formattedText.Substring(0, currentChar) + "<color=#0000>" + formattedText.Substring(currentChar);

                            currentChar++;
                            if(formattedText.Length == currentChar) {
                                textRunning = false;
                                // After the last character, the wait is the entry's end delay plus
                                // endDelay, or only endDelay when the entry's delay is negative.
                                yield return entry.eventEnd.delay >= 0f ? new WaitForSeconds(entry.eventEnd.delay + endDelay) : endWaiter;
                                entry.eventEnd.Invoke(data, this);
                                InvokeSprites(data.characterRenderers, entry.eventEnd.spriteNames);
                                InvokeVoice(entry.eventEnd.voiceName);
                                break;
                            }
                        }
                    }
                } else {
                    if(auto) {
                        yield return waiter;
                        NextEntry(data, objects, ignore);
                    } else if(manual) {
                        timer += Time.deltaTime;
                        // (1 - cos(πt/P))/2 rises from 0 to 1 over P seconds and falls back over
                        // the next P; with P = 1 and t = 0.5 the alpha lies halfway between start
                        // and end.
                        button.alpha = Mathf.Lerp(buttonStartAlpha, buttonEndAlpha, (1 - Mathf.Cos(timer * Mathf.PI / buttonPeriodDuration)) / 2f);
                        if(next) {
                            next = false;
                            buttonSource.Play();
                            NextEntry(data, objects, ignore);
                        }
                    }
                }
            } else if(timer < 0f) {
                timer += Time.deltaTime;
                if(timer >= 0f) {
                    text.text = "<color=#0000>" + formattedText;
                    fader.shown = true;
                    DialogEntry entry = data.entries[currentEntry];
                    InvokeSprites(data.characterRenderers, entry.eventStart.spriteNames);
                    InvokeVoice(entry.eventStart.voiceName);
                    nameText.transform.parent.gameObject.SetActive(nextName != null);
                    nameText.text = nextName;
                }
            } else if(fader.group.alpha <= 0f) {
                EndDialog(data);
            }
        }
        // Cleared so a later InternStartDialog does not try to stop a finished coroutine.
        runningDialog = null;
    }
    
    private void OnDestroy() {
        self = null;
    }
}
