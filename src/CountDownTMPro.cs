/*
 * Shows a countdown in a TextMeshPro label and picks the text layout from FormatType. On each
 * InGameTimer update tick, real time is compared with the target. Once real time has passed the
 * target, the inherited End runs: it unsubscribes, shows the idle message and fires the end
 * callback. Otherwise the remaining whole seconds are formatted into the label, and the unrounded
 * remaining seconds go to OnUpdate.
 */
using UnityEngine;
using TMPro;
using CalviNor;

[RequireComponent(typeof(TextMeshProUGUI))]
public class CountDownTMPro : CountDownText
{
    [SerializeField]
    protected TextMeshProUGUI countdownText;
    
    private string formatType = string.Empty;
	public string FormatType{ get { return formatType; } set { formatType = value; } }
    
    public override void TimeUpdate()
    {
        // FormatType starts empty, so until it holds one of the four exact names the base
        // TimeUpdate layout is used.
        switch ( formatType )
        {
            case "countdown":
            {
                if (InGameTimer.RealTime > target)
                {
                    // call back to end
                    End();
                }
                else
                {
                    // The display truncates to whole seconds, so 90.8 seconds left shows as 90 in
                    // the chosen format, while OnUpdate receives 90.8. If real time equals the
                    // target, the comparison is not greater, so 0 is shown and End waits for the
                    // next tick.
                    var remaining = target - InGameTimer.RealTime;
                    SetText(((int)remaining.TotalSeconds).ToCountdownCleanFormat());
                    OnUpdate(remaining.TotalSeconds);
                }
            }
            break;
            case "countdownSimple":
            {
                if (InGameTimer.RealTime > target)
                {
                    // call back to end
                    End();
                }
                else
                {
                    var remaining = target - InGameTimer.RealTime;
                    SetText(((int)remaining.TotalSeconds).ToCountdownSimpleFormat());
                    OnUpdate(remaining.TotalSeconds);
                }
            }
            break;
            case "countdownWithoutDay":
            {
                if (InGameTimer.RealTime > target)
                {
                    // call back to end
                    End();
                }
                else
                {
                    var remaining = target - InGameTimer.RealTime;
                    SetText( ((int)remaining.TotalSeconds).ToCountdownWithoutDayFormat() );
                    OnUpdate(remaining.TotalSeconds);
                } 
            }
            break;
            case "countdownWithoutHour":
            {
                if (InGameTimer.RealTime > target)
                {
                    // call back to end
                    End();
                }
                else
                {
                    var remaining = target - InGameTimer.RealTime;
                    int totalSecs = (int)remaining.TotalSeconds;
                    // Minutes are not wrapped into hours and are padded to two digits: 3725
                    // seconds prints as 62:05, and 65 seconds as 01:05.
                    SetText(string.Format("{0:00}:{1:00}", totalSecs/60, totalSecs%60));
                    OnUpdate(remaining.TotalSeconds);
                }
            }
            break;
            default:
            {
                base.TimeUpdate();
            }
            break;
        }
    }
    
    protected override void SetText(string message)
    {
        countdownText.text = message;
    }
}
