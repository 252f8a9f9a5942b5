/*
 * Reads and writes one object of type T as a BinaryFormatter file under Unity's persistent data
 * path, using a BackgroundWorker that runs one operation at a time. Load and Save either start the
 * worker at once or join waitingStates, whose first entry is the running operation. The worker
 * sets threadCompleted, Update turns that into WorkCompleted, which fires OnLoaded or OnSaved, and
 * StartNextState then begins the next queued entry. Queued saves share one waitingSaveData slot,
 * so only the newest data is written. Errors surface only as messages through ErrorException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace WelbeVel.IO
{
    /// <summary>
    /// Class for saving to binary with additional functionality, supported features 
    /// ->loading and saving async
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BinarySave<T> where T : class, ICloneable, new()
    {
        /// <summary>
        /// Called with the exception message on the worker thread from LoadThread and SavingThread,
        /// and on the caller's thread from Delete, so handlers must not assume the main thread.
        /// </summary>
        public Action<string> ErrorException;
        /// <summary>
        /// Invoked from Update with the loaded object. It receives null when the file was missing
        /// or unreadable and IfNullCreateNew is false.
        /// </summary>
        public Action<T> OnLoaded;
        public Action OnSaved;

        /// <summary>
        /// WorkCompleted reads this to pick the callback. It becomes None once the queue drains.
        /// </summary>
        protected IOState currentState;
        protected BackgroundWorker thread;
        protected readonly bool IfNullCreateNew;
        protected readonly string filePath;
        /// <summary>
        /// Set by the worker at the end of LoadThread or SavingThread and cleared by WorkCompleted.
        /// It is the only signal Update uses to notice finished work.
        /// </summary>
        protected bool threadCompleted;
        protected T threadSaveData;
        /// <summary>
        /// Each queued Save overwrites this, so three Saves made during a running load write only
        /// the third object.
        /// </summary>
        protected T waitingSaveData;
        protected T loadedData;
        /// <summary>
        /// Index 0 is the running operation, and the entries behind it run in order.
        /// </summary>
        protected List<IOState> waitingStates = new List<IOState>();

        public BinarySave(string fileName, bool ifNullCreateNew = false)
        {
            filePath = Application.persistentDataPath + "/" + fileName;
            IfNullCreateNew = ifNullCreateNew;
            thread = new BackgroundWorker();
        }

        ~BinarySave()
        {
            thread = null;
            threadSaveData = null;
            waitingSaveData = null;
            loadedData = null;
        }

        /// <summary>
        /// Makes sure we keep track of the current IO states
        /// </summary>
        /// <param name="state"></param>
        protected virtual void AddWaitingState(IOState state)
        {
            // A request matching the running operation may be queued once more, because the
            // running entry is still in the list, so at most two are allowed. Any other state is
            // queued at most once. Example: during a save, Load gives [Saving, Loading], Save
            // gives [Saving, Loading, Saving], and a further Save adds nothing.
            if (currentState == state)
            {
                if (waitingStates.FindAll(s => s == state).Count < 2)
                {
                    waitingStates.Add(state);
                }
            }
            else
            {
                if (!waitingStates.Contains(state))
                {
                    waitingStates.Add(state);
                }
            }
        }

        /// <summary>
        /// Self explanatory
        /// </summary>
        /// <param name="state"></param>
        protected virtual void RemoveState(IOState state)
        {
            // List.Remove drops the first match, which is the running entry at index 0.
            waitingStates.Remove(state);
        }

        /// <summary>
        /// Use this for monitoring our background work
        /// </summary>
        public void Update()
        {
            // Must be polled regularly, or callbacks never fire and queued work never starts.
            // IsBusy is checked as well because threadCompleted is set just before DoWork returns.
            if (threadCompleted && !thread.IsBusy)
            {
                WorkCompleted();
            }
        }

        /// <summary>
        /// Removes the old data and invoke our Actions
        /// </summary>
        protected virtual void WorkCompleted()
        {
            threadCompleted = false;
            RemoveState(currentState);

            switch (currentState)
            {
                case IOState.Loading:
                    if (OnLoaded != null)
                    {
                        OnLoaded(loadedData);
                    }
                    loadedData = null;
                    break;
                case IOState.Saving:
                    // This still fires after a failed write; the failure is visible only through
                    // ErrorException.
                    if (OnSaved != null)
                    {
                        OnSaved();
                    }
                    break;
                default:
                    
                    break;
            }

            StartNextState();
        }

        /// <summary>
        /// Does not aloow for saving and loading at the same time, but can load and save in the background at separate times, it keeps track of the sequence
        /// </summary>
        protected virtual void StartNextState()
        {
            // Both handlers are detached first so the next RunWorkerAsync runs exactly one of
            // them. Load and Save attach theirs with += and rely on this step to detach it.
            thread.DoWork -= LoadThread;
            thread.DoWork -= SavingThread;
            if (waitingStates.Count > 0)
            {
                currentState = waitingStates[0];
                switch (waitingStates[0])
                {
                    case IOState.Loading:
                        thread.DoWork += LoadThread;
                        thread.RunWorkerAsync();
                        break;
                    case IOState.Saving:
                        // Moving the pending data out frees waitingSaveData for Saves queued while
                        // this one runs.
                        threadSaveData = waitingSaveData;
                        waitingSaveData = null;
                        thread.DoWork += SavingThread;
                        thread.RunWorkerAsync();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                currentState = IOState.None;
            }
        }

        /// <summary>
        /// Load from persistent data
        /// </summary>
        public virtual void Load()
        {
            // A busy worker or any queued entry sends this load to the queue, so it never runs
            // alongside or ahead of earlier work.
            if (thread.IsBusy || waitingStates.Count != 0)
            {
                AddWaitingState(IOState.Loading);
            }
            else
            {
                threadCompleted = false;
                currentState = IOState.Loading;
                waitingStates.Add(IOState.Loading);
                thread.DoWork += LoadThread;
                thread.RunWorkerAsync();   
            }
        }

        /// <summary>
        /// Load data from file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected virtual void LoadThread(object sender, DoWorkEventArgs eventArgs)
        {
            // Stays null when the file is missing or reading fails, and only then does
            // IfNullCreateNew substitute new T().
            loadedData = null;
            if (File.Exists(filePath))
            {
                Stream stream = null;
                try
                {
                    
                    stream = File.Open(filePath, FileMode.Open);
                    BinaryFormatter bf = new BinaryFormatter();
                    loadedData = (T)bf.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    if (ErrorException != null)
                    {
                        ErrorException(ex.Message);
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Flush();
                        stream.Close();
                    }
                }
            }
            if (IfNullCreateNew)
            {
                if (loadedData == null)
                {
                    loadedData = new T();
                }
            }
            GC.Collect();
			GC.WaitForPendingFinalizers();
            threadCompleted = true;
        }

        /// <summary>
        /// Makes sure we write our new data at the end
        /// </summary>
        /// <param name="data"></param>
        public virtual void Save(T data)
        {
            
            if (data == null)
            {
                return;
            }

            if (thread.IsBusy || waitingStates.Count != 0)
            {
                AddWaitingState(IOState.Saving);
                waitingSaveData = data;
            }
            else
            {
                threadCompleted = false;
                currentState = IOState.Saving;
                waitingStates.Add(IOState.Saving);
                threadSaveData = data;
                thread.DoWork += SavingThread;
                thread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Save data to file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected virtual void SavingThread(object sender, DoWorkEventArgs eventArgs)
        {
            Stream stream = null;
            try{
                stream = File.Create(filePath);
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, threadSaveData);
            }
            catch (Exception ex)
            {
                if (ErrorException != null)
                {
                    ErrorException(ex.Message);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Flush();
                    stream.Close();
                }
            }
            threadSaveData = null;
            threadCompleted = true;
        }

        /// <summary>
        /// Delete save file
        /// </summary>
        public virtual bool Delete()
        {
            Debug.Log(filePath);
            try{
                // File.Delete does not throw for a missing file, so that case also returns true;
                // false means the delete itself failed.
                File.Delete(filePath);
                return true;
            }
            catch (Exception ex)
            {
                if (ErrorException != null)
                {
                    ErrorException(ex.Message);
                }
                return false;
            }
        }
    }
}
