/*
 * Turns the pages of an in-game manual on UIManager page-left/right input, skipping pages whose
 * ManualPage is locked. Start refreshes every page's unlock state and subscribes. After each turn,
 * further turns stay blocked until ChangePageAvailable is called. ChangePage shows _currentPage
 * and hides _prevPage, so a turn needs both calls.
 */
using DG.Tweening;
using HutongGames.PlayMaker;
using Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;

public class ManualController : MonoBehaviour
{
	[SerializeField] private List<ManualPage> _pages;
	[SerializeField] private EventSystem _eventSystem;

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
		foreach(ManualPage page in _pages)
		{
			page.SetUnlock();
		}
	}

	public void OnDestroy()
	{
		if (StaticInstance<UIManager>.Instance == null)
		{
			return;
		}
		StaticInstance<UIManager>.Instance.UIPageRightDown -= NextPage;
		StaticInstance<UIManager>.Instance.UIPageLeftDown -= PrevPage;
	}

	private void PrevPage()
	{
		if(_currentPage <= 0 || !_changePageAvailable || !_eventSystem.enabled)
		{
			return;
		}
		_prevPage = _currentPage;
		while(!_pages[_currentPage - 1].Unlocked)
		{
			if(_currentPage >= _pages.Count)
			{
				break;
			}
			--_currentPage;
		}
		_changePageAvailable = false;
		if (_currentPage == 1)
		{
			_animator.Play("OpenBookReverse");
		}
		else if (_prevPage < _pages.Count -1)
		{
			_animator.Play("ChangePage", 0, 0f);
		}
		else
		{
			_animator.Play("CloseBookReverse");
		}
		--_currentPage;
	}

	/// <summary>
	/// Skips locked pages ahead but stops two before the end, so the final increment lands at most
	/// on the last page. Example with 5 pages: on page 0 with page 1 locked, the loop reaches 1,
	/// the increment gives 2, and OpenBook plays because the turn began at 0.
	/// </summary>
	private void NextPage()
	{
		if (_currentPage >= _pages.Count -1 || !_changePageAvailable || !_eventSystem.enabled)
		{
			return;
		}
		_prevPage = _currentPage;
		while (!_pages[_currentPage + 1].Unlocked)
		{
			if (_currentPage >= _pages.Count - 2)
			{
				break;
			}
			++_currentPage;
		}
		_changePageAvailable = false;
		if (_prevPage == 0)
		{
			_animator.Play("OpenBook");
		}
		else if(_currentPage < _pages.Count - 2)
		{
			_animator.Play("ChangePage", 0, 0f);
		}
		else
		{
			_animator.Play("CloseBook");
		}
		++_currentPage;
	}

	public void ChangePage()
	{
		_pages[_currentPage].gameObject.SetActive(true);
		_pages[_prevPage].gameObject.SetActive(false);
	}
}
