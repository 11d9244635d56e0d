/*
 * First-person movement for a CharacterController, read directly from keyboard and mouse devices
 * each frame. Update first handles cursor locking (Escape frees the cursor and a left click locks
 * it again), then turns the view only while the cursor is locked, then moves the player. Yaw
 * rotates the whole body, and pitch rotates a separate camera holder, which defaults to the parent
 * of the first child camera. Other code can call SetCursorLocked or disable the component to stop
 * input.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    [Header("Movement")]
    [SerializeField] private float moveSpeed = 6f;
    [SerializeField] private float jumpHeight = 1.2f;
    [SerializeField] private float gravity = -20f;

    [Header("Look")]
    [SerializeField] private float mouseSensitivity = 0.12f;
    [SerializeField] private float minPitch = -90f;
    [SerializeField] private float maxPitch = 90f;
    [SerializeField] private Transform cameraHolder;

    private CharacterController controller;
    /// <summary>
    /// Accumulated camera pitch in degrees, kept between minPitch and maxPitch.
    /// </summary>
    private float pitch;
    private float verticalVelocity;
    private bool cursorLocked;
    private bool skipNextLookDelta;

    private void Awake()
    {
        instance = this;
        controller = GetComponent<CharacterController>();

        if (cameraHolder == null)
        {
            Camera c = GetComponentInChildren<Camera>(true);
            if (c != null) cameraHolder = c.transform.parent;
        }
    }

    private void Start()
    {
        SetCursorLocked(true);
    }

    public bool IsCursorLocked => cursorLocked;

    private void Update()
    {
        HandleCursor();
        if (cursorLocked) HandleLook();
        HandleMovement();
    }

    private void HandleCursor()
    {
        if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame)
            SetCursorLocked(false);

        if (!cursorLocked && Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            SetCursorLocked(true);
    }

    public void SetCursorLocked(bool locked)
    {
        cursorLocked = locked;
        Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !locked;

        // После возврата в захват первый кадр смещения дельта часто накапливает —
        // съедаем его, чтобы камера не прыгала
        skipNextLookDelta = locked;
    }

    private void HandleLook()
    {
        if (Mouse.current == null || cameraHolder == null) return;

        Vector2 delta = Mouse.current.delta.ReadValue();
        if (skipNextLookDelta)
        {
            skipNextLookDelta = false;
            return;
        }

        Vector2 look = delta * mouseSensitivity;

        transform.Rotate(0f, look.x, 0f, Space.Self);

        // Moving the mouse up gives a positive y delta, which lowers pitch and tilts the view up;
        // with sensitivity 0.12, a 100-pixel upward move tilts the camera 12 degrees.
        pitch = Mathf.Clamp(pitch - look.y, minPitch, maxPitch);
        cameraHolder.localRotation = Quaternion.Euler(pitch, 0f, 0f);
    }

    private void HandleMovement()
    {
        if (Keyboard.current == null) return;

        Keyboard kb = Keyboard.current;
        Vector2 input = Vector2.zero;
        if (kb.wKey.isPressed) input.y += 1f;
        if (kb.sKey.isPressed) input.y -= 1f;
        if (kb.dKey.isPressed) input.x += 1f;
        if (kb.aKey.isPressed) input.x -= 1f;

        // Pressing W and D together gives (1, 1), with squared length 2; normalizing keeps
        // diagonal speed equal to straight-line speed.
        if (input.sqrMagnitude > 1f) input.Normalize();

        Vector3 move = transform.forward * input.y + transform.right * input.x;

        if (controller.isGrounded)
        {
            // While grounded, fall speed is reset to a small downward value instead of growing
            // without bound.
            if (verticalVelocity < 0f) verticalVelocity = -2f;
            if (kb.spaceKey.wasPressedThisFrame)
                verticalVelocity = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }

        verticalVelocity += gravity * Time.deltaTime;

        // Vertical velocity is integrated every frame, and Move takes a displacement rather than a
        // velocity, hence the final multiplication by deltaTime.
        Vector3 velocity = move * moveSpeed + Vector3.up * verticalVelocity;
        controller.Move(velocity * Time.deltaTime);
    }
}
