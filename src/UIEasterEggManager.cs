/*
 * Keeps a collected flag per egg id, saves it to the game save as JSON and loads it back, and
 * clears every flag on each new day. Awake publishes the single Instance; Reset destroys this
 * component and clears that reference.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Linq;
using CalviNor;

public class UIEasterEggManager : GameSaveObject
{
    public static UIEasterEggManager Instance = null;

    Dictionary<int, bool> easterEggCollectedDict = new Dictionary<int, bool>();

    override protected void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void Reset()
    {
        Destroy(this);
        Instance = null;
    }

    public override void Save()
    {
        string json = JsonConvert.SerializeObject(easterEggCollectedDict);
        GameSave.EasterEggCollected = json;
    }

    public override void Load()
    {
        string json = GameSave.EasterEggCollected;
        try
        {
            // If parsing fails, the previous dictionary is kept. A null result is replaced below,
            // so lookups never see null.
            easterEggCollectedDict = JsonConvert.DeserializeObject<Dictionary<int, bool>>(json);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        if (easterEggCollectedDict == null) easterEggCollectedDict = new Dictionary<int, bool>();
    }

    public bool GetEasterEggCollected(int id)
    {
        // Ids that were never stored count as not collected.
        if(easterEggCollectedDict.TryGetValue(id, out bool collected))
        {
            return collected;
        }
        else
        {
            return false;
        }
    }

    public void SetEasterEggCollected(int id, bool collected)
    {
        easterEggCollectedDict[id] = collected;
    }

    private void OnEnable()
    {
        InGameTimer.OnNewDay += OnNewDay;
    }

    private void OnDisable()
    {
        InGameTimer.OnNewDay -= OnNewDay;
    }

    private void OnNewDay(DateTime date)
    {
        // Keys are copied first so the dictionary is not changed while it is being enumerated. The
        // ids stay stored, set to false.
        var dictKeys = easterEggCollectedDict.Keys.ToList();
        foreach(var key in dictKeys)
        {
            SetEasterEggCollected(key, false);
        }
    }
}
