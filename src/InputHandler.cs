using System.Collections.Generic;
using CalviNor;
using UnityEngine;

/// <summary>
/// The battle field's touch surface. A short touch is a tap attack that also charges the rage
/// gauge; a longer stroke is handed to the gesture detector as a drawn shape. IsAutoTap is raised
/// while rage or the store item taps for the player.
/// </summary>
public class InputHandler : MonoBehaviour
{
    /// <summary>Set while something else taps for the player.</summary>
    public static bool IsAutoTap { get; set; }

    /// <summary>A stroke this long on screen (pixels) is a drawing, not a tap.</summary>
    [SerializeField]
    private float dragThreshold = 40f;

    private List<Vector3> stroke;
    private bool isDrawing;

    void OnDestroy()
    {
        // A new battle starts without auto-tap; HoldForTap is a coroutine that dies with the scene.
        IsAutoTap = false;
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    PointerDown(touch.position.x, touch.position.y);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    Drag(touch.position.x, touch.position.y);
                    break;
                default:
                    PointerUp(touch.position.x, touch.position.y);
                    break;
            }
        }
    }

    /// <summary>A finger touches the field at a screen point (pixels).</summary>
    public void PointerDown(float x, float y)
    {
        stroke = new List<Vector3> { new Vector3(x, y) };
        isDrawing = false;
    }

    public void Drag(float x, float y)
    {
        if (stroke == null)
            return;
        stroke.Add(new Vector3(x, y));
        if (!isDrawing && Vector3.Distance(stroke[0], stroke[stroke.Count - 1]) >= dragThreshold)
            isDrawing = true;
    }

    public void PointerUp(float x, float y)
    {
        if (stroke == null)
            return;
        Drag(x, y);
        List<Vector3> points = stroke;
        stroke = null;
        if (isDrawing && points.Count >= 3)
        {
            Singleton<GestureDetector>.Instance.StartAnalyze(points);
        }
        else
        {
            SceneInstance<MainUIController>.Instance.FingerTapAttack();
            if (RageController.Instance != null)
                RageController.Instance.Charge();
        }
    }
}
