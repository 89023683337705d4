/*
 * Shows one category object by index, hiding every other one in the array first.
 */
using UnityEngine;

public class CategoryChange : MonoBehaviour {
    public GameObject[] category;
    public void ChangeCategory(int num)
    {
        foreach (var i in category)
        {
            i.SetActive(false);
        }
        category[num].SetActive(true);
    }
}
