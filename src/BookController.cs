/*
 * Turns the pages of an animated book from the UI manager's page-left and page-right events.
 * PrevPage and NextPage each pick an animation, record the old and new indices, and lock further
 * turns. ChangePage swaps the active page objects and ChangePageAvailable reopens input. Neither
 * is called here, so another caller must run both after each turn, or the book stays locked.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BookController : MonoBehaviour
{
    [SerializeField] private List<GameObject> _pages;
    [SerializeField] private EventSystem _eventSystem;
    [SerializeField] private GameObject _bookOpened;
    
    private Animator _animator;
    private int _currentPage;
    private int _prevPage;
    private bool _changePageAvailable;

    public void ChangePageAvailable()
    {
        _changePageAvailable = true;
    }
    
    public void Start()
    {
        _currentPage = 0;
        _prevPage = 0;
        _animator = GetComponent<Animator>();
        _changePageAvailable = true;
        
        StaticInstance<UIManager>.Instance.UIPageRightDown += NextPage;
        StaticInstance<UIManager>.Instance.UIPageLeftDown += PrevPage;

        // Pages 0 and 1 keep their scene state; every later page starts hidden.
        for (var i = 2; i < _pages.Count; i++)
        {
            _pages[i].SetActive(false);
        }
    }

    public void OnDestroy()
    {
        // The UI manager may already be gone during teardown, and then unsubscribing is skipped.
        if (StaticInstance<UIManager>.Instance == null)
            return;
        
        StaticInstance<UIManager>.Instance.UIPageRightDown -= NextPage;
        StaticInstance<UIManager>.Instance.UIPageLeftDown -= PrevPage;
    }
    
    private void PrevPage()
    {
        if (_currentPage <= 0 || !_changePageAvailable || !_eventSystem.enabled)
            return;

        _changePageAvailable = false;

        // Leaving page 1 reverses the opening, leaving the last page reverses the closing, and any
        // page between replays the page turn from its start.
        if (_currentPage == 1)
            _animator.Play("OpenBookReverse");
        else if (_currentPage < _pages.Count - 1)
            _animator.Play("ChangePage", 0, 0);
        else
            _animator.Play("CloseBookReverse");

        _prevPage = _currentPage;
        _currentPage--;
    }

    private void NextPage()
    {
        if (_currentPage >= _pages.Count - 1 || !_changePageAvailable || !_eventSystem.enabled)
            return;

        _changePageAvailable = false;
        
        // With 4 pages, moving from 0 plays OpenBook, from 1 plays ChangePage and from 2 plays
        // CloseBook; 3 is stopped by the guard above.
        if (_currentPage == 0)
            _animator.Play("OpenBook");
        else if (_currentPage < _pages.Count - 2)
            _animator.Play("ChangePage", 0, 0);
        else
            _animator.Play("CloseBook");

        _prevPage = _currentPage;
        _currentPage++;
    }

    public void ChangePage()
    {
        _pages[_currentPage].SetActive(true);
        _pages[_prevPage].SetActive(false);
    }
}
