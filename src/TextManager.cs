/*
 * Shows one of the listed UI texts at a time, starting from index 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextManager : MonoBehaviour
{
    public List<Text> texts;

    private int currentId = 0;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void changeText(int nextId)
    {

        // Only the first switch away from index 0 takes effect; later ids are ignored.
        if (currentId == 0)
        {
            texts[this.currentId].enabled = false;
            this.currentId = nextId;
            texts[this.currentId].enabled = true;
        }
    }
}
