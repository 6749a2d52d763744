/*
 * Loads and saves the score sheet on a storage device. When a connected device is already known,
 * the callback runs at once with a null result; otherwise the device selector opens and the same
 * callback finishes the job asynchronously after a device is picked. Both callbacks store the
 * chosen device in the static field for later calls.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Xml.Serialization;
using Peldaro.Gameplay;
using Peldaro.Ennemies;


namespace Peldaro.Tools
{
    public class LoadSaveManager
    {
        public static StorageDevice StorageDevice;
        static LoadSaveManager instance;
        public static float highScore;
        public static ScoreSheet allScores;

        public static LoadSaveManager Get()
        {
            if (instance == null)
            {
                instance = new LoadSaveManager();
            }
            return instance;
        }
        private LoadSaveManager()
        {

        }

        public void SaveScore()
        {
            // Saving is skipped entirely in trial mode; loading is not.
            if (!Guide.IsTrialMode)
            {
                if (StorageDevice != null && StorageDevice.IsConnected)
                {
                    LoadSaveManager.SaveHighScoresCallback(null);
                }
                else
                {
                    Guide.BeginShowStorageDeviceSelector(
                        LoadSaveManager.SaveHighScoresCallback, null);
                }
            }
        }

        public void LoadScore()
        {
            if (StorageDevice != null && StorageDevice.IsConnected)
            {
                LoadSaveManager.LoadHighScoresCallback(null);
            }
            else
            {
                Guide.BeginShowStorageDeviceSelector(
                    LoadSaveManager.LoadHighScoresCallback, null);
            }
        }

        static void LoadHighScoresCallback(IAsyncResult result)
        {
            // A null result means a direct call, so the stored device is reused; if no connected
            // device results, the callback does nothing and allScores keeps its previous value.
            if (result != null && result.IsCompleted)
            {
                StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            }

            if (StorageDevice != null && StorageDevice.IsConnected)
            {
                using (StorageContainer container = StorageDevice.OpenContainer("Scores"))
                {
                    string path = Path.Combine(container.Path, "highscores.xml");
                    // With no saved file, a fresh sheet filled by InitGodValues becomes the
                    // default scores.
                    if (File.Exists(path))
                    {
                        allScores = ScoreSheet.Load(path);
                    }
                    else
                    {
                        allScores = new ScoreSheet();
                        allScores.InitGodValues();
                    }
                }
            }
        }

        static void SaveHighScoresCallback(IAsyncResult result)
        {
            if (result != null && result.IsCompleted)
            {
                StorageDevice = Guide.EndShowStorageDeviceSelector(result);
            }

            if (StorageDevice != null && StorageDevice.IsConnected)
            {
                using (StorageContainer container = StorageDevice.OpenContainer("Scores"))
                {
                    string path = Path.Combine(container.Path, "highscores.xml");
                    // A save before any load has no sheet to write, so the existing file is left
                    // as it is.
                    if (allScores != null) {
                        allScores.Save(path);
                    }
                }
            }
        }
    }
}
