using System;
using System.Collections.Generic;

namespace WelbeVel.Cloud
{
    /// <summary>
    /// Loads, saves, lists and deletes saves in the platform cloud.
    /// </summary>
    public interface IPlatformCloud
    {
        // Loads the save with the specified name.
        void Load(string name, Action<SaveInfo> dataLoaded);

        // Saves the data under the specified name.
        void Save(string name, SaveInfo savedData, Action<bool> dataSaved);

        // Gets the meta data of all available saves.
        void GetAvailableSaves(Action<List<SaveMeta>> availableSaves);

        // Deletes the save with the specified name.
        void Delete(string name, Action<bool> dataDeleted);
    }
}
