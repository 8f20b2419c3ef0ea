using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;

/// <summary>
/// Signs in to the game services from the menu, or out when signed in; its label says which.
/// </summary>
public class GameServicesLoginButton : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI label;

    void OnEnable()
    {
        GSController gameServices = SceneInstance<GSController>.Instance;
        label.text = Language.Get(gameServices != null && gameServices.Authenticated ? "txt_sign_out" : "txt_sign_in", "Game");
    }

    public void OnClick()
    {
        if (SceneInstance<GSController>.Instance.Authenticated)
        {
            SceneInstance<GSController>.Instance.LogoutGameService();
        }
        else
        {
            // Index 0 is the sign-in from the menu.
            SceneInstance<GSController>.Instance.LoginInWithAction(0);
        }
    }
}
