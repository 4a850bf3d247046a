/*
 * Fills the save selection screen. On Awake it loads the stored data of each existing save slot
 * and passes it to the SaveFile entry at the same index. It records the chosen slot in GameManager
 * when an entry is entered, and leaving the screen unloads its scene unless SkipExit says
 * otherwise.
 */
using UnityEngine;
using AlleNex.Utilities;

namespace UIControllers
{
    public class SaveFilesController : UIController
    {
        [SerializeField] SaveFile[] _files;
        public override void Awake()
        {
            base.Awake();

            // Entry index and save slot index are the same, and slots without a save keep their
            // empty view.
            for (int i = 0; i < _files.Length; i++)
            {
                if (SaveSystem.FileExist(i))
                {
                    _files[i].FileExists();
                    LoadFileData(i);
                }
            }
        }

        public override void Exit()
        {
            base.Exit();
            if (SkipExit()) return;
            UnLoadScene();
        }

        private void UnLoadScene()
        {
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.SaveFiles);
        }

        private void LoadFileData(int index)
        {
            // Missing keys fall back to 0 heights, a 0 timer and no assist badge. Photos and
            // achievements are loaded without a key check.
            string multiHeight = "0";
            string singleHeight = "0";
            

            if(SaveSystem.KeyExist("Height0", index))
            {
                multiHeight = SaveSystem.LoadData<string>("Height0", index);
            }

            if (SaveSystem.KeyExist("Height1", index))
            {
                singleHeight = SaveSystem.LoadData<string>("Height1", index);
            }
            long totalTimer = 0;

            if (SaveSystem.KeyExist("TotalTimer", index))
            {
                totalTimer = SaveSystem.LoadData<long>("TotalTimer", index);
            }

            PhotosToCollect photosCollected = SaveSystem.LoadData<PhotosToCollect>("PhotosCollected", index);
            // Mathp.CountOnBits turns the photo flags into the number shown out of 12.
            int photosCollectedInt = Mathp.CountOnBits((int)photosCollected);

            int achievementsCompleted = (int)SaveSystem.LoadData<Achievements>("AchievementsCompleted", index);

            bool gameWithoutAssist = false;

            if (SaveSystem.KeyExist("SecretBadge", index))
            {
                gameWithoutAssist = SaveSystem.LoadData<bool>("SecretBadge", index);
            }

            _files[index].SetFileData(new SaveFile.SaveFileData(multiHeight, singleHeight, photosCollectedInt, achievementsCompleted, totalTimer, gameWithoutAssist));
        }

        public void SetSaveFile(int value)
        {
            StaticInstance<GameManager>.Instance.SaveFileSelected = value;
        }
    }
}
