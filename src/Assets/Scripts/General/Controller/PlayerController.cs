/*
 * Connects Unity PlayerInput message callbacks to the currently controlled Player. Button
 * callbacks forward presses and releases to Player actions, and stick callbacks store vectors that
 * OnPlayerUpdate turns into relative and camera-based absolute movement. A static instance lets
 * the static SetMenu, SetDialog and Unblock enable the "Menu" action map and release held actions.
 * While PlayerInfo.blocked is set, button changes are only recorded in the pause flags, and
 * ApplyPauseActions later releases any action whose button was let go during the block.
 * RefreshPlayer must run before input arrives, because the callbacks use player directly.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(PlayerInput))]
public sealed class PlayerController : Controller
{
	/// <summary>
	/// Instance that last ran Awake; the static helpers act on it.
	/// </summary>
	private static PlayerController self;

	/// <summary>
	/// If either the menu flag or the dialog flag is set, the "Menu" action map is enabled.
	/// </summary>
	private static bool isMenu;

	private static bool isDialog;

	/// <summary>
	/// Each action has two flags: the Active one holds the state last sent to the player, and the
	/// pause one holds the button state seen while input was blocked.
	/// </summary>
	private bool jumpActive;

	private bool pauseJumpActive;

	private bool attackActive;

	private bool pauseAttackActive;

	private bool throwActive;

	private bool pauseThrowActive;

	private bool talkActive;

	private bool pauseTalkActive;

	private bool specialActive;

	private bool pauseSpecialActive;

	private bool runActive;

	private bool pauseRunActive;

	private bool scanActive;

	private bool pauseScanActive;

	private bool applyActive;

	private bool pauseApplyActive;

	private Vector2 movement;

	/// <summary>
	/// Seconds the eased stick needs to move one unit; with 1 and a 0.02 fixed step it moves 0.02
	/// per update.
	/// </summary>
	[SerializeField]
	private float smoothDuration = 1f;

	/// <summary>
	/// Raw smooth-movement input, eased toward in OnPlayerUpdate.
	/// </summary>
	private Vector2 smoothMovement;

	private Vector2 currentSmoothMovement;

	/// <summary>
	/// Only leaving a menu calls Unblock, so actions released during the menu stop then.
	/// </summary>
	public static void SetMenu(bool menu)
	{
		PlayerController.isMenu = menu;
		if (!menu)
		{
			PlayerController.Unblock();
		}
		PlayerController.RefreshInput();
	}

	public static void SetDialog(bool dialog)
	{
		PlayerController.isDialog = dialog;
		PlayerController.RefreshInput();
	}

	/// <summary>
	/// Requires an instance to have run Awake, since self is used without a check.
	/// </summary>
	private static void RefreshInput()
	{
		InputActionMap inputActionMap = PlayerController.self.input.actions.FindActionMap("Menu", false);
		if (PlayerController.isMenu || PlayerController.isDialog)
		{
			inputActionMap.Enable();
		}
		else
		{
			inputActionMap.Disable();
		}
	}

	public static void Unblock()
	{
		// With no live instance this does nothing.
		if (PlayerController.self)
		{
			PlayerController.self.ApplyPauseActions();
		}
	}

	/// <summary>
	/// Example: jump is held when a block starts and released in a menu, so pauseJumpActive is
	/// false and Jump(false) fires here. Actions still held keep running.
	/// </summary>
	private void ApplyPauseActions()
	{
		if (this.jumpActive && !this.pauseJumpActive)
		{
			this.jumpActive = false;
			this.player.Jump(false);
		}
		if (this.attackActive && !this.pauseAttackActive)
		{
			this.attackActive = false;
			this.player.Attack(false);
		}
		if (this.throwActive && !this.pauseThrowActive)
		{
			this.throwActive = false;
			this.player.Throw(false);
		}
		if (this.talkActive && !this.pauseTalkActive)
		{
			this.talkActive = false;
			this.player.Talk(false);
		}
		if (this.specialActive && !this.pauseSpecialActive)
		{
			this.specialActive = false;
			this.player.Special(false);
		}
		if (this.runActive && !this.pauseRunActive)
		{
			this.runActive = false;
			this.player.Run(false);
		}
		if (this.scanActive && !this.pauseScanActive)
		{
			this.scanActive = false;
			this.player.SetScanMode(false);
		}
		if (this.applyActive && !this.pauseApplyActive)
		{
			this.applyActive = false;
			this.player.SetApplyMode(false);
		}
	}

	public Player player { get; set; }

	public PlayerInput input { get; private set; }

	/// <summary>
	/// Static fields persist across scene loads, so each new instance resets both flags.
	/// </summary>
	private void Awake()
	{
		PlayerController.self = this;
		PlayerController.isMenu = (PlayerController.isDialog = false);
		this.input = base.GetComponent<PlayerInput>();
	}

	public sealed override void RefreshPlayer(Player player)
	{
		this.player = player;
		// Which callbacks fire depends on the action map the player names.
		this.input.SwitchCurrentActionMap(player.actionMap);
	}

	/// <summary>
	/// PlayerInput calls this when the control scheme changes, and it switches every icon display.
	/// </summary>
	public void OnControlsChanged()
	{
		InputDisplay.SetInputType(this.input.currentControlScheme);
	}

	/// <summary>
	/// While blocked, a change only updates pauseJumpActive, and only if jump was already active,
	/// so a new press during a block is dropped. Otherwise both flags take the new state and it is
	/// forwarded. The other button handlers below follow the same pattern.
	/// </summary>
	public void OnJump(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.jumpActive)
			{
				this.pauseJumpActive = value.isPressed;
			}
			return;
		}
		this.player.Jump(this.pauseJumpActive = (this.jumpActive = value.isPressed));
	}

	public void OnAttack(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.attackActive)
			{
				this.pauseAttackActive = value.isPressed;
			}
			return;
		}
		this.player.Attack(this.pauseAttackActive = (this.attackActive = value.isPressed));
	}

	public void OnThrow(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.throwActive)
			{
				this.pauseThrowActive = value.isPressed;
			}
			return;
		}
		this.player.Throw(this.pauseThrowActive = (this.throwActive = value.isPressed));
	}

	public void OnTalk(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.talkActive)
			{
				this.pauseTalkActive = value.isPressed;
			}
			return;
		}
		this.player.Talk(this.pauseTalkActive = (this.talkActive = value.isPressed));
	}

	public void OnSpecial(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.specialActive)
			{
				this.pauseSpecialActive = value.isPressed;
			}
			return;
		}
		this.player.Special(this.pauseSpecialActive = (this.specialActive = value.isPressed));
	}

	public void OnRun(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.runActive)
			{
				this.pauseRunActive = value.isPressed;
			}
			return;
		}
		this.player.Run(this.pauseRunActive = (this.runActive = value.isPressed));
	}

	public void OnScan(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.scanActive)
			{
				this.pauseScanActive = value.isPressed;
			}
			return;
		}
		this.player.SetScanMode(this.pauseScanActive = (this.scanActive = value.isPressed));
	}

	public void OnApply(InputValue value)
	{
		if (PlayerInfo.blocked)
		{
			if (this.applyActive)
			{
				this.pauseApplyActive = value.isPressed;
			}
			return;
		}
		this.player.SetApplyMode(this.pauseApplyActive = (this.applyActive = value.isPressed));
	}

	public void OnMovement(InputValue value)
	{
		this.movement = value.Get<Vector2>();
	}

	public void OnSmoothMovement(InputValue value)
	{
		this.smoothMovement = value.Get<Vector2>();
	}

	/// <summary>
	/// Camera input is dropped when PlayerInfo has no entry for the player.
	/// </summary>
	public void OnCameraMovement(InputValue value)
	{
		PlayerInfo.Data player = PlayerInfo.GetPlayer(this.player);
		if (player == null)
		{
			return;
		}
		player.cameraController.movement = value.Get<Vector2>();
	}

	public void OnCameraDirectMovement(InputValue value)
	{
		PlayerInfo.Data player = PlayerInfo.GetPlayer(this.player);
		if (player == null)
		{
			return;
		}
		player.cameraController.directMovement = value.Get<Vector2>();
	}

	public void OnCameraGyroMovement(InputValue value)
	{
		PlayerInfo.Data player = PlayerInfo.GetPlayer(this.player);
		if (player == null)
		{
			return;
		}
		player.cameraController.gyroMovement = value.Get<Vector3>();
	}

	public void OnDebugFPS(InputValue value)
	{
		FPSDisplay.fpsDisplayer.enabled = !FPSDisplay.fpsDisplayer.enabled;
	}

	protected override void OnPlayerUpdate(Player player)
	{
		if (PlayerInfo.blocked)
		{
			return;
		}
		// If the eased vector points against the new input, its opposing part is removed first, so
		// a reversal does not ease back through zero. Example: current (-1,0) and input (1,0) give
		// dot -1, and current becomes (0,0).
		Vector2 normalized = this.smoothMovement.normalized;
		float num = Vector2.Dot(this.currentSmoothMovement, normalized);
		if (num < 0f)
		{
			this.currentSmoothMovement -= normalized * num;
		}
		this.currentSmoothMovement = Vector2.MoveTowards(this.currentSmoothMovement, this.smoothMovement, Time.fixedDeltaTime / this.smoothDuration);
		Vector2 vector = this.movement + this.currentSmoothMovement;
		player.relativeMovement = vector;
		PlayerInfo.Data player2 = PlayerInfo.GetPlayer(player);
		if (player2 != null)
		{
			PlayerCameraController cameraController = player2.cameraController;
			// Cross(camera right, player up) is the camera forward flattened against the player's
			// up. Stick y moves along it and stick x along camera right.
			player.absoluteMovement = Vector3.Cross(cameraController.transform.right, player.up) * vector.y + cameraController.transform.right * vector.x;
		}
	}

	public void OnPause(InputValue value)
	{
		// Pause is ignored while a menu or dialog is open and reacts only to the press.
		if (PlayerController.isMenu || PlayerController.isDialog)
		{
			return;
		}
		if (value.isPressed)
		{
			PlayerInfo.OpenPauseMenu();
		}
	}

	public void OnMap(InputValue value)
	{
		// The map and quest shortcuts are off in the Demo game type and while blocked; each opens
		// the pause menu with its own index.
		if (Settings.gameType == GameType.Demo)
		{
			return;
		}
		if (PlayerInfo.blocked)
		{
			return;
		}
		if (value.isPressed)
		{
			PlayerInfo.OpenPauseMenu(3);
		}
	}

	public void OnQuests(InputValue value)
	{
		if (Settings.gameType == GameType.Demo)
		{
			return;
		}
		if (PlayerInfo.blocked)
		{
			return;
		}
		if (value.isPressed)
		{
			PlayerInfo.OpenPauseMenu(2);
		}
	}
}
