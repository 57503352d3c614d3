/*
 * Downloads a server-listed set of .dat asset bundles into persistent storage, loads each one,
 * then opens a scene from a separate scene bundle, driving a progress bar along the way. Start
 * sends the list request, then fetches the SCENA and SCENA.manifest files. A state value,
 * _switcher, is advanced by the coroutines and by the steps themselves. Update does one step per
 * frame: one file download in state 1, one bundle load in state 2, the scene load in state 3, and
 * the error report in state 9. Downloads fill the first half of the bar and bundle loads fill the
 * second half.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;  
using System.Linq;
using System.Net;
using LitJson;
using UnityEngine;

namespace SceneImporter
{
    /// <summary>
    /// Nothing happens while _switcher is 0. If the list request fails it stays at 0, so no
    /// download starts.
    /// </summary>
    public class ImporterGetList : MonoBehaviour
    {
        public const string APPURL = "http://scenes.example/importerdata";
        /// <summary>
        /// Name passed to Application.LoadLevel once the scene bundle is loaded.
        /// </summary>
        public string SceneToLoad;

        /// <summary>
        /// Progress is shown by scaling this rect along x from 0 to 1.
        /// </summary>
        public RectTransform RectProgress;
        /// <summary>
        /// Relative paths from the server, kept URL-escaped. The list stays null until the server
        /// answers, and DownloadFile is only reached after that.
        /// </summary>
        private List<string> _directoriesList;
        List<string> _directoriesBundlesList = new List<string>();
        List<string> _errorLoadingList = new List<string>();
        /// <summary>
        /// Index of the next entry in _directoriesList to fetch.
        /// </summary>
        int _countDownloadedFiles;
        /// <summary>
        /// Index of the next entry in _directoriesBundlesList to load.
        /// </summary>
        int _countLoadFiles;
        /// <summary>
        /// Steps done in the current phase; it is reset to 0 between the download and load phases.
        /// </summary>
        float _stage = 0.0f;
        int _switcher = 0;

        float _progress = 0.1f;
        /// <summary>
        /// Set while a bundle coroutine runs, so LoadAll starts at most one bundle load at a time.
        /// </summary>
        bool _lockedLoadingAssetBundle = false;

        void Start()
        {
            SetProgress(0.0f);
            // StartCoroutine runs the coroutine up to its first yield, so the list request is
            // already under way while InitializeDownload blocks on its own downloads.
            StartCoroutine(GetDirectoriesFromServer());
            InitializeDownload();
        }

        void Update()
        {
            if (_switcher == 1)
            {
                // One file per frame. The list of files on disk is built only after the last file
                // is done.
                DownloadFile();
            }
            else if (_switcher == 2)
            {
                LoadAll();
            }
            else if (_switcher == 3)
            {
                // _switcher moves to 4 before the coroutine starts, so the scene load begins only
                // once.
                _switcher = 4;
                StartCoroutine(LoadLevel(SceneToLoad, "scenes_rynekkrakow_unityscenes_krakow_rynek_14wunity.dat"));
            }
            else if (_switcher == 9)
            {
                // Returns to the idle state, so the error report is logged only once.
                _switcher = 0;
                var str = "ERROR LOADING BUNDLES:" + Environment.NewLine;

                foreach (var errorPath in _errorLoadingList)
                    str += errorPath + Environment.NewLine;

                Debug.Log(str);
            }
            else if (_switcher == 50)
            {
                Debug.Log("SWITCHER 50");
            }
        }

        /// <summary>
        /// Pobranie plików z serwera i zapisanie na dysk.
        /// </summary>
        void DownloadFile()
        {
            // Once every listed path has been handled, the bundle-load phase starts with a list of
            // the .dat files found in SCENA/assets.
            if (_countDownloadedFiles >= _directoriesList.Count)
            {
                _switcher = 2;
                _stage = 0;
                GetDirectoriesFromDevice("assets");
                return;
            }

            var path = _directoriesList[_countDownloadedFiles];

            // The local target is the unescaped path under persistentDataPath. A path that
            // resolves outside that folder, such as one containing "../", is counted as handled
            // and skipped.
            if (!IsInsideFolder(Application.persistentDataPath, Application.persistentDataPath + "/" + WWW.UnEscapeURL(path)))
            {
                Debug.Log("DOWNLOAD " + path + " INVALID_PATH");
                _countDownloadedFiles++;
                _stage++;
                // _stage is a float, so this is real division. With 4 files, after the second one
                // the value is 2/4/2 = 0.25, and the download phase ends at 0.5.
                SetProgress(_stage / _directoriesList.Count / 2f);
                return;
            }

            try
            {
                // A file that is already on disk is not fetched again, so a later run only
                // downloads what is missing.
                if (!File.Exists(Application.persistentDataPath + "/" + WWW.UnEscapeURL(path)))
                {
                    using (var client = new WebClient())
                        client.DownloadFile(APPURL + "/" + path, Application.persistentDataPath + "/" + WWW.UnEscapeURL(path));
                    Debug.Log("WEB_DOWNLOADED: " + _countDownloadedFiles + " of " + _directoriesList.Count);
                }
                else 
                    Debug.Log("WEB_LOADED: " + _countDownloadedFiles + " of " + _directoriesList.Count);
                
                _countDownloadedFiles++;

                _stage++;

                SetProgress(_stage / _directoriesList.Count / 2f);
            }
            catch (Exception e)
            {
                // A partial file is deleted, so the File.Exists check does not treat it as
                // complete on the next run.
                if (File.Exists(Application.persistentDataPath + "/" + WWW.UnEscapeURL(path)))
                    File.Delete(Application.persistentDataPath + "/" + WWW.UnEscapeURL(path));

                Debug.Log("DOWNLOAD " + path + " DOWNLOAD_ERROR: " + e.Message);
                // The index moves on, so a failed file does not block the queue. _stage is not
                // raised here.
                _countDownloadedFiles++;
            }
        }

        void CheckErrorStatus()
        {
            // Any failed bundle stops the sequence at the error report, and the scene is not
            // loaded.
            if (_errorLoadingList.Count > 0)
                _switcher = 9;
            else
                _switcher = 3;
        }

        /// <summary>
        /// Ładowanie assetbundli do cache.
        /// </summary>
        void LoadAll()
        {
            if (_lockedLoadingAssetBundle)
                return;

            if (_countLoadFiles >= _directoriesBundlesList.Count)
            {
                CheckErrorStatus();
                return;
            }

            _stage++;
            // This is the second half of the bar. With 4 bundles, the first step gives 0.5 +
            // (1/4)/2 = 0.625.
            SetProgress(0.5f + (_stage / _directoriesBundlesList.Count)/2f);

            var path = _directoriesBundlesList[_countLoadFiles];

            // Manifests and the scene bundle are counted without being loaded. The scene bundle is
            // opened later by LoadLevel from the scenes folder.
            if(!(path.Contains("scenes/scenes_rynekkrakow_unityscenes_krakow_rynek_14w") || path.Contains(".manifest")))
            {
                // The lock is taken before the coroutine starts, and WWWLoadAssetBundle releases
                // it on both success and failure.
                _lockedLoadingAssetBundle = true;
                StartCoroutine(WWWLoadAssetBundle(BuildPathToDevicePersistentPath(path)));
            }

            _countLoadFiles++;
        }

        void SetProgress(float progress)
        {
            _progress = progress;
            // Only x changes. y and z keep their current scale.
            RectProgress.localScale = new Vector3(_progress, RectProgress.localScale.y, RectProgress.localScale.z);
        }

        float GetProgress()
        {
            return RectProgress.localScale.x;
        }

        /// <summary>
        /// Creates the SCENA folder tree and fetches SCENA and SCENA.manifest synchronously. A
        /// failure is only logged, and the rest of the sequence goes on.
        /// </summary>
        void InitializeDownload()
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/SCENA");
            Directory.CreateDirectory(Application.persistentDataPath + "/SCENA/assets");
            Directory.CreateDirectory(Application.persistentDataPath + "/SCENA/scenes");

            var client = new WebClient();
            var client_manifest = new WebClient();

            try
            {
                client.DownloadFile(APPURL + "/SCENA/SCENA", Application.persistentDataPath + "/SCENA/SCENA");
                client_manifest.DownloadFile(APPURL + "/SCENA/SCENA.manifest", Application.persistentDataPath + "/SCENA/SCENA.manifest");
            }
            catch (Exception e)
            {
                Debug.Log("INITIALIZE DOWNLOAD ERROR: " + e.Message);
            }
        }

        IEnumerator GetDirectoriesFromServer()
        {
            string urlApp = APPURL + "/index.php";

            WWWForm form = new WWWForm();
            form.AddField("login", "");
            form.AddField("haslo", "");

            var www = new WWW(urlApp, form);

            yield return www;

            if (www.error == null)
            {
                // The response must be a JSON array of strings. Duplicates are removed, and only
                // entries containing ".dat" are kept for download.
                var directories = JsonMapper.ToObject<string[]>(www.text);
                _directoriesList = new List<string>();

                foreach (var path in directories.Distinct().ToList())
                {
                    if (path.Contains(".dat"))
                        _directoriesList.Add(path);
                }

                _switcher = 1;
            }
            else
            {
                Debug.Log("BRAK POŁĄCZENIA...");
                Debug.Log("WWW Error: " + www.error);
            }
        }

        /// <summary>
        /// Pobranie pełnej ścieżki plików w assets.
        /// </summary>
        void GetDirectoriesFromDevice(string folderName)
        {
            // The folder is fixed to SCENA/assets. If listing fails, the list stays empty, and
            // LoadAll then moves straight to CheckErrorStatus.
            var dir = new DirectoryInfo(Application.persistentDataPath + "/SCENA/assets/");
            FileInfo[] info = null;
            try
            {
                info = dir.GetFiles("*.dat");
            }
            catch (UnauthorizedAccessException ex)
            {
                Debug.Log(ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                Debug.Log(ex.Message);
            }

            if (info == null)
                return;

            foreach (var f in info)
                _directoriesBundlesList.Add(f.FullName);
        }

        /// <summary>
        /// Wypisanie w logach nazw plików
        /// </summary>
        void ListingFilesOnDevice(string folderName)
        {
            // Logs the names of the .dat files in SCENA/<folderName>. It only reads the folder.
            var dir = new DirectoryInfo(Application.persistentDataPath + "/SCENA/" + folderName + "/");
            FileInfo[] info = null;
            try
            {
                info = dir.GetFiles("*.dat");
            }
            catch (UnauthorizedAccessException ex)
            {
                Debug.Log(ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                Debug.Log(ex.Message);
            }

            if (info == null)
                return;

            foreach (var f in info)
                Debug.Log("DEVICE_FILE:" + f.Name);
        }

        /// <summary>
        /// Załadowanie sceny z assets_bundle.
        /// </summary>
        IEnumerator LoadLevel(string sceneName, string sceneBundleName)
        {
            var pathToLoad = "file://" + Application.persistentDataPath + "/SCENA/scenes/" + sceneBundleName;

            // Version 12 is passed to the cache, and the same value is used in WWWLoadAssetBundle.
            using (var www = WWW.LoadFromCacheOrDownload(pathToLoad, 12))
            {
                yield return www;

                if (!String.IsNullOrEmpty(www.error))
                {
                    Debug.Log("LOAD SCENE ERROR:" + www.error);
                    yield break;
                }

                // Reading assetBundle loads the bundle before LoadLevel is called, so the scene it
                // holds can be found by name.
                var bundle = www.assetBundle;
                Application.LoadLevel(sceneName);
                yield return null;

                // The bundle is unloaded after one frame. With false, objects already loaded from
                // it are kept.
                bundle.Unload(false);
            }
        }

        IEnumerator WWWLoadAssetBundle(string path)
        {
            using (var www = WWW.LoadFromCacheOrDownload("file://" + path, 12))
            {
                yield return www;

                try
                {
                    // If the bundle failed to load, assetBundle is null and this call throws. The
                    // catch then records the path as failed.
                    www.assetBundle.LoadAllAssets();
                    _lockedLoadingAssetBundle = false;
                }
                catch (Exception ex)
                {
                    _lockedLoadingAssetBundle = false;
                    Debug.Log("LOAD ASSET ERROR:" + ex.Message);
                    _errorLoadingList.Add(path);
                }
            }
        }

		string BuildPathToDevicePersistentPath(string path)
        {
            // Only the file name is kept and it is rebuilt under SCENA/assets, so the full paths
            // collected by GetDirectoriesFromDevice map back to the same files.
            return Application.persistentDataPath + "/SCENA/assets/" + Path.GetFileName(path) ;
        }

        private static bool IsInsideFolder(string basePath, string filePath)
        {
            try
            {
                // The base path gets exactly one trailing separator, so a sibling folder whose
                // name starts with the same text does not match. Resolution errors, such as
                // invalid characters, return false.
                var baseFull = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fileFull = Path.GetFullPath(filePath);
                return fileFull.StartsWith(baseFull, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
