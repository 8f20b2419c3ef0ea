/*
 * Drives the selfie frame, the flash and the loading indicator used while a screenshot is being
 * shared.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class ShareSelfieController : MonoBehaviour
{
    [SerializeField] private GameObject frameObject;
    [SerializeField] private ImageDissolve flashScreen;
    [SerializeField] private Text nameTextfield;
    [SerializeField] private ImageDissolve frameDissolve;
    [SerializeField] private GameObject loadingObject;

    public void PopFrame(MethodVoid callback)
    {
        frameObject.SetActive(true);
        frameDissolve.callback = callback;
        frameDissolve.Play();
    }

    /// <summary>
    /// The flash plays, then its callback swaps the colors and plays it again. The loading
    /// indicator stays on until HideFrame.
    /// </summary>
    public void TakeScreenShotEffect()
    {
        flashScreen.callback = delegate()
        {
            flashScreen.SwapColor();
            flashScreen.Play();
        };
        flashScreen.Play();

        loadingObject.SetActive(true);
    }

    /// <summary>
    /// Reverses the frame animation, then unloads unused assets and destroys this object, so the
    /// container creates a new one on the next access.
    /// </summary>
    public void HideFrame()
    {
        loadingObject.SetActive(false);
        frameDissolve.SwapColor();
        frameDissolve.callback = delegate()
        {
            Resources.UnloadUnusedAssets();
            Destroy(gameObject);
        };
        frameDissolve.Play();
    }
}
