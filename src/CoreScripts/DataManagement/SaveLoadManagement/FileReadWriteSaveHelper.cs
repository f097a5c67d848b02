using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace CoreScripts.DataManagement.SaveLoadManagement
{
    /// <summary>
    /// Singleton that stores each save module as one AES-encrypted file named
    /// "&lt;moduleName&gt;.kgs" in the save folder. Writes are serialised per module, and reads are
    /// decrypted on a single shared worker, one at a time in the order they were requested.
    /// </summary>
    public class FileReadWriteSaveHelper
    {
        /// <summary>
        /// One pending write. The path is resolved when the request is made. EncryptedData stays
        /// empty until the worker thread fills it.
        /// </summary>
        public struct SaveData
        {
            public readonly string ModuleName;
            public readonly string RawJson;
            public readonly string FilePass;
            public readonly string PathToModule;
            public string EncryptedData;

            public SaveData(string moduleName, string rawJson, string filePass)
            {
                ModuleName = moduleName;
                RawJson = rawJson;
                FilePass = filePass;
                PathToModule = GetFullPath(moduleName);
                EncryptedData = string.Empty;
            }
        }
        
        /// <summary>
        /// ReadDataRaw holds the file contents before decryption and the plaintext JSON after
        /// BackgroundDecryptWork runs.
        /// </summary>
        private struct ReadData
        {
            public readonly string FilePass;
            public readonly Action<string> ReadCallback;
            public string ReadDataRaw;

            public ReadData(string filePass, string readDataRaw, Action<string> readCallback)
            {
                ReadDataRaw = readDataRaw;
                FilePass = filePass;
                ReadCallback = readCallback;
            }

        }
        
        /// <summary>
        /// Per-module writer. At most one encryption runs at a time, and later requests wait in
        /// FIFO order, so files are written in the order saves were requested.
        /// </summary>
        private struct SaveModule
        {
            private readonly Queue<SaveData> _queueToSave;
            private readonly BackgroundWorker _encryptBackgroundWorker;

            public SaveModule(BackgroundWorker encryptBackgroundWorker)
            {
                _queueToSave = new Queue<SaveData>();
                _encryptBackgroundWorker = encryptBackgroundWorker;
            }

            public void AddSaveDataToQueue(SaveData data)
            {
                // Requests are queued while busy because calling RunWorkerAsync on a busy
                // BackgroundWorker throws InvalidOperationException.
                if (_encryptBackgroundWorker.IsBusy)
                {
                    _queueToSave.Enqueue(data);
                }
                else
                {
                    _encryptBackgroundWorker.RunWorkerAsync(data);
                }
            }

            /// <summary>
            /// Called from EncryptCompleted after a file has been written, to start the next queued
            /// save for this module.
            /// </summary>
            public void CheckNextItemInQueue()
            {
                if (_queueToSave.Count > 0)
                {
                    SaveData data = _queueToSave.Dequeue();
                    _encryptBackgroundWorker.RunWorkerAsync(data);
                }
            }

            /// <summary>
            /// Drops every queued save and only requests cancellation of the running one. The
            /// encryption does not look at it: the running save is still written, unless WriteSync
            /// drops the module first.
            /// </summary>
            public void CancelAndClearQueue()
            {
                if (_encryptBackgroundWorker.IsBusy)
                {
                    _encryptBackgroundWorker.CancelAsync();
                }

                _queueToSave.Clear();
            }

            public bool IsRunBy(object worker)
            {
                return _encryptBackgroundWorker == worker;
            }
        }

        private static FileReadWriteSaveHelper _instance;
        public static FileReadWriteSaveHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FileReadWriteSaveHelper();
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// Static so GetFullPath can use it, but only the constructor sets it, so paths are valid
        /// only once Instance has been created.
        /// </summary>
        private static string _pathToFileFolder;
        private readonly BackgroundWorker _decryptBackgroundWorker;
        private readonly Queue<ReadData> _queueToRead = new Queue<ReadData>();
        private readonly Dictionary<string, SaveModule> _saveModules = new Dictionary<string, SaveModule>();

        /// <summary>
        /// Uses the Android app-private directory from getDir("pFiles", 0). If the Java call throws
        /// (for example outside an Android player), it falls back to
        /// Application.persistentDataPath.
        /// </summary>
        public FileReadWriteSaveHelper()
        {
            try
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass(("com.unity3d.player.UnityPlayer")))
                {
                    using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        _pathToFileFolder = activity.Call<AndroidJavaObject>("getDir", "pFiles", 0)
                                                    .Call<string>("getAbsolutePath");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
                _pathToFileFolder = Application.persistentDataPath;
            }

            _decryptBackgroundWorker = new BackgroundWorker();
            _decryptBackgroundWorker.DoWork += BackgroundDecryptWork;
            _decryptBackgroundWorker.RunWorkerCompleted += DecryptCompleted;
            _decryptBackgroundWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// A worker is created lazily for each module name on its first save and is reused for the
        /// later saves of that module until WriteSync drops it.
        /// </summary>
        public void StartSaveJob(string moduleName, string rawJson, string filePass)
        {
            SaveData data = new SaveData(moduleName, rawJson, filePass);
            if (!_saveModules.ContainsKey(moduleName))
            {
                _saveModules[moduleName] = new SaveModule(CreateBackgroundWorker());
            }
            _saveModules[moduleName].AddSaveDataToQueue(data);
        }
        
        /// <summary>
        /// The file is read on the calling thread and only decryption runs in the background. With
        /// no file, the callback gets an empty string immediately, before this method returns. A read
        /// requested while another is decrypting waits for it.
        /// </summary>
        public void StartReadJob(string moduleName, string filePass, Action<string> readCallback)
        {
            string pathToModule = GetFullPath(moduleName);
            if (File.Exists(pathToModule))
            {
                ReadData data = new ReadData(filePass, ReadFromFile(pathToModule), readCallback);
                if (_decryptBackgroundWorker.IsBusy)
                {
                    _queueToRead.Enqueue(data);
                }
                else
                {
                    _decryptBackgroundWorker.RunWorkerAsync(data);
                }
            }
            else
            {
                readCallback.Invoke(string.Empty);
            }
        }

        /// <summary>
        /// Encrypts and writes on the calling thread and blocks until the file is written. The
        /// module's worker is dropped, so no background save started before is written after it.
        /// </summary>
        public void WriteSync(string moduleName, string rawJson, string filePass)
        {
            _saveModules.Remove(moduleName);
            SaveToFile(GetFullPath(moduleName), AES.Encrypt(rawJson, filePass));
        }
        
        /// <summary>
        /// Returns an empty string when the module has never been saved or its file was cleared.
        /// </summary>
        public string ReadSync(string moduleName, string filePass)
        {
            string pathToModule = GetFullPath(moduleName);
            if (File.Exists(pathToModule))
            {
                return AES.Decrypt(ReadFromFile(pathToModule), filePass);
            }

            return string.Empty;
        }

        public void CancelAsyncWork(string moduleName)
        {
            if (_saveModules.ContainsKey(moduleName))
            {
                _saveModules[moduleName].CancelAndClearQueue();
            }
        }

        public void ClearSaveFile(string moduleName)
        {
            string pathToModule = GetFullPath(moduleName);
            if (File.Exists(pathToModule))
            {
                File.Delete(pathToModule);
            }
        }

        /// <summary>
        /// For example, module "player" maps to "&lt;folder&gt;/player.kgs".
        /// </summary>
        private static string GetFullPath(string moduleName)
        {
            return Path.Combine(_pathToFileFolder, moduleName + ".kgs");
        }

        private void BackgroundEncryptWork(object sender, DoWorkEventArgs e)
        {
            SaveData data = (SaveData) e.Argument;
            data.EncryptedData = AES.Encrypt(data.RawJson, data.FilePass);
            e.Result = data;
        }
        
        private void BackgroundDecryptWork(object sender, DoWorkEventArgs e)
        {
            ReadData data = (ReadData) e.Argument;
            try
            {
                data.ReadDataRaw = AES.Decrypt(data.ReadDataRaw, data.FilePass);
            }
            catch (Exception exception)
            {
                // A wrong key or a corrupt file is logged and read as no save, so the callback
                // still gets its answer.
                Debug.LogError(exception.ToString());
                data.ReadDataRaw = string.Empty;
            }
            e.Result = data;
        }
        
        /// <summary>
        /// The file is written and the queue advanced only after a successful run of the module's
        /// current worker. After an error, or once WriteSync has dropped the worker (it wrote newer
        /// data), nothing is written and no queued save is started.
        /// </summary>
        private void EncryptCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                SaveData data = (SaveData) e.Result;
                if (_saveModules.TryGetValue(data.ModuleName, out SaveModule module) && module.IsRunBy(sender))
                {
                    SaveToFile(data.PathToModule, data.EncryptedData);
                    module.CheckNextItemInQueue();
                }
            }
        }
        
        /// <summary>
        /// The next waiting read starts before this callback runs, so a read the callback asks for
        /// waits behind it.
        /// </summary>
        private void DecryptCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_queueToRead.Count > 0)
            {
                _decryptBackgroundWorker.RunWorkerAsync(_queueToRead.Dequeue());
            }

            if (e.Error == null && !e.Cancelled)
            {
                ReadData data = (ReadData) e.Result;
                data.ReadCallback.Invoke(data.ReadDataRaw);
            }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. BinaryWriter.Write(string) writes a length
        /// prefix followed by the UTF-8 bytes, so ReadFromFile must read the file with ReadString.
        /// </summary>
        private void SaveToFile(string path, string data)
        {
            using (FileStream fs = File.Open(path, FileMode.Create))
            {
                using (BinaryWriter sw = new BinaryWriter(fs))
                {
                    sw.Write(data);
                    sw.Flush();
                }
            }
        }
        
        /// <summary>
        /// Reads back the single length-prefixed string written by SaveToFile.
        /// </summary>
        private string ReadFromFile(string path)
        {
            using (FileStream fs = File.Open(path, FileMode.Open))
            {
                using (BinaryReader sw = new BinaryReader(fs))
                {
                    return sw.ReadString();
                }
            }
        }

        /// <summary>
        /// Each module gets its own worker, so saves of different modules can encrypt in parallel.
        /// </summary>
        private BackgroundWorker CreateBackgroundWorker()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += BackgroundEncryptWork;
            bgWorker.RunWorkerCompleted += EncryptCompleted;
            bgWorker.WorkerSupportsCancellation = true;
            return bgWorker;
        }
    }
}
