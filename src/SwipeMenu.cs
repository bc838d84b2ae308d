/*
 * Snaps a scrollbar-driven list of this transform's children to evenly spaced stops and enlarges
 * the child in focus. Each frame, Update rebuilds the stops from the child count. While the mouse
 * button is held it reads the scrollbar; otherwise it eases the scrollbar toward the stop nearest
 * scroll_pos. next and prev step scroll_pos by one stop, using the pos array that Update builds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipeMenu : MonoBehaviour
{



    public GameObject scrollbar;
    float scroll_pos = 0;
    float[] pos;
    int posisi;

    void Start()
    {

    }
    public void next()
    {
        if (posisi < pos.Length - 1)
        {
            posisi++;
            scroll_pos = pos[posisi];
        }
    }
    public void prev()
    {
        if (posisi > 0)
        {
            posisi--;
            scroll_pos = pos[posisi];
        }
    }
    void Update()
    {
        pos = new float[transform.childCount];
        // Stops are spread evenly from 0 to 1: five children give a spacing of 0.25 and stops at
        // 0, 0.25, 0.5, 0.75 and 1. The Max keeps one child from dividing by zero.
        float distance = 1f / Mathf.Max(1f, pos.Length - 1f);
        for (int i = 0; i < pos.Length; i++)
        {
            pos[i] = distance * i;
        }
        if (Input.GetMouseButton(0))
        {
            scroll_pos = scrollbar.GetComponent<Scrollbar>().value;
        }
        else
        {
            for (int i = 0; i < pos.Length; i++)
            {
                
                    // Matches when scroll_pos is within half a step of a stop. The bounds are
                    // strict, so with five children a value of exactly 0.125 matches neither 0 nor
                    // 0.25.
                    if (scroll_pos < pos[i] + (distance / 2) && scroll_pos > pos[i] - (distance / 2))
                {
                    // A fixed 0.1 Lerp per frame eases toward the stop, so the snap is faster at
                    // higher frame rates.
                    scrollbar.GetComponent<Scrollbar>().value = Mathf.Lerp(scrollbar.GetComponent<Scrollbar>().value, pos[i], 0.1f);
                }
            }
        }

        for (int i = 0; i < pos.Length; i++)
        {

            if (scroll_pos < pos[i] + (distance / 2) && scroll_pos > pos[i] - (distance / 2))
            {
                posisi = i; // next and prev step on from the item in focus, also after a drag
                // The focused child grows toward 1.2 and every other child shrinks toward 0.8.
                transform.GetChild(i).localScale = Vector2.Lerp(transform.GetChild(i).localScale, new Vector2(1.2f, 1.2f), 0.1f);
                for (int j = 0; j < pos.Length; j++)
                {
                    if (j != i)
                    {
                        transform.GetChild(j).localScale = Vector2.Lerp(transform.GetChild(j).localScale, new Vector2(0.8f, 0.8f), 0.1f);

                    }
                }
            }
        }
    }
}
