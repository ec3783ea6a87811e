/*
 * Holds the world's players and the static state the rest of the game reads through the single
 * live instance, self, which Awake sets and OnDestroy clears. Awake resets the static flags, time
 * scale and audio pause left over from earlier scenes and sets up each camera. Start then loads
 * the savegame's scene additively if needed, initializes context events and spawns the main player
 * at its check point. Update respawns a dead main player once no fade runs, and LateUpdate writes
 * the savegame when a save was scheduled. Many static members do nothing or return null when self
 * is missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The world's hub: its players with their cameras and helpers, the player's locks, fading, pause and respawning.
/// </summary>
public sealed class PlayerInfo : MonoBehaviour
{
    [System.Serializable]
    public sealed class Data
    {
        public Player player;
        public Camera camera;
        public PlayerCameraController cameraController;
        public CrossHair crossHair;
        public PseudoParent actionButton;

        /// <summary>
        /// Places the camera behind the player again, after the player was moved.
        /// </summary>
        public void RefreshCamera()
        {
            // Called after each move of the player in this class (MoveMainPlayer, Spawn) so the
            // camera does not lag behind at the old place.
            cameraController.SetTransform(player);
        }

        /// <summary>
        /// Turns the player to where the camera looks.
        /// </summary>
        public void RefreshForward()
        {
            // Projecting onto the plane normal to player.up drops the camera's tilt, so the player
            // turns only around its own up, even on tilted ground.
            player.transform.forward = Vector3.ProjectOnPlane(cameraController.transform.forward, player.up);
        }
    }

    /// <summary>
    /// Static members reach the serialized fields only through this; null means outside the world.
    /// </summary>
    private static PlayerInfo self;

    [SerializeField] private Data[] players;
    [SerializeField] private Fader fader;
    [SerializeField] private AbstractMenu[] pauseMenus;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioSource essenceAudioSource;
    [SerializeField] private AudioClip payClip, missingMoneyClip;
    [SerializeField] private Animator scanPreview;

    /// <summary>
    /// Built from the global settings' mappings on the first GetEssenceMapping call, then reused
    /// for this instance's lifetime.
    /// </summary>
    private Dictionary<Texture, Essence> essenceMappings;

    /// <summary>
    /// Static so activators can register without an instance; cameraHidden copies it with ToArray
    /// before calling ExitAll, so an activator that removes itself does not break the loop.
    /// </summary>
    private static readonly List<CameraActivator> cameraActivators = new List<CameraActivator>();
    /// <summary>
    /// Statics outlive scene loads, which is why Awake resets them.
    /// </summary>
    private static bool saveScheduled;
    private static bool _blocked, _playerHidden, _cameraHidden, _usePlayerAudio = true;

    /// <summary>
    /// Runs a Resources.Load on every access; nothing is cached here.
    /// </summary>
    public static GlobalSettings settings => Resources.Load<GlobalSettings>("GlobalSettings");

    /// <summary>
    /// Essences being applied right now; the action button waits for them.
    /// </summary>
    public static uint applying;

    public static bool canTalk { get; set; }

    /// <summary>
    /// Set while a dialog or cutscene runs: the pause menu stays closed.
    /// </summary>
    public static bool softPause { get; set; }

    public static bool blockScanAndApplyCamera { get; set; }

    /// <summary>
    /// Only clearing the flag calls PlayerController.Unblock; setting it to true just stores it.
    /// </summary>
    public static bool blocked
    {
        get => _blocked;
        set
        {
            _blocked = value;
            if (!value)
                PlayerController.Unblock();
        }
    }

    /// <summary>
    /// Hides every renderer, inactive children included; hiding also deactivates the cursor, but
    /// showing again leaves it inactive.
    /// </summary>
    public static bool playerHidden
    {
        get => _playerHidden;
        set
        {
            _playerHidden = value;
            foreach (var data in Players())
            {
                foreach (var renderer in data.player.GetComponentsInChildren<Renderer>(true))
                    renderer.enabled = !value;
                if (value && data.player.cursor)
                    data.player.cursor.gameObject.SetActive(false);
            }
        }
    }

    public static bool cursorHidden => _playerHidden;

    public static bool cameraHidden
    {
        get => _cameraHidden;
        set
        {
            _cameraHidden = value;
            foreach (var data in Players())
                data.cameraController.gameObject.SetActive(!value);
            // A hidden camera's trigger leaves its camera regions without exit messages; shown again, it enters them anew.
            if (value)
                foreach (var activator in cameraActivators.ToArray())
                    activator.ExitAll();
        }
    }

    /// <summary>
    /// Only AudioListeners on the camera object itself are toggled; cameras without one are
    /// skipped.
    /// </summary>
    public static bool usePlayerAudio
    {
        get => _usePlayerAudio;
        set
        {
            _usePlayerAudio = value;
            foreach (var data in Players())
            {
                var listener = data.camera.GetComponent<AudioListener>();
                if (listener)
                    listener.enabled = value;
            }
        }
    }

    public static Camera mainCamera => GetPlayer()?.camera;

    /// <summary>
    /// False without an instance or fader, so Update and Respawn never wait on a fade that cannot
    /// run.
    /// </summary>
    public static bool isFading => self && self.fader && self.fader.isFading;

    /// <summary>
    /// Returns an empty array without an instance, so the setters above loop over nothing and
    /// GetPlayer returns null.
    /// </summary>
    private static Data[] Players() => self ? self.players : new Data[0];

    private void Awake()
    {
        self = this;
        _blocked = _playerHidden = _cameraHidden = false;
        _usePlayerAudio = true;
        softPause = false;
        applying = 0;
        Time.timeScale = 1;
        AudioListener.pause = false;
        // Runs in Awake, before Start spawns the player and calls RefreshCamera.
        foreach (var data in players)
            data.cameraController.InitCamera(data.camera);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// A coroutine so it can wait for the savegame's scene to finish loading before spawning.
    /// </summary>
    private IEnumerator Start()
    {
        foreach (var data in players)
        {
            if (data.player.device)
                data.player.device.RefreshPlayer(data.player);
            if (data.player.cursor)
                data.player.cursor.RefreshPlayer(data.player);
        }

        // Without a savegame nothing is loaded or spawned; the players stay where the scene placed
        // them.
        if (!Savegame.self)
            yield break;
        ChangeTexturesInScene.pixelmodeActive = Savegame.self.pixelmodeActive;
        var scene = Savegame.self.location.scene;
        // Loads only a named scene that is not loaded yet; a null operation ends the wait at once.
        if (!string.IsNullOrEmpty(scene) && !SceneManager.GetSceneByName(scene).isLoaded)
        {
            var loading = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            while (loading != null && !loading.isDone)
                yield return null;
        }
        // OnSceneLoaded has already run this for the new scene; events already held in the
        // dictionaries are skipped, so a repeat call does not set their state again. A failed
        // Spawn here leaves the player in place, unlike in Respawn.
        InitContexts();
        Spawn(GetPlayer());
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Clears self only if it still points here, so a newer instance whose Awake already ran
        // keeps its place.
        if (self == this)
            self = null;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode) => InitContexts();

    /// <summary>
    /// Lets the context events of the loaded scenes that are not listening yet show the savegame's state and listen to its changes.
    /// </summary>
    private static void InitContexts()
    {
        if (!Savegame.self)
            return;
        // The true argument includes inactive objects; an event is skipped when the static list
        // for its index already holds it.
        foreach (var contextEvent in FindObjectsOfType<ContextEvent>(true))
            if (!ContextEvent.contextEvents.TryGetValue(contextEvent.index, out var list) || !list.Contains(contextEvent))
                contextEvent.SetInitialState();
        foreach (var countEvent in FindObjectsOfType<ContextCountEvent>(true))
            if (!ContextCountEvent.contextCountEvents.TryGetValue(countEvent.context, out var list) || !list.Contains(countEvent))
                countEvent.SetInitialState();
    }

    private void Update()
    {
        var player = GetMainPlayer();
        // Respawn starts a fade, so isFading keeps Update from calling it again until that fade
        // ends.
        if (player && player.dead && !isFading)
            Respawn();
    }

    private void LateUpdate()
    {
        // Many ScheduleSave calls in one frame end in a single Save here, after that frame's
        // Updates.
        if (!saveScheduled)
            return;
        saveScheduled = false;
        Savegame.Save();
    }

    public static Player GetMainPlayer() => GetPlayer()?.player;

    /// <summary>
    /// The data of the main player, or null outside the world.
    /// </summary>
    public static Data GetPlayer() => Players().Length > 0 ? Players()[0] : null;

    /// <summary>
    /// Linear search; null for a missing or destroyed player and for any player this instance does
    /// not hold.
    /// </summary>
    public static Data GetPlayer(Player player)
    {
        if (!player)
            return null;
        foreach (var data in Players())
            if (data.player == player)
                return data;
        return null;
    }

    public static bool IsPlayer(Player player) => GetPlayer(player) != null;

    /// <summary>
    /// Needs a main player: outside the world GetPlayer returns null and data.player throws.
    /// </summary>
    public static void MoveMainPlayer(Transform goal)
    {
        var data = GetPlayer();
        data.player.SetTransform(goal);
        data.RefreshCamera();
    }

    public static void Fade(Utilities.Call call)
    {
        // Without an instance or fader the call runs at once with no fade.
        if (self && self.fader)
            self.fader.Fade(call);
        else
            call();
    }

    public static void OpenPauseMenu(int menu = 0)
    {
        // Does nothing during softPause, while any menu is open, outside the world, or for an
        // index past the pause menus.
        if (softPause || AbstractMenu.current || !self || menu >= self.pauseMenus.Length)
            return;
        self.pauseMenus[menu].SetActive(true);
        if (MenuUpdater.self)
            MenuUpdater.self.Play(MenuUpdater.self.audioClips.open);
    }

    /// <summary>
    /// The main player's camera looks from <paramref name="camera"/>, then moves to <paramref name="target"/>; null returns it to the player.
    /// </summary>
    public static void SwitchCameras(Transform camera, Transform target, float delay, float duration, float offset)
    {
        var data = GetPlayer();
        if (data == null)
            return;
        var controller = data.cameraController;
        // The controller jumps to the camera's pose only when one is given and differs from the
        // target; the overload below passes target for both, so it skips the jump and starts with
        // no delay and no offset.
        if (camera && camera != target)
            controller.transform.SetPositionAndRotation(camera.position, camera.rotation);
        controller.target = target;
        controller.targetDelay = delay;
        controller.targetDuration = duration;
        // startOffset is reset to 0 on every switch.
        controller.startOffset = 0;
        controller.targetOffset = offset;
    }

    public static void SwitchCameras(Transform target, float duration) => SwitchCameras(target, target, 0, duration, 0);

    public static void AddCameraActivator(CameraActivator activator) => cameraActivators.Add(activator);

    public static void RemoveCameraActivator(CameraActivator activator) => cameraActivators.Remove(activator);

    /// <summary>
    /// Brings the main player back to the savegame's check point; a dead player, or one whose check point is not loaded, gets the savegame reloaded.
    /// </summary>
    public static void Respawn()
    {
        var data = GetPlayer();
        // Returns during a fade, so repeated calls within one fade start only one respawn.
        if (data == null || isFading)
            return;
        // Blocked before the fade and cleared in its callback, so the player cannot act while the
        // screen is dark.
        blocked = true;
        Fade(() =>
        {
            blocked = false;
            // A dead player always gets the savegame reloaded; a living one is placed at its check
            // point, with a reload only if no check point matches.
            if (data.player.dead || !Spawn(data))
                Savegame.Reload();
        });
    }

    private static bool Spawn(Data data)
    {
        if (data == null)
            return false;
        // Needs Savegame.self.
        var location = Savegame.self.location;
        foreach (var check in FindObjectsOfType<CheckPoint>(true))
        {
            // Matches by object name; if the location names a scene, the check point must lie in
            // it. For example, point "Gate" with an empty scene accepts a check point named Gate
            // in any loaded scene. The first match wins.
            if (check.name != location.point || (!string.IsNullOrEmpty(location.scene) && check.gameObject.scene.name != location.scene))
                continue;
            // The spawn event fires before the player is moved there.
            check.spawnEvent.Invoke();
            data.player.SetTransform(check.spawnTransform);
            data.RefreshCamera();
            return true;
        }
        return false;
    }

    public static void RefreshLives()
    {
        var player = GetMainPlayer();
        // Skipped without a main player or damageable; otherwise reads the heart container and
        // extra life counts from the savegame.
        if (player && player.damageable)
            player.damageable.RefreshLives(Savegame.self.heartContainerCount, Savegame.self.extraLifeCount);
    }

    /// <summary>
    /// Saves at the end of the frame, once however often it was asked for.
    /// </summary>
    public static void ScheduleSave() => saveScheduled = true;

    /// <summary>
    /// Without an instance the clip is null, so PlayClip returns before it reads self.audioSource.
    /// </summary>
    public static void OnPay() => PlayClip(self ? self.payClip : null);

    public static void OnMissingMoney() => PlayClip(self ? self.missingMoneyClip : null);

    private static void PlayClip(AudioClip clip)
    {
        if (clip && self.audioSource)
            self.audioSource.PlayOneShot(clip);
    }

    public static void OnScan(Essence essence)
    {
        if (essence && self && self.scanPreview)
            self.scanPreview.Play(essence.clip);
    }

    public static void PlayEssenceAudio(Vector3 position, Essence essence)
    {
        // The settings load happens before the null checks below.
        var clip = settings.audio.onEssenceGlow;
        if (!essence || !clip || !self || !self.essenceAudioSource)
            return;
        self.essenceAudioSource.transform.position = position;
        self.essenceAudioSource.PlayOneShot(clip);
    }

    public static Essence GetEssenceMapping(Texture texture)
    {
        var mappings = settings.textureEssenceMappings;
        if (!self || !texture || !mappings)
            return null;
        // Built once per instance, so later changes to the settings' mappings are not picked up.
        self.essenceMappings ??= mappings.GenerateDict();
        return self.essenceMappings.TryGetValue(texture, out var essence) ? essence : null;
    }

    /// <summary>
    /// Ends the pixel look before a scene is left, so the textures are the scene's own again.
    /// </summary>
    public static void FinishPixelmode() => ChangeTexturesInScene.pixelmodeActive = false;

    public static void UnloadUnusedAssets()
    {
        // Collecting first drops unreachable managed references, so UnloadUnusedAssets can find
        // more assets without references.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
