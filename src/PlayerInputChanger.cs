/*
 * Switches the PlayerInput control scheme between keyboard-and-mouse and gamepad, depending on
 * which device the player last used. Each frame, Update runs the mouse and keyboard check first
 * and the gamepad check second, so if both devices are used in the same frame the gamepad wins.
 * isUsingController gates the keyboard-and-mouse check so it only runs while in gamepad mode.
 * lastUsedGamepad stops the same pad from re-triggering a switch every frame. The negative
 * execution order runs this Update before scripts at the default order.
 */
using Alvimex;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

[DefaultExecutionOrder(-1)]
public class PlayerInputChanger : MonoBehaviour {
  [SerializeField] private PlayerInput playerInput;
  
  /// <summary>
  /// Compared against the running sum of per-frame deltas; for example, three frames of delta 2
  /// within the idle window add up to 6, which is over 5 and switches schemes.
  /// </summary>
  [SerializeField] private float mouseMoveThreshold = 5f;
  /// <summary>
  /// Deltas at or below this are ignored entirely and do not refresh the idle timer.
  /// </summary>
  [SerializeField] private float mouseNoiseThreshold = 0.01f;
  [SerializeField] private float mouseIdleResetTime = 1f;
  [SerializeField] private float controllerStickThreshold = 0.2f;

  private float mouseMoveAccumulated;
  private float lastMouseMoveTime;

  private bool isUsingController;
  /// <summary>
  /// Cleared when switching to keyboard, so any gamepad input switches back, even from this same
  /// pad.
  /// </summary>
  private InputDevice lastUsedGamepad;

  private void Start() {
    // Force starting as controller
    isUsingController = true;
    // Gamepad.current can be null; the scheme is then left as is, but isUsingController stays
    // true, so mouse and keyboard detection remains active.
    lastUsedGamepad = Gamepad.current;
    if (lastUsedGamepad != null) {
      playerInput.SwitchCurrentControlScheme(Consts.gamepadScheme, lastUsedGamepad);
    }
  }

  private void Update() {
    UpdateMouse();
    UpdateController();
  }
  
  private void UpdateMouse() {
    if (Mouse.current == null || Keyboard.current == null || !isUsingController) {
      return;
    }
    var rawMouseDelta = Mouse.current.delta.ReadValue();
    // Sum of absolute components; a delta of (3, -4) gives 7.
    var delta = Mathf.Abs(rawMouseDelta.x) + Mathf.Abs(rawMouseDelta.y);
    if (delta > mouseNoiseThreshold) {
      mouseMoveAccumulated += delta;
      lastMouseMoveTime = Time.unscaledTime;
    }

    // Uses unscaled time so that a timeScale of 0 (a pause) does not freeze the idle reset.
    if (Time.unscaledTime - lastMouseMoveTime > mouseIdleResetTime) {
      // Reset accumulated if mouse is idle for some time to avoid constant accumulation
      mouseMoveAccumulated = 0f;
    }
    
    if (mouseMoveAccumulated > mouseMoveThreshold || IsMouseUsed(Mouse.current) || IsKeyboardUsed(Keyboard.current)) {
      playerInput.SwitchCurrentControlScheme(Consts.keyboardScheme, Keyboard.current, Mouse.current);
      isUsingController = false;
      lastUsedGamepad = null;
      mouseMoveAccumulated = 0f;
    }
  }
  
  /// <summary>
  /// Only the keys listed here count, and only on the frame they go down; holding a key does not
  /// trigger a switch.
  /// </summary>
  private bool IsKeyboardUsed(Keyboard k) {
    if (k == null) {
      return false;
    }
    if (k.wKey.wasPressedThisFrame) {
      return true;
    }
    if (k.aKey.wasPressedThisFrame) {
      return true;
    }
    if (k.sKey.wasPressedThisFrame) {
      return true;
    }
    if (k.dKey.wasPressedThisFrame) {
      return true;
    }
    if (k.upArrowKey.wasPressedThisFrame) {
      return true;
    }
    if (k.downArrowKey.wasPressedThisFrame) {
      return true;
    }
    if (k.leftArrowKey.wasPressedThisFrame) {
      return true;
    }
    if (k.rightArrowKey.wasPressedThisFrame) {
      return true;
    }
    if (k.enterKey.wasPressedThisFrame) {
      return true;
    }
    if (k.escapeKey.wasPressedThisFrame) {
      return true;
    }
    if (k.spaceKey.wasPressedThisFrame) {
      return true;
    }
    if (k.tabKey.wasPressedThisFrame) {
      return true;
    }
    if (k.shiftKey.wasPressedThisFrame) {
      return true;
    }
    if (k.ctrlKey.wasPressedThisFrame) {
      return true;
    }
    return false;
  }
  
  private bool IsMouseUsed(Mouse m) {
    if (m == null) {
      return false;
    }
    if (m.leftButton.wasPressedThisFrame) {
      return true;
    }
    if (m.rightButton.wasPressedThisFrame) {
      return true;
    }
    return false;
  }

  private void UpdateController() {
    var newUsedGamepad = GetActiveGamePad();
    // The inequality check keeps a held stick from calling SwitchCurrentControlScheme on every
    // frame.
    if (newUsedGamepad != null && lastUsedGamepad != newUsedGamepad) {
      playerInput.SwitchCurrentControlScheme(Consts.gamepadScheme, newUsedGamepad);
      isUsingController = true;
      lastUsedGamepad = newUsedGamepad;
    }
  }
  
  /// <summary>
  /// Returns the first pad in Gamepad.all order that shows input, or null if none does. Sticks are
  /// judged by their current position, so holding one counts, while buttons count only on the frame
  /// they are pressed.
  /// </summary>
  private Gamepad GetActiveGamePad() {
    foreach (var gamepad in Gamepad.all) {
      if (gamepad == null) {
        continue;
      }
      // A stick at (0.15, 0.15) has a magnitude of about 0.21, which is over the default 0.2
      // threshold and counts as input.
      if (gamepad.leftStick.ReadValue().magnitude > controllerStickThreshold) {
        return gamepad;
      }
      if (gamepad.rightStick.ReadValue().magnitude > controllerStickThreshold) {
        return gamepad;
      }
      if (gamepad.buttonSouth.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.buttonNorth.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.buttonEast.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.buttonWest.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.startButton.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.selectButton.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.dpad.up.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.dpad.down.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.dpad.left.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.dpad.right.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.rightShoulder.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.leftShoulder.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.rightTrigger.wasPressedThisFrame) {
        return gamepad;
      }
      if (gamepad.leftTrigger.wasPressedThisFrame) {
        return gamepad;
      }
    }

    return null;
  }
}
