/*
 * Runs the bottom menu as panels indexed by MenuContent, where Hiden means no panel is open.
 * SwitchMenu fades the current panel out and the new one in, marks its button active and raises
 * OnMenuSwitched. It records the previous menu on every call, which OnOpenButtonClick and
 * OpenScroll read. Button listeners switch first and then call OpenScroll, so the scroll animation
 * follows the new current and previous menus. Start activates only the default panel and switches
 * to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CalviNor;
using CalviNor.UIAnimation;

[Serializable]
public class MenuEvent : UnityEvent<MenuContent>
{
}

public class MenuController : MonoBehaviour
{
    [SerializeField]
    private Button[] menuButtons;
    public Button[] MenuButtons
    {
        get { return menuButtons; }
    }

    [SerializeField]
    private Button openMenuButton;
    [SerializeField]
    private UITweenFadeCrossAnimation[] menuAnimations;
    [SerializeField]
    private ButtonStyleSetter[] buttonStyleSetters;
    [SerializeField]
    private MenuEvent OnMenuSwitched;
    [SerializeField]
    private MenuSwitcher menuSwitcher;
    [SerializeField]
    private UITweenPosition scrollBG;
    [SerializeField]
    private UIRotator scrollPointer;

    /// <summary>
    /// Starts as Hiden so the first SwitchMenu in Start treats the default menu as a change.
    /// </summary>
    private MenuContent currentMenu = MenuContent.Hiden;
    public MenuContent CurrentMenu
    {
        get { return currentMenu; }
    }

    [SerializeField]
    private MenuContent defaultMenu = MenuContent.Skill;
    /// <summary>
    /// Overwritten at the start of every SwitchMenu call, even when the menu does not change.
    /// </summary>
    private MenuContent previousMenu = MenuContent.Skill;

    public static MenuController Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        for (int i = 0; i < menuButtons.Length; ++i)
        {
            // A per-iteration copy, so each listener captures its own index.
            int index = i;
            menuButtons[i].onClick.AddListener(() => { OnMenuClick(index); OpenScroll(); });
        }

        openMenuButton.onClick.AddListener(() => { OnOpenButtonClick(); OpenScroll(); });

        // MenuContent values double as indexes into menuAnimations and buttonStyleSetters, so both
        // arrays follow the enum order.
        var defaultIndex = (int)defaultMenu;
        // initial all menu to the default state
        for (int i = 0; i < menuAnimations.Length; ++i)
        {
            menuAnimations[i].gameObject.SetActive(i == defaultIndex);
        }

        SwitchMenu(defaultMenu);
    }

    private void OnOpenButtonClick()
    {
        // From Skill right after a hidden state, the open button goes to MainHero. From any menu
        // other than Skill it hides the menu; otherwise it returns to the previous menu.
        if (currentMenu == MenuContent.Skill && previousMenu == MenuContent.Hiden)
        {
            SwitchMenu((int)MenuContent.MainHero);
        }
        else if (currentMenu != MenuContent.Skill)
        {
            SwitchMenu((int)MenuContent.Hiden);
        }
        else
        {
            SwitchMenu((int)previousMenu);
        }
    }

    private void OnMenuClick(int menuIndex)
    {
        // Tapping the button of the menu that is already open hides it.
        if ((int)currentMenu == menuIndex)
        {
            SwitchMenu((int)MenuContent.Hiden);
        }
        else
        {
            SwitchMenu(menuIndex);
        }
    }

    /// <summary>
    /// The int overload also plays the click sound; the enum overload alone does not.
    /// </summary>
    public virtual void SwitchMenu(int menuIndex)
    {
        SwitchMenu((MenuContent)menuIndex);
        Singleton<SoundManager>.Instance.Play("MenuButtonClick", false);
    }

    public virtual void SwitchMenu(MenuContent menuName)
    {
        // Set even when menuName equals currentMenu, so a repeated switch makes previous equal
        // current and OpenScroll then does nothing.
        previousMenu = currentMenu;

        if (menuName != currentMenu)
        {
            HideMenu();

            var index = (int)menuName;
            if (!menuAnimations[index].gameObject.activeSelf)
            {
                menuAnimations[index].gameObject.SetActive(true);
            }
            menuAnimations[index].FadeIn();
            buttonStyleSetters[index].SetStatus(ButtonStatus.Active);

            currentMenu = menuName;
        }

        // Raised even when the menu did not change.
        if (OnMenuSwitched != null)
        {
            OnMenuSwitched.Invoke(currentMenu);
        }
    }

    public virtual void SwitchToShopEffect()
    {
        menuSwitcher.Switch(0);
    }

    public virtual void HideMenu()
    {
        if (currentMenu != MenuContent.Hiden)
        {
            menuAnimations[(int)currentMenu].FadeOut();
            buttonStyleSetters[(int)currentMenu].SetStatus(ButtonStatus.Normal);

            currentMenu = MenuContent.Hiden;
        }
    }

    public virtual void SwitchActiveSkillMenu()
    {
        // When hidden, this restores previousMenu; otherwise it hides the menu. When SwitchMenu
        // ran, the event below fires a second time, since SwitchMenu raises it too.
        if (currentMenu == MenuContent.Hiden)
        {
            SwitchMenu(previousMenu);
        }
        else
        {
            HideMenu();
        }

        if (OnMenuSwitched != null)
        {
            OnMenuSwitched.Invoke(currentMenu);
        }
    }

    public void OpenScroll()
    {
        // No animation runs when the menu did not change.
        if (currentMenu == previousMenu)
        {
            return;
        }

        switch (currentMenu)
        {
            // Returning to Skill rolls the scroll back and rotates the pointer. Any other open
            // menu rolls it forward and rotates the pointer only when coming from Skill.
            case MenuContent.Skill:
                scrollBG.PlayReverse();
                scrollPointer.Rotate(null);
                break;
            case MenuContent.Hiden:
                break;
            default:
                scrollBG.PlayForward();
                if (previousMenu == MenuContent.Skill)
                {
                    scrollPointer.Rotate(null);
                }
                break;
        }
    }
}
