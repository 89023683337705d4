/*
 * Page-switch button. Setup shows the room range and stores the owning list, and the click
 * handlers forward to it, so Setup must run before either click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectOptimizerButton : MonoBehaviour
{
    public Text count_rooms;

    private ScrollRectOptimizer scroll_rect_optimizer;

    public void Setup(string count, ScrollRectOptimizer root_script)
    {
        scroll_rect_optimizer = root_script;
        count_rooms.text = count; 
    }

    public void NextPage()
    {
        scroll_rect_optimizer.NextPage();
    }

    public void PreviousPage()
    {
        scroll_rect_optimizer.PreviousPage();
    }
}
