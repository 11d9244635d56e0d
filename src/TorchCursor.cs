/*
 * Darkens the screen except for a flickering circle of light that trails the mouse, by giving the
 * attached Image a material built from the UI/TorchDarkness shader. Awake creates the material and
 * passes it the colours and softness once, and it disables the component if the shader is missing.
 * Each Update converts the mouse position into root-canvas coordinates, eases toward it, and sends
 * the centre and a noise-varied radius to the material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Image))]
public class TorchCursor : MonoBehaviour
{
    [Header("Свет")]
    [Tooltip("Радиус света в единицах Canvas")]
    [SerializeField] private float radius = 300f;
    [Range(0.05f, 1f)]
    [SerializeField] private float softness = 0.6f;

    [Tooltip("Насколько сильно мерцает радиус (0 = не мерцает)")]
    [SerializeField] private float flickerAmount = 0.08f;
    [SerializeField] private float flickerSpeed = 8f;
    [Tooltip("Плавность следования за курсором (0 = мгновенно)")]
    [SerializeField] private float followSmooth = 12f;

    [Header("Цвета")]
    [SerializeField] private Color lightColor = new Color(1f, 0.85f, 0.6f, 1f);
    [Tooltip("Чем темнее, тем чернее вдали от курсора")]
    [SerializeField] private Color darkColor = new Color(0.04f, 0.04f, 0.06f, 1f);

    /// <summary>
    /// Cached property IDs for the two values that are set every frame.
    /// </summary>
    private static readonly int CenterId = Shader.PropertyToID("_Center");
    private static readonly int RadiusId = Shader.PropertyToID("_Radius");

    private Material mat;
    private RectTransform canvasRect;
    private Canvas rootCanvas;
    private Vector2 pos;

    private void Awake()
    {
        Image img = GetComponent<Image>();

        Shader shader = Shader.Find("UI/TorchDarkness");
        if (!shader)
        {
            Debug.LogError("TorchCursor: шейдер UI/TorchDarkness не найден (проверьте имя и ошибки компиляции)", this);
            enabled = false;
            return;
        }

        rootCanvas = GetComponentInParent<Canvas>().rootCanvas;
        canvasRect = (RectTransform)rootCanvas.transform;

        mat = new Material(shader);
        mat.SetColor("_LightColor", lightColor);
        mat.SetColor("_DarkColor", darkColor);
        mat.SetFloat("_Softness", softness);
        img.material = mat;

        pos = MouseInCanvas();
    }

    private void Update()
    {
        Vector2 target = MouseInCanvas();

        // The factor 1 - exp(-k·dt) makes easing independent of frame rate: with followSmooth 12
        // at 60 frames per second, each frame covers about 18% of the remaining distance.
        pos = followSmooth <= 0f
            ? target
            : Vector2.Lerp(pos, target, 1f - Mathf.Exp(-followSmooth * Time.unscaledDeltaTime));

        float flicker = Mathf.PerlinNoise(Time.unscaledTime * flickerSpeed, 0.37f) - 0.5f;
        // Perlin noise of roughly 0 to 1 is shifted to about ±0.5, so the radius varies by up to
        // ±flickerAmount; at the defaults of 300 and 0.08, that is roughly 276 to 324.
        float r = radius * (1f + flicker * 2f * flickerAmount);

        mat.SetVector(CenterId, new Vector4(pos.x, pos.y, 0f, 0f));
        mat.SetFloat(RadiusId, r);
    }

    private Vector2 MouseInCanvas()
    {
        Vector2 screen = Mouse.current != null ? Mouse.current.position.ReadValue() : Vector2.zero;
        // Overlay canvases need a null camera for the conversion, while other render modes use the
        // canvas's world camera.
        Camera cam = rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screen, cam, out Vector2 local))
            return local;

        // If the point cannot be converted, the light stays where it was.
        return pos;
    }

    private void OnDestroy()
    {
        // The material was created with new, so it is destroyed here together with the component.
        if (mat) Destroy(mat);
    }
}
