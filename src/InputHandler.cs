using System.Collections.Generic;
using CalviNor;
using UnityEngine;

/// <summary>
/// The battle field's touch surface. A short touch is a tap attack that also charges the rage
/// gauge; a longer stroke is handed to the gesture detector as a drawn shape. While auto-tap runs
/// (rage or the store item) the player's own touches are ignored.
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
            Vector3 position = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    PointerDown(position);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    Drag(position);
                    break;
                default:
                    PointerUp(position);
                    break;
            }
        }
    }

    public void PointerDown(Vector3 screenPosition)
    {
        stroke = new List<Vector3> { screenPosition };
        isDrawing = false;
    }

    public void Drag(Vector3 screenPosition)
    {
        if (stroke == null)
            return;
        stroke.Add(screenPosition);
        if (!isDrawing && Vector3.Distance(stroke[0], screenPosition) >= dragThreshold)
            isDrawing = true;
    }

    public void PointerUp(Vector3 screenPosition)
    {
        if (stroke == null)
            return;
        stroke.Add(screenPosition);
        List<Vector3> points = stroke;
        stroke = null;
        if (IsAutoTap)
            return;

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
