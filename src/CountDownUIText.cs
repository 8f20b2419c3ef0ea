/*
 * Writes the countdown text into a legacy UI Text. Counting, ending and callbacks come from
 * CountDownText.
 */
using UnityEngine;
using CalviNor;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CountDownUIText : CountDownText
{
    [SerializeField]
    protected Text countdownText;

    protected override void SetText(string message)
    {
        countdownText.text = message;
    }

    
}
