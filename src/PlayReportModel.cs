/*
 * Serializable report of a player's stage and move count, plus device, locale and platform
 * details.
 */
using UnityEngine;

[System.Serializable]
public class PlayReportModel
{
	public int userId;
	public string deviceId;
    public int stage;
    public int moved;
    public string country;
    public string language;
    public string platform;
    public string deviceModel;
}
