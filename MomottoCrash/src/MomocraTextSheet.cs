/*
 * Unity asset data: a list of named sheets, each holding rows of five text strings plus an isSide
 * flag and a face number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MomocraTextSheet : ScriptableObject
{
    public List<Sheet> sheets = new();

    /// <summary>
    /// Serializable lets Unity save these nested objects inside the asset.
    /// </summary>
    [Serializable]
    public class Sheet
    {
        public string name = string.Empty;
        public List<Param> list = new();
    }

    [Serializable]
    public class Param
    {
        public string jp;
        public string en;
        public string cn;
        public string tw;
        public string ko;

        public bool isSide;
        public int face;
    }
}
