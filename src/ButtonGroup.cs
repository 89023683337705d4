/*
 * Turns a set of UI buttons into a single-choice group. Clicking a button recolors it, and
 * optionally its child Text, with the selection colors, and restores the saved colors of the
 * button selected before it. Buttons come from the inspector list or, if that is empty, from the
 * children in Awake, where each button gets a listener that passes its index. Start then
 * highlights the initial selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ButtonGroup : MonoBehaviour {
    public bool with_text;
    public List<Button> buttons = new List<Button>();
    /// <summary>
    /// Index of the highlighted button. A value of -1 means none, and Start clamps any other value
    /// into range.
    /// </summary>
    public int selected = 0;
    public Color select_button_color;
    public Color select_text_color;

    private List<Text> texts = new List<Text>();
    /// <summary>
    /// Original colors of the selected button, saved so ClickButton can restore them when another
    /// button is picked.
    /// </summary>
    private Color last_button_color;
    private Color last_text_color;
    void Awake()
    {
        if (buttons.Count == 0)
        {
            buttons = GetComponentsInChildren<Button>().ToList();
        }
        if (with_text)
        {
            foreach (var button in buttons)
            {
                // texts stays index-aligned with buttons. A button without a child Text adds null,
                // which the checks below skip.
                texts.Add(button.GetComponentInChildren<Text>());
            }
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            AddListener(buttons[i], i);
        }
    }
    void Start () {
        if(buttons.Count > 0 && selected != -1)
        {
            selected = Mathf.Clamp(selected, 0, buttons.Count - 1);
            last_button_color = buttons[selected].image.color;
            buttons[selected].image.color = select_button_color;
            if (with_text && texts[selected] != null)
            {
                last_text_color = texts[selected].color;
                texts[selected].color = select_text_color;
            }
        }
	}

	
	void Update () {
	    
	}

    public void ClickButton(int num)
    {
        if(selected != -1)
        {
            buttons[selected].image.color = last_button_color;
            if (with_text && texts[selected] != null)
            {
                texts[selected].color = last_text_color;
            }
        }
        selected = num;

        last_button_color = buttons[selected].image.color;
        buttons[selected].image.color = select_button_color;
        if (with_text && texts[selected] != null)
        {
            last_text_color = texts[selected].color;
            texts[selected].color = select_text_color;
        }
    }

    void AddListener(Button but, int num)
    {
        but.onClick.AddListener(() => { ClickButton(num); });
    }
}
