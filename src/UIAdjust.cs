using UnityEngine;
using System.Collections.Generic;


public class UIAdjust : MonoBehaviour
{
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);
    private Rect screen;
    public float width;
    public float height;
    public List<RectTransform> topUIs;
    public List<RectTransform> bottomUIs;
    public List<UIAdjustItem> centerUIs;

    void Awake()
    {
        screen = new Rect(0f, 0f, Screen.width, Screen.height);
        UpdateLayoutExpand();
    }
    // 扩展模式的UI布局
    private void UpdateLayoutExpand()
    {
        // Runs only when the screen is narrower than the width:height reference. For a 1080x1920
        // reference on a 1080x2340 screen, offset = (2.1667*1080 - 1920)/2 = 210, in reference
        // units.
        float ratioScreen = (float)Screen.width / Screen.height;
        if (ratioScreen < width / height)
        {
            float ratio = (float)Screen.height / Screen.width;
            float offset = (ratio * width - height) / 2f;
            // Shifting by half the extra height on each side keeps top and bottom UI on the same
            // spots relative to the reference frame.
            foreach (RectTransform rect in topUIs)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - offset);
            }
            foreach (RectTransform rect in bottomUIs)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + offset);
            }
            foreach (UIAdjustItem item in centerUIs)
            {
                // Pins the top edge to the parent's top and raises the bottom edge by each item's
                // share of the offset.
                item.target.offsetMax = new Vector2(item.target.offsetMax.x, 0f);
                item.target.offsetMin = new Vector2(item.target.offsetMin.x, offset * item.ratio);
            }
        }
    }

    // 固定模式的UI布局
    private void UpdateLayoutMatch()
    {
        float ratioScreen = (float)Screen.width / Screen.height;
        if (ratioScreen < width / height)
        {
            float ratio = height / width;
            // Unlike the expand mode, this offset is measured in screen pixels.
            float offset = (Screen.height - Screen.width * ratio) / 2f;
            if (offset >= 200f)
                offset = offset - 100;
            foreach (RectTransform rect in topUIs)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - offset);
            }

            Rect safeArea = Screen.safeArea;
            // The top inset is the gap between the screen top and the safe area top. A quarter of
            // it lifts the bottom UI.
            float topOffset = screen.height - safeArea.yMax;
            topOffset = topOffset / 4;
            foreach (RectTransform rect in bottomUIs)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + topOffset);
            }
        }
    }

    private void UpdateSafeArea(Rect safeArea)
    {
        // UI顶部避开刘海屏
        float topOffset = screen.height - safeArea.yMax;
        // On screens narrower than 9:16, only half the inset is applied. For example, 2436 - 2304
        // = 132 becomes 66, and the bottom UI then gets 33.
        if (screen.width / screen.height < 0.5625f) // iPhoneX
            topOffset = topOffset - topOffset / 2;
        foreach (RectTransform rect in topUIs)
        {
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - topOffset);
        }
        // UI底部避开旧机型虚拟按键
        topOffset = topOffset * 0.5f;
        foreach (RectTransform rect in bottomUIs)
        {
            rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y + topOffset);
        }
        // Records which safe area has been applied.
        lastSafeArea = safeArea;
    }
}
