/*
 * Displays long text as a column of label pages cloned from a prefab, keeping only the page in
 * view and its neighbours active. Setup builds the pages and must run before Update. Each frame,
 * Update moves the current page to a visible neighbour once the current one scrolls out of the
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollableText : MonoBehaviour
{
    public UILabel         _legalTextPagePrefab;
    
	private List<UILabel>  _pageList;
    private UIPanel        _panel;
    private UIScrollView   _draggablePanel;

    public Transform    _anchor;
    
    private int         _currentPage;
    private int         _pageSize   = 10;
    
    public void Setup(TextAsset text)
    {
        _pageList = new List<UILabel>();
        
        _panel = GetComponent<UIPanel>();
        _draggablePanel = GetComponent<UIScrollView>();

        if(text != null)
        {
            string[] lines = text.text.Split(new string[] { "\n" }, StringSplitOptions.None);
            Vector3 position = _legalTextPagePrefab.transform.localPosition;
            
            for (int i = 0; i < lines.Length; i+=_pageSize)
            {
                GameObject  pageObject = Instantiate(_legalTextPagePrefab.gameObject) as GameObject;
                UILabel     page       = pageObject.GetComponent<UILabel>();
                              
                _pageList.Add(page);

                string pageText = string.Empty;
                
                for(int j = i; j < i + _pageSize; j++)
                {
                    if(j < lines.Length)
                    {
                        pageText += ("\n" + lines[j]);
                    }
                    else
                    {
                        break;
                    }
                }

                page.text = pageText;

                pageObject.transform.SetParent(_anchor);
                pageObject.transform.localPosition = position;
                
                // The next page is placed directly below this one, offset by this page's height in
                // local units.
                float pageHeight = page.relativeSize.y * page.transform.localScale.y * page.localSize.y;
                position -= new Vector3(0, pageHeight, 0);
            }
            
            HandlePages();
        }

        _draggablePanel.ResetPosition();
    }

    void Update()
    {
        VerifyPageChange();
    }

	private void VerifyPageChange ()
	{
		// The current page moves at most one step per frame, toward whichever neighbour is still
		// visible.
		if (_pageList.Count > 0 && !_panel.IsVisible (_pageList[_currentPage])) {
			if (_currentPage > 0 && _panel.IsVisible (_pageList[_currentPage - 1])) {
				_currentPage--;
			}
			if (_currentPage < _pageList.Count - 1 && _panel.IsVisible (_pageList[_currentPage + 1])) {
				_currentPage++;
			}
            
            HandlePages();
		}
	}
    
    private void HandlePages ()
	{
        for (int i = 0; i < _pageList.Count; i++) 
        {
            // With current page 4, only pages 3, 4 and 5 stay active.
            if (i < _currentPage - 1 || i > _currentPage + 1)
            {
                if (_pageList[i].gameObject.active)
                {
                    _pageList [i].gameObject.active = false;
                }
            }
            else if (!_pageList [i].gameObject.active)
            {
                _pageList [i].gameObject.active = true;
            }
        }
    }
}
