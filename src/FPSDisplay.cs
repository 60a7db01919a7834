/*
 * Shows a smoothed frame time and frame rate in the top-left corner through OnGUI, and exposes the
 * same smoothed rate through GetFPS.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {

    private float deltaTime = 0.0f;

    void Update()
    {
        // Each frame moves the average 10% toward the latest delta, which steadies the readout.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label and font height are 2% of screen height, so 1920 pixels gives 38.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(0.5f, 0, 0, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }

    public float GetFPS()
    {
        return 1.0f / deltaTime;
    }
}
