/*
 * Shows tap damage and main currency in the base menu. The currency icon is swapped and resized
 * only when the currency type changes. While enabled, the display refreshes on main-hero damage
 * and currency events. OnMenuSwitched fades the base menu in and the control buttons out when no
 * menu is open, and the reverse otherwise. It calls OnEnable or OnDisable directly to start or
 * stop those refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

using CalviNor;
using CalviNor.UIAnimation;

public class MenuInfoUpdater : MonoBehaviour
{
    [SerializeField]
    private Text battleInfoText;
    [SerializeField]
    private Text currencyInfoText;
    [SerializeField]
    private Image currencyIcon;
    [SerializeField]
    private UITweenFadeCrossAnimation baseMenu;
    [SerializeField]
    private UITweenFadeCrossAnimation[] controlButtons;
    [SerializeField]
    private Sprite[] currencyIcons;

    private Currency currentCurrency;

    public static MenuInfoUpdater Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateMainMenuInfo(string battleInfo, string currencyInfo, Currency type)
    {
        battleInfoText.text = battleInfo;
        currencyInfoText.text = currencyInfo;
        // The Currency value indexes currencyIcons, so the array follows the enum order.
        if (currentCurrency != type)
        {
            currentCurrency = type;
            currencyIcon.sprite = currencyIcons[(int)type];
            currencyIcon.SetNativeSize();
        }
    }

    public void OnMenuSwitched(MenuContent menu)
    {
        if (menu == MenuContent.Hiden)
        {
            baseMenu.FadeIn();
            // Called directly so the text refreshes and the handlers attach whenever the base menu
            // shows.
            OnEnable();
            for (int i = 0; i < controlButtons.Length; ++i)
            {
                controlButtons[i].FadeOut();
            }
        }
        else
        {
            baseMenu.FadeOut();
            OnDisable();
            for (int i = 0; i < controlButtons.Length; ++i)
            {
                controlButtons[i].FadeIn();
            }
        }
    }

    protected void UpdateMainMenuInfo(double data)
    {
        // The argument is not used; this signature lets the method subscribe to both events.
        UpdateMainMenuInfo("Tap Damage " + DataCenter.Instance.Vellafen.Damage.ToDecimalDisplay(), DataCenter.Instance.MainCurrency.ToDecimalDisplay(), Currency.Coin);
    }

    private void OnEnable()
    {
        // Refreshes at once, since the events only report later changes.
        UpdateMainMenuInfo(0d);
        DataCenter.OnMainHeroDPSUpdated += UpdateMainMenuInfo;
        ActionController.OnMainCurrencyIncreased += UpdateMainMenuInfo;
    }

    private void OnDisable()
    {
        DataCenter.OnMainHeroDPSUpdated -= UpdateMainMenuInfo;
        ActionController.OnMainCurrencyIncreased -= UpdateMainMenuInfo;
    }
}
