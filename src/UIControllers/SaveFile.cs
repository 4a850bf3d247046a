/*
 * Drives one save-slot entry on the save selection screen. It shows the slot as filled or empty,
 * fills its labels and badges from loaded save data, and handles hover highlighting and a two-step
 * delete confirmation. On selection it either opens a game-mode choice or enters the slot.
 * SaveFilesController calls FileExists and SetFileData after loading, and EnterFile hands the slot
 * id back to that controller, which stores it and sends the PlayMenu event. _fileExists and
 * _speedrunMode carry state between these calls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

using System;
using AlleNex.Utilities;
namespace UIControllers
{
    public class SaveFile : MonoBehaviour
    {
        /// <summary>
        /// Save slot index passed to SaveSystem for every load, delete and key check of this entry.
        /// </summary>
        [SerializeField]
        int _fileID;
        [SerializeField]
        EventSystem _eventSystem;
        [SerializeField]
        GameObject _button;
        [SerializeField]
        SaveFilesController _controller;
        [Header("Scene Objects")]
        [SerializeField]
        SaveFileSceneObjects _selectedFileObjects;
        [SerializeField]
        SaveFileSceneObjects _notSelectedFileObjects;
        [Header("New Files")]
        [SerializeField]
        GameObject _fileObject;
        [SerializeField]
        GameObject _emptyFileObject;
        [Header("Selected Files")]
        [SerializeField]
        GameObject[] _selectedFile;
        [SerializeField]
        GameObject[] _notSelectedFiles;
        [Header("Game Mode")]
        [SerializeField]
        GameObject _gameMode;
        [SerializeField]
        GameObject _normalModeButton;
        [SerializeField]
        GameObject _timerNotSelectedObject;
        [SerializeField]
        GameObject _timerSelectedObject;
        [Header("Delete File")]
        [SerializeField]
        GameObject _deleteFile;
        [SerializeField]
        GameObject _noButton;

        bool _fileExists;

        bool _speedrunMode;

        public void FileExists()
        {
            _fileExists = true;
            _fileObject.SetActive(true);
            _emptyFileObject.SetActive(false);
        }

        /// <summary>
        /// Hides the file view behind the delete prompt and puts focus on the no button.
        /// ConfirmDeleteFile closes the prompt again.
        /// </summary>
        public void DeleteFile()
        {
            _deleteFile.SetActive(true);
            _fileObject.SetActive(false);
            _eventSystem.SetSelectedGameObject(_noButton);
        }

        /// <summary>
        /// true erases the slot through SaveSystem and shows the empty view, while false restores
        /// the file view. Either way, focus returns to the slot's button.
        /// </summary>
        public void ConfirmDeleteFile(bool value)
        {
            _deleteFile.SetActive(false);
            _eventSystem.SetSelectedGameObject(_button);
            if (value)
            {
                _fileExists = false;
                _speedrunMode = false;
                _emptyFileObject.SetActive(true);
                SaveSystem.DeleteSaveFile(_fileID);
            }
            else
            {
                _fileObject.SetActive(true);
            }
        }

        /// <summary>
        /// value true shows every highlighted object and hides every plain one, and false does the
        /// reverse.
        /// </summary>
        public void HoverFile(bool value)
        {
            foreach(var file in _selectedFile)
            {
                file.SetActive(value);
            }

            foreach (var file in _notSelectedFiles)
            {
                file.SetActive(!value);
            }
        }

        public void SelectFile()
        {
            // An empty slot shows the game-mode choice only once some slot has finished the game.
            // Otherwise selection enters directly, turning on speedrun mode in GameManager when
            // SetFileData found it saved for this slot.
            if (!_fileExists && CheckIfAnyFileHasCompletedGame())
            {
                _emptyFileObject.SetActive(false);
                _gameMode.SetActive(true);
                _eventSystem.SetSelectedGameObject(_normalModeButton);
            }
            else
            {
                if(_speedrunMode)
                {
                    StaticInstance<GameManager>.Instance.SetSpeedrunMode(true);
                }
                EnterFile();
            }
        }

        private bool CheckIfAnyFileHasCompletedGame()
        {
            // Checks slots 0 to 2 whatever the number of SaveFile entries. A slot counts when its
            // stored achievements include either finish flag.
            for (int i = 0; i < 3; i++)
            {
                if (SaveSystem.KeyExist("AchievementsCompleted", i))
                {
                    Achievements achievements = SaveSystem.LoadData<Achievements>("AchievementsCompleted", i);
                    if (achievements.HasFlag(Achievements.FinishMulty) || achievements.HasFlag(Achievements.FinishSingle))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Called from the game-mode choice; it stores the chosen mode in GameManager before
        /// entering.
        /// </summary>
        public void SelectSpeedrunMode(bool value)
        {
            StaticInstance<GameManager>.Instance.SetSpeedrunMode(value);
            EnterFile();
        }

        private void EnterFile()
        {
            _controller.SetSaveFile(_fileID);
            _controller.SendEvent(UIStateMachineEvents.PlayMenu);
        }

        public void SetFileData(SaveFileData data)
        {
            _selectedFileObjects.SetFileInfo(data);
            _notSelectedFileObjects.SetFileInfo(data);
            // Only a saved true value turns on the timer icons and speedrun mode. A missing key or
            // false leaves them as they are.
            if (SaveSystem.KeyExist("IsSpeedrunMode", _fileID))
            {
                if(SaveSystem.LoadData<bool>("IsSpeedrunMode", _fileID))
                {
                    _timerNotSelectedObject.SetActive(true);
                    _timerSelectedObject.SetActive(true);
                    _speedrunMode = true;
                }
            }
        }

        /// <summary>
        /// Display values gathered by SaveFilesController. totalTimer is in TimeSpan ticks, and
        /// achievements holds Achievements flags as an int.
        /// </summary>
        [Serializable]
        public struct SaveFileData
        {
            public string multiHeight;
            public string singleHeight;
            public int photosCollected;
            public int achievements;
            public long totalTimer;
            public bool gameWithoutAssist;

            public SaveFileData(string multiHeight, string singleHeight, int photosCollected, int achievements, long totalTimer, bool gameWithoutAssist)
            {
                this.multiHeight = multiHeight;
                this.singleHeight = singleHeight;
                this.photosCollected = photosCollected;
                this.achievements = achievements;
                this.totalTimer = totalTimer;
                this.gameWithoutAssist = gameWithoutAssist;
            }

        }

        [Serializable]
        public struct SaveFileSceneObjects
        {
            public TextMeshProUGUI multiHeight;
            public TextMeshProUGUI singleHeight;
            public TextMeshProUGUI photosCollected;
            public TextMeshProUGUI achievements;
            public TextMeshProUGUI totalTimer;
            public RectTransform percentileBar;
            public GameObject gameCompletedBadge;
            public GameObject multiPlayerCompletedBadge;
            public GameObject singlePlayerCompletedBadge;
            public GameObject allMisionsCompletedBadge;
            public GameObject noAssitCompletedBadge;


            public void SetFileInfo(SaveFileData data)
            {
                // The long is read as ticks. Hours come from TotalHours cast to int, so they run
                // past 24: 25 hours 5 minutes prints 25:05.
                TimeSpan totalTime = new TimeSpan(data.totalTimer);

                // Optional label, skipped when unassigned.
                if (totalTimer != null)
                {
                    totalTimer.text = $"{(int)totalTime.TotalHours:00}:{totalTime.Minutes:00}";

                }
                multiHeight.text = data.multiHeight + "m";
                singleHeight.text = data.singleHeight + "m";
                photosCollected.text = $"{data.photosCollected}/12";

                // Whatever Mathp.FlagsInEnum returns is treated as an achievement count out of 20:
                // a count of 5 gives 5/20*100, shown as 25%.
                float achiev = Mathp.FlagsInEnum((Achievements)data.achievements);

                achievements.text = (((achiev/20)*100).ToString() + "%");



                Achievements achievementBadges = (Achievements)data.achievements;


                // Badges are only switched on here, never off.
                if (achievementBadges.HasFlag(Achievements.AllMisions))
                {
                    allMisionsCompletedBadge.SetActive(true);
                }
                if (achievementBadges.HasFlag(Achievements.FinishMulty))
                {
                    multiPlayerCompletedBadge.SetActive(true);
                }
                if (achievementBadges.HasFlag(Achievements.FinishSingle))
                {
                    singlePlayerCompletedBadge.SetActive(true);
                }
                if (achievementBadges.HasFlag(Achievements.Complete100))
                {
                    gameCompletedBadge.SetActive(true);
                }
                if (data.gameWithoutAssist)
                {
                    noAssitCompletedBadge.SetActive(true);
                }
                // Slides the bar from x -38 (no progress) to 0 (all 20). Mathf.Lerp clamps, so 5
                // puts it at -28.5 and anything over 20 stays at 0.
                if (percentileBar != null)
                {
                    percentileBar.transform.localPosition = new Vector3(Mathf.Lerp(-38, 0, achiev / 20), 0);
                }
            }
        }

    }
}
