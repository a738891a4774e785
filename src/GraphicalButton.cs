/*
 * Cycles through pairs of normal and pressed sprites. Pressing shows the current pair's pressed
 * sprite, and releasing shows the next pair's normal sprite, wrapping round at the end.
 */
using System;
using UnityEngine;
using Syvelix.BravaVo;

[Serializable()]
public class GraphicalButton : MonoBehaviour
{
    [Serializable]
    public class SpritePair
    {
        public UISprite normal;
        public UISprite pressed;
    }

    public SpritePair[] sprites;
    
    private int _state = 0;
    public UIPanel _uiPanel;
    
    private void Start()
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].normal.enabled = false;
            sprites[i].pressed.enabled = false;
        }

        // Only pair 0's normal sprite is shown at start, so sprites needs at least one entry.
        sprites[_state].normal.enabled = true;
    }
    
    protected void OnPress(bool isDown)
    {
        WorldManager.DragReleased = !isDown;
        
        if (isDown)
        {
            sprites[_state].normal.enabled = false;
            sprites[_state].pressed.enabled = true;
        }
        else
        {
            sprites[_state].pressed.enabled = false;
            
            // For example, with 3 pairs the index goes 0, 1, 2, 0.
            _state = (_state + 1) % sprites.Length;
            
            sprites[_state].normal.enabled = true;
        }

        if (_uiPanel != null)
        {
            _uiPanel.Refresh();
        }
    }
}
