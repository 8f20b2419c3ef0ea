/*
 * Holds one passive skill type's row. The write-only AffectedType setter parses a GameProperty
 * name without regard to case into AffectedProperty, and logs and falls back to RealTime when
 * parsing fails.
 */
using System;
using UnityEngine;

public class PassiveSkillTypeData
{
    #region  Read from table

    public int TypeId { get; set; }
    public string Description { get; set; }
    public string Icon { get; set; }
    public string PopupIcon { get; set; }
    public string AffectedType {
        set
        {
            try
            {
                AffectedProperty = (GameProperty)Enum.Parse(typeof(GameProperty), value, true);
            }
            catch (ArgumentException)
            {
                // A null name also ends up here, because ArgumentNullException derives from
                // ArgumentException.
                Debug.Log(value + "is not member of GameProperty");
                AffectedProperty = GameProperty.RealTime;
            }
        }
    }

    public GameProperty AffectedProperty {
        get; private set;
    }

    #endregion
}
