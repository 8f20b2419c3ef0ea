/*
 * Serializable pairing of a language code with a skin name, editable in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Evmevan;
using CalviNor;
#pragma warning disable 0219, 0414, 0649
namespace CalviNor
{
    [System.Serializable]
    public class SkinSetting
    {
        public Evmevan.LanguageCode code;
        public string skinName;
    }
}
