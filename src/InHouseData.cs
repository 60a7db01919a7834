/*
 * Serializable pair of a name and a click URL.
 */
using UnityEngine;

[System.Serializable]
public class InHouseData
{
    public string name;
    public string clickUrl;
}
