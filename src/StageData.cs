/*
 * Holds one stage's table row. The write-only Symbol setter parses the gesture shape without
 * regard to case, and an unknown or null name gives GestureShape.None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageData
{
    public StageData()
    {
    }

    public int Id { get; set; }

    public List<int> BossIds { get; set; }

    public List<int> MonsterPool { get; set; }

    public string StageName { get; set; }

    public int BackgroundIndex { get; set; }

    public string Symbol
    {
        set
        {
            try
            {
                ShapePattern = (GestureShape)Enum.Parse(typeof(GestureShape), value, true);
            }
            catch (ArgumentException)
            {
                ShapePattern = GestureShape.None;
            }
        }
    }

    public GestureShape ShapePattern { get; set; }
}
