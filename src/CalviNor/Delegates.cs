using System;
using UnityEngine;

namespace CalviNor
{
    public delegate void MethodVoid();
    public delegate void MethodInt(int value);
    public delegate void MethodLong(long value);
    public delegate void MethodDouble(double value);
    public delegate void MethodIntInt(int value1, int value2);
    public delegate void MethodBool(bool value);
    public delegate void MethodFloatFloat(float value1, float value2);
    public delegate void MethodVector(Vector3 position);
    public delegate void MethodType(EnemyType type);
    public delegate void MethodAttackType(AttackType type);
    public delegate void MethodEnemy(Enemy enemy);
    public delegate void MethodUnlockCustomization(CustomizationContentData data);

    /// <summary>InGameTimer's per-second, slow and reaction ticks.</summary>
    public delegate void TimeUpdateVoid();
    /// <summary>InGameTimer's frame tick with the seconds passed since the last one.</summary>
    public delegate void TimeUpdate(float deltaTime);
    /// <summary>Raised with the server date that started a new day.</summary>
    public delegate void NewDay(DateTime date);
    /// <summary>Raised with the server time (Unix seconds) when it is fetched.</summary>
    public delegate void ServerTimeUpdate(int serverTime);
    /// <summary>Polled by a loading popup until it answers true.</summary>
    public delegate bool ConditionResult();
}

/// <summary>Run by SequenceAction when a TimeAction's time comes.</summary>
public delegate void TimeActionDelegate();
