/*
 * Shows a smoothed frame time and frame rate in a UI Text, refreshing the label every interval
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsDisplay : MonoBehaviour
{
    Text text;
    public float interval;
    float timer;
    float deltaTime = 0.0f;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    void Update()
    {
        // Moving average that moves 10% toward each new frame time, e.g. an average of 0.02 and a
        // frame of 0.03 gives 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string fpsText = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
            text.text = fpsText;
            timer = 0f;
        }
    }
}
