/*
 * Keeps a map object hovering a fixed height above the player and turns minimap arrows so each one
 * points toward the target assigned to its tool type. LateUpdate moves this object every frame. A
 * coroutine started through SetCursor or StartMissionWithCursors walks Cursors once per frame for
 * as long as a player transform exists. Targets come from SetBarricadeTransform. An arrow is
 * hidden once its target is within sqrBossDistance on the horizontal plane and stays hidden until
 * SetCursor turns it back on, while DeactivateCursors hides every arrow and stops the loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MinimapController : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Singleton Controller
    /// </summary>
    public static MinimapController Instance { get; private set; }

    void Awake()
    {
        // Instance is overwritten by whichever controller wakes last; there is no duplicate check.
        Instance = this;
        // The offset is fixed here, so changing MapHeight after Awake does not change the follow
        // height.
        vecUp = new Vector3(0, MapHeight, 0);
        selfTransform = transform;
    }
    #endregion

    #region Minimap properties

    [Tooltip("Высота камеры, показывающей квадрат ряда")]
    [Range(30f, 70f)]
    public float MapHeight = 50;

    [Tooltip("Указатель на игрока")]
    public Transform PlayerTransform;

    [Tooltip("Расстояние в вб, на котором видно босса на миникарте")]
    float bossDistance = 10;

    /// <summary>
    /// Compared against squared horizontal distances so the loop needs no square root; 100 matches
    /// a radius of 10 units.
    /// </summary>
    [Tooltip("Квадрат расстояния, на котором видно босса на миникарте")]
    float sqrBossDistance = 100;

    [Tooltip("Указатели, отображаемые на миникарте")]
    public CursorForBarricade[] Cursors;

    [Header("UI elements:")]

    [Tooltip("Поверхность миникарты")]
    public RectTransform MinimapContainer;
    float radiusForMiniMap = 80;

    #region Vectors for miscalculations

    float forwardLength = 1f;
    Vector3 forward = Vector3.forward;
    Transform selfTransform;
    Vector3 vecUp;
    Vector3 rightVector;
    #endregion

    #endregion

    Coroutine minimapCoroutine;

    private void Start()
    {
        if (MinimapContainer)
        {
            // The arrow radius is 42.5% of the container width, so a 200-wide container gives 85.
            radiusForMiniMap = MinimapContainer.sizeDelta.x * 0.425f;
        }

        forwardLength = Mathf.Sqrt(forward.x * forward.x + forward.z * forward.z);

        // Hides every arrow and stops any running loop, so arrows only appear after SetCursor.
        // Cursors must be assigned or this throws.
        DeactivateCursors();
    }

    /// <summary>
    /// Устанавливает Transform игрока
    /// </summary>
    /// <param name="tpc">ThirdPersonController</param>
    public void SetPlayerTransform(Invector.CharacterController.vThirdPersonController tpc)
    {
        if (tpc != null)
            PlayerTransform = tpc.transform;
    }

    private void LateUpdate()
    {
        // Falls back to the game controller's current character when no transform was handed over
        // through SetPlayerTransform, retrying each frame until one exists.
        if (PlayerTransform == null && Invector.vGameController.instance != null && Invector.vGameController.instance.currentController != null)
            PlayerTransform = Invector.vGameController.instance.currentController.transform;
        // Running in LateUpdate places the map after the player has moved this frame, so it does
        // not trail one frame behind.
        if (PlayerTransform)
            selfTransform.position = PlayerTransform.position + vecUp;
    }

    #region Arrow's rotation
    /// <summary>
    /// Корутина для вращения стрелок
    /// </summary>
    /// <returns></returns>
    IEnumerator RotateCursor()
    {
        int length, i;
        // The loop ends as soon as the player transform is null. It waits a frame before each
        // pass, so the first pass runs one frame after the start.
        while (PlayerTransform != null)
        {
            yield return 0;
            length = Cursors.Length;
            for (i = 0; i < length; i++)
            {
                // A cursor without a target, or one not activated, is hidden and marked inactive.
                if (Cursors[i].barricadeTransform != null && Cursors[i].isActivated)
                {
                    //Координаты направляющей на миникарте
                    cameraVector = new Vector3(selfTransform.position.x, Cursors[i].barricadeTransform.position.y, selfTransform.position.z);
                    //Вектор для расчёта угла вращения стрелки 
                    pos = Cursors[i].barricadeTransform.position - cameraVector;
                    //Квадрат расстояния от игрока до направляющей
                    sqrDistance = pos.x * pos.x + pos.z * pos.z;

                    // A close target hides the arrow and clears isActivated, so later passes fall
                    // into the else branch and keep it hidden until SetCursor is called again.
                    if (sqrDistance <= sqrBossDistance)
                    {
                        DeactivateCursorByType(Cursors[i].tool);
                        continue;
                    }
                    else if (!Cursors[i].cursorRect.gameObject.activeSelf)
                    {
                        // Reactivates the first cursor of this tool type; the
                        // StartMissionWithCursors call inside does nothing while the loop is
                        // already recorded.
                        SetCursor(Cursors[i].tool);
                    }


                    #region Rotation of cursors
                    // Vector3.Angle is unsigned, 0 to 180, so the side comes from pos.x. A target
                    // at pos (1,0,1) gives 45, which becomes -45, a clockwise UI rotation, while
                    // (-1,0,1) stays at 45.
                    float angle = Vector3.Angle(forward, pos);

                    if (pos.x < 0 && angle < 0 || pos.x > 0 && angle > 0)
                        angle = -angle;

                    Vector3 rotation = Cursors[i].cursorRect.localEulerAngles;
                    rotation.z = angle;
                    Cursors[i].cursorRect.localEulerAngles = rotation;
                    #endregion
                }
                else
                {
                    DeactivateCursorByType(Cursors[i].tool);
                }

            }
        }
    }
    #endregion

    /// <summary>
    /// Вставляет в Array Cursors
    /// Инициирует корутину для отсчёта центра
    /// </summary>
    public void StartMissionWithCursors()
    {
        // The stored handle keeps a second loop from starting while one is recorded.
        if (minimapCoroutine == null)
        {
            if (Cursors.Length > 0)
            {
                minimapCoroutine = StartCoroutine(RotateCursor());
            }
        }
    }

    /// <summary>
    /// Отключает указатели на миникарте, останавливает корутину отрисовки
    /// </summary>
    public void DeactivateCursors()
    {
        int count = Cursors.Length;
        for (int i = 0; i < count; i++)
        {
            // Only hides the arrows and leaves isActivated as it was.
            Cursors[i].cursorRect.gameObject.SetActive(false);
        }
        if (minimapCoroutine != null)
        {
            StopCoroutine(minimapCoroutine);
            minimapCoroutine = null;
        }
    }

    /// <summary>
    /// Hides every cursor of the given type and clears isActivated, unlike DeactivateCursors, which
    /// only hides.
    /// </summary>
    public void DeactivateCursorByType(ToolType type)
    {
        int count = Cursors.Length;
        for (int i = 0; i < count; i++)
        {
            if (Cursors[i].tool == type)
            {
                Cursors[i].cursorRect.gameObject.SetActive(false);
                Cursors[i].isActivated = false;
            }
        }
    }

    /// <summary>
    /// Enables only the first cursor matching the type, then makes sure the rotation loop is
    /// running.
    /// </summary>
    public void SetCursor(ToolType type)
    {
        int count = Cursors.Length;
        for (int i = 0; i < count; i++)
        {
            if (Cursors[i].tool == type)
            {
                Cursors[i].cursorRect.gameObject.SetActive(true);
                Cursors[i].isActivated = true;
                break;
            }
        }

        StartMissionWithCursors();

    }

    /// <summary>
    /// Задаёт указатель на баррикаду в Array Cursors как цель для миникарты
    /// </summary>
    /// <param name="type"></param>
    /// <param name="tform"></param>
    public void SetBarricadeTransform(ToolType type, Transform tform)
    {
        int count = Cursors.Length;
        for (int i = 0; i < count; i++)
        {
            if (Cursors[i].tool == type)
            {
                // Every cursor of that type gets the same target; passing null makes the loop hide
                // them.
                Cursors[i].barricadeTransform = tform;
            }
        }
    }

    #region miscalculations for vector's rotation
    /// <summary>
    /// Scratch values reused by RotateCursor for each cursor on each pass.
    /// </summary>
    Vector3 pos;

    Vector3 cameraVector;

    float sqrDistance;
    #endregion

}
