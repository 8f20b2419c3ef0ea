/*
 * Shows a random addition question and runs the caller's callback only once the player types the
 * correct sum on the digit buttons. Start wires each button to Input, and InitPopup resets the
 * typed text and picks new operands every time the popup opens. Input and Backspace edit
 * currentInput and mirror it to the display. Enter parses the typed text and compares it with
 * answer; on a miss it shows a failure message and leaves the digits in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using TMPro;

public class MathGatePopup : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI inputField;

    [SerializeField]
    protected Button[] numberButtons;

    [SerializeField]
    protected Text formulaString;

    [SerializeField]
    protected int maxInputLength = 5;

    protected string currentInput = string.Empty;
    protected int answer = -1;

    private void Start()
    {
        // Buttons are wired by index, so element i must be the button for digit i. Buttons past
        // index 9 get no listener, and a shorter array wires fewer digits.
        for (int i = 0; i <= 9; i++)
        {
            if (i >= numberButtons.Length)
            {
                break;
            }

            // Copied on each pass so that each lambda captures its own digit rather than the
            // shared loop variable.
            int inputNumber = i;
            numberButtons[i].onClick.AddListener(
                () => Input(inputNumber)
            );
        }
    }

    protected override void InitPopup()
    {
        base.InitPopup();

        inputField.text = string.Empty;
        currentInput = string.Empty;
        answer = -1;

        // The integer Random.Range excludes its maximum, so each operand is 1 to 8 and the answer
        // is 2 to 16. For example, 3 and 5 show "3 + 5 = ?" and expect 8.
        int a = Random.Range(1, 9), b = Random.Range(1, 9);
        answer = a + b;
        formulaString.text = string.Format("{0} + {1} = ?", a, b);
    }

    public void Input(int digit)
    {
        // The typed number can never start with 0, and digits past maxInputLength (5 by default)
        // are refused.
        if ((string.IsNullOrEmpty(currentInput) && digit == 0) || currentInput.Length >= maxInputLength)
        {
            Debug.Log("Wrong Input");
            return;
        }

        currentInput += digit;
        inputField.text = currentInput;
    }

    public void Backspace()
    {
        if (string.IsNullOrEmpty(currentInput) || currentInput.Length <= 0)
        {
            return;
        }

        currentInput = currentInput.Remove(currentInput.Length - 1);
        inputField.text = currentInput;
    }

    public void Enter()
    {
        // TryParse fails on empty input, so pressing Enter with nothing typed counts as a wrong
        // answer.
        if (int.TryParse(currentInput, out int input) && input == answer)
        {
            Close();

            // The opener must pass a UnityAction under "callback". The popup closes before the
            // callback runs.
            UnityEngine.Events.UnityAction callback = parameters["callback"] as UnityEngine.Events.UnityAction;
            callback.Invoke();
        }
        else
        {
            SceneInstance<PopupManager>.Instance.ShowMessagePopup("txt_math_gate_fail_title", "txt_math_gate_fail_msg");
        }
    }
}
