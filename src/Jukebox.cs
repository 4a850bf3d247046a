/*
 * Drives a carousel of discs on the jukebox menu. Page-left/right input turns the carousel by one
 * disc, and horizontal movement steps through the unlocked tracks of the centred disc; the results
 * go to MusicManager. Awake finds the disc holding the current music and lays the discs out around
 * it, Start subscribes to UIManager input, and OnDestroy unsubscribes. When PlayerManager reports
 * online play, input goes out as server RPCs; offline it calls DiskAnimation and ChangeTrack
 * directly. _currentDiskSelected and _currentTrackSelected are the shared state, and _animating
 * blocks new disc moves until ChangeAlbum ends an animation.
 */
using DG.Tweening;
using FMODUnity;
using HutongGames.PlayMaker;
using AlleNex.Utilities;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

public class Jukebox : MonoBehaviour
{
	[HideInInspector] public static Jukebox Instance;

	[Header("Positions")]
	[SerializeField] private float _distanceToMoveHorizontal;
	[SerializeField] private float _distanceToMoveVertical;
	[SerializeField] private float _originalVerticalPosition;
	[SerializeField] private float _originalHorizontalPosition;
	[Header("Scales")]
	[SerializeField] private float _bigScale;
	[SerializeField] private float _smallScale;
	[Header("Time")]
	[SerializeField] private float _animationTime;
	[Header("Discs")]
	[SerializeField] private Disk[] _disks;
	[Header("Title Animation")]
	[SerializeField] private LocalizeStringEvent[] _songTitle;
	[SerializeField] private Animator _titleAnimator;
	[SerializeField] private StudioEventEmitter _lockedDisk;
	[SerializeField] private StudioEventEmitter _selectDisk;
	[SerializeField] private StudioEventEmitter _selectSong;
	[Header("Arrows")]
	[SerializeField] private GameObject _leftArrow;
	[Header("Arrows")]
	[SerializeField] private GameObject _rightArrow;
	private Vector3 _leftArrowInitialPos;
	private Vector3 _rightArrowInitialPos;

    /// <summary>
    /// All tracks of the discs unlocked at Awake, in disc order. It is built once, so discs
    /// unlocked later are not included. It is sent to MusicManager when a Music.Random disc is
    /// chosen.
    /// </summary>
    private Disk _randomDisk;
	private bool _animating;
	/// <summary>
	/// True after a track change while horizontal input is still held, so one push moves exactly
	/// one track.
	/// </summary>
	private bool _songChanged;
	private int _currentDiskSelected;
	private int _currentTrackSelected;
	private Tweener _leftArrowTweener;
	private Tweener _rightArrowTweener;

    public void Awake()
	{
		// _currentDiskSelected must be set before SelectInitialDisk runs, because that method
		// reads the field rather than its argument.
		_currentDiskSelected = GetInitialDisk();
		SelectInitialDisk(_currentDiskSelected);
		_randomDisk = GetRandomDisk();
		Instance = this;
		_leftArrowInitialPos = _leftArrow.transform.position;
		_rightArrowInitialPos = _rightArrow.transform.position;
    }

	private Disk GetRandomDisk()
	{
		List<Track> tracks = new();
		foreach(Disk disk in _disks)
		{
			if(disk.Unlocked())
			{
				tracks.AddRange(disk.GetTracks());
            }
			
		}
		return new Disk(tracks.ToArray());
	}

	/// <summary>
	/// Returns the first disc whose Music equals MusicManager's current music, or 0 when none
	/// matches.
	/// </summary>
	private int GetInitialDisk()
	{
		Music music = StaticInstance<MusicManager>.Instance.GetCurrentMusic();
		for(int i = 0; i < _disks.Length; i++)
		{
			if(_disks[i].GetMusic() == music)
			{
				return i;
			}
		}
		return 0;
	}

	public void Start()
	{
		StaticInstance<UIManager>.Instance.UIPageLeftDown += DiskLeft;
		StaticInstance<UIManager>.Instance.UIPageRightDown += DiskRight;
		StaticInstance<UIManager>.Instance.UIMovement += TryChangeTrack;
	}

	public void OnDestroy()
	{
		if (StaticInstance<UIManager>.Instance == null)
		{
			return;
		}
		StaticInstance<UIManager>.Instance.UIPageLeftDown -= DiskLeft;
		StaticInstance<UIManager>.Instance.UIPageRightDown -= DiskRight;
		StaticInstance<UIManager>.Instance.UIMovement -= TryChangeTrack;
	}

	/// <summary>
	/// Direction 1 slides the discs right, so the previous disc reaches the centre; ChangeAlbum
	/// decrements the index for it.
	/// </summary>
	private void DiskLeft()
	{
		if (!_animating)
		{
			if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
			{
				StartCoroutine(DiskAnimation(1));
                return;
            }
            NetworkSingleton<PlayerManager>.Instance.DiskLeftServerRPC();
		}
	}

    private void DiskRight()
	{
		if (!_animating)
		{
            if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
            {
                StartCoroutine(DiskAnimation(-1));
                return;
            }
            NetworkSingleton<PlayerManager>.Instance.DiskRightServerRPC();
        }
	}

	/// <summary>
	/// The centred disc sits at the original x, raised by _distanceToMoveVertical. Its neighbours
	/// sit one step left and right, and the rest are parked ten steps right. The three branches
	/// handle the wrap: at index 0 the left neighbour is the last disc, and at the last index the
	/// right neighbour is disc 0. Example with 5 discs at index 0: disc 4 goes left, disc 0 to the
	/// centre, disc 1 right, and discs 2 and 3 are parked.
	/// </summary>
	private void SelectInitialDisk(int initialDisk)
	{
		for (int i = 0; i < _disks.Length; i++)
		{
			Vector2 diskPos = Vector2.zero;
			diskPos.y = _originalVerticalPosition;
            if (_currentDiskSelected == 0)
			{
				if(i == _disks.Length - 1)
				{
                    diskPos.x = _originalHorizontalPosition - _distanceToMoveHorizontal;
                }
				else if (i == _currentDiskSelected)
				{
					diskPos.x = _originalHorizontalPosition;
					diskPos.y = _originalVerticalPosition + _distanceToMoveVertical;
				}
                else if (i == _currentDiskSelected + 1)
                {
                    diskPos.x = _originalHorizontalPosition + _distanceToMoveHorizontal;
                }
                else
                {
                    diskPos.x = _originalHorizontalPosition + (_distanceToMoveHorizontal * 10);
                }
            }
			else if(_currentDiskSelected == _disks.Length - 1)
			{
				if(i == _currentDiskSelected -1)
				{
					diskPos.x = _originalHorizontalPosition - _distanceToMoveHorizontal;
				}
				else if (i == _currentDiskSelected)
				{
                    diskPos.x = _originalHorizontalPosition;
                    diskPos.y = _originalVerticalPosition + _distanceToMoveVertical;
                }
				else if (i == 0)
				{
                    diskPos.x = _originalHorizontalPosition + _distanceToMoveHorizontal;
                }
                else
                {
                    diskPos.x = _originalHorizontalPosition + (_distanceToMoveHorizontal * 10);
                }
            }
			else
			{
                if (i == _currentDiskSelected - 1)
                {
                    diskPos.x = _originalHorizontalPosition - _distanceToMoveHorizontal;
                }
                else if (i == _currentDiskSelected)
                {
                    diskPos.x = _originalHorizontalPosition;
                    diskPos.y = _originalVerticalPosition + _distanceToMoveVertical;
                }
                else if (i == _currentDiskSelected + 1)
                {
                    diskPos.x = _originalHorizontalPosition + _distanceToMoveHorizontal;
                }
                else
                {
                    diskPos.x = _originalHorizontalPosition + (_distanceToMoveHorizontal * 10);
                }
            }
            _disks[i].transform.localScale = Vector3.one * _smallScale;
            _disks[i].transform.localPosition = diskPos;
        }
        // Done after the loop so the loop's small scale does not overwrite the centre disc.
        _disks[_currentDiskSelected].transform.localScale = Vector3.one * _bigScale;
        _disks[_currentDiskSelected].StartSpinning();
		// Selects and shows the current track only if its Song is on the centred disc; otherwise
		// the disc title shows and _currentTrackSelected keeps its value.
		Track song = StaticInstance<MusicManager>.Instance.CurrentTrack;
        if (song == null)
		{
			DisplaySongName(_disks[_currentDiskSelected].GetDiskTitle());
            return;
        }
		for (int i = 0; i < _disks[_currentDiskSelected].GetTrackLenght(); i++)
		{
			if (Equals(_disks[_currentDiskSelected][i].Song, song.Song))
			{
				DisplaySongName(song.Title);
				_currentTrackSelected = i;
				return;
			}
		}
		DisplaySongName(_disks[_currentDiskSelected].GetDiskTitle());
	}

	/// <summary>
	/// Slides the four discs from GetDisksToMove one horizontal step in the given direction over
	/// _animationTime. It uses unscaled time, so it still runs when Time.timeScale is 0.
	/// </summary>
	public IEnumerator DiskAnimation(int direction)
	{
		_animating = true;
		// A new disc always starts from its first track.
		_currentTrackSelected = 0;
        Vector2[] originalPositions = null;
        if (direction == -1)
		{
            // Slots for direction -1, left to right: left neighbour, raised centre, right
            // neighbour, and one step further right, where the incoming disc starts.
            originalPositions = new Vector2[] { new Vector2(_originalHorizontalPosition - _distanceToMoveHorizontal, _originalVerticalPosition),
                                                        new Vector2(_originalHorizontalPosition, _originalVerticalPosition + _distanceToMoveVertical),
                                                        new Vector2(_originalHorizontalPosition + _distanceToMoveHorizontal, _originalVerticalPosition),
                                                        new Vector2(_originalHorizontalPosition + (_distanceToMoveHorizontal*2), _originalVerticalPosition),};
		}
		else
		{
            // Mirror for direction 1: the incoming disc starts two steps left of the centre.
            originalPositions = new Vector2[] { new Vector2(_originalHorizontalPosition - (_distanceToMoveHorizontal * 2), _originalVerticalPosition),
                                                        new Vector2(_originalHorizontalPosition - _distanceToMoveHorizontal, _originalVerticalPosition),
                                                        new Vector2(_originalHorizontalPosition, _originalVerticalPosition + _distanceToMoveVertical),
                                                        new Vector2(_originalHorizontalPosition + _distanceToMoveHorizontal, _originalVerticalPosition),};
        }
		// Returned in the same left-to-right order as originalPositions, so index i pairs a disc
		// with its slot.
		Transform[] disksToMove = GetDisksToMove(direction);
        float t = 0;
        bool lastFrame = false;
        while (!lastFrame)
		{
			// The last pass samples the end (Remap clamps t), so the discs land on their slots.
			lastFrame = t >= _animationTime;
			for (int i = 0; i < 4; i++)
			{
				Vector2 finalPosition = originalPositions[i];
				// With a step of 3 and direction -1, the disc in the centre slot goes from x
				// offset 0 to -3.
				finalPosition.x += _distanceToMoveHorizontal * direction;
				// The outgoing centre shrinks and the incoming one grows.
				Vector3 startScale = Vector3.one * _smallScale;
				Vector3 finalScale = startScale;
				// Slots 1 and 2 are the discs crossing the centre. For direction -1, slot 1 is the
				// old centre; for direction 1, slot 2 is.
				switch (direction)
				{
					case -1:
                        if(i == 1)
						{
							finalPosition.y = _originalVerticalPosition;
							startScale = Vector3.one * _bigScale;
						}
						else if (i == 2)
						{
							finalPosition.y = _originalVerticalPosition + _distanceToMoveVertical;
							finalScale = Vector3.one * _bigScale;
						}
						else
						{
							finalPosition.y = finalPosition.y;
                        }
						break;
                    case 1:
						if (i == 1)
						{
							finalPosition.y = _originalVerticalPosition + _distanceToMoveVertical;
                            finalScale = Vector3.one * _bigScale;
                        }
                        else if (i == 2)
						{
							finalPosition.y = _originalVerticalPosition;
							startScale = Vector3.one * _bigScale;
						}
						else
						{
                            finalPosition.y = finalPosition.y;
                        }
						break;
					default:
                        finalPosition.y = finalPosition.y;
                        break;
                }
                disksToMove[i].localPosition = Vector3.Lerp(originalPositions[i], finalPosition, Mathp.Remap(t, 0, _animationTime));
                disksToMove[i].localScale = Vector3.Lerp(startScale, finalScale, Mathp.Remap(t, 0, _animationTime));
            }
            t += Time.unscaledDeltaTime;
            yield return null;
        }
		// Runs only after the final pass, so the index changes and _animating clears once the
		// discs rest in their new slots.
		ChangeAlbum(direction);
		yield return null;
    }

	/// <summary>
	/// Direction 1 moves the index back and -1 moves it forward, wrapping: with 5 discs, index 0
	/// and direction 1 give 4, and index 4 and direction -1 give 0. The new disc spins and has its
	/// music sent only if CollectablesManager has its Music.
	/// </summary>
	private void ChangeAlbum(int direction)
	{
        _disks[_currentDiskSelected].StopSpinning();
        if (direction == 1)
		{
			--_currentDiskSelected;
            if (_currentDiskSelected < 0)
			{
				_currentDiskSelected = _disks.Length -1;
			}
		}
        if (direction == -1)
        {
            ++_currentDiskSelected;
            if (_currentDiskSelected >= _disks.Length)
			{
				_currentDiskSelected = 0;
			}
		}
		_animating = false; 
		if (StaticInstance<CollectablesManager>.Instance.HasMusic(_disks[_currentDiskSelected].GetMusic()))
		{
			_disks[_currentDiskSelected].StartSpinning();
			ChangeDiskAndDisplayName();
			return;
		}
		ChangeDiskAndDisplayName(false);
    }

	/// <summary>
	/// Bits, Remix1 and Remix2 map to remix music, Random sends _randomDisk instead of the disc
	/// itself, and any other Music value is base music. A locked disc changes no music; it plays
	/// the locked sound and shows its unlock condition.
	/// </summary>
	private void ChangeDiskAndDisplayName(bool unlocked = true)
	{
		MusicManager.MusicType newMusicType = MusicManager.MusicType.BaseMusic;
		switch (_disks[_currentDiskSelected].GetMusic())
		{
			case Music.Bits:
				newMusicType = MusicManager.MusicType.RemixMusic;
				break;
			case Music.Remix1:
				newMusicType = MusicManager.MusicType.RemixMusic;
				break;
			case Music.Remix2:
				newMusicType = MusicManager.MusicType.RemixMusic;
				break;
			case Music.Random:
				newMusicType = MusicManager.MusicType.Random;
				break;
		}
        if (unlocked)
        {
            if (newMusicType == MusicManager.MusicType.Random)
			{
				StaticInstance<MusicManager>.Instance.ChangeDisk(_randomDisk, newMusicType);
			}
			else
			{
				StaticInstance<MusicManager>.Instance.ChangeDisk(_disks[_currentDiskSelected], newMusicType);
			}
        }
        if (unlocked)
        {
            DisplaySongName(_disks[_currentDiskSelected].GetDiskTitle());
			_selectDisk.Play();
			return;
        }
        _lockedDisk.Play();
        DisplaySongName(_disks[_currentDiskSelected].GetUnlockCondition());
    }

	/// <summary>
	/// Collects four consecutive discs, wrapping at both ends, starting one before the centre for
	/// direction -1 and two before it for direction 1. Example with 5 discs, centre 0, direction 1:
	/// offsets -2 to 1 give indices 3, 4, 0, 1.
	/// </summary>
	private Transform[] GetDisksToMove(int direction)
	{
		Transform[] disksToMove = new Transform[4];
        int startIndex = direction == 1 ? -2 : -1;
		int j = 0;
		for (int i = startIndex; i < startIndex + 4; i++)
		{
			int index = _currentDiskSelected + i;
			if(index < 0)
			{
                index = _disks.Length + (_currentDiskSelected + i);
            }
			if(index >= _disks.Length)
			{
				index -= _disks.Length;
			}
            disksToMove[j] = _disks[index].transform;
			++j;
		}
        return disksToMove;
    }

	/// <summary>
	/// RefreshString makes each label show the new string at once rather than on its next update.
	/// </summary>
	private void DisplaySongName(LocalizedString newString)
	{
		foreach(LocalizeStringEvent song in _songTitle)
		{
			song.StringReference = newString;
			song.RefreshString();
		}
		_titleAnimator.Play("Reset");
	}

	/// <summary>
	/// A non-zero x while _songChanged is false sets the flag and changes track. Later non-zero
	/// input is ignored until x returns to 0, which clears the flag. Input with x at 0 while idle
	/// does nothing.
	/// </summary>
	private void TryChangeTrack(Vector2 movement)
	{
		if(!_songChanged && movement.x == 0)
		{
			return;
		}
		if(_songChanged && movement.x != 0)
		{
			return;
		}
		_songChanged = !_songChanged;
		if (movement.x == 0)
		{
			return;
		}
		if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
		{
			// x is non-zero here, so Sign gives exactly 1 or -1.
			ChangeTrack((int)Mathf.Sign(movement.x));
            return;
        }
        NetworkSingleton<PlayerManager>.Instance.ChangeTrackServerRPC((int)Mathf.Sign(movement.x));
    }

	/// <summary>
	/// Only unlocked discs react, except index 3. The index moves by direction, then the search
	/// continues in that direction, wrapping, to the first track whose Unlocked music
	/// CollectablesManager has. Example with 4 tracks, current 3, direction 1: the index becomes 4
	/// and wraps to 0; if track 0 is locked and track 1 is unlocked, track 1 is chosen.
	/// </summary>
	public void ChangeTrack(int direction)
	{
        if (!_disks[_currentDiskSelected].Unlocked() && _currentDiskSelected != 3)
		{
			return;
		}
        _currentTrackSelected += direction;
		bool isTrackUnlocked = false;
        int trackIndex = _currentTrackSelected;
        while(!isTrackUnlocked)
		{
			if (trackIndex < 0)
			{
                trackIndex = _disks[_currentDiskSelected].GetTrackLenght() - 1;
            }
			if (trackIndex >= _disks[_currentDiskSelected].GetTrackLenght())
			{
				trackIndex = 0;
			}
			if (StaticInstance<CollectablesManager>.Instance.HasMusic(_disks[_currentDiskSelected].GetTracks()[trackIndex].Unlocked))
			{
				isTrackUnlocked = true;
                _currentTrackSelected = trackIndex;
				break;
            }
			trackIndex += direction;
			// Returns without changing music, back on the track it started from, once the search
			// comes back to where it started.
			if (trackIndex == _currentTrackSelected)
			{
				_currentTrackSelected -= direction;
				return;
			}
        }
		DisplaySongName(_disks[_currentDiskSelected].GetTrackTitle(_currentTrackSelected));
        // A track with a null Song selects the whole disc, as a disc change would, and the disc
        // title replaces the track title.
        if (_disks[_currentDiskSelected][_currentTrackSelected].Song.IsNull)
        {
            ChangeDiskAndDisplayName();
            return;
        }
		// The running punch tween is killed and the arrow put back first, so quick presses do not
		// leave the arrow offset. SetUpdate(true) lets the tween ignore timeScale.
		if (direction < 0)
		{
			if (_leftArrowTweener != null)
			{
				_leftArrowTweener.Kill();
                _leftArrow.transform.position = _leftArrowInitialPos;
			}
			_leftArrowTweener = _leftArrow.transform.DOPunchPosition(new Vector3(-10, 0, 0), 0.5f, 10, 1).SetUpdate(true);
		}
		if (direction > 0)
		{
            if (_rightArrowTweener != null)
            {
                _rightArrowTweener.Kill();
                _rightArrow.transform.position = _rightArrowInitialPos;
            }
            _rightArrowTweener = _rightArrow.transform.DOPunchPosition(new Vector3(10, 0, 0), 0.5f, 10, 1).SetUpdate(true);
        }
        StaticInstance<MusicManager>.Instance.ChangeSingleTrack(_disks[_currentDiskSelected][_currentTrackSelected]);
    }
}
